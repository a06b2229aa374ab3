/*
 * Plays music and sound effects through two AudioSources reached through the static Instance.
 * Music clips replace each other on the music source, while effects are layered on the effects
 * source with PlayOneShot. Clips are picked from inspector lists by index or by clip name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start, not Awake, so a script calling Instance from its own Awake or earlier
    /// Start may find it null.
    /// </summary>
    public static AudioManager Instance;

    [SerializeField] AudioSource _bgmAudioSource;
    [SerializeField] AudioSource _sfxAudioSource;

    [SerializeField] List<AudioClip> _bgmAudioClips = new List<AudioClip>();
    [SerializeField] List<AudioClip> _sfxAudioClips = new List<AudioClip>();

    public AudioSource GetPlayer(bool bgm)
    {
        if (!bgm) return _sfxAudioSource;
        else return _bgmAudioSource;
    }

    private void Start()
    {
        Instance = this;
        PlayDefaultBGM();
    }

    private void OnDestroy() => Instance = null;

    public void PlayBGM(int index)
    {
        if (_bgmAudioSource.isPlaying)
            _bgmAudioSource.Stop();

        _bgmAudioSource.clip = _bgmAudioClips[index];
        _bgmAudioSource.Play();
    }

    public void PlayBGM(string clipName)
    {
        if (_bgmAudioSource.isPlaying)
            _bgmAudioSource.Stop();

        // FindIndex returns -1 for an unknown name, and the indexer then throws
        // ArgumentOutOfRangeException.
        var index = _bgmAudioClips.FindIndex(i => i.name == clipName);
        _bgmAudioSource.clip = _bgmAudioClips[index];
        _bgmAudioSource.Play();
    }

    public void PlaySFX(int index)
    {
        _sfxAudioSource.PlayOneShot(_sfxAudioClips[index]);
    }

    public void PlaySFX(string clipName)
    {
        var index = _sfxAudioClips.FindIndex(i => i.name == clipName);
        _sfxAudioSource.PlayOneShot(_sfxAudioClips[index]);
    }

    public void PlayDefaultBGM()
    {
        // Each call starts one more looping coroutine, so calling this again adds a second loop
        // instead of restarting the first.
        StartCoroutine(bgm());
    }

    IEnumerator bgm()
    {
        PlayBGM("bgmfiltered");
        // The loop restarts the clip every 436 seconds.
        yield return new WaitForSeconds(436f);
        PlayDefaultBGM();
    }
}
