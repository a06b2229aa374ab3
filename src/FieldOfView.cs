/*
 * Gives an object a 2D light, taking one from LightManager if none is assigned, and registers
 * itself with LightManager. The light's outer radius fades to 3 over fadeTime seconds. CheckFOV
 * tests whether a neuron on the "neuron" layer lies within viewRadius. That radius is refreshed
 * only when a fade ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering.Universal;

public class FieldOfView : MonoBehaviour
{
    /// <summary>
    /// Keeps its inspector value until the first fade finishes, so early CheckFOV calls use it.
    /// </summary>
    [SerializeField] float viewRadius;
    [SerializeField] float radiusOffset = 0.25f;
    [SerializeField] float fadeTime = 2;
    [SerializeField] LayerMask targetMask;

    [SerializeField] Light2D light;
    private void Start()
    {
        if(light == null)
        {
            light = LightManager.Instance.GetLight();
            light.transform.SetParent(transform, false);
        }

        targetMask = LayerMask.GetMask("neuron");
        LightManager.Instance.AddFOV(this);
        StartCoroutine(UpdateLight(3));
    }

    IEnumerator UpdateLight(float targetValue)
    {
        var originValue = light.pointLightOuterRadius;

        // t advances by the frame time divided by fadeTime. With fadeTime 2 at 60 fps, that is
        // about 120 steps. The loop exits before t reaches 1, so the radius can stop just short of
        // the target.
        for (float t = 0; t < 1; t += Time.deltaTime / fadeTime)
        {
            light.pointLightOuterRadius = Mathf.Lerp(originValue, targetValue, t);
            yield return new WaitForEndOfFrame();
        }

        // Taken from the radius actually reached. For example, 3 + 0.25 gives 3.25.
        viewRadius = light.pointLightOuterRadius + radiusOffset;
    }

    public bool CheckFOV(GameObject newNeuron)
    {
        Collider2D[] hitColliders = Physics2D.OverlapCircleAll(transform.position, viewRadius, targetMask);

        // With one hit or none it returns false, even when that single hit is newNeuron.
        if (hitColliders.Length <= 1) return false;

        foreach (var item in hitColliders)
        {
            if(item.gameObject == newNeuron) return true;
        }

        return false;
    }

    [SerializeField] float _testValue;
    [ContextMenu("Test")]
    public void UpdateLightFOV()
    {
        StartCoroutine(UpdateLight(_testValue));
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(transform.position, viewRadius);
    }
}
