/*
 * Keeps one GameManager alive across scene loads. The first instance to wake claims the static
 * slot and survives loads, later copies destroy themselves, and the slot is cleared only when its
 * owner is destroyed.
 */
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public static GameManager _instance;
    public static GameManager Instance
    {
        get
        {
            // Logs an error but still returns null before any instance has woken, so callers must
            // handle null.
            if (_instance is null)
            {
                Debug.LogError("Game Manger Null Error");
            }

            return _instance;
        }
    }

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
}
