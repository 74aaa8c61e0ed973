// Stand-in for Unity's physics queries and trigger messages (not the real engine): raycasts, sphere overlaps, layer masks and OnTriggerEnter between collider boxes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>What a raycast hit.</summary>
    public struct RaycastHit
    {
        internal Collider m_Collider;
        internal Vector3 m_Point;
        internal float m_Distance;

        public Collider collider => m_Collider;
        public Transform transform => m_Collider != null ? m_Collider.transform : null;
        public Vector3 point => m_Point;
        public float distance => m_Distance;
    }

    /// <summary>The project's layer table: Unity's built-in layers plus user layer 8 "Destructible".</summary>
    public struct LayerMask
    {
        static readonly string[] s_Names = BuildTable();

        static string[] BuildTable()
        {
            var names = new string[32];
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
            names[8] = "Destructible";
            return names;
        }

        /// <summary>Layer index of a name, -1 when the table has no such layer.</summary>
        internal static int LayerOf(string layerName)
        {
            if (layerName == null) return -1;
            for (int i = 0; i < s_Names.Length; i++)
                if (s_Names[i] != null && s_Names[i] == layerName) return i;
            return -1;
        }

        /// <summary>Bit mask of the named layers; unknown names are ignored, as in Unity.</summary>
        public static int GetMask(params string[] layerNames)
        {
            if (layerNames == null) throw new ArgumentNullException(nameof(layerNames));
            int mask = 0;
            foreach (string n in layerNames)
            {
                int layer = LayerOf(n);
                if (layer != -1) mask |= 1 << layer;
            }
            return mask;
        }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            return Raycast(origin, direction, out hitInfo, maxDistance, DefaultRaycastLayers);
        }

        /// <summary>
        /// Nearest enabled collider on a live object in the mask whose bounds the ray enters within maxDistance
        /// (slab test). As in Unity, a collider the ray starts inside is not hit, and triggers are hit.
        /// </summary>
        internal static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            double len = Math.Sqrt((double)direction.x * direction.x + (double)direction.y * direction.y + (double)direction.z * direction.z);
            if (len < 1e-12 || !(maxDistance >= 0f)) return false;
            double dx = direction.x / len, dy = direction.y / len, dz = direction.z / len;

            Collider best = null;
            double bestT = double.PositiveInfinity;
            foreach (Collider c in PhysicsWorld.LiveColliders())
            {
                if (!InMask(c, layerMask)) continue;
                Bounds b = c.bounds;
                Vector3 mn = b.min, mx = b.max;
                double tEnter = double.NegativeInfinity, tExit = double.PositiveInfinity;
                if (!Slab(origin.x, dx, mn.x, mx.x, ref tEnter, ref tExit)) continue;
                if (!Slab(origin.y, dy, mn.y, mx.y, ref tEnter, ref tExit)) continue;
                if (!Slab(origin.z, dz, mn.z, mx.z, ref tEnter, ref tExit)) continue;
                if (tEnter < 0) continue;           // starts inside (or box behind the origin)
                if (tEnter > maxDistance) continue;
                if (tEnter < bestT) { bestT = tEnter; best = c; }
            }
            if (best == null) return false;
            hitInfo.m_Collider = best;
            hitInfo.m_Distance = (float)bestT;
            hitInfo.m_Point = new Vector3((float)(origin.x + dx * bestT), (float)(origin.y + dy * bestT), (float)(origin.z + dz * bestT));
            return true;
        }

        static bool Slab(float o, double d, float min, float max, ref double tEnter, ref double tExit)
        {
            if (Math.Abs(d) < 1e-12)
                return o >= min && o <= max;
            double t1 = (min - o) / d, t2 = (max - o) / d;
            if (t1 > t2) { double tmp = t1; t1 = t2; t2 = tmp; }
            if (t1 > tEnter) tEnter = t1;
            if (t2 < tExit) tExit = t2;
            return tEnter <= tExit;
        }

        /// <summary>Enabled colliders on live objects in the mask whose bounds come within radius of center (closest point on the box).</summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            var result = new List<Collider>();
            double r2 = (double)radius * radius;
            foreach (Collider c in PhysicsWorld.LiveColliders())
            {
                if (!InMask(c, layerMask)) continue;
                Bounds b = c.bounds;
                Vector3 mn = b.min, mx = b.max;
                double ex = Gap(position.x, mn.x, mx.x), ey = Gap(position.y, mn.y, mx.y), ez = Gap(position.z, mn.z, mx.z);
                if (ex * ex + ey * ey + ez * ez <= r2) result.Add(c);
            }
            return result.ToArray();
        }

        static double Gap(float p, float min, float max)
        {
            if (p < min) return (double)min - p;
            if (p > max) return (double)p - max;
            return 0.0;
        }

        static bool InMask(Collider c, int layerMask)
        {
            int layer = c.gameObject.layer;
            return layer >= 0 && layer < 32 && (layerMask & (1 << layer)) != 0;
        }
    }

    /// <summary>
    /// Trigger detection: after Update each frame, pairs of overlapping collider bounds where at least one is a
    /// trigger and at least one side has a Rigidbody (on its object or a parent) get OnTriggerEnter(other) once,
    /// when the overlap begins. The message goes to each collider's object and, as in Unity, also to the object of
    /// its attached Rigidbody when that is a parent. Pairs that stop overlapping, or whose collider is disabled,
    /// destroyed or inactive, are forgotten (a later overlap enters again).
    /// </summary>
    internal static class PhysicsWorld
    {
        static readonly HashSet<long> s_Overlapping = new HashSet<long>();

        static PhysicsWorld()
        {
            Engine.AfterUpdate += DetectTriggers;
            Engine.OnReset += Clear;
        }

        /// <summary>Touching this class runs the static constructor that subscribes to the frame loop (once).</summary>
        internal static void EnsureHooked() { }

        static void Clear() { s_Overlapping.Clear(); }

        internal static List<Collider> LiveColliders()
        {
            var list = new List<Collider>();
            foreach (Collider c in Engine.Live<Collider>())
                if (c != null && c.enabled) list.Add(c);
            return list;
        }

        struct Entry
        {
            public Collider collider;
            public Rigidbody body;
            public Vector3 min, max;
            public int id;
        }

        static void DetectTriggers()
        {
            List<Collider> live = LiveColliders();
            var entries = new Entry[live.Count];
            for (int i = 0; i < live.Count; i++)
            {
                Bounds b = live[i].bounds;
                entries[i] = new Entry { collider = live[i], body = live[i].FindAttachedRigidbody(), min = b.min, max = b.max, id = live[i].GetInstanceID() };
            }
            // Sweep along x: only boxes whose x ranges overlap are compared.
            Array.Sort(entries, (a, b) => a.min.x.CompareTo(b.min.x));

            var now = new HashSet<long>();
            var began = new List<KeyValuePair<Collider, Collider>>();
            for (int i = 0; i < entries.Length; i++)
            {
                Entry a = entries[i];
                for (int j = i + 1; j < entries.Length; j++)
                {
                    Entry b = entries[j];
                    if (b.min.x > a.max.x) break;
                    if (!a.collider.isTrigger && !b.collider.isTrigger) continue;
                    if (a.body == null && b.body == null) continue;
                    if (a.body != null && ReferenceEquals(a.body, b.body)) continue; // parts of one body
                    if (b.min.y > a.max.y || a.min.y > b.max.y || b.min.z > a.max.z || a.min.z > b.max.z) continue;
                    long key = PairKey(a.id, b.id);
                    now.Add(key);
                    if (!s_Overlapping.Contains(key))
                        began.Add(new KeyValuePair<Collider, Collider>(a.collider, b.collider));
                }
            }
            s_Overlapping.Clear();
            s_Overlapping.UnionWith(now);

            foreach (var pair in began)
            {
                Send(pair.Key, pair.Value);
                Send(pair.Value, pair.Key);
            }
        }

        static void Send(Collider self, Collider other)
        {
            if (self == null) return; // destroyed by an earlier message (immediately)
            GameObject go = self.gameObject;
            go.SendMessage("OnTriggerEnter", other, SendMessageOptions.DontRequireReceiver);
            Rigidbody body = self.FindAttachedRigidbody();
            if (body != null && body.gameObject != go)
                body.gameObject.SendMessage("OnTriggerEnter", other, SendMessageOptions.DontRequireReceiver);
        }

        static long PairKey(int a, int b)
        {
            if (a > b) { int t = a; a = b; b = t; }
            return ((long)a << 32) | (uint)b;
        }
    }
}
