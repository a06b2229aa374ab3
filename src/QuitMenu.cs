/*
 * Escape toggles a quit-confirmation panel. Confirming destroys the PlayerNeuron, UIManager and
 * GameManager objects before loading "MainMenu", so those objects do not carry over into the menu
 * scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class QuitMenu : MonoBehaviour
{
    [SerializeField] GameObject panel;

    private void Start()
    {
        panel.SetActive(false);
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            AudioManager.Instance.PlaySFX("ButtonClick");
            panel.SetActive(!panel.activeSelf);
        }
    }

    public void NoQuit()
    {
        AudioManager.Instance.PlaySFX("ButtonClick");
        panel.SetActive(false);
    }

    public void YesQuit()
    {   
        AudioManager.Instance.PlaySFX("ButtonClick");

        Destroy(PlayerNeuron.Instance.gameObject);
        Destroy(UIManager.Instance.gameObject);
        Destroy(GameManager.Instance.gameObject);

        SceneManager.LoadScene("MainMenu");
    }
}
