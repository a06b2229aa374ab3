/*
 * Grows a yellow chain of links through neutral neurons, one step every 4 to 8 seconds. Each step
 * searches a circle for the nearest eligible NeutralNeurons, takes a line from LineManager's pool
 * to draw the link, and marks the neuron BadMemoryCaptured. That neuron becomes the new end of the
 * chain. While the player's state is not Play, steps are skipped but still rescheduled, so the
 * chain waits instead of stopping.
 */
using System.Collections.Generic;
using UnityEngine;

public class BadMemory : MonoBehaviour
{
    [SerializeField] Collider2D[] hitColliders;
    [SerializeField] float checkRadius = 10f;
    /// <summary>
    /// Nodes the chain has already left. They are never picked again, so the chain cannot step
    /// back.
    /// </summary>
    [SerializeField] List<GameObject> passedObjects = new List<GameObject>();

    [SerializeField] GameObject currentObject;
    [SerializeField] GameObject objectHolder;

    LineRenderer line;

    // Start is called before the first frame update
    void Start()
    {
        currentObject = gameObject;

        DrawLine();
    }

    // Update is called once per frame
    void Update()
    {
    }

    void DrawLine()
    {
        if(PlayerNeuron.Instance.state != GamePlayState.Play){
            Invoke("DrawLine", Random.Range(4f, 8f));
            return;
        }

        // The circle is centred on this component's own object, but the candidate distances below
        // are measured from currentObject, the chain end.
        hitColliders = Physics2D.OverlapCircleAll(new Vector2(transform.position.x, transform.position.y), checkRadius);

        float closestDistance = 0f;
        int i = 0;
        foreach (var hitCollider in hitColliders)
        {
            if (hitCollider.gameObject.GetComponent<PlayerNeuron>() != null) {
                continue;
            }
            else if (passedObjects.Contains(hitCollider.gameObject)) {
                continue;
            }
            else if (hitCollider.gameObject == currentObject) { 
                continue; 
            }
            else if (hitCollider.gameObject.GetComponent<NeutralNeurons>() == null) {
                continue;
            }
            else if (hitCollider.gameObject.GetComponent<NeutralNeurons>().state != NeuronState.Neutral) {
                continue;
            }

            // The first candidate seeds the minimum, and later ones replace it only when strictly
            // closer. For example, with candidates at distances 5 then 3, the 3 wins. With two at
            // 4, the first one seen stays.
            if (i == 0)
            {
                objectHolder = hitCollider.gameObject;

                closestDistance = Vector3.Distance(currentObject.transform.position, hitCollider.gameObject.transform.position);

                i++;
            }
            else
            {
                if (Vector3.Distance(currentObject.transform.position, hitCollider.gameObject.transform.position) < closestDistance)
                {
                    objectHolder = hitCollider.gameObject;

                    closestDistance = Vector3.Distance(currentObject.transform.position, hitCollider.gameObject.transform.position);
                }
            }
        }

        if(objectHolder != null && objectHolder != currentObject)
        {
            AudioManager.Instance.PlaySFX("EnemyPlotted");

            line = LineManager.Instance.GetLine();
            line.sortingOrder = 1;
            line.SetPosition(0, currentObject.transform.position);
            line.SetPosition(1, objectHolder.transform.position);
            line.startColor = Color.yellow;
            line.endColor = Color.yellow;


            passedObjects.Add(currentObject);
            currentObject = objectHolder;
            // Changing the state also removes this neuron from UserLineRenderer's valid targets,
            // which accept Neutral only.
            currentObject.GetComponent<NeutralNeurons>().SetState(NeuronState.BadMemoryCaptured);
        }

        // Rescheduling by method name keeps the loop going after every step, whether or not a link
        // was drawn.
        Invoke("DrawLine", Random.Range(4f, 8f));
    }

    private void OnDrawGizmos()
    {
        if (currentObject == null)
        {
            return;
        }

        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(currentObject.transform.position, checkRadius);
    }
}
