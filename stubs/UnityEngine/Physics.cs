// Stand-in for UnityEngine's colliders, Rigidbody, ForceMode and Collision: world boxes for trigger/collision checks, a
// Rigidbody that keeps a velocity and moves its object; no other physics.
using System;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public enum ForceMode { Impulse = 1 }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        internal Vector3 center, size = Vector3.one;

        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        internal virtual bool HasVolume => size.x > 0 || size.y > 0 || size.z > 0;

        // Axis-aligned world box around the local box (center, size) moved, turned and scaled by the transform.
        internal virtual (Vector3, Vector3) WorldBounds()
        {
            Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min, h = size * 0.5f;
            for (int i = 0; i < 8; i++)
            {
                var p = transform.TransformPoint(center + new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z));
                min = Vector3.Min(min, p);
                max = Vector3.Max(max, p);
            }
            return (min, max);
        }

        internal override void ReadPlain(JObject j)
        {
            center = Prefabs.V3(j["center"], Vector3.zero);
            size = Prefabs.V3(j["size"], size);
            isTrigger = (bool?)j["isTrigger"] ?? false;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size { get { return base.size; } set { base.size = value; } }
    }

    // A mesh collider has no mesh here: its box is the plain form's "size" (none = touches nothing).
    public class MeshCollider : Collider
    {
        public bool convex { get; set; }
        public MeshCollider() { base.size = Vector3.zero; }
    }

    public class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
        internal override bool HasVolume => radius > 0;

        internal override (Vector3, Vector3) WorldBounds()
        {
            var s = transform.lossyScale;
            float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            var c = transform.TransformPoint(base.center);
            return (c - new Vector3(r, r, r), c + new Vector3(r, r, r));
        }

        internal override void ReadPlain(JObject j)
        {
            base.ReadPlain(j);
            radius = (float?)j["radius"] ?? 0.5f;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1;
        public float drag { get; set; }
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }

        // Impulse, the only mode the game uses: the velocity changes by force / mass at once.
        public void AddForce(Vector3 force, ForceMode mode)
        {
            float m = mass > 0 ? mass : 1;
            velocity += force / m;
        }

        // Gravity (-9.81 on y) when useGravity, drag, then the object moves and turns.
        internal void Integrate(float dt)
        {
            if (isKinematic) return;
            var v = velocity;
            if (useGravity) v.y -= 9.81f * dt;
            velocity = v * Math.Max(0, 1 - drag * dt);
            transform.position += velocity * dt;
            if (angularVelocity != Vector3.zero) transform.Rotate(angularVelocity * (dt * Mathf.Rad2Deg), Space.World);
        }

        internal override void ReadPlain(JObject j)
        {
            mass = (float?)j["mass"] ?? 1;
            drag = (float?)j["drag"] ?? 0;
            // No ground to stand on here, so bodies from the plain form only fall with "useGravity":true.
            useGravity = (bool?)j["useGravity"] ?? false;
            isKinematic = (bool?)j["isKinematic"] ?? false;
        }
    }

    public class Collision
    {
        public Collider collider { get; }
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
        // The other body's mass times the relative velocity.
        public Vector3 impulse { get; }

        internal Collision(Collider self, Collider other)
        {
            collider = other;
            Rigidbody a = self.attachedRigidbody, b = other.attachedRigidbody;
            var relativeVelocity = (b != null ? b.velocity : Vector3.zero) - (a != null ? a.velocity : Vector3.zero);
            impulse = relativeVelocity * (b != null ? b.mass : 1);
        }
    }
}
