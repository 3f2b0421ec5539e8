// Stand-in for the Unity engine's components and services (UnityEngine): only the members that are called.
// No rendering or sound: renderers hold a material, sources and particles note that they play.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public class HideInInspector : Attribute
    {
    }

    public class Material
    {
        public Color color = Color.white;

        public Material()
        {
        }

        public Material(Material source)
        {
            color = source.color;
        }
    }

    public class Renderer : Component
    {
        public Material material;

        internal override Component Copy()
        {
            Renderer copy = (Renderer)base.Copy();
            copy.material = material == null ? null : new Material(material);
            return copy;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Collider : Component
    {
        public bool enabled = true;

        internal virtual Vector3 extents { get { return Vector3.zero; } }

        internal bool live { get { return enabled && gameObject.activeInHierarchy; } }

        internal Vector3 min { get { return transform.position - extents; } }
        internal Vector3 max { get { return transform.position + extents; } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        internal override Vector3 extents { get { return size * 0.5f; } }
    }

    /// <summary>
    /// A kinematic body stays put; any other turns by its angular velocity each frame and slows by a small
    /// drag. AddTorque adds to the angular velocity as on a body of unit inertia.
    /// </summary>
    public class Rigidbody : Component
    {
        bool kinematic;
        public Vector3 angularVelocity;

        public bool isKinematic
        {
            get { return kinematic; }
            set
            {
                kinematic = value;
                angularVelocity = Vector3.zero;
            }
        }

        public void AddTorque(Vector3 torque)
        {
            angularVelocity += torque;
        }

        internal void Step()
        {
            if (!kinematic)
            {
                transform.localRotation = transform.localRotation * Quaternion.Euler(angularVelocity * (Mathf.Rad2Deg * Time.deltaTime));
                angularVelocity = angularVelocity * (1 - 0.05f * Time.deltaTime);
            }
        }
    }

    public class Animation : Component
    {
        string playing;

        public void Play(string clip)
        {
            // A played clip counts as playing until another is played, unlike Unity, where a clip
            // that is not looped stops at its end.
            playing = clip;
        }

        public bool IsPlaying(string clip)
        {
            return playing == clip;
        }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1;
        public float pitch = 1;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public class Camera : Behaviour
    {
        // A ray along +z from the camera, shifted by the point's offset from the screen centre.
        public Ray ScreenPointToRay(Vector3 position)
        {
            return new Ray(transform.position + new Vector3(position.x - Screen.width / 2f, position.y - Screen.height / 2f, 0), Vector3.forward);
        }
    }

    /// <summary>
    /// Boxes of the enabled colliders, not turned with their objects; trigger messages go to the scripts
    /// of a Rigidbody's object when its own or its children's colliders start to overlap another.
    /// </summary>
    public static class Physics
    {
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        static Collider[] Live()
        {
            return GameObject.all.SelectMany(g => g.components.OfType<Collider>()).Where(c => c.live).ToArray();
        }

        public static bool CheckSphere(Vector3 position, float radius)
        {
            return Live().Any(c => Vector3.Distance(position, Closest(c, position)) <= radius);
        }

        static Vector3 Closest(Collider c, Vector3 p)
        {
            return new Vector3(Math.Clamp(p.x, c.min.x, c.max.x), Math.Clamp(p.y, c.min.y, c.max.y), Math.Clamp(p.z, c.min.z, c.max.z));
        }

        public static bool Raycast(Ray ray, out RaycastHit hit)
        {
            hit = new RaycastHit();
            float nearest = float.MaxValue;
            foreach (Collider c in Live())
            {
                // near starts at 0, so a box that holds the ray's origin is hit, unlike Unity,
                // whose raycasts miss colliders they start inside.
                float near = 0, far = float.MaxValue;
                for (int i = 0; i < 3; i++)
                {
                    if (ray.direction[i] == 0)
                    {
                        far = ray.origin[i] < c.min[i] || ray.origin[i] > c.max[i] ? -1 : far;
                        continue;
                    }
                    float a = (c.min[i] - ray.origin[i]) / ray.direction[i], b = (c.max[i] - ray.origin[i]) / ray.direction[i];
                    near = Math.Max(near, Math.Min(a, b));
                    far = Math.Min(far, Math.Max(a, b));
                }
                if (near <= far && near < nearest)
                {
                    nearest = near;
                    // Only collider is set, and point, distance and the rest keep their defaults,
                    // unlike Unity, which fills them for a hit.
                    hit.collider = c;
                }
            }
            return hit.collider != null;
        }

        internal static void Step()
        {
            Collider[] live = Live();
            var now = new HashSet<(Collider, Collider)>();
            var entered = new List<(Rigidbody, Collider)>();
            foreach (Rigidbody body in GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Rigidbody>()).ToArray())
            {
                body.Step();
                Collider[] own = body.gameObject.GetComponentsInChildren<Collider>().Where(c => c.live).ToArray();
                Collider[] others = live.Except(own).ToArray();
                foreach (Collider mine in own)
                {
                    foreach (Collider other in others.Where(o => Overlap(mine, o)))
                    {
                        if (now.Add((mine, other)) && !touching.Contains((mine, other)))
                        {
                            entered.Add((body, other));
                        }
                    }
                }
            }
            touching = now;
            foreach ((Rigidbody body, Collider other) in entered)
            {
                // Only scripts on the body's object receive OnTriggerEnter, and colliders have no
                // trigger flag; Unity also tells the other object and sends it only when a
                // collider is a trigger.
                foreach (MonoBehaviour script in body.gameObject.components.OfType<MonoBehaviour>().ToArray())
                {
                    script.Send("OnTriggerEnter", other);
                }
            }
        }

        static bool Overlap(Collider a, Collider b)
        {
            for (int i = 0; i < 3; i++)
            {
                if (a.max[i] < b.min[i] || b.max[i] < a.min[i])
                {
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Kept in memory for the life of the process.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values = new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue = 0)
        {
            return values.TryGetValue(key, out object value) ? (int)value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            values[key] = value;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return values.TryGetValue(key, out object value) ? (string)value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            values[key] = value;
        }

        public static void DeleteAll()
        {
            values.Clear();
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float smoothDeltaTime { get; internal set; }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 800 × 480, unlike Unity, which reports the real screen or window size.
        /// </summary>
        public static int width { get { return 800; } }
        public static int height { get { return 480; } }
    }

    public enum KeyCode
    {
        A,
        D,
        LeftArrow,
        RightArrow
    }

    public enum TouchPhase
    {
        Began
    }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    /// <summary>
    /// The input of this frame, set by EngineHost before it.
    /// </summary>
    public static class Input
    {
        internal static HashSet<KeyCode> keys = new HashSet<KeyCode>();
        internal static List<Touch> touches = new List<Touch>();
        internal static bool mouse, mouseBefore;

        public static Vector3 mousePosition { get; internal set; }
        public static int touchCount { get { return touches.Count; } }

        public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }
        public static Touch GetTouch(int index) { return touches[index]; }
        /// <summary>
        /// The button argument is ignored in all three, unlike Unity, where 0, 1 and 2 are the
        /// left, right and middle buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return mouse && !mouseBefore; }
        public static bool GetMouseButton(int button) { return mouse; }
        public static bool GetMouseButtonUp(int button) { return !mouse && mouseBefore; }
    }

    public static class Application
    {
        public static int loadedLevel { get { return 0; } }

        // The level is built again at the end of the frame, as in Unity.
        public static void LoadLevel(int index)
        {
            // The index is ignored and the same scene is built again, unlike Unity, which loads
            // the level given.
            EngineHost.LoadLater();
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }
    }
}
