// Stand-in for the Unity engine: 2D physics state and messages. Detection is the physics engine's
// and is not rebuilt: the host reports through Engine.Touch and Engine.Part which colliders touch.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float mass = 1f;

        public void AddForce(Vector2 force) => velocity += force * (Time.fixedDeltaTime / mass);

        /// <summary>
        /// Fills the list with the colliders touching this body's colliders now; returns their count.
        /// </summary>
        public int GetContacts(List<ContactPoint2D> contacts)
        {
            contacts.Clear();
            foreach ((Collider2D a, Collider2D b) in Physics2D.touching)
            {
                if (!Physics2D.Meets(a, b))
                {
                    continue;
                }
                if (a.gameObject == gameObject)
                {
                    contacts.Add(new ContactPoint2D { collider = b });
                }
                else if (b.gameObject == gameObject)
                {
                    contacts.Add(new ContactPoint2D { collider = a });
                }
            }
            return contacts.Count;
        }
    }

    public class Rigidbody : Component
    {
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
    }

    public class Collision2D
    {
        internal Collision2D(Collider2D other)
        {
            gameObject = other.gameObject;
        }

        public GameObject gameObject { get; }

        public Transform transform => gameObject.transform;
    }

    public struct ContactPoint2D
    {
        public Collider2D collider { get; internal set; }
    }

    public static class Physics2D
    {
        internal static readonly HashSet<(Collider2D, Collider2D)> ignored = new HashSet<(Collider2D, Collider2D)>();
        internal static readonly List<(Collider2D a, Collider2D b)> touching = new List<(Collider2D a, Collider2D b)>();

        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2)
        {
            ignored.Add((collider1, collider2));
            ignored.Add((collider2, collider1));
        }

        /// <summary>
        /// No object in the stand-in has a layer, so no pair is affected.
        /// </summary>
        public static void IgnoreLayerCollision(int layer1, int layer2)
        {
        }

        internal static bool Meets(Collider2D a, Collider2D b) => !ignored.Contains((a, b)) && !(a is null) && !(b is null) && a.Live && b.Live;

        internal static bool Touching(Collider2D a, Collider2D b) => touching.Contains((a, b)) || touching.Contains((b, a));
    }
}
