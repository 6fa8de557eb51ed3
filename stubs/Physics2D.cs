// Plain stand-in for Unity's 2D physics: axis-aligned boxes, gravity, resting contacts and the
// contact messages, written from the scripts' calls. Not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic, Static }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public RigidbodyType2D bodyType;
        public float gravityScale = 1;
    }

    public class Collider2D : Component
    {
        public Vector2 size = new Vector2(1, 1);
        public Vector2 offset;
        public bool isTrigger;

        public Bounds bounds => new Bounds { center = transform.position + (Vector3)offset, size = size };
    }

    public class BoxCollider2D : Collider2D { }

    public class Collision2D
    {
        public GameObject gameObject;
    }

    public struct Bounds
    {
        public Vector3 center, size;

        public Vector3 min => center - size * 0.5f;
        public Vector3 max => center + size * 0.5f;
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;

        public Transform transform => collider?.transform;

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        const float Gravity = -9.81f, Overlapping = -0.0001f, Touching = 0.01f;
        internal static readonly HashSet<(int, int)> ignored = new HashSet<(int, int)>();
        internal static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
        {
            if (ignore)
            {
                ignored.Add(LayerPair(layer1, layer2));
            }
            else
            {
                ignored.Remove(LayerPair(layer1, layer2));
            }
        }

        /// <summary>
        /// angle is ignored here, where Unity turns the box by it, and the hit is the first
        /// matching collider in scene order rather than the nearest along the cast, as Unity gives.
        /// </summary>
        public static RaycastHit2D BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance, int layerMask)
        {
            var swept = new Bounds
            {
                center = origin + direction * (distance / 2),
                size = new Vector2(size.x + Math.Abs(direction.x) * distance, size.y + Math.Abs(direction.y) * distance),
            };
            return new RaycastHit2D
            {
                collider = Colliders().FirstOrDefault(c => (layerMask & 1 << c.gameObject.layer) != 0 && Overlap(swept, c.bounds, Overlapping)),
            };
        }

        internal static void Simulate(float deltaTime)
        {
            // Bodies are found through their colliders, so a dynamic Rigidbody2D on an object with
            // no collider gets no gravity or motion here; Unity moves it all the same.
            foreach (var body in Colliders().Select(c => c.GetComponent<Rigidbody2D>()).Where(IsDynamic).Distinct().ToArray())
            {
                body.velocity.y += Gravity * body.gravityScale * deltaTime;
                Move(body, new Vector2(body.velocity.x * deltaTime, 0));
                Move(body, new Vector2(0, body.velocity.y * deltaTime));
            }

            var all = Colliders().ToArray();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < all.Length; i++)
            {
                for (int j = i + 1; j < all.Length; j++)
                {
                    var (a, b) = (all[i], all[j]);
                    if (a.gameObject != b.gameObject && (IsDynamic(a.GetComponent<Rigidbody2D>()) || IsDynamic(b.GetComponent<Rigidbody2D>()))
                        && Collide(a, b) && Overlap(a.bounds, b.bounds, a.isTrigger || b.isTrigger ? Overlapping : Touching))
                    {
                        now.Add((a, b));
                    }
                }
            }
            foreach (var (a, b) in now.Except(contacts).ToArray())
            {
                if (a.isTrigger || b.isTrigger)
                {
                    Engine.Send(a.gameObject, "OnTriggerEnter2D", b);
                    Engine.Send(b.gameObject, "OnTriggerEnter2D", a);
                }
                else
                {
                    Engine.Send(a.gameObject, "OnCollisionEnter2D", new Collision2D { gameObject = b.gameObject });
                    Engine.Send(b.gameObject, "OnCollisionEnter2D", new Collision2D { gameObject = a.gameObject });
                }
            }
            // Exits are sent only for trigger pairs: a solid contact that ends sends no
            // OnCollisionExit2D, and no Stay message is sent at all, while Unity sends both.
            foreach (var (a, b) in contacts.Except(now).Where(p => p.Item1.isTrigger || p.Item2.isTrigger).ToArray())
            {
                Engine.Send(a.gameObject, "OnTriggerExit2D", b);
                Engine.Send(b.gameObject, "OnTriggerExit2D", a);
            }
            contacts = now;
        }

        // Moves a body along one axis, stopping it against the first solid collider in its way
        static void Move(Rigidbody2D body, Vector2 step)
        {
            if (step.x == 0 && step.y == 0)
            {
                return;
            }
            var own = body.GetComponent<Collider2D>();
            body.transform.position += new Vector3(step.x, step.y);
            foreach (var other in Colliders().Where(c => !c.isTrigger && c.gameObject != body.gameObject && Collide(own, c)))
            {
                var (mine, theirs) = (own.bounds, other.bounds);
                if (Overlap(mine, theirs, Overlapping))
                {
                    var position = body.transform.position;
                    if (step.x != 0)
                    {
                        position.x += step.x > 0 ? theirs.min.x - mine.max.x : theirs.max.x - mine.min.x;
                        body.velocity.x = 0;
                    }
                    else
                    {
                        position.y += step.y > 0 ? theirs.min.y - mine.max.y : theirs.max.y - mine.min.y;
                        body.velocity.y = 0;
                    }
                    body.transform.position = position;
                }
            }
        }

        static IEnumerable<Collider2D> Colliders() =>
            Engine.objects.Where(o => o.activeSelf).SelectMany(o => o.components.OfType<Collider2D>());

        static bool IsDynamic(Rigidbody2D body) => body != null && body.bodyType == RigidbodyType2D.Dynamic;

        static bool Collide(Collider2D a, Collider2D b) => !ignored.Contains(LayerPair(a.gameObject.layer, b.gameObject.layer));

        static (int, int) LayerPair(int layer1, int layer2) => (Math.Min(layer1, layer2), Math.Max(layer1, layer2));

        static bool Overlap(Bounds a, Bounds b, float margin) =>
            a.min.x < b.max.x + margin && b.min.x < a.max.x + margin && a.min.y < b.max.y + margin && b.min.y < a.max.y + margin;
    }
}
