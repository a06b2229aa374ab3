/*
 * Inspector data for one event memory: its dialogue text, sprite, maze prefab and narration clip.
 */
using System;
using UnityEngine;

[Serializable]
public class EventMemory
{
    public string MemoryName;
    [TextArea(4,10)]
    public string EventDialogue;
    public Sprite Sprite;
    public Maze Maze;

    public AudioClip NarrationClip;
}
