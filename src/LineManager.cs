/*
 * Creates LineRenderer copies of a prefab, records each one, and lets callers show or hide all
 * recorded lines at once.
 */
using System.Collections.Generic;
using UnityEngine;

public class LineManager : MonoBehaviour
{
    public static LineManager Instance;

    [SerializeField] private List<LineRenderer> lineRendererList = new List<LineRenderer>();
    [SerializeField] private LineRenderer linePrefab;
    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        Instance = null;
    }

    public LineRenderer GetLine()
    {
        LineRenderer line = Instantiate(linePrefab);
        // Recording the line here is what lets ActivateLines reach it later.
        lineRendererList.Add(line);
        return line;
    }

    public void ActivateLines(bool active)
    {
        foreach (LineRenderer line in lineRendererList)
        {
            // Skips entries whose objects were destroyed; they stay in the list.
            if (line != null)
                line.gameObject.SetActive(active);
        }
    }
}
