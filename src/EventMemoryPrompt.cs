using UnityEngine;
using UnityEngine.UI;

public class EventMemoryPrompt : MonoBehaviour
{
    [SerializeField] Button btn;
    /// <summary>
    /// Listeners are added on enable and removed on disable, so re-enabling never registers them
    /// twice.
    /// </summary>
    private void OnEnable()
    {
        // StartEventMemory is added first, so it runs before the prompt is destroyed.
        btn.onClick.AddListener(StartEventMemory);
        btn.onClick.AddListener(SelfDestroy);
    }

    private void OnDisable()
    {
        btn.onClick.RemoveListener(StartEventMemory);
        btn.onClick.RemoveListener(SelfDestroy);
    }

    private void StartEventMemory()
    {
        EventMemoryManager.Instance.StartEventMemory();
    }

    private void SelfDestroy()
    {
        Destroy(gameObject);
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
