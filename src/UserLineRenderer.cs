/*
 * Lets the player drag a cyan preview line from the current neuron and release it on another
 * neuron to ask PlayerNeuron.TryConnection for a link. It uses this object's LineRenderer and
 * works only in the Play state. A release over nothing, this object, a non-neuron, a non-Neutral
 * neuron or a drag not started on the current neuron collapses the line and clears the grab.
 */
using UnityEngine;

public class UserLineRenderer : MonoBehaviour
{
    /// <summary>
    /// Starts as this object. SetCurrentNeuron moves the place a drag must begin.
    /// </summary>
    GameObject currentNeuron;

    Vector3 mousePos;
    Vector3 initialPos;
    bool isGrabbing;

    LineRenderer line;

    // Start is called before the first frame update
    void Start()
    {
        currentNeuron = gameObject;
        line = GetComponent<LineRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        if (PlayerNeuron.Instance.state != GamePlayState.Play) return;

        mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

        if (Input.GetMouseButtonDown(0))
        {
            // The whip sound plays on every press during Play, even when no grab begins.
            AudioManager.Instance.PlaySFX("StringWhip");

            RaycastHit2D rayHit = Physics2D.Raycast(mousePos, Vector2.zero);
            // Returning here ends the whole Update for this frame.
            if (rayHit.collider == null) return;

            if (rayHit.collider.gameObject == currentNeuron)
            {
                line.sortingOrder = 3;
                initialPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                isGrabbing = true;
            }
        }

        if (Input.GetMouseButton(0))
        {
            if (!isGrabbing) return;

            line.startColor = Color.cyan;
            line.endColor = Color.cyan;
            line.SetPosition(0, currentNeuron.transform.position);
            // The z is forced to 0 because ScreenToWorldPoint on a raw mouse position keeps the
            // camera's depth.
            line.SetPosition(1, new Vector3(mousePos.x, mousePos.y, 0)); //Gets mouse position whilst holding down the left button
            line.sortingOrder = 3;
        }

        if(Input.GetMouseButtonUp(0))
        {          
            // These release checks run even without a grab. Each rejection collapses both points
            // onto the origin.
            RaycastHit2D rayHit = Physics2D.Raycast(mousePos, Vector2.zero);
            if (rayHit.collider == null) //Clicked nothing
            {
                line.SetPosition(0, Vector3.zero);
                line.SetPosition(1, Vector3.zero);
                isGrabbing = false;
                return;
            }
            // Compares positions, not objects, and uses this object rather than currentNeuron. So
            // any collider placed exactly at this object's position counts as itself.
            if(rayHit.collider.transform.position == gameObject.transform.position) // Clicked Itself
            {
                line.SetPosition(0, Vector3.zero);
                line.SetPosition(1, Vector3.zero);
                isGrabbing = false;
                return;
            }
            if (rayHit.collider.GetComponent<NeutralNeurons>() == null) // Clicked something that's not a neuron
            {
                line.SetPosition(0, Vector3.zero);
                line.SetPosition(1, Vector3.zero);
                isGrabbing = false;
                return;
            }
            // Only Neutral neurons can be targets. Captured ones reject the release.
            if (rayHit.collider.GetComponent<NeutralNeurons>().state != NeuronState.Neutral) //Clicked an enemy neuron
            {
                line.SetPosition(0, Vector3.zero);
                line.SetPosition(1, Vector3.zero);
                isGrabbing = false;
                return;
            }
            

            // Checks over
            line.SetPosition(0, Vector3.zero);
            line.SetPosition(1, Vector3.zero);
            
            // A release over a valid Neutral neuron connects only if the press began on
            // currentNeuron.
            if(isGrabbing)
            {
                // The connect sound plays before TryConnection reports whether the link was made.
                AudioManager.Instance.PlaySFX("StringConnect");
                if(!PlayerNeuron.Instance.TryConnection(currentNeuron, rayHit.collider.gameObject)) 
                {
                    isGrabbing = false;
                    return;
                }                    
            }

            isGrabbing = false;                        
        }
    }

    public void SetCurrentNeuron(GameObject neuron) { currentNeuron = neuron; }
}
