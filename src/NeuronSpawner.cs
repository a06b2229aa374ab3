/*
 * On Awake, spawns one neuron prefab at each direct child transform, offset by up to one unit in x
 * and y.
 */
using UnityEngine;

public class NeuronSpawner : MonoBehaviour
{
    [SerializeField] GameObject neuron;
    private void Awake()
    {
        foreach (Transform point in transform)
        {
            Instantiate(neuron, new Vector3(point.position.x + Random.Range(-1f, 1f), point.position.y + Random.Range(-1f, 1f), point.position.z), Quaternion.identity);
        }
    }
}
