// Stand-in for Unity's physics (UnityEngine: Rigidbody, Collider, SphereCollider, BoxCollider,
// Collision, Physics). Unity is not served by any registry; this is a plain replacement. A body rests
// where it is placed until a force wakes it, then flies under gravity; on touching a solid collider
// without a body it stops and rests again (bodies pass through each other after their messages). Colliders are spheres and axis-aligned boxes centred on their transform.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public float mass = 1;
        public Vector3 velocity;
        public bool isSleeping = true;

        public void AddForce(Vector3 force)
        {
            velocity += force * Engine.step / mass;
            isSleeping = false;
        }

        // Pushes away from the point, less with distance, none past the radius.
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
        {
            Vector3 away = transform.position - explosionPosition;
            float distance = away.magnitude;
            if (distance > explosionRadius) return;
            AddForce((distance > 0 ? away / distance : Vector3.up) * explosionForce * (1 - distance / explosionRadius));
        }
    }

    public class Collider : Component
    {
        public bool isTrigger;

        internal virtual Vector3 ClosestPoint(Vector3 p) => transform.position;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;

        internal override Vector3 ClosestPoint(Vector3 p)
        {
            Vector3 d = p - transform.position;
            return d.magnitude <= radius ? p : transform.position + d.normalized * radius;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = new Vector3(1, 1, 1);

        internal override Vector3 ClosestPoint(Vector3 p)
        {
            Vector3 c = transform.position, h = size / 2;
            return new Vector3(Mathf.Clamp(p.x, c.x - h.x, c.x + h.x), Mathf.Clamp(p.y, c.y - h.y, c.y + h.y), Mathf.Clamp(p.z, c.z - h.z, c.z + h.z));
        }
    }

    public class Collision
    {
        public GameObject gameObject;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        public static Collider[] OverlapSphere(Vector3 position, float radius) =>
            Engine.Components().OfType<Collider>().Where(c => Vector3.Distance(c.ClosestPoint(position), position) <= radius).ToArray();

        static bool Overlap(Collider a, Collider b)
        {
            if (a is SphereCollider s) return Vector3.Distance(b.ClosestPoint(s.transform.position), s.transform.position) <= s.radius;
            if (b is SphereCollider) return Overlap(b, a);
            Vector3 d = a.transform.position - b.transform.position, r = (((BoxCollider)a).size + ((BoxCollider)b).size) / 2;
            return System.Math.Abs(d.x) <= r.x && System.Math.Abs(d.y) <= r.y && System.Math.Abs(d.z) <= r.z;
        }

        // One step of 0.02 s: moves the awake bodies and sends the enter messages of new contacts.
        internal static void Step()
        {
            List<Collider> colliders = Engine.Components().OfType<Collider>().ToList();
            var now = new HashSet<(Collider, Collider)>();
            foreach (Rigidbody body in Engine.Components().OfType<Rigidbody>().Where(r => !r.isSleeping))
            {
                Vector3 before = body.transform.position;
                body.velocity += gravity * Engine.step;
                body.transform.position = before + body.velocity * Engine.step;
                Collider a = body.GetComponent<Collider>();
                bool stopped = false;
                foreach (Collider b in colliders.Where(b => a != null && b.gameObject != a.gameObject && Overlap(a, b)))
                {
                    bool entered = !touching.Contains((a, b)) && !now.Contains((a, b));
                    now.Add((a, b));
                    now.Add((b, a));
                    if (!entered) continue;
                    if (a.isTrigger || b.isTrigger)
                    {
                        Engine.SendAll(a.gameObject, "OnTriggerEnter", b);
                        Engine.SendAll(b.gameObject, "OnTriggerEnter", a);
                        continue;
                    }
                    Engine.SendAll(a.gameObject, "OnCollisionEnter", new Collision { gameObject = b.gameObject });
                    Engine.SendAll(b.gameObject, "OnCollisionEnter", new Collision { gameObject = a.gameObject });
                    stopped |= b.GetComponent<Rigidbody>() == null;
                }
                if (stopped)
                {
                    body.velocity = Vector3.zero;
                    body.isSleeping = true;
                    body.transform.position = before;
                }
            }
            touching = now;
        }

        internal static void Reset() => touching.Clear();
    }
}
