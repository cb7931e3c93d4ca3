// Stand-in for Unity's rendering, audio and animation components and assets. They keep state
// only (nothing is drawn or played): Camera, Renderer, SpriteRenderer, MeshRenderer, MeshFilter,
// Mesh, Material, Texture2D, Sprite (its bounds from its size at 100 pixels per unit), TextAsset,
// AudioSource, AudioClip, ParticleSystem, and the Animator, which keeps triggers, floats and speed
// and, where the host gives it clip events, calls the clip's method when its trigger's clip ends.
// Triggers the host puts in one motion take turns, as a state machine's clips do: a trigger of
// the motion ends the clip it was playing, and that clip's events still ahead never fire. Clips
// of other motions run alongside and keep their events.
// Also the attributes the game's scripts carry.
using System;
using System.Collections.Generic;
using UnityStandIn;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        internal static readonly List<Camera> all = new List<Camera>();

        public float orthographicSize = 5f;

        /// <summary>The first enabled camera tagged MainCamera in the scene.</summary>
        public static Camera main
        {
            get { return all.Find(c => !c.destroyed && c.isActiveAndEnabled && c.tag == "MainCamera" && !c.gameObject.IsAsset); }
        }

        public float aspect { get { return (float)Screen.width / Screen.height; } }
    }

    public enum AnimatorUpdateMode
    {
        Normal,
        AnimatePhysics,
        UnscaledTime,
    }

    public class Animator : Behaviour
    {
        /// <summary>A clip event the host wires: the trigger starts a clip of this length that ends by calling the method.</summary>
        [Serializable]
        internal class ClipEvent
        {
            public string trigger, method;
            public float length;
        }

        internal List<ClipEvent> clipEvents = new List<ClipEvent>();
        internal List<string[]> motions = new List<string[]>();
        [NonSerialized] private HashSet<string> triggers = new HashSet<string>();
        [NonSerialized] private Dictionary<string, float> floats = new Dictionary<string, float>();

        public float speed = 1f;
        public AnimatorUpdateMode updateMode;

        public void AddClipEvent(string trigger, string method, float length)
        {
            clipEvents.Add(new ClipEvent { trigger = trigger, method = method, length = length });
        }

        /// <summary>Puts the triggers' clips in one motion: each ends the one playing.</summary>
        public void AddMotion(params string[] triggers)
        {
            motions.Add(triggers);
        }

        public void SetTrigger(string name)
        {
            triggers.Add(name);
            foreach (string[] motion in motions)
                if (Array.IndexOf(motion, name) >= 0)
                    Engine.EndClips(this, motion);
            foreach (ClipEvent e in clipEvents)
                if (e.trigger == name)
                    Engine.ScheduleClipEvent(this, name, e.method, e.length);
        }

        public void ResetTrigger(string name)
        {
            triggers.Remove(name);
            Engine.CancelClipEvents(this, name);
        }
        public void SetFloat(string name, float value) { floats[name] = value; }
        public void StopPlayback() { }
    }

    public class AnimationClip : Object
    {
        public float length;
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1f;
        public bool mute;
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }
        public void PlayDelayed(float delay) { isPlaying = true; }
        public void Pause() { isPlaying = false; }
        public void UnPause() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        /// <summary>A renderer starts with the engine's default material, as in Unity.</summary>
        public Material material = new Material { name = "Default-Material" };
        public Material sharedMaterial { get { return material; } set { material = value; } }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
    }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
        private Color[] colorArray = new Color[0];

        /// <summary>Never null: an empty array means the mesh has no vertex colours.</summary>
        public Color[] colors { get { return (Color[])colorArray.Clone(); } set { colorArray = value == null ? new Color[0] : (Color[])value.Clone(); } }

        internal override Object CloneAsset()
        {
            var copy = (Mesh)base.CloneAsset();
            copy.vertices = (Vector3[])vertices.Clone();
            copy.triangles = (int[])triangles.Clone();
            return copy;
        }
    }

    public class Material : Object
    {
        private Dictionary<string, Color> colors = new Dictionary<string, Color>();
        private Dictionary<string, float> floats = new Dictionary<string, float>();

        internal Material() { }

        public Material(Material source)
        {
            if (source is null)
                return;
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
            floats = new Dictionary<string, float>(source.floats);
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public void SetColor(string name, Color value) { colors[name] = value; }
        public Color GetColor(string name) { return colors.TryGetValue(name, out Color c) ? c : Color.white; }
        public void SetFloat(string name, float value) { floats[name] = value; }

        internal override Object CloneAsset() { return new Material(this); }
    }

    public class Texture2D : Object
    {
        public int width { get; private set; }
        public int height { get; private set; }

        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        /// <summary>Takes the image's size from the PNG data; false when it is not a PNG.</summary>
        public bool LoadImage(byte[] data)
        {
            if (!Png.TryReadSize(data, out int w, out int h))
                return false;
            width = w;
            height = h;
            return true;
        }
    }

    public class Sprite : Object
    {
        public const float PixelsPerUnit = 100f;

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width / PixelsPerUnit, rect.height / PixelsPerUnit, 0f)); } }

        internal Sprite() { }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, name = texture?.name ?? "" };
        }
    }

    public class TextAsset : Object
    {
        public string text { get; private set; }
        public TextAsset(string text) { this.text = text; }
    }

    public class ParticleSystem : Component
    {
    }

    #region Attributes
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public readonly float min, max;
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }
    #endregion
}
