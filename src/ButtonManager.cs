/*
 * Main-menu button handlers, meant to be wired to UI buttons. Each handler plays the "ButtonClick"
 * sound before it acts: loading the game scene, showing or hiding the about and settings panels,
 * quitting, or toggling fullscreen.
 */
using UnityEngine;

public class ButtonManager : MonoBehaviour
{
    [SerializeField] private GameObject aboutUsPanel;
    [SerializeField] private GameObject settingsPanel;

    /// <summary>
    /// Both panels start hidden, so the menu opens with neither overlay shown, and the Show/Hide
    /// handlers only ever flip them between these two states.
    /// </summary>
    private void Start()
    {
        aboutUsPanel.SetActive(false);
        settingsPanel.SetActive(false);
    }

    public void Play()
    {
        AudioManager.Instance.PlaySFX("ButtonClick");
        SceneChangerManager.LoadScene("MainScene + EventMemory");
    }

    public void ShowAboutUs()
    {
        AudioManager.Instance.PlaySFX("ButtonClick");
        aboutUsPanel.SetActive(true);
    }

    public void HideAboutUs()
    {
        AudioManager.Instance.PlaySFX("ButtonClick");
        aboutUsPanel.SetActive(false);
    }

    public void ShowSettings()
    {
        AudioManager.Instance.PlaySFX("ButtonClick");
        settingsPanel.SetActive(true);
    }

    public void HideSettings()
    {
        AudioManager.Instance.PlaySFX("ButtonClick");
        settingsPanel.SetActive(false);
    }

    public void ExitGame()
    {
        AudioManager.Instance.PlaySFX("ButtonClick");
        Application.Quit();
    }

    public void ToggleFullscreen()
    {
        AudioManager.Instance.PlaySFX("ButtonClick");
        Screen.fullScreen = !Screen.fullScreen;
    }

    /// <summary>
    /// Picks a clip by index instead of by name; Random.Range with int arguments excludes the upper
    /// bound, so the index is 0 to 4.
    /// </summary>
    public void TestSFX()
    {
        AudioManager.Instance.PlaySFX(Random.Range(0, 5));
    }
}
