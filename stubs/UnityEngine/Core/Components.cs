// Stand-in for Unity's rendering, audio and animation components and assets: they hold values only, nothing is drawn or played.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Activator.CreateInstance(type, true);
    }

    public class Shader : Object
    {
        /// <summary>
        /// Always returns a new shader carrying the given name, whereas Unity returns null when no
        /// shader of that name exists.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        /// <summary>
        /// Each read gives a new 4x4 texture, whereas Unity hands back one shared built-in white
        /// texture.
        /// </summary>
        public static Texture2D whiteTexture => new Texture2D(4, 4);
        /// <summary>
        /// SetPixel stores nothing and GetPixel always answers white, unlike Unity, where written
        /// pixels can be read back.
        /// </summary>
        public void SetPixel(int x, int y, Color color) { }
        public Color GetPixel(int x, int y) => Color.white;
        public void Apply() { }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public Shader shader { get; set; }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; color = source.color; mainTexture = source.mainTexture; mainTextureOffset = source.mainTextureOffset; mainTextureScale = source.mainTextureScale; foreach (var kv in source.colors) colors[kv.Key] = kv.Value; }
        public Material() { }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get; set; }
        public Vector2 mainTextureOffset { get; set; }
        public Vector2 mainTextureScale { get; set; } = Vector2.one;
        public void SetColor(string name, Color value) => colors[name] = value;
        public Color GetColor(string name) => colors.TryGetValue(name, out var c) ? c : Color.white;
        /// <summary>
        /// The float is thrown away here, whereas Unity keeps it on the material.
        /// </summary>
        public void SetFloat(string name, float value) { }
        /// <summary>
        /// Only "_MainTex" is kept, and any other texture name is ignored, whereas Unity stores a
        /// texture under each property name.
        /// </summary>
        public void SetTexture(string name, Texture value) { if (name == "_MainTex") mainTexture = value; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public Bounds bounds => new Bounds(new Vector3((rect.width / 2 - pivot.x) / pixelsPerUnit, (rect.height / 2 - pivot.y) / pixelsPerUnit), new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit));
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, name = texture?.name ?? "" };
    }

    public class AudioClip : Object
    {
        public float length { get; set; } = 1f;
        public int samples => (int)(length * frequency);
        public int frequency { get; set; } = 44100;
        public int channels { get; set; } = 1;
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency, channels = channels, frequency = frequency };
        /// <summary>
        /// No samples are stored, yet true is returned; Unity keeps the data in the clip.
        /// </summary>
        public bool SetData(float[] data, int offsetSamples) => true;
    }

    public class Mesh : Object
    {
        /// <summary>
        /// A new mesh reports a unit cube around the origin here, whereas an empty Unity mesh has
        /// zero-size bounds.
        /// </summary>
        public Bounds bounds { get; set; } = new Bounds(Vector3.zero, Vector3.one);
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; } = new Mesh();
        /// <summary>
        /// mesh and sharedMesh are the same object here, whereas Unity's mesh getter gives the
        /// renderer its own copy of the shared mesh.
        /// </summary>
        public Mesh sharedMesh { get => mesh; set => mesh = value; }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        [NonSerialized] internal bool wasVisible;
        Material materialValue;
        /// <summary>
        /// The material is created on first read and then shared with sharedMaterial, whereas
        /// Unity's material getter clones the shared material for this renderer.
        /// </summary>
        public Material material { get => materialValue ??= new Material(); set => materialValue = value; }
        public Material sharedMaterial { get => material; set => material = value; }
        /// <summary>
        /// Only one material is held, so reading gives a one-element array and writing keeps just
        /// the first entry, whereas Unity keeps every slot.
        /// </summary>
        public Material[] materials { get => new[] { material }; set => material = value.FirstOrDefault(); }
        public Material[] sharedMaterials { get => materials; set => materials = value; }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public bool isVisible => wasVisible;
        protected virtual Vector3 LocalSize => GetComponent<MeshFilter>()?.mesh?.bounds.size ?? Vector3.zero;
        protected virtual Vector3 LocalCenter => GetComponent<MeshFilter>()?.mesh?.bounds.center ?? Vector3.zero;
        public Bounds bounds
        {
            get
            {
                var s = transform.lossyScale;
                var size = Vector3.Scale(LocalSize, s);
                return new Bounds(transform.TransformPoint(LocalCenter), new Vector3(Mathf.Abs(size.x), Mathf.Abs(size.y), Mathf.Abs(size.z)));
            }
        }

        // OnBecameVisible/OnBecameInvisible when the renderer's bounds enter or leave the main camera's view.
        internal static void UpdateVisibility()
        {
            var cam = Camera.main;
            foreach (var go in Engine.AllObjects(false).ToList())
                foreach (var r in go.components.OfType<Renderer>().ToArray())
                {
                    // Visibility here comes only from the main camera's rough bounds test, whereas
                    // Unity counts any camera that renders the object.
                    bool visible = r.enabled && cam != null && cam.Sees(r.bounds);
                    if (visible == r.wasVisible) continue;
                    r.wasVisible = visible;
                    foreach (var mb in go.components.OfType<MonoBehaviour>().ToArray())
                        if (!mb.destroyed) Engine.Call(mb, visible ? "OnBecameVisible" : "OnBecameInvisible");
                }
        }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
        protected override Vector3 LocalSize => sprite != null ? sprite.bounds.size : Vector3.zero;
        protected override Vector3 LocalCenter => sprite != null ? sprite.bounds.center : Vector3.zero;
    }

    public class LineRenderer : Renderer
    {
        Vector3[] points = new Vector3[0];
        public int positionCount { get => points.Length; set => Array.Resize(ref points, value); }
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public bool useWorldSpace { get; set; } = true;
        public void SetPosition(int index, Vector3 position) => points[index] = position;
        public Vector3 GetPosition(int index) => points[index];
        public void SetPositions(Vector3[] positions) => points = (Vector3[])positions.Clone();
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
        public int fontSize { get; set; }
    }

    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public int cullingMask { get; set; } = -1;
        public float depth { get; set; }
        public Color backgroundColor { get; set; } = Color.black;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        /// <summary>
        /// Width and height come from the whole screen and ignore rect, whereas Unity scales the
        /// pixel size by the camera's viewport rect.
        /// </summary>
        public float aspect => (float)pixelWidth / pixelHeight;
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;

        public static Camera main => Engine.AllObjects(false).Where(g => g.CompareTag("MainCamera"))
            .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
        /// <summary>
        /// Returns the main camera, whereas Unity gives the camera now rendering and null outside
        /// rendering.
        /// </summary>
        public static Camera current => main;
        public static Camera[] allCameras => Engine.AllObjects(false).SelectMany(g => g.GetComponents<Camera>()).Where(c => c.enabled).ToArray();

        float HalfHeight(float distance) => orthographic ? orthographicSize : distance * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
        public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / pixelWidth, p.y / pixelHeight, p.z);
        public Vector3 ViewportToScreenPoint(Vector3 p) => new Vector3(p.x * pixelWidth, p.y * pixelHeight, p.z);
        public Vector3 ViewportToWorldPoint(Vector3 p)
        {
            float h = HalfHeight(p.z), w = h * aspect;
            return transform.TransformPoint(new Vector3((p.x * 2 - 1) * w, (p.y * 2 - 1) * h, p.z)) - transform.TransformPoint(Vector3.zero) + transform.position;
        }
        public Vector3 WorldToViewportPoint(Vector3 world)
        {
            var local = Quaternion.Inverse(transform.rotation) * (world - transform.position);
            float h = HalfHeight(local.z), w = h * aspect;
            return new Vector3(w == 0 ? 0.5f : (local.x / w + 1) / 2, h == 0 ? 0.5f : (local.y / h + 1) / 2, local.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 p) => ViewportToWorldPoint(ScreenToViewportPoint(p));
        public Vector3 WorldToScreenPoint(Vector3 p) => ViewportToScreenPoint(WorldToViewportPoint(p));

        internal bool Sees(Bounds b)
        {
            var local = Quaternion.Inverse(transform.rotation) * (b.center - transform.position);
            float r = b.extents.magnitude;
            if (local.z + r < nearClipPlane && !orthographic) return false;
            float h = HalfHeight(Math.Max(local.z, nearClipPlane)), w = h * aspect;
            return Math.Abs(local.x) <= w + r && Math.Abs(local.y) <= h + r;
        }
    }

    public enum LightType { Spot, Directional, Point, Area }

    public class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool isPlaying { get; set; }
        public float time { get; set; }
        /// <summary>
        /// Only the flag is set: nothing plays, and a non-looping clip never ends by itself, unlike
        /// Unity.
        /// </summary>
        public void Play() => isPlaying = clip != null;
        public void Play(ulong delay) => Play();
        public void PlayDelayed(float delay) => Play();
        /// <summary>
        /// One-shot and at-point playback do nothing here, whereas Unity plays the clip, and
        /// PlayClipAtPoint also creates a temporary object.
        /// </summary>
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
        public void Stop() => isPlaying = false;
        public void Pause() => isPlaying = false;
        public void UnPause() => isPlaying = clip != null;
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
    }

    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

    public class RuntimeAnimatorController : Object { }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }
        public string currentState { get; private set; } = "";
        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && v is bool b && b;
        public void SetInteger(string name, int value) => parameters[name] = value;
        public int GetInteger(string name) => parameters.TryGetValue(name, out var v) && v is int i ? i : 0;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public float GetFloat(string name) => parameters.TryGetValue(name, out var v) && v is float f ? f : 0f;
        /// <summary>
        /// A trigger is stored as a true bool and stays set until ResetTrigger, unlike Unity, where
        /// a transition consumes it. Any parameter name is accepted.
        /// </summary>
        public void SetTrigger(string name) => parameters[name] = true;
        public void ResetTrigger(string name) => parameters.Remove(name);
        /// <summary>
        /// Only the state name is recorded, since no state machine runs.
        /// </summary>
        public void Play(string stateName) => currentState = stateName;
        public void Play(string stateName, int layer) => currentState = stateName;
        public void Play(string stateName, int layer, float normalizedTime) => currentState = stateName;
        public void Rebind() => parameters.Clear();
    }

    public class AnimationClip : Object
    {
        public float length { get; set; } = 1f;
    }

    public class Animation : Behaviour
    {
        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public bool isPlaying { get; private set; }
        public string lastPlayed { get; private set; } = "";
        /// <summary>
        /// Returns true and stays playing even with no clip, whereas Unity returns false when
        /// nothing can be played and stops at the clip's end.
        /// </summary>
        public bool Play() { isPlaying = true; return true; }
        public bool Play(string animation) { lastPlayed = animation; isPlaying = true; return true; }
        public void Stop() => isPlaying = false;
        public void Stop(string name) => isPlaying = false;
        public bool IsPlaying(string name) => isPlaying && lastPlayed == name;
    }

    public class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public float constant { get; set; }
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }
        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public MinMaxCurve startLifetime { get => ps.startLifetimeValue; set => ps.startLifetimeValue = value; }
            /// <summary>
            /// duration is read-only here, whereas Unity lets it be set while the system is
            /// stopped.
            /// </summary>
            public float duration => ps.durationValue;
            public bool loop { get => ps.loopValue; set => ps.loopValue = value; }
            public Color startColor { get => ps.startColorValue; set => ps.startColorValue = value; }
        }
        internal MinMaxCurve startLifetimeValue = new MinMaxCurve(5f);
        internal float durationValue = 5f;
        internal bool loopValue = true;
        internal Color startColorValue = Color.white;
        public MainModule main => new MainModule(this);
        public bool isPlaying { get; private set; }
        public bool isStopped => !isPlaying;
        public void Play() => isPlaying = true;
        public void Play(bool withChildren) => isPlaying = true;
        public void Stop() => isPlaying = false;
        public void Stop(bool withChildren) => isPlaying = false;
        public void Pause() => isPlaying = false;
        public void Clear() { }
        /// <summary>
        /// No particles are made.
        /// </summary>
        public void Emit(int count) { }
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; } = RenderMode.ScreenSpaceOverlay;
        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public Camera worldCamera { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public bool isRootCanvas => transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null;
        public Canvas rootCanvas { get { Canvas c = this; for (var t = transform.parent; t != null; t = t.parent) { var p = t.GetComponent<Canvas>(); if (p != null) c = p; } return c; } }
        public static void ForceUpdateCanvases() { }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    public class CanvasRenderer : Component
    {
        public void SetAlpha(float alpha) { }
        /// <summary>
        /// The alpha is not stored, and 1 is always returned.
        /// </summary>
        public float GetAlpha() => 1f;
    }
}
