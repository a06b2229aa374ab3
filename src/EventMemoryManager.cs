/*
 * Runs the event-memory sequence. AttemptEventMemory switches the player to the Event state and
 * shows a prompt. StartEventMemory spawns the current maze at the camera and enables line drawing.
 * DrawLineMouseDrag then calls CompletedEventMemory or FailedEventMemory, and both restore
 * gameplay through BackToGameplayLighting. Memories are taken from memoryData in order.
 */
using UnityEngine;
using TMPro;
using System;
using UnityEngine.UI;

public class EventMemoryManager : MonoBehaviour
{
    public static EventMemoryManager Instance;

    [SerializeField] EventMemory[] memoryData;
    /// <summary>
    /// Index of the next memory in memoryData. Only success advances it, so a failed memory is
    /// offered again.
    /// </summary>
    int currentIdx = 0;

    public static event Action OnStartedEventMemory;

    // Prompt
    [SerializeField] EventMemoryPrompt prompt;
    [SerializeField] NarrationDialogue dialogue;

    [SerializeField] GameObject dialogueTextBackground;
    [SerializeField] Image image;
    [SerializeField] Animator imageAnim;

    [SerializeField] DrawLineMouseDrag mouseControl;

    EventMemory currentEventMemory;
    Maze currentMaze;

    // Components
    [SerializeField] GameObject brainPowerObject;

    void Awake() {
        Instance = this;
    }

    void OnDestroy() {
        Instance = null;
    }
       

    // Start is called before the first frame update    
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public bool AttemptEventMemory() {
        // Once every memory is completed, it returns false without changing state or playing a
        // sound.
        if (currentIdx >= memoryData.Length) return false;

        AudioManager.Instance.PlaySFX("EventMemoryFound");
        PlayerNeuron.Instance.SetState(GamePlayState.Event);

        LineManager.Instance.ActivateLines(false);

        Instantiate(prompt); // Start prompt
        return true;
    }

    public void StartEventMemory() {
        AudioManager.Instance.PlaySFX("ButtonClick");
        OnStartedEventMemory?.Invoke();

        mouseControl.gameObject.SetActive(true);
       
        //Instantiate Current Maze
        currentEventMemory = memoryData[currentIdx];

        // The maze is centred on the camera's x and y at depth 10, so it appears in front of the
        // current view.
        Vector3 mazePosition = Camera.main.transform.position;
        mazePosition.z = 10;

        currentMaze = Instantiate(currentEventMemory.Maze, mazePosition, Quaternion.identity);

        brainPowerObject.SetActive(false);
        LightManager.Instance.InsideEventMemory(true);
    }

    public void CompletedEventMemory() {
        AudioManager.Instance.PlaySFX("EventMemorySuccess");
        BackToGameplayLighting();
        PlayerNeuron.Instance.AddMemory();
        PlayerNeuron.Instance.SetState(GamePlayState.Play);

        // Links the two neurons PlayerNeuron holds as pointNeuron and tryNeuron. A failure makes
        // no connection.
        PlayerNeuron.Instance.MakeConnection(PlayerNeuron.Instance.pointNeuron, PlayerNeuron.Instance.tryNeuron);

        dialogueTextBackground.SetActive(true);
        dialogue.gameObject.SetActive(true);
        image.gameObject.SetActive(true);

        dialogue.ShowMessage(currentEventMemory.EventDialogue);
        // Hides the memory's image after 4 seconds but leaves the dialogue active.
        imageAnim.enabled = false;       

        image.sprite = currentEventMemory.Sprite;
        // Advances only on success, at once, so a memory started while the image shows is the next one.
        currentIdx++;
        // The animator stays off while the sprite is swapped, then restarts after 0.2 s with the
        // index of the memory just completed.
        Invoke("DelayAnimation", 0.2f);
        // Example: completing memoryData[0] raises currentIdx to 1, so the animator receives
        // "memory" = 0.
        Invoke("HideImage", 4f);
    }

    void DelayAnimation() {
        imageAnim.enabled = true;
        imageAnim.SetInteger("memory", currentIdx - 1);
    }

    void HideImage()
    {
        dialogueTextBackground.SetActive(false);
        image.gameObject.SetActive(false);
    }

    public void FailedEventMemory() {
        AudioManager.Instance.PlaySFX("EventMemoryFailed");
        // Removes the maze, and unlike success, adds no memory and makes no connection.
        BackToGameplayLighting();       
        PlayerNeuron.Instance.SetState(GamePlayState.Play);

        dialogue.gameObject.SetActive(true);
        dialogue.ShowMessage("You Failed To Remember The Memory");
    }

    /// <summary>
    /// Expects StartEventMemory to have run first, since it destroys the maze that method spawned.
    /// </summary>
    void BackToGameplayLighting() {
        image.gameObject.SetActive(false);

        brainPowerObject.SetActive(true);
        LineManager.Instance.ActivateLines(true);
        LightManager.Instance.InsideEventMemory(false);

        mouseControl.gameObject.SetActive(false);
        Destroy(currentMaze.gameObject);
    }
}
