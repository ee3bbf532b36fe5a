// Stand-in for the Unity engine (UnityEngine), not the engine: the camera, ray casts against box
// colliders, and the components that src/ and example/ call. Nothing is drawn and no physics is
// simulated; sounds print a line as they play.
using System;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Perspective, vertical field of view 60 degrees; screen points are pixels from the bottom-left.</summary>
    public class Camera : Behaviour
    {
        const float HalfView = 0.57735f; // tan(30 degrees)
        static float Aspect => (float)Screen.width / Screen.height;

        public static Camera main => allCameras.FirstOrDefault(c => c.CompareTag("MainCamera"));
        public static Camera[] allCameras => GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Camera>()).Where(c => c.enabled).ToArray();

        /// <summary>The z of the answer is the depth in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3((p.x / (p.z * HalfView * Aspect) + 1) * Screen.width / 2, (p.y / (p.z * HalfView) + 1) * Screen.height / 2, p.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            var d = new Vector3((2 * position.x / Screen.width - 1) * HalfView * Aspect, (2 * position.y / Screen.height - 1) * HalfView, 1);
            return new Ray(transform.position, transform.rotation * d);
        }
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction / direction.magnitude;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public Transform transform => collider.transform;
    }

    public static class Physics
    {
        /// <summary>
        /// The nearest box collider, of an object active in the hierarchy whose layer is in the mask,
        /// within maxDistance; each box is axis-aligned around its object, size times scale.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = -1)
        {
            hitInfo = default;
            float best = maxDistance;
            foreach (var box in GameObject.all.Where(g => g.activeInHierarchy && (layerMask & (1 << g.layer)) != 0).SelectMany(g => g.components.OfType<BoxCollider>()))
            {
                var center = box.transform.position;
                var half = Vector3.Scale(box.size, box.transform.lossyScale) * 0.5f;
                float near = 0, far = best;
                for (int axis = 0; axis < 3 && near <= far; axis++)
                {
                    float o = ray.origin[axis], d = ray.direction[axis], lo = center[axis] - MathF.Abs(half[axis]), hi = center[axis] + MathF.Abs(half[axis]);
                    if (d == 0)
                    {
                        if (o < lo || o > hi) near = float.PositiveInfinity;
                        continue;
                    }
                    float t1 = (lo - o) / d, t2 = (hi - o) / d;
                    near = MathF.Max(near, MathF.Min(t1, t2));
                    far = MathF.Min(far, MathF.Max(t1, t2));
                }
                if (near > far) continue;
                best = near;
                hitInfo = new RaycastHit { collider = box, point = ray.origin + ray.direction * near };
            }
            return hitInfo.collider != null;
        }
    }

    public class Collider : Component { }

    public class BoxCollider : Collider
    {
        public Vector3 size = new Vector3(1, 1, 1);
    }

    /// <summary>No physics is simulated: forces move nothing.</summary>
    public class Rigidbody : Component
    {
        public void AddForce(Vector3 force) { }
        public void AddTorque(Vector3 torque) { }
    }

    public class SpringJoint : Component
    {
        public float spring;
        public Rigidbody connectedBody;
    }

    public class CharacterJoint : Component
    {
        public Rigidbody connectedBody;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material shared;
        public Material material => shared ??= new Material();
    }

    public class LineRenderer : Renderer
    {
        public void SetPosition(int index, Vector3 position) { }
    }

    public class Material : Object
    {
        Color tint;
        /// <summary>Whether the game has set a colour.</summary>
        internal bool colorSet;
        public Texture mainTexture;
        public Vector2 mainTextureOffset;

        public Color color
        {
            get => tint;
            set { tint = value; colorSet = true; }
        }
    }

    public enum TextureFormat { RGB24 }

    public enum TextureWrapMode { Clamp }

    public class Texture : Object
    {
        public TextureWrapMode wrapMode;
    }

    /// <summary>Keeps the bytes it is given; nothing is decoded.</summary>
    public class Texture2D : Texture
    {
        byte[] data;

        public Texture2D(int width, int height, TextureFormat format, bool mipmap) { }

        public bool LoadImage(byte[] data)
        {
            this.data = data;
            return true;
        }

        public void Apply() { }
    }

    public class TextMesh : Component
    {
        public string text;
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            PlayClipAtPoint(clip, transform.position);
        }

        public void PlayDelayed(float delay) => Play();

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) => Console.WriteLine("sound: " + clip?.name);
    }
}
