// Plain stand-in of the Unity engine, not Unity itself: meshes, colliders, rigidbodies and the
// physics queries that the game's scripts make, over the colliders of the objects in play.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Mesh : Object
    {
        public Vector3[] vertices;
        public int[] triangles;
        public Vector3[] normals;
        public Vector2[] uv;
        public Color[] colors;
        internal Vector3 boundsMin;
        internal Vector3 boundsMax;

        public void RecalculateBounds()
        {
            boundsMin = boundsMax = vertices[0];
            foreach (Vector3 p in vertices)
            {
                boundsMin = Vector3.Min(boundsMin, p);
                boundsMax = Vector3.Max(boundsMax, p);
            }
        }

        // Each vertex gets the normalized sum of the face normals of the triangles that use it.
        public void RecalculateNormals()
        {
            normals = new Vector3[vertices.Length];
            for (int i = 0; i < triangles.Length; i += 3)
            {
                Vector3 a = vertices[triangles[i]];
                Vector3 face = Vector3.Cross(vertices[triangles[i + 1]] - a, vertices[triangles[i + 2]] - a).normalized;
                for (int k = i; k < i + 3; k++)
                {
                    normals[triangles[k]] += face;
                }
            }
            for (int i = 0; i < normals.Length; i++)
            {
                normals[i] = normals[i].normalized;
            }
        }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class MeshRenderer : Component
    {
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
    }

    public abstract class Collider : Component
    {
        public bool isTrigger;

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody body = t.GetComponent<Rigidbody>();
                    if (body != null)
                    {
                        return body;
                    }
                }
                return null;
            }
        }

        // The collider's box in its own space; false when it has no shape.
        internal abstract bool LocalBox(out Vector3 min, out Vector3 max);

        // How far along a ray in the collider's own space it is hit; infinity when it is missed.
        internal virtual float LocalCast(Vector3 origin, Vector3 direction)
        {
            return LocalBox(out Vector3 min, out Vector3 max) ? Physics.RayBox(origin, direction, min, max) : float.PositiveInfinity;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        public Vector3 center;

        internal override bool LocalBox(out Vector3 min, out Vector3 max)
        {
            min = center - size * .5f;
            max = center + size * .5f;
            return true;
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;

        internal override bool LocalBox(out Vector3 min, out Vector3 max)
        {
            min = sharedMesh?.boundsMin ?? Vector3.zero;
            max = sharedMesh?.boundsMax ?? Vector3.zero;
            return sharedMesh != null;
        }

        // Ray against each triangle, from either side.
        internal override float LocalCast(Vector3 origin, Vector3 direction)
        {
            float nearest = float.PositiveInfinity;
            if (float.IsInfinity(base.LocalCast(origin, direction)))
            {
                return nearest;
            }
            Vector3[] v = sharedMesh.vertices;
            int[] t = sharedMesh.triangles;
            for (int i = 0; i < t.Length; i += 3)
            {
                Vector3 a = v[t[i]];
                Vector3 edge1 = v[t[i + 1]] - a;
                Vector3 edge2 = v[t[i + 2]] - a;
                Vector3 p = Vector3.Cross(direction, edge2);
                float det = Vector3.Dot(edge1, p);
                if (det == 0f)
                {
                    continue;
                }
                Vector3 s = origin - a;
                Vector3 q = Vector3.Cross(s, edge1);
                float u = Vector3.Dot(s, p) / det;
                float w = Vector3.Dot(direction, q) / det;
                float distance = Vector3.Dot(edge2, q) / det;
                // Back faces are hit too, whereas Unity by default, with
                // Physics.queriesHitBackfaces false, does not hit a mesh collider's back faces.
                if (u >= 0f && w >= 0f && u + w <= 1f && distance >= 0f && distance < nearest)
                {
                    nearest = distance;
                }
            }
            return nearest;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
    }

    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
        {
            // Every layer is searched here, layer 2 included, whereas Unity's overload without a
            // mask uses Physics.DefaultRaycastLayers, which leaves out the Ignore Raycast layer.
            return Raycast(origin, direction, out hitInfo, float.MaxValue, ~0);
        }

        // The first hit along the ray within maxDistance.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            direction = direction.normalized;
            float nearest = float.PositiveInfinity;
            foreach (Collider collider in Colliders(layerMask))
            {
                Transform t = collider.transform;
                Vector3 localOrigin = t.InverseTransformPoint(origin);
                // A local ray keeps the world's distances along it, as the transform is affine.
                nearest = Math.Min(nearest, collider.LocalCast(localOrigin, t.InverseTransformPoint(origin + direction) - localOrigin));
            }
            // On a miss the point lies at infinity here, whereas Unity leaves hitInfo as a default
            // RaycastHit when nothing is hit.
            hitInfo = new RaycastHit { point = origin + direction * nearest };
            return nearest <= maxDistance;
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask)
        {
            return OverlapSphereNonAlloc(position, radius, new Collider[1], layerMask) > 0;
        }

        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask)
        {
            int found = 0;
            foreach (Collider collider in Colliders(layerMask))
            {
                // Each collider is tested as its local box, so a mesh collider counts by its
                // bounds, whereas Unity tests the mesh's own shape.
                if (found < results.Length && collider.LocalBox(out Vector3 min, out Vector3 max))
                {
                    // The collider's nearest point to the centre, found in its own space.
                    Vector3 p = collider.transform.InverseTransformPoint(position);
                    Vector3 closest = new Vector3(Math.Clamp(p.x, min.x, max.x), Math.Clamp(p.y, min.y, max.y), Math.Clamp(p.z, min.z, max.z));
                    if ((collider.transform.TransformPoint(closest) - position).magnitude <= radius)
                    {
                        results[found++] = collider;
                    }
                }
            }
            return found;
        }

        internal static IEnumerable<Collider> Colliders(int layerMask)
        {
            foreach (GameObject gameObject in Host.objects)
            {
                if ((1 << gameObject.layer & layerMask) != 0 && gameObject.live)
                {
                    foreach (Component component in gameObject.components)
                    {
                        if (component is Collider collider)
                        {
                            yield return collider;
                        }
                    }
                }
            }
        }

        // The world-aligned box round the collider's eight transformed corners.
        internal static bool WorldBox(Collider collider, out Vector3 min, out Vector3 max)
        {
            bool shaped = collider.LocalBox(out Vector3 a, out Vector3 b);
            min = max = collider.transform.TransformPoint(a);
            for (int i = 1; i < 8; i++)
            {
                Vector3 p = collider.transform.TransformPoint(new Vector3((i & 1) == 0 ? a.x : b.x, (i & 2) == 0 ? a.y : b.y, (i & 4) == 0 ? a.z : b.z));
                min = Vector3.Min(min, p);
                max = Vector3.Max(max, p);
            }
            return shaped;
        }

        internal static float RayBox(Vector3 origin, Vector3 direction, Vector3 min, Vector3 max)
        {
            // Because near starts at 0, a ray that starts inside the box hits it at distance 0,
            // whereas Unity's raycasts do not detect a collider that holds the ray's origin.
            float near = 0f;
            float far = float.PositiveInfinity;
            for (int axis = 0; axis < 3; axis++)
            {
                float o = Axis(origin, axis);
                float d = Axis(direction, axis);
                float low = Axis(min, axis);
                float high = Axis(max, axis);
                if (d == 0f)
                {
                    if (o < low || o > high)
                    {
                        return float.PositiveInfinity;
                    }
                    continue;
                }
                float t1 = (low - o) / d;
                float t2 = (high - o) / d;
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            return near <= far ? near : float.PositiveInfinity;
        }

        static float Axis(Vector3 v, int axis) => axis == 0 ? v.x : axis == 1 ? v.y : v.z;
    }
}
