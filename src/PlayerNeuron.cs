/*
 * Holds the neuron and gameplay state enums and the persistent player singleton that runs the
 * capture loop. TryConnection spends brain power, draws a provisional line and starts a capture
 * timer scaled by distance. RunTimer counts that timer down in Update, then rolls randomly: it
 * either claims the neuron through MakeConnection, tries a memory event, or rejects the attempt
 * through ProhibitConnection. Meanwhile brain power regenerates one point per second, and an idle
 * timer, reset by each attempt, spreads cancer to every neutral neuron once it expires. The
 * tallies from CountAvailableNeurons gate the help hint, the memory event and the end-of-game
 * panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// CountAvailableNeurons treats only Neutral as available; the other four states all count as
/// taken.
/// </summary>
public enum NeuronState
{
    Neutral,
    PlayerCaptured,
    BadMemoryCaptured,

    CancerCaptured,
    Dead
}

/// <summary>
/// CancerTimer counts down only in Play, so the cancer clock pauses while TryConnection holds the
/// state at Capturing.
/// </summary>
public enum GamePlayState
{
    Play,
    Capturing,
    Event,
    Paused
}

public class PlayerNeuron : MonoBehaviour
{
    /// <summary>
    /// Seconds of inactivity before cancer spreads. It starts at 300, but ResetCancerTimer sets it
    /// to 300 * 0.06 = 18, so after the first attempt the window is 18 seconds.
    /// </summary>
    private float timeTillCancer = 300f;
    /// <summary>
    /// Cleared once cancer spreads, so the spread happens at most once for this instance.
    /// </summary>
    private bool isAlive = true;
    private float secondsToRegen = 1;

    public static PlayerNeuron _instance;

    private Vector3 mousePos;
    private Vector3 initialPos;
    private bool runTimer;
    [SerializeField] LineRenderer line;

    [SerializeField] GameEndPanelsManager endPanels;

    [field: SerializeField]
    public GameObject currentNeuron { get; private set; }

    public GameObject tryNeuron { get; private set; }
    public GameObject pointNeuron { get; private set; }

    [SerializeField] Slider timer;
    [SerializeField] GameObject captureTimerObject;

    public GamePlayState state { get; private set; }

    [SerializeField] Slider brainPower;
    [SerializeField] int brainPowerMaxValue;

    [SerializeField] GameObject lowBPText;
    [SerializeField] GameObject failedText;
    [SerializeField] GameObject cancerText;
    [SerializeField] GameObject helpObject;

    private int brainPowerValue;
    [SerializeField] private int totalNeurons;
    [SerializeField] private int badNeurons;
    [SerializeField] private int claimedNeurons;
    [SerializeField] private int cancerNeurons;
    [SerializeField] private int memoriesCollected;

    private bool gameEnded = false;

    /// <summary>
    /// Maps each captured neuron to its line; Dictionary.Add throws if the same neuron is added
    /// twice.
    /// </summary>
    [SerializeField] private Dictionary<NeutralNeurons, LineRenderer> neuralConnections = new();

    /// <summary>
    /// Logs an error when no instance exists but still returns null.
    /// </summary>
    public static PlayerNeuron Instance
    {
        get
        {
            if (_instance == null)
            {
                Debug.LogError("Player Script Null Error");
            }
            return _instance;
        }
    }

    /// <summary>
    /// The first instance is kept and survives scene loads; any later duplicate destroys its own
    /// object.
    /// </summary>
    private void Awake()
    {
        if (_instance is null)
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (_instance != this)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Awake tests `is null`, which ignores Unity's destroyed-object equality. Clearing the field
    /// here lets a new instance register after this one is destroyed, as QuitMenu does.
    /// </summary>
    private void OnDestroy()
    {
        if (ReferenceEquals(_instance, this))
            _instance = null;
    }

    private void Start()
    {
        helpObject.SetActive(true);

        lowBPText.SetActive(false);
        failedText.SetActive(false);
        cancerText.SetActive(false);

        state = GamePlayState.Play;
        // Until the first capture, the player object itself is the origin neuron.
        currentNeuron = gameObject;
        captureTimerObject.SetActive(false);

        brainPower.maxValue = brainPowerMaxValue;
        brainPowerValue = Mathf.RoundToInt(brainPower.value);

        neuralConnections = new Dictionary<NeutralNeurons, LineRenderer>();
    }

    /// <summary>
    /// Each frame advances the capture timer, brain-power regeneration and cancer clock, then
    /// checks whether the help hint can go.
    /// </summary>
    private void Update()
    {
        RunTimer();
        RegenBP();
        CancerTimer();

        HideHelpObject();
    }

    public bool ProhibitConnection()
    {
        AudioManager.Instance.PlaySFX("FailedConnect");
        ResetCancerTimer();
        StartCoroutine(ShowFailedText());
        Destroy(line.gameObject);
        return true;
    }

    /// <summary>
    /// Refunds 80% of the capture cost before the light-radius check, so even a failed attempt nets
    /// only 20%; with a cost of 10 the player gets 8 back. A false return makes RunTimer show the
    /// failed text.
    /// </summary>
    public bool MakeConnection(GameObject originNeuron, GameObject newNeuron)
    {
        AudioManager.Instance.PlaySFX("StringConnect");
        RefundBP();
        ResetCancerTimer();

        if (!IsWithinLightRadius(newNeuron))
            return false;

        newNeuron.AddComponent<FieldOfView>();

        line = LineManager.Instance.GetLine();
        newNeuron.GetComponent<NeutralNeurons>().SetState(NeuronState.PlayerCaptured);

        line.startColor = Color.cyan;
        line.endColor = Color.cyan;
        line.sortingOrder = 1;

        line.SetPosition(0, originNeuron.transform.position);
        line.SetPosition(1, newNeuron.transform.position);

        newNeuron.GetComponent<NeutralNeurons>().SetState(NeuronState.PlayerCaptured);
        currentNeuron = newNeuron;
        neuralConnections.Add(newNeuron.GetComponent<NeutralNeurons>(), line);

        gameObject.GetComponent<UserLineRenderer>().SetCurrentNeuron(newNeuron);

        return true;
    }

    /// <summary>
    /// Needs brainPower.value of at least bpCaptureCost; otherwise it shows the low-BP text for 3
    /// seconds and returns false without changing state or spending anything.
    /// </summary>
    public bool TryConnection(GameObject originNeuron, GameObject newNeuron)
    {
        ResetCancerTimer();

        if(brainPower.value < bpCaptureCost)
        {
            StartCoroutine(ShowLowBP());
            return false;
        }

        DecreaseBP(bpCaptureCost);

        state = GamePlayState.Capturing;
        
        line = LineManager.Instance.GetLine();
        line.sortingOrder = 1;
        line.startColor = Color.cyan;
        line.endColor = Color.cyan;

        line.SetPosition(0, originNeuron.transform.position);
        line.SetPosition(1, newNeuron.transform.position);
        
        // Capture time is distance / 3, clamped to 1 to 5 seconds: a distance of 6 gives 2
        // seconds, 1.5 rises to 1, and 30 falls to 5.
        float duration = Mathf.Clamp(Vector3.Distance(originNeuron.transform.position, newNeuron.transform.position) / 3, 1f, 5f);

        // Stored for RunTimer, which uses them once the countdown reaches zero.
        pointNeuron = originNeuron;
        tryNeuron = newNeuron;
       
        SetTimer(duration);

        return true;
    }

    bool IsWithinLightRadius(GameObject target)
    {
        return LightManager.Instance.IsInsideFOV(target);
    }

    IEnumerator ShowLowBP()
    {
        lowBPText.SetActive(true);
        yield return new WaitForSeconds(3f);
        lowBPText.SetActive(false);
    }

    IEnumerator ShowFailedText()
    {
        failedText.SetActive(true);
        yield return new WaitForSeconds(5f);
        failedText.SetActive(false);
    }

    IEnumerator ShowCancerText()
    {
        cancerText.SetActive(true);
        yield return new WaitForSeconds(5f);
        cancerText.SetActive(false);
    }

    public void SetCurrentNeuron(GameObject neuron)
    {
        currentNeuron = neuron;
        CountAvailableNeurons();
    }  

    public void SetTimer(float seconds)
    {
        captureTimerObject.SetActive(true);
        timer.maxValue = seconds;
        timer.value = seconds;

        runTimer = true;
    }

    /// <summary>
    /// Two rolls decide the outcome. The first roll is above 0.2 about 80% of the time, which calls
    /// MakeConnection. Otherwise a second roll above 0.5 (about 10% overall) tries a memory event,
    /// but only with at least 3 claimed neurons and the target in light. If either condition fails
    /// it returns with no rejection; if AttemptEventMemory returns false it falls through to
    /// ProhibitConnection. The remaining 10% goes straight to rejection.
    /// </summary>
    private void RunTimer()
    {
        if (!runTimer)
            return;

        timer.value -= Time.deltaTime;

        if (timer.value <= 0)
        {
            runTimer = false;
            captureTimerObject.SetActive(false);
            // The provisional line is removed before the roll; MakeConnection takes a fresh line
            // from LineManager.
            Destroy(line.gameObject);

            state = GamePlayState.Play;
            float rand = Random.value;
            
            Debug.Log("Chance: " + rand * 100 + "%");

            if (rand > 0.2f)
            {
                if(!MakeConnection(pointNeuron, tryNeuron))
                {
                    StartCoroutine(ShowFailedText());
                }

                return;
            }

            rand = Random.value;  
            
            if (rand > 0.5f )
            {
                // claimedNeurons holds the last value counted by CountAvailableNeurons, which runs
                // on every neuron state change.
                if (claimedNeurons < 3) return;
                       
                if (!IsWithinLightRadius(tryNeuron)) return;

                if (EventMemoryManager.Instance.AttemptEventMemory())
                    return;
            }

            ProhibitConnection();
        }
    }

    /// <summary>
    /// When the clock runs out in Play, every neuron that is still Neutral becomes CancerCaptured.
    /// Neurons the player or a bad memory has already claimed are left alone.
    /// </summary>
    private void CancerTimer()
    {
        Debug.Log(timeTillCancer);

        if (state != GamePlayState.Play)
            return;

        if (timeTillCancer <= 0 && isAlive)
        {
            AudioManager.Instance.PlaySFX("CancerSpreading");
            StartCoroutine(ShowCancerText());

            NeutralNeurons[] neurons = FindObjectsOfType<NeutralNeurons>();
            foreach (var n in neurons)
            {
                Debug.Log("Neurons: " + n);
                if (n.state == NeuronState.Neutral)
                {
                    n.SetState(NeuronState.CancerCaptured);
                }
            }

            isAlive = false;
            return;
        }

        if (timeTillCancer > 0)
            timeTillCancer -= Time.deltaTime;
    }

    public void ResetCancerTimer()
    {
        Debug.Log("Cancer Timer Reset");
        timeTillCancer = 300 * 0.06f;
    }

    private void DecreaseBP(int value)
    {
        brainPower.value -= value;
        brainPowerValue = Mathf.RoundToInt(brainPower.value);
    }

    private void IncreaseBP(int value)
    {
        brainPower.value += value;
        brainPowerValue = Mathf.RoundToInt(brainPower.value);
    }

    /// <summary>
    /// Adds back 80% of bpCaptureCost as a float; brainPowerValue keeps the rounded result.
    /// </summary>
    private void RefundBP()
    {
        brainPower.value += bpCaptureCost * 0.8f;
        brainPowerValue = Mathf.RoundToInt(brainPower.value);
    }

    /// <summary>
    /// Adds one point every second of frame time; the first check snaps the slider back to
    /// brainPowerMaxValue if it is above the cap.
    /// </summary>
    private void RegenBP()
    {
        if (brainPower.value > brainPowerMaxValue)
        {
            brainPower.value = brainPowerMaxValue;
            return;
        }

        if (secondsToRegen > 0)
            secondsToRegen -= Time.deltaTime;

        if (secondsToRegen <= 0)
        {
            brainPower.value += 1f;
            brainPowerValue = Mathf.RoundToInt(brainPower.value);

            secondsToRegen = 1f;
        }
    }

    [SerializeField] int bpCaptureCost;
    private bool isHelpHidden = false;

    /// <summary>
    /// Besides returning the count, it refills the tallies that HideHelpObject, RunTimer and
    /// EndGame read. With 20 neurons, 5 claimed, 2 bad and 3 cancerous or dead, it returns 10.
    /// </summary>
    public int CountAvailableNeurons()
    {
        NeutralNeurons[] neurons = FindObjectsOfType<NeutralNeurons>();
        
        totalNeurons = 0;
        badNeurons = 0;
        claimedNeurons = 0;
        cancerNeurons = 0;

        foreach (var neuron in neurons)
        {
            totalNeurons++;

            if (neuron.state == NeuronState.PlayerCaptured)
                claimedNeurons++;

            if (neuron.state == NeuronState.BadMemoryCaptured)
                badNeurons++;

            if (neuron.state == NeuronState.CancerCaptured || neuron.state == NeuronState.Dead)
                cancerNeurons++;
        }

        Debug.Log("total left: " + (totalNeurons - (badNeurons + claimedNeurons + cancerNeurons)));

        return totalNeurons - (badNeurons + claimedNeurons + cancerNeurons);
    }

    /// <summary>
    /// Guarded so the end panels open once, even when several SendEnd coroutines finish.
    /// </summary>
    public void EndGame()
    {
        if(!gameEnded)
        {
            endPanels.InitEnd(claimedNeurons, badNeurons, memoriesCollected);
            gameEnded = true;
        }
    }

    /// <summary>
    /// Hides the hint once the tallies show the first claimed neuron, and never shows it again.
    /// </summary>
    private void HideHelpObject()
    {
        if (claimedNeurons >= 1 && !isHelpHidden)
        {
            helpObject.SetActive(false);
            isHelpHidden = true;
        }
    }

    public void AddMemory()
    {
        memoriesCollected++;
    }

    public void SetState(GamePlayState _state)
    {
        state = _state;
    }
}
