/*
 * Runs the end-of-game screens. Start hides every element. InitEnd fills in the counts and picks
 * the verdict text and sprite, then starts EndShow. EndShow reveals the elements one by one with a
 * sound for each, over about 11 seconds, before the Replay and Menu buttons appear.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;

public class GameEndPanelsManager : MonoBehaviour
{
    [SerializeField] GameObject FirstPanel;
    [SerializeField] GameObject SecondPanel;

    [SerializeField] GameObject BackgroundImage;

    [SerializeField] GameObject GameEndedTMPFirst;
    [SerializeField] GameObject GameEndedTMPSecond;
    [SerializeField] GameObject YouDidTMP;
    [SerializeField] GameObject VerdictTMP;

    [SerializeField] GameObject GoodImage;
    [SerializeField] GameObject BadImage;

    [SerializeField] TextMeshProUGUI GoodCountTMP;
    [SerializeField] TextMeshProUGUI BadCountTMP;
    [SerializeField] TextMeshProUGUI WinLoseTMP;
    [SerializeField] TextMeshProUGUI MemoryCountTMP;

    [SerializeField] UnityEngine.UI.Image image;
    /// <summary>
    /// Index 0 is shown on a loss and 1 on a win, so at least two sprites are needed.
    /// </summary>
    [SerializeField] Sprite[] sprites;

    [SerializeField] GameObject ReplayButton;
    [SerializeField] GameObject MenuButton;

    // Start is called before the first frame update
    void Start()
    {
        FirstPanel.SetActive(false);
        BackgroundImage.SetActive(false);

        GameEndedTMPFirst.SetActive(false);
        YouDidTMP.SetActive(false);

        GoodImage.SetActive(false);
        BadImage.SetActive(false);

        GoodCountTMP.gameObject.SetActive(false);
        BadCountTMP.gameObject.SetActive(false);

        SecondPanel.SetActive(false);

        GameEndedTMPSecond.SetActive(false);
        VerdictTMP.SetActive(false);

        image.gameObject.SetActive(false);
        WinLoseTMP.gameObject.SetActive(false);
        MemoryCountTMP.gameObject.SetActive(false);

        ReplayButton.SetActive(false);
        MenuButton.SetActive(false);
    }

    public void InitEnd(int goodCount, int badCount, int memoryCount)
    {
        bool hasWon = false;
        GoodCountTMP.text = goodCount.ToString();
        BadCountTMP.text = badCount.ToString();

        // The total of 5 is fixed in the text and does not depend on how many memories exist.
        MemoryCountTMP.text = $"You've found {memoryCount} of 5 memories.";

        // A tie counts as a loss. For example, 3 good and 3 bad shows "You Forgot!".
        if (goodCount <= badCount)
        {
            WinLoseTMP.text = "You Forgot!";
            hasWon = false;

            image.sprite = sprites[0];
        }
        else
        {
            WinLoseTMP.text = "You Remembered!";
            hasWon = true;

            image.sprite = sprites[1];
        }

        StartCoroutine(EndShow(hasWon));
    }

    /// <summary>
    /// The delays add up to 0.5 + 1 + 0.5 + 1 + 3.5 + 0.5 + 1 + 2 + 1 = 11 seconds. The swap from
    /// the first panel to the second comes after the 3.5 second pause.
    /// </summary>
    IEnumerator EndShow(bool hasWon) {
        // Replaces the music on the music source. The default-music coroutine is not stopped, so
        // it can swap its own track back in when its wait ends.
        AudioManager.Instance.PlayBGM("gameendbgm");
        BackgroundImage.SetActive(true);
        FirstPanel.SetActive(true);

        yield return new WaitForSeconds(0.5f);
        AudioManager.Instance.PlaySFX("GameEndPop");

        GameEndedTMPFirst.SetActive(true);

        yield return new WaitForSeconds(1f);
        AudioManager.Instance.PlaySFX("GameEndPop");

        YouDidTMP.SetActive(true);

        yield return new WaitForSeconds(0.5f);
        AudioManager.Instance.PlaySFX("GameEndPop");

        GoodCountTMP.gameObject.SetActive(true);
        GoodImage.SetActive(true);

        yield return new WaitForSeconds(1f);
        AudioManager.Instance.PlaySFX("GameEndPop");

        BadCountTMP.gameObject.SetActive(true);
        BadImage.SetActive(true);

        yield return new WaitForSeconds(3.5f);
        AudioManager.Instance.PlaySFX("GameEndPop");

        FirstPanel.SetActive(false);
        SecondPanel.SetActive(true);

        GameEndedTMPSecond.SetActive(true);

        yield return new WaitForSeconds(0.5f);
        AudioManager.Instance.PlaySFX("GameEndPop");

        VerdictTMP.SetActive(true);

        yield return new WaitForSeconds(1f);
        AudioManager.Instance.PlaySFX(hasWon ? "YouWin" : "YouLose");

        image.gameObject.SetActive(true);
        WinLoseTMP.gameObject.SetActive(true);

        yield return new WaitForSeconds(2f);
        AudioManager.Instance.PlaySFX("GameEndPop");

        MemoryCountTMP.gameObject.SetActive(true);

        yield return new WaitForSeconds(1f);
        AudioManager.Instance.PlaySFX("GameEndPop");

        ReplayButton.SetActive(true);
        MenuButton.SetActive(true);
    }

    public void BackToMenu()
    {
        // These three objects are destroyed before the menu loads. ReplayScene destroys only the
        // player neuron.
        Destroy(PlayerNeuron.Instance.gameObject);
        Destroy(GameManager.Instance.gameObject);
        Destroy(UIManager.Instance.gameObject);

        AudioManager.Instance.PlaySFX("ButtonClick");
        SceneManager.LoadScene("MainMenu");
    }

    public void ReplayScene()
    {
        Destroy(PlayerNeuron.Instance.gameObject);

        AudioManager.Instance.PlaySFX("ButtonClick");
        // Starts another default-music loop alongside any that is already running.
        AudioManager.Instance.PlayDefaultBGM();
        // The scene name must match a scene in the build exactly, including spaces and the plus
        // sign.
        SceneManager.LoadScene("MainScene + EventMemory");        
    }
}
