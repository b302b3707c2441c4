// A stand-in for the Unity engine: box and character-controller colliders as axis-aligned boxes,
// RaycastAll, trigger enters and CharacterController.Move landing on what lies below. No rigid bodies.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        /// <summary>The axis-aligned box in world space.</summary>
        internal abstract (Vector3 min, Vector3 max) Bounds();

        internal static (Vector3, Vector3) Box(Vector3 centre, Vector3 half) => (centre - half, centre + half);
    }

    /// <summary>Its centre goes through TransformPoint; the box stays axis-aligned.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        /// <summary>
        /// Unlike Unity, which turns and scales a box collider with its transform, this stub moves
        /// only the centre through TransformPoint and keeps size as given, so the box stays
        /// axis-aligned and unscaled.
        /// </summary>
        internal override (Vector3 min, Vector3 max) Bounds() => Box(transform.TransformPoint(center), size / 2f);
    }

    public class CharacterController : Collider
    {
        public Vector3 center;
        public float height = 2f;
        public float radius = 0.5f;

        /// <summary>
        /// The controller is a box here, with half-extents radius, height / 2 and radius, where
        /// Unity uses a capsule.
        /// </summary>
        internal override (Vector3 min, Vector3 max) Bounds() =>
            Box(transform.TransformPoint(center), new Vector3(radius, height / 2f, radius));

        /// <summary>Does nothing while disabled; else moves, and stops on top of a solid collider it would sink into.</summary>
        public void Move(Vector3 motion)
        {
            // Unity's Move also stops at walls and returns CollisionFlags; this one returns
            // nothing and only lifts the controller onto a top it has sunk into.
            if (!enabled) return;
            float oldBottom = Bounds().min.y;
            transform.position += motion;
            foreach (Collider other in Physics.Colliders())
            {
                if (other == this || other.isTrigger) continue;
                (Vector3 min, Vector3 max) = Bounds();
                (Vector3 otherMin, Vector3 otherMax) = other.Bounds();
                if (min.x < otherMax.x && max.x > otherMin.x && min.z < otherMax.z && max.z > otherMin.z
                    && min.y < otherMax.y && oldBottom >= otherMax.y - 1e-4f)
                {
                    transform.position += new Vector3(0f, otherMax.y - min.y, 0f);
                }
            }
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;

        public Transform transform => collider.transform;
    }

    public static class Physics
    {
        internal static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        internal static List<Collider> Colliders()
        {
            var found = new List<Collider>();
            foreach (GameObject g in Engine.objects)
            {
                if (!g.activeInHierarchy) continue;
                foreach (Component c in g.components)
                {
                    if (c is Collider collider && collider.enabled) found.Add(collider);
                }
            }
            return found;
        }

        /// <summary>Every collider the ray enters within maxDistance, in no set order; one it starts inside is not hit.</summary>
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance)
        {
            Vector3 dir = direction.normalized;
            var hits = new List<RaycastHit>();
            foreach (Collider c in Colliders())
            {
                (Vector3 min, Vector3 max) = c.Bounds();
                float enter = 0f, exit = maxDistance;
                bool inside = true;
                for (int axis = 0; axis < 3 && enter <= exit; axis++)
                {
                    float o = origin[axis], d = dir[axis];
                    inside &= o > min[axis] && o < max[axis];
                    if (Math.Abs(d) < 1e-8f)
                    {
                        if (o < min[axis] || o > max[axis]) exit = -1f;
                        continue;
                    }
                    float t1 = (min[axis] - o) / d, t2 = (max[axis] - o) / d;
                    enter = Math.Max(enter, Math.Min(t1, t2));
                    exit = Math.Min(exit, Math.Max(t1, t2));
                }
                if (!inside && enter <= exit)
                {
                    hits.Add(new RaycastHit { collider = c, point = origin + dir * enter, distance = enter });
                }
            }
            return hits.ToArray();
        }

        /// <summary>A trigger that starts overlapping another collider sends OnTriggerEnter to both objects.</summary>
        internal static void SendTriggerEnters()
        {
            List<Collider> colliders = Colliders();
            var now = new HashSet<(Collider, Collider)>();
            var entering = new List<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    if (!(a.isTrigger || b.isTrigger) || a.gameObject == b.gameObject) continue;
                    (Vector3 aMin, Vector3 aMax) = a.Bounds();
                    (Vector3 bMin, Vector3 bMax) = b.Bounds();
                    if (aMin.x < bMax.x && aMax.x > bMin.x && aMin.y < bMax.y && aMax.y > bMin.y && aMin.z < bMax.z && aMax.z > bMin.z)
                    {
                        now.Add((a, b));
                        if (!touching.Contains((a, b))) entering.Add((a, b));
                    }
                }
            }
            touching = now;
            foreach ((Collider a, Collider b) in entering)
            {
                a.gameObject.SendMessage("OnTriggerEnter", b);
                b.gameObject.SendMessage("OnTriggerEnter", a);
            }
        }
    }
}
