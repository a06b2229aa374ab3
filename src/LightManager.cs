/*
 * Gives other objects one scene-local point for lighting: it hands out new Light2D copies of a
 * prefab, collects FieldOfView objects to test whether a GameObject is seen, and switches the
 * global light between bright and dim.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering.Universal;

public class LightManager : MonoBehaviour
{
    public static LightManager Instance;

    [SerializeField] private Light2D lightsPrefab;
    [SerializeField] private Light2D globalLight;

    [SerializeField] private List<FieldOfView> fovLists = new List<FieldOfView>();
    private void Awake()
    {
        // With no duplicate check, the manager that wakes last takes over Instance.
        Instance = this;
    }

    private void OnDestroy()
    {
        Instance = null;
    }

    public Light2D GetLight()
    {
        return Instantiate(lightsPrefab);
    }

    public void AddFOV(FieldOfView fov)
    {
        fovLists.Add(fov);
    }

    public bool IsInsideFOV(GameObject newNeuron)
    {
        foreach (FieldOfView item in fovLists)
        {
            // Stops at the first FieldOfView that reports the object; an empty list gives false.
            if (item.CheckFOV(newNeuron))
                return true;
        }

        return false;
    }

    public void InsideEventMemory(bool inside)
    {
        if (inside)
            globalLight.intensity = 1f;
        else
            globalLight.intensity = 0.2f;
    }
}
