// Stand-in for the Unity engine's physics: box colliders as axis-aligned boxes, gravity, contacts, raycasts, layers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Flags]
    public enum RigidbodyConstraints
    {
        FreezePositionY = 4
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        internal Rigidbody attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.par) { var r = t.gameObject.rigidbody; if (r) return r; }
                return null;
            }
        }
        /// <summary>
        /// Only BoxCollider overrides this, so in this stub any other collider reports an empty box
        /// at its transform's position, whereas Unity gives the world bounds of the collider's real
        /// shape.
        /// </summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
        internal bool Live => this && enabled && go.activeInHierarchy && !go.prefab;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        /// <summary>
        /// Rotation is ignored here: the box is only scaled and offset by lossyScale, whereas
        /// Unity's bounds enclose the rotated box.
        /// </summary>
        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                Vector3 z = Vector3.Scale(size, s);
                return new Bounds(transform.position + Vector3.Scale(center, s), new Vector3(Math.Abs(z.x), Math.Abs(z.y), Math.Abs(z.z)));
            }
        }
    }

    public class Rigidbody : Component
    {
        public bool useGravity = true;
        /// <summary>
        /// Physics.Step never turns a body by angularVelocity in this stub, unlike Unity, which
        /// rotates bodies by it.
        /// </summary>
        public Vector3 velocity, angularVelocity;
        public float drag;
        public RigidbodyConstraints constraints;

        /// <summary>
        /// This stub sweeps only axis-aligned boxes: each other collider is grown by the body box's
        /// half-size and a ray is cast from the body's centre, whereas Unity sweeps the real
        /// collider shapes.
        /// </summary>
        public bool SweepTest(Vector3 direction, out RaycastHit hitInfo, float distance = Mathf.Infinity)
        {
            hitInfo = default;
            var own = GetComponents<Collider>().Where(c => c.Live && !c.isTrigger).ToList();
            if (own.Count == 0) return false;
            var dir = direction.normalized;
            bool found = false;
            foreach (var body in own)
            {
                Bounds b = body.bounds;
                foreach (var c in Physics.Live())
                {
                    if (c.isTrigger || c.attachedRigidbody == this) continue;
                    Bounds o = c.bounds;
                    o.extents += b.extents;
                    if (Physics.Slab(o, b.center, dir, out float t) && t <= distance && (!found || t < hitInfo.distance))
                    {
                        found = true;
                        hitInfo = new RaycastHit { collider = c, distance = t };
                    }
                }
            }
            return found;
        }
    }

    public struct RaycastHit
    {
        public float distance;
        public Collider collider;
        public Transform transform => collider ? collider.transform : null;
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
    }

    public struct LayerMask
    {
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "players", "Collisions", "HUD", "TOPHUD" };
        public static int NameToLayer(string layerName) => Array.IndexOf(names, layerName);
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~4;
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        const float Touch = 0.01f;
        static Dictionary<(Collider, Collider), bool> contacts = new Dictionary<(Collider, Collider), bool>();

        internal static List<Collider> Live()
        {
            var list = new List<Collider>();
            foreach (var g in EngineHost.objects)
                if (g && g.activeInHierarchy) foreach (var c in g.comps) if (c is Collider k && k.enabled) list.Add(k);
            return list;
        }

        // Ray against box: entry distance t >= 0 (a ray starting inside the box does not hit it).
        internal static bool Slab(Bounds b, Vector3 o, Vector3 d, out float t)
        {
            float near = 0, far = float.PositiveInfinity;
            Vector3 min = b.min, max = b.max;
            t = 0;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-7f)
                {
                    if (o[i] <= min[i] + 1e-4f || o[i] >= max[i] - 1e-4f) return false;
                    continue;
                }
                float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > near) near = t1;
                if (t2 < far) far = t2;
                if (near > far) return false;
            }
            t = near;
            return near > 0;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
            => Raycast(origin, direction, out _, maxDistance, layerMask);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
            => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            bool found = false;
            var dir = direction.normalized;
            foreach (var c in Live())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (Slab(c.bounds, origin, dir, out float t) && t <= maxDistance && (!found || t < hitInfo.distance))
                {
                    found = true;
                    hitInfo = new RaycastHit { collider = c, distance = t };
                }
            }
            return found;
        }

        static bool Overlap(Bounds a, Bounds b, float eps)
        {
            Vector3 p = a.min, q = a.max, r = b.min, s = b.max;
            for (int i = 0; i < 3; i++) if (p[i] > s[i] + eps || q[i] < r[i] - eps) return false;
            return true;
        }

        // One fixed step: gravity with landing on non-trigger boxes, then contact messages.
        internal static void Step(float dt)
        {
            var live = Live();
            foreach (var rb in EngineHost.objects.Where(g => g && g.activeInHierarchy).SelectMany(g => g.comps.OfType<Rigidbody>()).ToList())
            {
                if (rb.useGravity && (rb.constraints & RigidbodyConstraints.FreezePositionY) == 0) rb.velocity += gravity * dt;
                if (rb.drag > 0) rb.velocity *= 1 / (1 + rb.drag * dt);
                Vector3 move = rb.velocity * dt;
                if ((rb.constraints & RigidbodyConstraints.FreezePositionY) != 0) move.y = 0;
                // Only a downward move is cut short, at the top of a box below. Sideways and
                // upward moves pass through other colliders in this stub, whereas Unity resolves
                // contacts in every direction.
                if (move.y < 0)
                {
                    foreach (var body in live.Where(c => c.attachedRigidbody == rb && !c.isTrigger))
                    {
                        Bounds b = body.bounds;
                        foreach (var o in live)
                        {
                            if (o.isTrigger || o.attachedRigidbody == rb) continue;
                            Bounds ob = o.bounds;
                            float top = ob.max.y, bottom = b.min.y;
                            if (top <= bottom + Math.Max(1e-3f, b.size.y * 0.05f) && top > bottom + move.y && Overlap2(b, ob, move))
                            {
                                move.y = top - bottom;
                                rb.velocity.y = 0;
                            }
                        }
                    }
                }
                rb.transform.position += move;
            }
            Contacts(Live());
        }

        static bool Overlap2(Bounds b, Bounds o, Vector3 move)
        {
            b.center += new Vector3(move.x, 0, move.z);
            return b.max.x > o.min.x && b.min.x < o.max.x && b.max.z >= o.min.z && b.min.z <= o.max.z;
        }

        static void Contacts(List<Collider> live)
        {
            var now = new Dictionary<(Collider, Collider), bool>();
            var box = live.Select(c => c.bounds).ToArray();
            var body = live.Select(c => c.attachedRigidbody).ToArray();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider a = live[i], b = live[j];
                    Rigidbody ra = body[i], rb = body[j];
                    if (!ra && !rb || ra == rb) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (Overlap(box[i], box[j], trigger ? 0 : Touch)) now[a.id < b.id ? (a, b) : (b, a)] = trigger;
                }
            var old = contacts;
            contacts = now;
            foreach (var kv in now) Notify(kv.Key, kv.Value, old.ContainsKey(kv.Key) ? "Stay" : "Enter");
            foreach (var kv in old)
                if (!now.ContainsKey(kv.Key) && kv.Key.Item1.Live && kv.Key.Item2.Live) Notify(kv.Key, kv.Value, "Exit");
        }

        static void Notify((Collider, Collider) pair, bool trigger, string phase)
        {
            void To(Collider self, Collider other)
            {
                if (!self || !other) return;
                object arg = trigger ? other : new Collision { collider = other };
                string msg = (trigger ? "OnTrigger" : "OnCollision") + phase;
                var targets = new List<GameObject> { self.gameObject };
                var r = self.attachedRigidbody;
                if (r && r.gameObject != self.gameObject) targets.Add(r.gameObject);
                foreach (var g in targets)
                    foreach (var m in g.comps.OfType<MonoBehaviour>().ToList())
                        if (m && g.activeInHierarchy) EngineHost.Send(m, msg, arg);
            }
            To(pair.Item1, pair.Item2);
            To(pair.Item2, pair.Item1);
        }
    }
}
