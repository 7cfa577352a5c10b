// Stands in for the Unity engine, which can't run here: physics and rendering components hold
// their values and say them in one line; the host moves bodies and reports contacts in physics'
// place, and nothing is drawn.
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }
    public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic, ContinuousSpeculative }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
    }

    public class PhysicMaterial : Object { }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1, drag, angularDrag = 0.05f, maxAngularVelocity = 7;
        public RigidbodyInterpolation interpolation;
        public CollisionDetectionMode collisionDetectionMode;
        public bool isKinematic;

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        /// <summary>
        /// Prints the velocity and kinematic flag for the host's show command; Unity's own ToString
        /// gives the object's name and type instead.
        /// </summary>
        public override string ToString()
        {
            return "Rigidbody velocity " + velocity + (isKinematic ? " kinematic" : "");
        }
    }

    public struct JointSpring
    {
        public float spring, damper, targetPosition;
    }

    public struct JointLimits
    {
        public float min, max;
    }

    public class HingeJoint : Component
    {
        public bool useSpring;
        public JointSpring spring;
        public JointLimits limits;

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "HingeJoint target {0:0.##} spring {1:0.##}{2} limits {3:0.##}..{4:0.##}",
                spring.targetPosition, spring.spring, useSpring ? "" : " (off)", limits.min, limits.max);
        }
    }

    public class Collider : Component
    {
        public PhysicMaterial material;
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public class Collision
    {
        public Collider collider { get; }
        public Collision(Collider collider) { this.collider = collider; }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        public override string ToString()
        {
            return "Camera size " + orthographicSize.ToString("0.##", CultureInfo.InvariantCulture);
        }
    }

    public class Sprite : Object
    {
        public Bounds bounds { get; }

        /// <summary>Host side: a blank placeholder for missing art, of the given size.</summary>
        public Sprite(Vector3 size) { bounds = new Bounds(Vector3.zero, size); }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Mesh : Object
    {
        Vector3[] meshVertices = new Vector3[0];
        public Vector2[] uv;
        public int[] triangles;
        public Bounds bounds;

        public Vector3[] vertices
        {
            get { return (Vector3[])meshVertices.Clone(); }
            set { meshVertices = (Vector3[])value.Clone(); }
        }

        public void RecalculateBounds()
        {
            if (meshVertices.Length == 0) { bounds = new Bounds(); return; }
            Vector3 min = new Vector3(meshVertices.Min(v => v.x), meshVertices.Min(v => v.y), meshVertices.Min(v => v.z));
            Vector3 max = new Vector3(meshVertices.Max(v => v.x), meshVertices.Max(v => v.y), meshVertices.Max(v => v.z));
            bounds = new Bounds((min + max) / 2, max - min);
        }

        /// <summary>
        /// Leaves the mesh unchanged in this stub, while Unity works out normals from the
        /// triangles.
        /// </summary>
        public void RecalculateNormals() { }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class MeshRenderer : Component { }

    public class Font : Object { }

    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
    }
}
