// Stand-in for the Unity engine (UnityEngine): plain physics: rigidbodies moved by velocity, box colliders for raycasts, layers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public RigidbodyConstraints constraints { get; set; }

        // One step: move by velocity (frozen axes kept), turn by angular velocity.
        internal void Simulate(float dt)
        {
            if (isKinematic || dt <= 0f)
            {
                return;
            }
            // useGravity is never read and nothing collides, so velocity changes only when it is
            // set from outside, unlike Unity, where a non-kinematic body with useGravity gains
            // downward velocity and is stopped by colliders.
            Vector3 move = velocity * dt;
            if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) move.x = 0f;
            if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) move.y = 0f;
            if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) move.z = 0f;
            if (move != Vector3.zero)
            {
                transform.position = transform.position + move;
            }
            Vector3 w = angularVelocity;
            if ((constraints & RigidbodyConstraints.FreezeRotationX) != 0) w.x = 0f;
            if ((constraints & RigidbodyConstraints.FreezeRotationY) != 0) w.y = 0f;
            if ((constraints & RigidbodyConstraints.FreezeRotationZ) != 0) w.z = 0f;
            if (w.sqrMagnitude > 0f)
            {
                transform.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w) * transform.rotation;
            }
        }
    }

    public struct Bounds
    {
        private Vector3 centerValue;
        private Vector3 extentsValue;

        public Bounds(Vector3 center, Vector3 size)
        {
            centerValue = center;
            extentsValue = size * 0.5f;
        }
        public Vector3 min { get { return centerValue - extentsValue; } }
        public Vector3 max { get { return centerValue + extentsValue; } }

        public bool Contains(Vector3 point)
        {
            Vector3 lo = min, hi = max;
            return point.x >= lo.x && point.x <= hi.x && point.y >= lo.y && point.y <= hi.y &&
                   point.z >= lo.z && point.z <= hi.z;
        }

        // Slab test; distance is where the ray enters the box (0 when it starts inside).
        internal bool IntersectRay(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
        {
            Vector3 lo = min, hi = max;
            float tEnter = float.NegativeInfinity;
            float tExit = float.PositiveInfinity;
            normal = Vector3.zero;
            distance = 0f;
            for (int axis = 0; axis < 3; axis++)
            {
                float o = origin[axis], d = direction[axis];
                if (Math.Abs(d) < 1E-12f)
                {
                    if (o < lo[axis] || o > hi[axis])
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (lo[axis] - o) / d;
                float t2 = (hi[axis] - o) / d;
                if (t1 > t2)
                {
                    float tmp = t1;
                    t1 = t2;
                    t2 = tmp;
                }
                if (t1 > tEnter)
                {
                    tEnter = t1;
                    normal = Vector3.zero;
                    normal[axis] = d > 0f ? -1f : 1f;
                }
                tExit = Math.Min(tExit, t2);
                if (tEnter > tExit)
                {
                    return false;
                }
            }
            if (tExit < 0f)
            {
                return false;
            }
            distance = Math.Max(0f, tEnter);
            return true;
        }

        public override string ToString()
        {
            return "Center: " + centerValue + ", Extents: " + extentsValue;
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        public virtual Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;

        // Axis-aligned box: world centre from the transform, extents scaled by the lossy scale.
        public override Bounds bounds
        {
            get
            {
                // Only scale and the centre's position come from the transform and rotation is
                // ignored, so a turned box keeps its unturned extents, unlike Unity, whose bounds
                // grow to enclose the rotated collider.
                Vector3 s = Vector3.Scale(size, transform.lossyScale);
                s = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
                return new Bounds(transform.TransformPoint(center), s);
            }
        }
    }

    public class WheelCollider : Collider
    {
        // Set by the host: whether the wheel touches the ground.
        public bool isGrounded { get; set; }
    }

    public struct Ray
    {
        private Vector3 originValue;
        private Vector3 directionValue;

        public Ray(Vector3 origin, Vector3 direction)
        {
            originValue = origin;
            directionValue = direction.normalized;
        }

        public Vector3 origin { get { return originValue; } set { originValue = value; } }
        public Vector3 direction { get { return directionValue; } set { directionValue = value.normalized; } }

        public override string ToString()
        {
            return "Origin: " + originValue + ", Dir: " + directionValue;
        }
    }

    public struct RaycastHit
    {
        private Collider colliderValue;

        internal RaycastHit(Vector3 point, Vector3 normal, float distance, Collider collider)
        {
            this.point = point;
            this.normal = normal;
            this.distance = distance;
            colliderValue = collider;
        }

        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get { return colliderValue; } }
    }

    public struct LayerMask
    {
        private static readonly string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };
        private static readonly string[] names = new string[32];

        private int mask;

        static LayerMask()
        {
            ResetNames();
        }

        internal static void ResetNames()
        {
            for (int i = 0; i < 32; i++)
            {
                names[i] = i < builtIn.Length ? builtIn[i] : null;
            }
        }

        public static implicit operator int(LayerMask m)
        {
            return m.mask;
        }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask m;
            m.mask = intVal;
            return m;
        }

        // Built-in layers by name; any other name gets the next free user layer (8..31) on first use.
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }
            for (int i = 0; i < 32; i++)
            {
                if (names[i] == layerName)
                {
                    return i;
                }
            }
            // Unity instead returns -1 for a name that no layer has in the project settings; here
            // such a name claims a free layer from 8 up, and -1 comes only when all 24 of those
            // layers are taken.
            for (int i = 8; i < 32; i++)
            {
                if (names[i] == null)
                {
                    names[i] = layerName;
                    return i;
                }
            }
            return -1;
        }

        public static string LayerToName(int layer)
        {
            if (layer < 0 || layer >= 32)
            {
                return "";
            }
            return names[layer] ?? "";
        }

        public static int GetMask(params string[] layerNames)
        {
            int result = 0;
            foreach (string n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer >= 0)
                {
                    result |= 1 << layer;
                }
            }
            return result;
        }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 4;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        private static readonly bool[,] ignored = new bool[32, 32];

        internal static void ResetIgnored()
        {
            Array.Clear(ignored, 0, ignored.Length);
        }

        internal static void Simulate(float dt)
        {
            foreach (Rigidbody body in new List<Rigidbody>(Engine.LiveComponents<Rigidbody>()))
            {
                if (!body.destroyed)
                {
                    body.Simulate(dt);
                }
            }
        }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (layer1 < 0 || layer1 >= 32 || layer2 < 0 || layer2 >= 32)
            {
                Debug.LogError("IgnoreLayerCollision: layer numbers must be between 0 and 31");
                return;
            }
            ignored[layer1, layer2] = ignore;
            ignored[layer2, layer1] = ignore;
        }

        public static bool GetIgnoreLayerCollision(int layer1, int layer2)
        {
            return ignored[layer1, layer2];
        }

        // Nearest enabled BoxCollider on a layer in the mask hit by the ray (not those the ray starts inside).
        private static bool Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, out RaycastHit hit)
        {
            hit = new RaycastHit();
            Vector3 dir = direction.normalized;
            if (dir == Vector3.zero)
            {
                return false;
            }
            bool found = false;
            float best = float.PositiveInfinity;
            // Only BoxCollider components are tested, so a WheelCollider or any other collider is
            // never hit, unlike Unity, where every enabled collider on a masked layer can be hit.
            foreach (BoxCollider box in Engine.LiveComponents<BoxCollider>())
            {
                if (!box.enabled || (layerMask & (1 << box.gameObject.layer)) == 0)
                {
                    continue;
                }
                Bounds b = box.bounds;
                if (b.Contains(origin))
                {
                    continue;
                }
                float d;
                Vector3 normal;
                if (b.IntersectRay(origin, dir, out d, out normal) && d <= maxDistance && d < best)
                {
                    best = d;
                    hit = new RaycastHit(origin + dir * d, normal, d, box);
                    found = true;
                }
            }
            return found;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
        {
            return Cast(ray.origin, ray.direction, distance, DefaultRaycastLayers, out hitInfo);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
        {
            return Cast(ray.origin, ray.direction, distance, layerMask, out hitInfo);
        }

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask)
        {
            RaycastHit hit;
            return Linecast(start, end, out hit, layerMask);
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask)
        {
            Vector3 d = end - start;
            return Cast(start, d, d.magnitude, layerMask, out hitInfo);
        }
    }
}
