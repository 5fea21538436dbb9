// Stand-in for the Unity engine (not Unity's code): colliders as world axis-aligned boxes, trigger
// contacts, Raycast, OverlapSphere and a CharacterController on the ground plane y = 0. It solves no
// collisions: nothing but the ground stops a move.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        private static int serial;
        [NonSerialized] internal readonly int id = ++serial;

        public bool enabled = true;
        public bool isTrigger;

        // World axis-aligned box: scale applied, rotation ignored.
        public abstract Bounds bounds { get; }

        internal Bounds Box(Vector3 center, Vector3 size)
        {
            Vector3 scale = transform.lossyScale;
            Vector3 world = Vector3.Scale(scale, size);
            return new Bounds(transform.position + Vector3.Scale(scale, center), new Vector3(Math.Abs(world.x), Math.Abs(world.y), Math.Abs(world.z)));
        }
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        public override Bounds bounds => Box(center, size);
    }

    public sealed class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                float scale = Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
                return new Bounds(transform.position + Vector3.Scale(s, center), Vector3.one * (2f * radius * scale));
            }
        }
    }

    public sealed class CharacterController : Collider
    {
        public Vector3 center;
        public float height = 2f;
        public float radius = 0.5f;

        public bool isGrounded { get; private set; }
        public Vector3 velocity { get; private set; }

        public override Bounds bounds => Box(center, new Vector3(2f * radius, height, 2f * radius));

        // Moves by motion; the ground y = 0 is the only thing that stops it.
        public void Move(Vector3 motion)
        {
            // Unity's Move slides along colliders and returns CollisionFlags. This one passes
            // through everything above the ground and returns nothing.
            Vector3 start = transform.position, end = start + motion;
            isGrounded = end.y <= 0f;
            if (isGrounded) end.y = 0f;
            transform.position = end;
            velocity = Time.deltaTime > 0f ? (end - start) / Time.deltaTime : Vector3.zero;
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class Physics
    {
        private static Dictionary<(int, int), (Collider, Collider)> contacts = new Dictionary<(int, int), (Collider, Collider)>();

        private static List<Collider> Live() => Engine.objects
            .Where(go => !go.destroyed && go.activeInHierarchy)
            .SelectMany(go => go.components.OfType<Collider>())
            .Where(c => c.enabled && !c.destroyed)
            .ToList();

        private static float Axis(Vector3 v, int axis) => axis == 0 ? v.x : axis == 1 ? v.y : v.z;

        // The nearest collider whose bounds the ray enters within maxDistance, leaving out those that hold the origin.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            Vector3 dir = direction.normalized;
            foreach (Collider c in Live())
            {
                // The ray is tested against the world box, so a sphere or a character is hit at
                // its box corners. Unity tests the true shape.
                Bounds b = c.bounds;
                if (b.Contains(origin)) continue;
                float near = 0f, far = float.MaxValue;
                for (int axis = 0; axis < 3 && near <= far; axis++)
                {
                    float o = Axis(origin, axis), d = Axis(dir, axis), min = Axis(b.min, axis), max = Axis(b.max, axis);
                    if (Math.Abs(d) < 1e-8f)
                    {
                        if (o < min || o > max) far = -1f;
                        continue;
                    }
                    float t1 = (min - o) / d, t2 = (max - o) / d;
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (near > far || near > maxDistance || (hitInfo.collider != null && near >= hitInfo.distance)) continue;
                hitInfo = new RaycastHit { collider = c, point = origin + dir * near, distance = near };
            }
            return hitInfo.collider != null;
        }

        // Colliders whose bounds come within radius of position.
        public static Collider[] OverlapSphere(Vector3 position, float radius) => Live().Where(c =>
        {
            // As in Raycast, the box stands for every shape. Unity measures the distance to the
            // real sphere or capsule.
            Bounds b = c.bounds;
            Vector3 closest = new Vector3(Mathf.Clamp(position.x, b.min.x, b.max.x), Mathf.Clamp(position.y, b.min.y, b.max.y), Mathf.Clamp(position.z, b.min.z, b.max.z));
            return (closest - position).sqrMagnitude <= radius * radius;
        }).ToArray();

        // OnTriggerEnter on the first frame two colliders (one a trigger) overlap, OnTriggerExit on the first they don't;
        // as in Unity, a collider switched off or destroyed sends no exit.
        internal static void Step()
        {
            List<Collider> live = Live();
            Dictionary<(int, int), (Collider, Collider)> now = new Dictionary<(int, int), (Collider, Collider)>();
            for (int i = 0; i < live.Count; i++)
            {
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider a = live[i], b = live[j];
                    // No Rigidbody is needed here: any two colliders on different objects, one of
                    // them a trigger, whose boxes meet form a contact. Unity raises trigger
                    // messages only when one of the two has a Rigidbody or is a
                    // CharacterController.
                    if (a.gameObject == b.gameObject || !(a.isTrigger || b.isTrigger) || !a.bounds.Intersects(b.bounds)) continue;
                    now[a.id < b.id ? (a.id, b.id) : (b.id, a.id)] = (a, b);
                }
            }
            Dictionary<(int, int), (Collider, Collider)> before = contacts;
            contacts = now;
            foreach (KeyValuePair<(int, int), (Collider a, Collider b)> pair in now)
            {
                if (!before.ContainsKey(pair.Key)) Notify("OnTriggerEnter", pair.Value.a, pair.Value.b);
            }
            foreach (KeyValuePair<(int, int), (Collider a, Collider b)> pair in before)
            {
                if (!now.ContainsKey(pair.Key) && live.Contains(pair.Value.a) && live.Contains(pair.Value.b)) Notify("OnTriggerExit", pair.Value.a, pair.Value.b);
            }
        }

        private static void Notify(string message, Collider a, Collider b)
        {
            if (a.destroyed || b.destroyed) return;
            foreach (MonoBehaviour mb in a.gameObject.components.OfType<MonoBehaviour>().ToArray())
            {
                if (!mb.destroyed && mb.awoken) Engine.Send(mb, message, b);
            }
            foreach (MonoBehaviour mb in b.gameObject.components.OfType<MonoBehaviour>().ToArray())
            {
                if (!mb.destroyed && mb.awoken) Engine.Send(mb, message, a);
            }
        }

        internal static void Reset() => contacts.Clear();
    }
}
