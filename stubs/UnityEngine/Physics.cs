// Stand-in for the Unity engine: colliders, rigidbodies and joints. No contact solver and no gravity pull:
// bodies move by their velocity, forces and drag; overlaps send trigger and collision messages (see Host).
using System;
using System.Linq;

namespace UnityEngine
{
    public static class Physics
    {
        /// <summary>
        /// Fixed and read-only here, and no body is pulled by it. In Unity, Physics.gravity can be
        /// set, and it is applied each physics step to every rigidbody that uses gravity.
        /// </summary>
        public static Vector3 gravity => new Vector3(0, -9.81f, 0);

        /// <summary>Active colliders whose bounds meet the sphere.</summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius) => Host.Overlap(position, radius);
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        public Rigidbody attachedRigidbody => gameObject.GetComponentInParent<Rigidbody>();
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        /// <summary>The world box around the collider's eight corners.</summary>
        public override Bounds bounds
        {
            get
            {
                Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = center + Vector3.Scale(size / 2, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
                    Vector3 p = transform.TransformPoint(corner);
                    min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
                    max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
                }
                return new Bounds((min + max) / 2, max - min);
            }
        }
    }

    public class WheelCollider : Collider
    {
        public float radius { get; set; } = 0.5f;

        public override Bounds bounds => new Bounds(transform.position, Vector3.one * radius * 2);
    }

    public class Collision
    {
        public Collision(Collider other, Vector3 relativeVelocity)
        {
            collider = other;
            this.relativeVelocity = relativeVelocity;
        }

        public Collider collider { get; }
        public Vector3 relativeVelocity { get; }
        public GameObject gameObject => collider.attachedRigidbody is null ? collider.gameObject : collider.attachedRigidbody.gameObject;
    }

    public class Rigidbody : Component
    {
        Vector3 v, force;
        bool sleeping;
        Quaternion? turnTo;

        public Vector3 velocity { get => v; set { v = value; sleeping = false; } }
        public bool isKinematic { get; set; }
        public Vector3 centerOfMass { get; set; }
        public float mass { get; set; } = 1;
        public float drag { get; set; }
        /// <summary>
        /// Read-only here. In Unity, Rigidbody.rotation can also be set.
        /// </summary>
        public Quaternion rotation => transform.rotation;

        public void Sleep() { sleeping = true; force = Vector3.zero; }
        public void WakeUp() => sleeping = false;
        public bool IsSleeping() => sleeping;

        public void AddForce(Vector3 f) { force += f; sleeping = false; }
        /// <summary>
        /// The position is ignored here, so no torque is made and the body never starts turning. In
        /// Unity, a force off the centre of mass also turns the body.
        /// </summary>
        public void AddForceAtPosition(Vector3 f, Vector3 position) => AddForce(f);
        public void MoveRotation(Quaternion rot) => turnTo = rot;

        internal void Integrate(float dt)
        {
            if (turnTo.HasValue) { transform.rotation = turnTo.Value; turnTo = null; }
            if (isKinematic || sleeping) { force = Vector3.zero; return; }
            v += force / mass * dt;
            force = Vector3.zero;
            v *= Math.Max(0, 1 - drag * dt);
            transform.position += v * dt;
        }
    }

    public class ConfigurableJoint : Component
    {
        public Rigidbody connectedBody { get; set; }
        public Vector3 connectedAnchor { get; set; }
        public Vector3 anchor { get; set; }

        /// <summary>A joined body is dragged by its anchor: it turns about its own origin toward the connected
        /// anchor point, keeps the anchors together and takes the connected body's velocity.</summary>
        internal void Follow()
        {
            Rigidbody own = GetComponent<Rigidbody>();
            if (connectedBody is null || !connectedBody || own is null || own.isKinematic) return;
            Vector3 hitch = connectedBody.transform.TransformPoint(connectedAnchor);
            if ((transform.TransformPoint(anchor) - hitch).sqrMagnitude < 1e-8f) return;
            Vector3 toward = hitch - transform.position;
            toward.y = 0;
            if (toward.sqrMagnitude > 1e-6f && anchor.z > 0)
                transform.rotation = Quaternion.Euler(0, Mathf.Atan2(toward.x, toward.z) * Mathf.Rad2Deg, 0);
            transform.position += hitch - transform.TransformPoint(anchor);
            own.velocity = connectedBody.velocity;
        }
    }
}
