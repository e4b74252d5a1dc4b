// A stand-in for the Unity engine: the components that show things hold what they show, with no renderer,
// sound or video output, and the attributes and events the scripts use.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        const float orthographicSize = 5;

        /// <summary>
        /// This stub returns the first Camera it finds. Unity returns the first enabled camera
        /// tagged MainCamera.
        /// </summary>
        public static Camera main => FindFirstObjectByType<Camera>();

        /// <summary>An orthographic camera: screen pixels, origin bottom left, to world units.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            // This stub is always orthographic, with a fixed half-height of 5 units, and ignores
            // rotation. Unity uses the camera's own projection settings.
            var unit = 2 * orthographicSize / Screen.height;
            var p = transform.position;
            return new Vector3(p.x + (position.x - Screen.width / 2f) * unit, p.y + (position.y - Screen.height / 2f) * unit, 0);
        }
    }

    public class SpriteRenderer : Component
    {
        public Color color = Color.white;

        public override string ToString() => $"sprite {color}";
    }

    public class Animator : Behaviour
    {
        public float speed = 1;

        public override string ToString() => $"animator speed {speed}";
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new() { name = name, length = (float)lengthSamples / frequency };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, pitch = 1;
        bool playing;

        /// <summary>
        /// In this stub, Play only sets a flag that ToString reports. No sound plays, and the flag
        /// stays set after the clip would have ended, unlike in Unity.
        /// </summary>
        public void Play() => playing = true;

        public override string ToString() => $"audio {clip?.name} volume {volume:0.###} pitch {pitch:0.###}{(playing ? " playing" : "")}";
    }

    public class LineRenderer : Component
    {
        List<Vector3> positions = new();

        public Gradient colorGradient { get; set; } = new();

        public int positionCount
        {
            get => positions.Count;
            set => positions = Enumerable.Range(0, value).Select(i => i < positions.Count ? positions[i] : default).ToList();
        }

        public void SetPosition(int index, Vector3 position) => positions[index] = position;

        internal override Component Clone()
        {
            var clone = (LineRenderer)base.Clone();
            clone.positions = positions.ToList();
            return clone;
        }

        public override string ToString() => $"line {positionCount} points {colorGradient.Evaluate(0)}";
    }

    public class Texture2D : Object
    {
        int width, height;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>Reads a PNG's width and height from its header; no pixels are decoded.</summary>
        public bool LoadImage(byte[] data)
        {
            byte[] signature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
            if (data.Length < 24 || !data.Take(8).SequenceEqual(signature)) return false;
            width = System.Buffers.Binary.BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(16));
            height = System.Buffers.Binary.BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(20));
            return true;
        }

        public override string ToString() => $"{width}x{height}";
    }

    public enum KeyCode
    {
        Escape = 27,
        Space = 32
    }

    public class SerializeField : Attribute { }

    public class HideInInspector : Attribute { }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class SpaceAttribute : Attribute
    {
        public SpaceAttribute(float height) { }
    }

    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        internal readonly Type type;
        public RequireComponent(Type requiredComponent) => type = requiredComponent;
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Color color = Color.white;

        public override string ToString() => $"image {color}";
    }

    public class RawImage : Behaviour
    {
        public Texture2D texture;

        public override string ToString() => $"raw image {texture}";
    }

    public class Slider : Behaviour
    {
        public float value;

        public override string ToString() => $"slider {value:0.###}";
    }

    public class Text : Behaviour
    {
        public string text = "";

        public override string ToString() => $"text \"{text}\"";
    }
}

namespace UnityEngine.U2D
{
    public enum ShapeTangentMode
    {
        Linear,
        Continuous,
        Broken
    }

    public class Spline
    {
        readonly List<(Vector3 position, ShapeTangentMode mode, Vector3 left, Vector3 right)> points = new();

        public void Clear() => points.Clear();

        public void InsertPointAt(int index, Vector3 point) => points.Insert(index, (point, ShapeTangentMode.Linear, default, default));

        public void SetTangentMode(int index, ShapeTangentMode mode) => points[index] = points[index] with { mode = mode };

        public void SetLeftTangent(int index, Vector3 tangent) => points[index] = points[index] with { left = tangent };

        public void SetRightTangent(int index, Vector3 tangent) => points[index] = points[index] with { right = tangent };

        public override string ToString() => $"spline {points.Count} points {string.Join(" ", points.Select(p => p.position))}";
    }

    public class SpriteShapeController : Behaviour
    {
        public Spline spline { get; } = new();

        public override string ToString() => spline.ToString();
    }

    public class SpriteShapeRenderer : Component
    {
        public Color color = Color.white;

        public override string ToString() => $"shape {color}";
    }
}

namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour
    {
        public override string ToString() => "video";
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new();

        public void AddListener(UnityAction call) => listeners.Add(call);

        public void RemoveListener(UnityAction call) => listeners.Remove(call);

        public void Invoke()
        {
            foreach (var listener in listeners.ToArray()) listener();
        }
    }
}
