using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Like BadMemory but faster and less filtered. Every 1 to 2 seconds it links to the nearest
/// neuron in range that is not already passed, whatever the game state or neuron state.
/// </summary>
public class CancerCell : MonoBehaviour
{
    [SerializeField] Collider2D[] hitColliders;
    [SerializeField] float checkRadius = 10f;
    [SerializeField] List<GameObject> passedObjects = new List<GameObject>();

    [SerializeField] GameObject currentObject;
    [SerializeField] GameObject objectHolder;

    LineRenderer line;

    // Start is called before the first frame update
    void Start()
    {
        currentObject = gameObject;

        DrawLineCancer();
    }

    // Update is called once per frame
    void Update()
    {
    }

    void DrawLineCancer()
    {
        // Always searches around this object's position, not around currentObject.
        hitColliders = Physics2D.OverlapCircleAll(new Vector2(transform.position.x, transform.position.y), checkRadius);

        float closestDistance = 0f;
        int i = 0;
        foreach (var hitCollider in hitColliders)
        {
            // Passed objects, the current node and colliders without NeutralNeurons (the player
            // neuron, the maze) are excluded. Neurons already captured by others stay candidates.
            if (passedObjects.Contains(hitCollider.gameObject)) {
                continue;
            }
            else if (hitCollider.gameObject == currentObject) {
                continue;
            }
            else if (hitCollider.gameObject.GetComponent<NeutralNeurons>() == null) {
                continue;
            }

            // The first candidate seeds the minimum. Later ones win only when strictly closer.
            if (i == 0)
            {
                objectHolder = hitCollider.gameObject;

                closestDistance = Vector3.Distance(currentObject.transform.position, hitCollider.gameObject.transform.position);

                i++;
                Debug.Log("Assigned Collision Initial");
            }
            else
            {
                if (Vector3.Distance(currentObject.transform.position, hitCollider.gameObject.transform.position) < closestDistance)
                {
                    objectHolder = hitCollider.gameObject;

                    closestDistance = Vector3.Distance(currentObject.transform.position, hitCollider.gameObject.transform.position);
                    Debug.Log($"Assigned Collider with distance: {closestDistance}");
                }
            }
        }

        // Holds the same invariant as BadMemory: with no new candidate, objectHolder equals
        // currentObject and no line is drawn.
        if (objectHolder != null && objectHolder != currentObject)
        {
            line = LineManager.Instance.GetLine();
            line.sortingOrder = 1;
            line.SetPosition(0, currentObject.transform.position);
            line.SetPosition(1, objectHolder.transform.position);
            line.startColor = Color.red;
            line.endColor = Color.red;

            passedObjects.Add(currentObject);
            currentObject = objectHolder;
            currentObject.GetComponent<NeutralNeurons>().SetState(NeuronState.CancerCaptured);
        }

        // Rescheduled on every call, so the spread runs until this object is disabled or
        // destroyed.
        Invoke("DrawLineCancer", Random.Range(1f, 2f));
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
