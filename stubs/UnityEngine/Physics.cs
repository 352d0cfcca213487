// A plain stand-in for Unity's physics and renderers (not Unity, not PhysX): colliders are axis-aligned boxes,
// queries honour layer masks and skip disabled colliders and triggers, rigidbodies move under velocity, forces
// and gravity, stop on solid boxes and get OnTriggerEnter; joints, lines and materials hold their values.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public Collider collider;
    }

    public static class LayerMask
    {
        static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "Environment", "Player", "Grapple" };
        /// <summary>
        /// An unknown name gives an index of -1 and 1 &lt;&lt; -1, which C# reads as bit 31, where
        /// Unity's GetMask skips names it does not know. Names are summed rather than ORed, so a
        /// repeated name counts twice.
        /// </summary>
        public static int GetMask(params string[] layerNames) => layerNames.Sum(n => 1 << Array.IndexOf(layers, n));
    }

    public class Collider : Component
    {
        public bool enabled = true, isTrigger;
        internal virtual (Vector3 min, Vector3 max) Box => default;
        internal bool Live => enabled && gameObject.activeInHierarchy;

        private protected (Vector3, Vector3) Bounds(Vector3 center, Vector3 extents)
        {
            var c = transform.position + Vector3.Scale(center, transform.localScale);
            return (c - extents, c + extents);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        internal override (Vector3 min, Vector3 max) Box => Bounds(center, Vector3.Scale(size, transform.localScale) / 2);
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f, height = 2;
        internal override (Vector3 min, Vector3 max) Box => Bounds(center, Vector3.Scale(new Vector3(radius, MathF.Max(height / 2, radius), radius), transform.localScale));
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool useGravity = true;
        public float mass = 1;
        internal Vector3 force, impulse;
        internal List<Collider> touching = new();

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            // Acceleration and VelocityChange fall through to the Force branch, so Step divides
            // them by mass and scales them by the step time. Unity applies Acceleration regardless
            // of mass and VelocityChange at once regardless of mass.
            if (mode == ForceMode.Impulse)
                impulse += force;
            else
                this.force += force;
        }
    }

    public class SpringJoint : Component
    {
        public bool autoConfigureConnectedAnchor = true;
        public Vector3 connectedAnchor;
        public float maxDistance, spring, damper, massScale = 1;
    }

    public class Material : Object
    {
        readonly Dictionary<string, Vector4> vectors = new();
        public Color color = Color.white;
        public void SetVector(string name, Vector4 value) => vectors[name] = value;
        public Vector4 GetVector(string name) => vectors.GetValueOrDefault(name);
    }

    public class MaterialPropertyBlock
    {
        internal readonly Dictionary<string, float> floats = new();
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.GetValueOrDefault(name);
    }

    public class Renderer : Component
    {
        readonly MaterialPropertyBlock block = new();
        public bool enabled = true;
        public Material material { get; } = new();

        /// <summary>
        /// Merges the floats into the renderer's block and keeps keys that are not in properties,
        /// where Unity replaces the whole block.
        /// </summary>
        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            foreach (var p in properties.floats)
                block.floats[p.Key] = p.Value;
        }

        /// <summary>
        /// dest keeps the keys it already held, where Unity replaces the contents of dest.
        /// </summary>
        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            foreach (var p in block.floats)
                dest.floats[p.Key] = p.Value;
        }
    }

    public class LineRenderer : Renderer
    {
        Vector3[] points = Array.Empty<Vector3>();
        public int positionCount { get => points.Length; set => Array.Resize(ref points, value); }
        public void SetPosition(int index, Vector3 position) => points[index] = position;
        public Vector3 GetPosition(int index) => points[index];
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        /// <summary>
        /// Unity's default gravity is (0, -9.81, 0).
        /// </summary>
        public static Vector3 gravity = new(0, -20, 0);

        static List<Collider> Colliders() => Host.objects.SelectMany(g => g.components).OfType<Collider>().Where(c => c.Live).ToList();
        static List<Collider> Solids(int layerMask) => Colliders().Where(c => !c.isTrigger && (layerMask & 1 << c.gameObject.layer) != 0).ToList();

        static bool Overlap((Vector3 min, Vector3 max) a, (Vector3 min, Vector3 max) b)
            => a.min.x < b.max.x && a.max.x > b.min.x && a.min.y < b.max.y && a.max.y > b.min.y && a.min.z < b.max.z && a.max.z > b.min.z;

        /// <summary>
        /// orientation is ignored, so the box stays axis-aligned, and triggers never match. Unity
        /// rotates the box and by default also returns triggers.
        /// </summary>
        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = DefaultRaycastLayers)
            => Solids(layerMask).Where(c => Overlap(c.Box, (center - halfExtents, center + halfExtents))).ToArray();

        public static bool CheckBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = DefaultRaycastLayers)
            => OverlapBox(center, halfExtents, orientation, layerMask).Length > 0;

        /// <summary>
        /// The capsule is tested as the axis-aligned box around both end spheres, so colliders near
        /// its corners overlap here but not in Unity.
        /// </summary>
        public static Collider[] OverlapCapsule(Vector3 point0, Vector3 point1, float radius, int layerMask = DefaultRaycastLayers)
            => Solids(layerMask).Where(c => Overlap(c.Box, (Vector3.Min(point0, point1) - Vector3.one * radius, Vector3.Max(point0, point1) + Vector3.one * radius))).ToArray();

        public static bool CheckCapsule(Vector3 start, Vector3 end, float radius, int layerMask = DefaultRaycastLayers)
            => OverlapCapsule(start, end, radius, layerMask).Length > 0;

        public static bool Raycast(Ray ray, float maxDistance) => Raycast(ray.origin, ray.direction, out _, maxDistance);

        // The nearest box that the ray enters within maxDistance; a box that holds the origin is not hit.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            var d = direction.normalized;
            foreach (var c in Solids(layerMask))
            {
                var (min, max) = c.Box;
                float near = float.NegativeInfinity, far = float.PositiveInfinity;
                int axis = 0;
                for (int i = 0; i < 3; i++)
                {
                    if (MathF.Abs(d[i]) < 1e-6f)
                    {
                        if (origin[i] <= min[i] || origin[i] >= max[i]) far = -1;
                        continue;
                    }
                    float t1 = (min[i] - origin[i]) / d[i], t2 = (max[i] - origin[i]) / d[i];
                    if (MathF.Min(t1, t2) > near) { near = MathF.Min(t1, t2); axis = i; }
                    far = MathF.Min(far, MathF.Max(t1, t2));
                }
                if (near < 0 || near > far || near > maxDistance)
                    continue;
                maxDistance = near;
                var normal = Vector3.zero;
                normal[axis] = -MathF.Sign(d[axis]);
                hitInfo = new RaycastHit { point = origin + d * near, normal = normal, collider = c };
            }
            return hitInfo.collider != null;
        }

        // One step: forces and gravity, the move, a stop on top of a solid box fallen into or against its side, then OnTriggerEnter
        // on the body's scripts for each trigger that its colliders start to overlap.
        internal static void Step()
        {
            float dt = Time.deltaTime;
            foreach (var rb in Host.objects.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<Rigidbody>()).Where(r => r != null).ToList())
            {
                var own = rb.gameObject.components.OfType<Collider>().Where(c => c.Live).ToList();
                var body = own.Where(c => !c.isTrigger).ToList();
                var others = Solids(~0).Except(own).ToList();
                (Vector3 min, Vector3 max) Bounds() => (body.Select(b => b.Box.min).Aggregate(Vector3.Min), body.Select(b => b.Box.max).Aggregate(Vector3.Max));
                bool Touches(Collider c) => body.Any(b => Overlap(b.Box, c.Box));

                rb.velocity += rb.impulse / rb.mass + rb.force * (dt / rb.mass) + (rb.useGravity ? gravity * dt : Vector3.zero);
                rb.force = rb.impulse = Vector3.zero;
                var before = others.Where(Touches).ToList();
                float bottom = body.Count > 0 ? Bounds().min.y : 0;
                rb.transform.position += rb.velocity * dt;
                foreach (var c in others.Except(before))
                {
                    if (!Touches(c))
                        continue;
                    var (min, max) = c.Box;
                    var (bmin, bmax) = Bounds();
                    if (rb.velocity.y <= 0 && bottom >= max.y - 0.01f)
                    {
                        rb.transform.position += Vector3.up * (max.y - bmin.y);
                        rb.velocity.y = 0;
                        continue;
                    }
                    // Against a side: out along the shallower horizontal axis, that part of the velocity stopped.
                    int axis = MathF.Min(bmax.x - min.x, max.x - bmin.x) < MathF.Min(bmax.z - min.z, max.z - bmin.z) ? 0 : 2;
                    var p = rb.transform.position;
                    p[axis] += bmax[axis] - min[axis] < max[axis] - bmin[axis] ? min[axis] - bmax[axis] : max[axis] - bmin[axis];
                    rb.transform.position = p;
                    rb.velocity[axis] = 0;
                }

                var touching = Colliders().Except(own).Where(c => c.isTrigger && own.Any(b => Overlap(b.Box, c.Box))).ToList();
                foreach (var trigger in touching.Except(rb.touching))
                    foreach (var script in rb.gameObject.components.OfType<MonoBehaviour>().ToList())
                        script.Send("OnTriggerEnter", trigger);
                rb.touching = touching;
            }
        }
    }
}
