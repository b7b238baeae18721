// Stand-in for the Unity engine: a 2D rigid body, moved each fixed step by Physics2D.Simulate.
using System;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }

    public enum RigidbodyInterpolation2D { None, Interpolate }

    [Flags]
    public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4, FreezeAll = 7 }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        // Degrees a second, as in the engine.
        public float angularVelocity;
        public float mass = 1;
        public float gravityScale = 1;
        public bool isKinematic;
        public bool simulated = true;
        public RigidbodyConstraints2D constraints;
        public RigidbodyInterpolation2D interpolation;
        Vector2 force, nextPos, stepPos;
        float torque, rot, nextRot, moveRot, stepRot;
        bool moveRotSet;

        public bool freezeRotation
        {
            get { return (constraints & RigidbodyConstraints2D.FreezeRotation) != 0; }
            set { constraints = value ? constraints | RigidbodyConstraints2D.FreezeRotation : constraints & ~RigidbodyConstraints2D.FreezeRotation; }
        }

        // Kept apart from the transform's 0..360 angle so values past ±360 survive until the transform is turned elsewhere.
        public float rotation
        {
            get
            {
                float z = transform.eulerAngles.z;
                if (Mathf.Abs(Mathf.DeltaAngle(rot, z)) > 0.01f)
                {
                    rot = z;
                }
                return rot;
            }
            set
            {
                rot = value;
                transform.rotation = Quaternion.Euler(0, 0, value);
            }
        }

        public void AddForce(Vector2 f, ForceMode2D mode = ForceMode2D.Force)
        {
            if (isKinematic)
            {
                return;
            }
            if (mode == ForceMode2D.Impulse)
            {
                velocity += f / mass;
            }
            else
            {
                force += f;
            }
        }

        public void AddTorque(float t, ForceMode2D mode = ForceMode2D.Force)
        {
            if (isKinematic)
            {
                return;
            }
            if (mode == ForceMode2D.Impulse)
            {
                angularVelocity += t / mass * Mathf.Rad2Deg;
            }
            else
            {
                torque += t;
            }
        }

        public void AddForceAtPosition(Vector2 f, Vector2 position, ForceMode2D mode = ForceMode2D.Force)
        {
            Vector2 r = position - (Vector2)transform.position;
            AddForce(f, mode);
            AddTorque(r.x * f.y - r.y * f.x, mode);
        }

        public void MoveRotation(float angle)
        {
            moveRot = angle;
            moveRotSet = true;
        }

        // Bodies never sleep in this stand-in, so there is nothing to wake.
        public void WakeUp()
        {
        }

        // Works out where this body is after dt; Place writes it once every body has been stepped.
        internal void Step(float dt)
        {
            if (!isKinematic)
            {
                velocity += (Physics2D.gravity * gravityScale + force / mass) * dt;
                angularVelocity += torque / mass * Mathf.Rad2Deg * dt;
            }
            force = Vector2.zero;
            torque = 0;
            if ((constraints & RigidbodyConstraints2D.FreezePositionX) != 0)
            {
                velocity.x = 0;
            }
            if ((constraints & RigidbodyConstraints2D.FreezePositionY) != 0)
            {
                velocity.y = 0;
            }
            if (freezeRotation)
            {
                angularVelocity = 0;
            }
            stepPos = transform.position;
            stepRot = rotation;
            nextPos = stepPos + velocity * dt;
            nextRot = moveRotSet ? moveRot : stepRot + angularVelocity * dt;
        }

        internal void Place()
        {
            if (isKinematic)
            {
                // Carried by a parent placed before it, then moved on from there by its own velocity.
                nextPos += (Vector2)transform.position - stepPos;
                nextRot += moveRotSet ? 0 : Mathf.DeltaAngle(stepRot, rotation);
            }
            moveRotSet = false;
            transform.position = new Vector3(nextPos.x, nextPos.y, transform.position.z);
            rotation = nextRot;
        }
    }
}
