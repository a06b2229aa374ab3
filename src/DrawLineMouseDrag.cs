/*
 * Lets the player trace a line with the mouse inside an event-memory maze, starting on a collider
 * named "Start" and ending on one named "End". While the drag adds points, FixedUpdate rebakes the
 * line into this object's MeshCollider. A 3D collision with that mesh fails the memory once.
 * Releasing over "End" completes it. Both outcomes clear the line and report to
 * EventMemoryManager, which also enables and disables this object.
 */
using UnityEngine;

public class DrawLineMouseDrag : MonoBehaviour
{
    public LineRenderer Line;
    public float lineWidth = 0.04f;
    public float minimumVertexDistance = 0.1f;
    /// <summary>
    /// Depth given to every line point, overriding the depth from the screen-to-world conversion.
    /// </summary>
    [SerializeField] float zOffset = 10f;

    private bool isLineStarted;
    private MeshCollider meshCollider;
    /// <summary>
    /// True while the drag has added points. It makes FixedUpdate rebake the collider every physics
    /// step, and release clears it.
    /// </summary>
    private bool canGenerateCollider;
    /// <summary>
    /// Limits failure to one report per enable. OnEnable resets it because EventMemoryManager
    /// reactivates this object for each memory.
    /// </summary>
    private bool collided;

    // Start is called before the first frame update
    void Start()
    {
        Line.startColor = Color.red;
        Line.endColor = Color.red;
        Line.startWidth = lineWidth;
        Line.endWidth = lineWidth;

        isLineStarted = false;
        Line.positionCount = 0;

        meshCollider = GetComponent<MeshCollider>();

        if (meshCollider == null)
        {
            meshCollider = gameObject.AddComponent<MeshCollider>();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            Line.positionCount = 0;

            var mousePos = GetWorldCoordinate(Input.mousePosition);
            mousePos.z = zOffset;

            // A raycast with zero direction returns the 2D collider under the point, so it works
            // as a point pick.
            var raycast2d = Physics2D.Raycast(mousePos, Vector2.zero);
            if (raycast2d.collider == null) return;

            if (raycast2d.collider.gameObject.name == "Start")
            {
                Line.positionCount = 2;
                Line.SetPosition(0, mousePos);       // index 0 is left
                Line.SetPosition(1, mousePos);       // index 1 is right

                isLineStarted = true;
            }
        }

        if (Input.GetMouseButton(0) && isLineStarted)
        {
            var mousePos = GetWorldCoordinate(Input.mousePosition);
            mousePos.z = zOffset;

            // Points are added only after the mouse moves past minimumVertexDistance. With 0.1, a
            // 0.05 move adds nothing and a 0.15 move adds one vertex.
            if (Vector3.Distance(mousePos, Line.GetPosition(Line.positionCount - 1)) > minimumVertexDistance)
            {
                UpdateLine();
                canGenerateCollider = true;
            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            isLineStarted = false;
            canGenerateCollider = false;
            var mousePos = GetWorldCoordinate(Input.mousePosition);
            mousePos.z = zOffset;

            var raycast2d = Physics2D.Raycast(mousePos, Vector2.zero);
            // Releasing over empty space erases the line. Releasing over any collider other than
            // "End" leaves it drawn.
            if (raycast2d.collider == null)
            {
                Line.positionCount = 0;
                return;
            }

            if (raycast2d.collider.gameObject.name == "End")
            {
                Debug.Log("Reached end");
                Line.positionCount = 0;
                // The collider is rebaked from the cleared line, replacing the traced mesh.
                GenerateMeshCollider();

                EventMemoryManager.Instance.CompletedEventMemory();
            }
        }
    }

    void FixedUpdate()
    {
        if (!canGenerateCollider) return;

        GenerateMeshCollider();
    }

    void UpdateLine()
    {
        Line.positionCount++;

        var mousePos = GetWorldCoordinate(Input.mousePosition);
        mousePos.z = zOffset;
        Line.SetPosition(Line.positionCount - 1, mousePos);
    }

    Vector3 GetWorldCoordinate(Vector3 mousePosition)
    {
        // Converts at a fixed distance of 1 unit in front of the camera. The z is then replaced by
        // zOffset.
        var mouseVector = new Vector3(mousePosition.x, mousePosition.y, 1f);
        return Camera.main.ScreenToWorldPoint(mouseVector);
    }

    public void GenerateMeshCollider()
    {
        Mesh mesh = new Mesh();
        //Create a baked mesh that would fix collision mistakes
        Line.BakeMesh(mesh, true);

        int[] indices = mesh.GetIndices(0);
        // The index array is doubled. The first half copies the baked triangles and the second
        // half repeats the last index. For example, 6 indices a to f become 12, ending in six
        // copies of f, which forms degenerate triangles.
        int[] newIndices = new int[indices.Length * 2];
        int endIndex = indices.Length - 1;

        for (int i = 0; i < indices.Length; i++)
        {
            newIndices[i] = indices[i];
            newIndices[indices.Length + i] = indices[endIndex];
        }

        mesh.SetIndices(newIndices, MeshTopology.Triangles, 0);
        // The previous mesh is released, as one is baked every physics step of a drag.
        if (meshCollider.sharedMesh != null)
            Destroy(meshCollider.sharedMesh);
        meshCollider.sharedMesh = mesh;
    }

    private void OnEnable()
    {
        collided = false;
    }

    private void OnCollisionEnter(Collision collision)
    {
        if(collided) return;

        collided = true;
        // Clearing and rebaking the line replaces the mesh that collided before the failure is
        // reported.
        Line.positionCount = 0;
        GenerateMeshCollider();
        EventMemoryManager.Instance.FailedEventMemory();
        Debug.Log(collision.gameObject.name);
    }
}
