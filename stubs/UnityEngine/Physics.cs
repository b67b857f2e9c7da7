// Stand-in for the engine (not rebuilt): vectors and a plain physics step on the ground plane.
// A Rigidbody moves on x and z by its velocity; a Collider is a circle; overlaps send the trigger and collision messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3();
        public static Vector3 up => new Vector3(0, 1, 0);
        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
        public Vector3 normalized => magnitude > 1e-5f ? this * (1 / magnitude) : zero;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    // Keeps the angles in degrees; only the turn about the y axis is worked out from a look direction.
    public struct Quaternion
    {
        public Vector3 eulerAngles;
        public static Quaternion identity => new Quaternion();
        public static Quaternion Euler(float x, float y, float z) => new Quaternion { eulerAngles = new Vector3(x, y, z) };
        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards = default) => Euler(0, MathF.Atan2(forward.x, forward.z) * 180 / MathF.PI, 0);
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1f, drag;
        public bool isKinematic;

        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        public void AddForce(Vector3 force) => velocity = velocity + force * (Time.deltaTime / mass);
    }

    public class Collider : Component
    {
        public float radius = 0.5f;
        public bool isTrigger, enabled = true;
    }

    public struct ContactPoint
    {
        public Vector3 point;
    }

    public class Collision
    {
        public GameObject gameObject;
        public ContactPoint[] contacts;
    }

    public static class Physics
    {
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        internal static void Step()
        {
            float step = Time.deltaTime;
            foreach (Rigidbody rb in Live<Rigidbody>().Where(rb => !rb.isKinematic).ToList())
            {
                rb.velocity = rb.velocity * Math.Max(0f, 1f - rb.drag * step);
                // Only x and z change and no gravity is applied; Unity's Rigidbody moves on all
                // three axes and falls under gravity unless useGravity is off.
                rb.transform.position = rb.transform.position + new Vector3(rb.velocity.x, 0, rb.velocity.z) * step;
            }

            List<Collider> colliders = Live<Collider>().Where(c => c.enabled).ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    Vector3 apart = b.transform.position - a.transform.position;
                    apart.y = 0;
                    bool overlap = apart.magnitude < a.radius + b.radius, was = touching.Contains((a, b));
                    if (overlap) now.Add((a, b));
                    if (a.isTrigger || b.isTrigger)
                    {
                        // Only OnTriggerEnter is sent; Unity also sends OnTriggerStay and
                        // OnTriggerExit.
                        if (overlap && !was)
                        {
                            Host.Message(a.gameObject, "OnTriggerEnter", b);
                            Host.Message(b.gameObject, "OnTriggerEnter", a);
                        }
                    }
                    else if (overlap || was)
                    {
                        // Solid colliders are not pushed apart, and the first frame of contact
                        // sends OnCollisionStay rather than Unity's OnCollisionEnter. Pairs also
                        // get messages with no Rigidbody, which Unity requires on one of them.
                        string message = overlap ? "OnCollisionStay" : "OnCollisionExit";
                        ContactPoint[] contact = { new ContactPoint { point = a.transform.position + apart * 0.5f } };
                        Host.Message(a.gameObject, message, new Collision { gameObject = b.gameObject, contacts = contact });
                        Host.Message(b.gameObject, message, new Collision { gameObject = a.gameObject, contacts = contact });
                    }
                }
            touching = now;
        }

        static IEnumerable<T> Live<T>() => GameObject.all.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<T>()).Where(c => c != null);
    }
}
