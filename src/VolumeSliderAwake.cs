/*
 * Binds a UI Slider to the audio player AudioManager returns for isBgm, starting the slider at
 * that player's current volume.
 */
using UnityEngine;
using UnityEngine.UI;

public class VolumeSliderAwake : MonoBehaviour
{
    [SerializeField] private AudioSource audioSource;
    [SerializeField] private bool isBgm;

    private Slider slider;

    // Start is called before the first frame update
    void Start()
    {
        // Replaces the serialized audioSource, so the Inspector value is used only before Start.
        audioSource = AudioManager.Instance.GetPlayer(isBgm);
        slider = GetComponent<Slider>();

        slider.value = audioSource.volume;
    }

    public void AdjustVolume(float newVolume)
    {
        audioSource.volume = newVolume;
    }
}
