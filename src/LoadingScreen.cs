using UnityEngine;

public class LoadingScreen : MonoBehaviour
{
    [SerializeField] private Animator anim;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Plays the trigger; unless changeScene is false, the scene switches one second later and
    /// fade_in plays.
    /// </summary>
    public void SetTrigger(string name, bool changeScene = true)
    {
        anim.SetTrigger(name);

        if (changeScene)
        {
            Invoke("OnFinishedLoading", 1f);
        }
    }

    public void OnFinishedLoading()
    {
        SceneChangerManager.ChangeScene();
        anim.SetTrigger("fade_in");
    }
}
