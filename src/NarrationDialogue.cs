/*
 * Types narration one character at a time: ShowMessage starts a coroutine that clears the text,
 * appends a character every timeLapse seconds, then hides the object two seconds after the last
 * character.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class NarrationDialogue : MonoBehaviour
{
    [SerializeField] TextMeshProUGUI textMesh;
    [SerializeField] private float timeLapse = 0.03f;
    
    public void ShowMessage(string msg)
    {
        StartCoroutine(BuildText(msg));
    }

    IEnumerator BuildText(string msg)
    {
        textMesh.text = "";
        for (int i = 0; i < msg.Length; i++)
        {
            textMesh.text += msg[i];
            yield return new WaitForSeconds(timeLapse);
        }    

        Invoke(nameof(SelfHide), 2f);
    }

    private void SelfHide()
    {
        gameObject.SetActive(false);
    }
}
