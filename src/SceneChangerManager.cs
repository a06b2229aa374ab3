/*
 * Changes scene in two calls: LoadScene stores the name and sets the loading screen's fade_out
 * trigger, then ChangeScene loads the stored name.
 */
using UnityEngine.SceneManagement;

public class SceneChangerManager
{
    private static string sceneToLoad;
    public static void LoadScene(string sceneName)
    {
        LoadingScreen loadingScreen = UIManager.Instance.GetLoadingScreen();

        sceneToLoad = sceneName;
        loadingScreen.SetTrigger("fade_out", true);
    }

    public static void ChangeScene()
    {
        // Uses whatever name the most recent LoadScene call stored.
        SceneManager.LoadScene(sceneToLoad);
    }
}
