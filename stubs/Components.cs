// Stand-in of the Unity engine (not Unity's code): camera, input, 2D overlaps, animation, audio,
// particles, UI and gizmos, with just the members that the scripts call. Nothing is rendered.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        // The stand-in's screen is this many pixels high.
        private const float ScreenHeight = 1080;

        public float orthographicSize, aspect;

        public static Camera main =>
            GameObject.FindGameObjectsWithTag("MainCamera").Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);

        // The view reaches orthographicSize up and down from the camera, and aspect times that
        // to each side.
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            return new Vector3(
                transform.position.x + (2 * position.x - 1) * orthographicSize * aspect,
                transform.position.y + (2 * position.y - 1) * orthographicSize,
                position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return new Vector3(
                ((position.x - transform.position.x) / (orthographicSize * aspect) + 1) / 2 * ScreenHeight * aspect,
                ((position.y - transform.position.y) / orthographicSize + 1) / 2 * ScreenHeight,
                position.z);
        }
    }

    public class Renderer : Component
    {
        public Bounds bounds;
    }

    public struct Bounds
    {
        public Vector3 size;
    }

    // A circle of this radius around the object's position.
    public class Collider2D : Behaviour
    {
        public float radius;
    }

    public struct LayerMask
    {
        public int value;
    }

    public static class Physics2D
    {
        public static Collider2D OverlapCircle(Vector2 point, float radius)
        {
            return OverlapCircleAll(point, radius, -1).FirstOrDefault();
        }

        // The enabled colliders of active objects on the mask's layers that touch the circle.
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask)
        {
            return Engine.objects
                .Where(o => (layerMask & 1 << o.layer) != 0)
                .SelectMany(o => o.components.OfType<Collider2D>())
                .Where(c => c.IsLive && Touches(c, point, radius))
                .ToArray();
        }

        private static bool Touches(Collider2D collider, Vector2 point, float radius)
        {
            float dx = collider.transform.position.x - point.x, dy = collider.transform.position.y - point.y;
            return Math.Sqrt(dx * dx + dy * dy) <= radius + collider.radius;
        }
    }

    public static class Input
    {
        // Set by the host: the keys held and the touches of this frame.
        public static readonly HashSet<string> heldKeys = new HashSet<string>();
        public static readonly List<Touch> touches = new List<Touch>();

        public static int touchCount => touches.Count;

        public static bool GetKey(string name)
        {
            return heldKeys.Contains(name);
        }

        public static Touch GetTouch(int index)
        {
            return touches[index];
        }
    }

    public struct Touch
    {
        public Vector2 deltaPosition;
    }

    public class AnimationClip : Object
    {
        public float length;

        // The method that the clip's end calls on the object, as an animation event does.
        public string endEvent;
    }

    public class Animation : Behaviour
    {
        // Played on each activation.
        public AnimationClip clip;
        public readonly List<AnimationClip> clips = new List<AnimationClip>();
        private AnimationClip playing;
        private float time;

        // A clip that is playing is not restarted.
        public void Play(string animation)
        {
            if (!IsPlaying(animation))
            {
                playing = clips.Find(c => c.name == animation);
                time = 0;
            }
        }

        public bool IsPlaying(string name)
        {
            return playing != null && playing.name == name;
        }

        internal override void OnActivate()
        {
            playing = clip;
            time = 0;
        }

        internal override void Tick(float deltaTime)
        {
            if (playing == null || (time += deltaTime) < playing.length)
            {
                return;
            }
            var ended = playing;
            playing = null;
            if (ended.endEvent != null)
            {
                gameObject.SendMessage(ended.endEvent);
            }
        }
    }

    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool playOnAwake, loop;
        private bool playing;
        private float time;

        public bool isPlaying => playing && IsLive;

        public void Play()
        {
            playing = true;
            time = 0;
        }

        public void Pause()
        {
            playing = false;
        }

        internal override void OnActivate()
        {
            playing = playOnAwake;
            time = 0;
        }

        // A clip that does not loop stops once it has run out.
        internal override void Tick(float deltaTime)
        {
            if (playing && (time += deltaTime) >= clip.length && !loop)
            {
                playing = false;
            }
        }
    }

    public class ParticleSystem : Component
    {
        public float startLifetime;
        private bool loop;
        private float rateOverTime;

        public MainModule main => new MainModule { system = this };
        public EmissionModule emission => new EmissionModule { system = this };

        // The modules write through to their system.
        public struct MainModule
        {
            internal ParticleSystem system;

            public bool loop { set => system.loop = value; }
            public float startLifetime { set => system.startLifetime = value; }
        }

        public struct EmissionModule
        {
            internal ParticleSystem system;

            public float rateOverTime { set => system.rateOverTime = value; }
        }
    }

    public class Canvas : Behaviour { }

    // The editor's scene-view drawing: the stand-in prints each shape.
    public static class Gizmos
    {
        public static Color color;

        public static void DrawWireSphere(Vector3 center, float radius)
        {
            Console.WriteLine($"gizmo: wire sphere at {center}, radius {radius}, {color}");
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
    }
}
