/*
 * Persistent singleton that keeps the first instance across scene loads and destroys later copies.
 * It also hands SceneChangerManager the loading screen.
 */
using UnityEngine;

public class UIManager : MonoBehaviour
{
    public static UIManager _instance;
    public static UIManager Instance
    {
        get
        {
            if (_instance is null)
            {
                Debug.LogError("Game Manger Null Error");
            }

            return _instance;
        }
    }

    [SerializeField] private LoadingScreen loadingScreenPrefab;
    private void Awake()
    {
        // persistent
        if (_instance is null)
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);
            return;
        }

        if (_instance != this)
        {
            Destroy(gameObject); // destroy duplicate
        }
    }

    private void OnDestroy()
    {
        if (ReferenceEquals(_instance, this))
            _instance = null;
    }

    public LoadingScreen GetLoadingScreen()
    {
        // Returns the serialized reference as is, without instantiating it, so every caller gets
        // the same object.
        return loadingScreenPrefab;
    }

    /// <summary>
    /// Adds an Inspector context-menu entry that starts a scene change to a fixed scene name.
    /// </summary>
    [ContextMenu("test")]
    public void TestLoad()
    {
        SceneChangerManager.LoadScene("Test - Playground");
    }
}
