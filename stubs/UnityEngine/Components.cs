// Stand-in for the Unity engine (not Unity's code): sound, animation, looks, camera, canvas parts and
// the Inspector attributes. It plays no sound and renders nothing; it keeps the state the game reads.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = lengthSamples / (float)frequency };
    }

    public sealed class AudioSource : Behaviour
    {
        // Host control: every clip played, in order.
        public static readonly List<AudioClip> playLog = new List<AudioClip>();

        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        /// <summary>
        /// Never acted on in this stub: an enabled source with a clip stays silent until Play,
        /// unlike Unity, which starts the clip when the source is enabled.
        /// </summary>
        public bool playOnAwake = true;
        public float spatialBlend;
        public float minDistance = 1f;
        public float maxDistance = 500f;
        [NonSerialized] private bool playing;

        /// <summary>
        /// Stays true after Play until Pause or Stop, however long the clip; in Unity it turns
        /// false when a clip that does not loop ends.
        /// </summary>
        public bool isPlaying => playing;

        public void Play()
        {
            if (clip == null) return;
            playing = true;
            playLog.Add(clip);
        }

        public void Pause() => playing = false;
        public void Stop() => playing = false;
        public void PlayOneShot(AudioClip oneShot) => PlayOneShot(oneShot, 1f);

        public void PlayOneShot(AudioClip oneShot, float volumeScale)
        {
            if (oneShot != null) playLog.Add(oneShot);
        }

        public static void PlayClipAtPoint(AudioClip oneShot, Vector3 position) => PlayClipAtPoint(oneShot, position, 1f);

        /// <summary>
        /// Only logged here; Unity creates a temporary object with its own AudioSource, which is
        /// destroyed after the clip.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip oneShot, Vector3 position, float volume)
        {
            if (oneShot != null) playLog.Add(oneShot);
        }
    }

    public struct AnimatorStateInfo
    {
        internal string state;
        public bool IsName(string name) => state == name;
    }

    // Every state change is instant: the named state becomes current at once.
    public sealed class Animator : Behaviour
    {
        [NonSerialized] private string state = "";
        [NonSerialized] private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void Play(string stateName) => state = stateName;
        public void CrossFade(string stateName, float normalizedTransitionDuration) => state = stateName;
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer) => state = stateName;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { state = state };
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;
        /// <summary>
        /// The trigger stays set until SetBool clears it, whereas Unity resets a trigger once a
        /// transition uses it.
        /// </summary>
        public void SetTrigger(string name) => bools[name] = true;
    }

    public sealed class Material : Object
    {
        private readonly HashSet<string> keywords = new HashSet<string>();
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Material() { }

        public Material(Material source)
        {
            name = source.name;
            keywords.UnionWith(source.keywords);
            foreach (KeyValuePair<string, Color> pair in source.colors) colors[pair.Key] = pair.Value;
        }

        public void EnableKeyword(string keyword) => keywords.Add(keyword);
        public bool IsKeywordEnabled(string keyword) => keywords.Contains(keyword);
        public void SetColor(string property, Color color) => colors[property] = color;
        public Color GetColor(string property) => colors.TryGetValue(property, out Color c) ? c : new Color(0f, 0f, 0f, 0f);
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
        [NonSerialized] private Material instance;

        // Reading material gives this renderer its own copy, made on first read.
        public Material material
        {
            get
            {
                if (instance == null)
                {
                    instance = sharedMaterial != null ? new Material(sharedMaterial) : new Material();
                    sharedMaterial = instance;
                }
                return instance;
            }
            set => instance = sharedMaterial = value;
        }
    }

    public sealed class MeshRenderer : Renderer { }

    public sealed class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        public static Camera main => Engine.objects
            .Where(go => !go.destroyed && go.activeInHierarchy && go.CompareTag("MainCamera"))
            .Select(go => go.GetComponent<Camera>())
            .FirstOrDefault(c => c != null && c.enabled);
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    public sealed class Canvas : Behaviour
    {
        // Nothing to lay out here.
        public static void ForceUpdateCanvases() { }
    }

    public sealed class Sprite : Object { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TextAreaAttribute : Attribute
    {
        public TextAreaAttribute() { }
        public TextAreaAttribute(int minLines, int maxLines) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ColorUsageAttribute : Attribute { public ColorUsageAttribute(bool showAlpha, bool hdr) { } }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }
}
