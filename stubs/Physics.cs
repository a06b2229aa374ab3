// A stand-in for Unity's API, written from the game's calls: 2D circle queries and 3D contacts of a
// baked mesh against boxes. Not the engine's physics.
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        internal virtual float reach => 0;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override float reach => radius;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
    }

    public static class Physics2D
    {
        static IEnumerable<Collider2D> Active(int layerMask) =>
            Host.Live<Collider2D>().Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0);

        static float Distance(Collider2D c, Vector2 point) => Vector3.Distance(new Vector2(c.transform.position.x, c.transform.position.y), point);

        /// <summary>
        /// Only the transform's x and y count here, with no offset, scale or rotation, and a
        /// collider that is not a circle counts only at its centre; Unity tests the collider's real
        /// shape.
        /// </summary>
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = -1) =>
            Active(layerMask).Where(c => Distance(c, point) <= radius + c.reach).ToArray();

        /// <summary>With a zero direction, as the game calls it: the collider holding the point, the nearest centre first.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) => new RaycastHit2D
        {
            collider = Active(-1).Where(c => Distance(c, origin) <= c.reach).OrderBy(c => Distance(c, origin)).FirstOrDefault()
        };
    }

    public class Collider : Behaviour { }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1, 1, 1);

        internal bool Holds(Vector3 point)
        {
            var offset = point - (transform.position + center);
            return System.Math.Abs(offset.x) <= size.x / 2 && System.Math.Abs(offset.y) <= size.y / 2 && System.Math.Abs(offset.z) <= size.z / 2;
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
    }

    public class Collision
    {
        public GameObject gameObject { get; }
        internal Collision(GameObject other) => gameObject = other;
    }

    public enum MeshTopology { Triangles }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        int[] indices = new int[0];
        public int[] GetIndices(int submesh) => indices.ToArray();
        public void SetIndices(int[] indices, MeshTopology topology, int submesh) => this.indices = indices.ToArray();
    }
}
