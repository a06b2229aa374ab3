/*
 * Drives one neuron's state and its animator flags. Most states switch visuals at once, but cancer
 * runs as a delayed chain of Invoke calls that ends in death. After every state change it asks
 * PlayerNeuron how many neutral neurons remain and schedules the end of the game when none do.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NeutralNeurons : MonoBehaviour
{
    [field: SerializeField]
    public NeuronState state { get; private set; }

    Animator animator;

    public void Start()
    {
        animator = GetComponent<Animator>();

        // Start forces the Neutral state whatever value was serialized in the inspector.
        state = NeuronState.Neutral;

        animator.SetBool("isBlue", false);
        animator.SetBool("isCancer", false);
        animator.SetBool("isBad", false);
        animator.SetBool("isNeutral", true);
    }

    /// <summary>
    /// Each visual case sets one colour flag true and clears the others. CancerCaptured changes no
    /// flags yet; it schedules StartCancer after 5 to 12 seconds, which schedules DieCancer 3 to 6
    /// seconds later, so an infected neuron dies 8 to 18 seconds after capture.
    /// </summary>
    public void SetState(NeuronState _state)
    {
        state = _state;

        switch (state)
        {
            case NeuronState.Neutral:
                animator.SetBool("isBlue", false);
                animator.SetBool("isCancer", false);
                animator.SetBool("isBad", false);
                animator.SetBool("isNeutral", true);
                break;

            case NeuronState.PlayerCaptured:
                animator.SetBool("isBlue", true);
                animator.SetBool("isCancer", false);
                animator.SetBool("isBad", false);
                animator.SetBool("isNeutral", false);
                break;

            case NeuronState.BadMemoryCaptured:
                animator.SetBool("isBlue", false);
                animator.SetBool("isCancer", false);
                animator.SetBool("isBad", true);
                animator.SetBool("isNeutral", false);
                break;

            case NeuronState.CancerCaptured:
                Invoke("StartCancer", Random.Range(5f, 12f));
                break;

            case NeuronState.Dead:
                AudioManager.Instance.PlaySFX("CellDead");
                animator.SetBool("isBlue", false);
                animator.SetBool("isCancer", false);
                animator.SetBool("isBad", false);
                animator.SetBool("isNeutral", false);
                // Dead is the only case that sets isDead.
                animator.SetBool("isDead", true);
                break;
        }

        // CountAvailableNeurons returns the number of Neutral neurons. Every call that finds zero
        // starts its own 15-second SendEnd coroutine; EndGame's gameEnded flag makes only the
        // first one show the end panels.
        if (PlayerNeuron.Instance.CountAvailableNeurons() == 0)
        {
            StartCoroutine(SendEnd());
        }
    }

    IEnumerator SendEnd()
    {
        yield return new WaitForSeconds(15f);
        PlayerNeuron.Instance.EndGame();
    }

    void StartCancer()
    {
        AudioManager.Instance.PlaySFX("CellInfected");
        animator.SetBool("isBlue", false);
        animator.SetBool("isCancer", true);
        animator.SetBool("isBad", false);
        animator.SetBool("isNeutral", false);

        Invoke("DieCancer", Random.Range(3f, 6f));
    }

    void DieCancer()
    {
        SetState(NeuronState.Dead);
    }
}
