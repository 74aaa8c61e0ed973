// Stand-in for Unity's colliders and rigidbody (not the real engine): box colliders with world bounds from the transform, and a kinematic Rigidbody marker.
using System;

namespace UnityEngine
{
    /// <summary>Base of all colliders. Collider is a Component (not a Behaviour) with its own enabled flag.</summary>
    public abstract class Collider : Component
    {
        static Collider()
        {
            // The first collider ever made switches on trigger detection (after Update every frame).
            PhysicsWorld.EnsureHooked();
        }

        public bool enabled = true;
        public bool isTrigger;

        /// <summary>World-space axis-aligned bounds of the collider.</summary>
        public abstract Bounds bounds { get; }

        /// <summary>The Rigidbody on this object or the nearest parent that has one (null if none), as Unity attaches colliders.</summary>
        internal Rigidbody FindAttachedRigidbody()
        {
            Transform t = transform;
            while (t != null)
            {
                Rigidbody rb = t.gameObject.GetComponent<Rigidbody>();
                if (rb != null) return rb;
                t = t.parent;
            }
            return null;
        }
    }

    /// <summary>An oriented box in the object's local space; bounds are the axis-aligned box around its 8 transformed corners.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center = new Vector3(0f, 0f, 0f);
        public Vector3 size = new Vector3(1f, 1f, 1f);

        public override Bounds bounds
        {
            get
            {
                Transform t = transform;
                float hx = size.x * 0.5f, hy = size.y * 0.5f, hz = size.z * 0.5f;
                float minX = float.PositiveInfinity, minY = float.PositiveInfinity, minZ = float.PositiveInfinity;
                float maxX = float.NegativeInfinity, maxY = float.NegativeInfinity, maxZ = float.NegativeInfinity;
                for (int i = 0; i < 8; i++)
                {
                    Vector3 local = new Vector3(
                        center.x + ((i & 1) == 0 ? -hx : hx),
                        center.y + ((i & 2) == 0 ? -hy : hy),
                        center.z + ((i & 4) == 0 ? -hz : hz));
                    Vector3 w = t.TransformPoint(local);
                    if (w.x < minX) minX = w.x; if (w.x > maxX) maxX = w.x;
                    if (w.y < minY) minY = w.y; if (w.y > maxY) maxY = w.y;
                    if (w.z < minZ) minZ = w.z; if (w.z > maxZ) maxZ = w.z;
                }
                return new Bounds(
                    new Vector3((minX + maxX) * 0.5f, (minY + maxY) * 0.5f, (minZ + maxZ) * 0.5f),
                    new Vector3(maxX - minX, maxY - minY, maxZ - minZ));
            }
        }
    }

    /// <summary>
    /// Rigidbody: marks its object (and child colliders) as a physics body for trigger messages.
    /// No simulation runs here (bodies move only through their transforms, as kinematic ones do).
    /// </summary>
    public class Rigidbody : Component
    {
    }
}
