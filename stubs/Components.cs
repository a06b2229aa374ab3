// A stand-in for Unity's API, written from the game's calls: lines, animators, sound, camera, 2D lights,
// UI, events and scene loading. Nothing is drawn or heard: the host prints what shows and what sounds.
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine.Events;

namespace UnityEngine
{
    public class LineRenderer : Component
    {
        internal List<Vector3> points = new List<Vector3> { Vector3.zero, Vector3.zero };
        public Color startColor = Color.white, endColor = Color.white;
        public float startWidth = 1, endWidth = 1;
        public int sortingOrder;

        public int positionCount
        {
            get => points.Count;
            set
            {
                if (value < points.Count) points.RemoveRange(value, points.Count - value);
                while (points.Count < value) points.Add(Vector3.zero);
            }
        }

        public void SetPosition(int index, Vector3 position) => points[index] = position;
        public Vector3 GetPosition(int index) => points[index];

        /// <summary>The line's points become the vertices, each two neighbours joined by a (flat) triangle.</summary>
        public void BakeMesh(Mesh mesh, bool useTransform)
        {
            // useTransform and the line widths are ignored here, unlike Unity's BakeMesh, which
            // builds a strip as wide as the line.
            mesh.vertices = points.ToArray();
            mesh.SetIndices(Enumerable.Range(0, System.Math.Max(0, points.Count - 1)).SelectMany(i => new[] { i, i + 1, i + 1 }).ToArray(), MeshTopology.Triangles, 0);
        }
    }

    public class Animator : Behaviour
    {
        internal Dictionary<string, bool> bools = new Dictionary<string, bool>();
        internal Dictionary<string, int> ints = new Dictionary<string, int>();
        internal string trigger;
        public void SetBool(string name, bool value) => bools[name] = value;
        public void SetInteger(string name, int value) => ints[name] = value;
        public void SetTrigger(string name) => trigger = name;
    }

    public class AudioClip : Object
    {
        /// <summary>A blank placeholder with a name.</summary>
        public AudioClip(string name) => this.name = name;
    }

    public class Sprite : Object
    {
        /// <summary>A blank placeholder with a name.</summary>
        public Sprite(string name) => this.name = name;
    }

    public class AudioSource : Behaviour
    {
        float level = 1;
        public AudioClip clip;
        public bool isPlaying { get; private set; }
        public float volume { get => level; set => level = Mathf.Clamp(value, 0, 1); }

        public void Play()
        {
            isPlaying = true;
            Host.output.WriteLine($"sound {name} {clip?.name}");
        }

        public void Stop() => isPlaying = false;
        public void PlayOneShot(AudioClip oneShot) => Host.output.WriteLine($"sound {name} {oneShot?.name}");
    }

    /// <summary>Orthographic, 5 units half height, on a 1920x1080 screen.</summary>
    public class Camera : Behaviour
    {
        internal const float PixelsPerUnit = 108;
        /// <summary>
        /// The first enabled camera on an active object is taken, with no check of the MainCamera
        /// tag that Unity's Camera.main requires.
        /// </summary>
        public static Camera main => Host.Live<Camera>().FirstOrDefault(c => c.enabled);

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var eye = transform.position;
            // The camera's rotation, size and projection are ignored here, though Unity's
            // ScreenToWorldPoint uses them. For example, (1068, 540) gives one unit to the right
            // of the camera.
            return new Vector3(eye.x + (position.x - 960) / PixelsPerUnit, eye.y + (position.y - 540) / PixelsPerUnit, eye.z + position.z);
        }
    }
}

namespace UnityEngine.Rendering.Universal
{
    public class Light2D : Behaviour
    {
        public float pointLightOuterRadius = 1;
        public float intensity = 1;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase { }

    public class UnityEvent : UnityEventBase
    {
        internal List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void RemoveListener(UnityAction call) => calls.Remove(call);
        public void Invoke() { foreach (var call in calls.ToList()) call(); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        internal List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void RemoveListener(UnityAction<T0> call) => calls.Remove(call);
        public void Invoke(T0 arg0) { foreach (var call in calls.ToList()) call(arg0); }
    }
}

namespace UnityEngine.UI
{
    public class Button : Behaviour
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class Slider : Behaviour
    {
        float current, top = 1;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();

        public float maxValue
        {
            get => top;
            set { top = value; this.value = current; }
        }

        public float value
        {
            get => current;
            set
            {
                var kept = Mathf.Clamp(value, 0, top);
                if (kept == current) return;
                current = kept;
                onValueChanged.Invoke(kept);
            }
        }
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Behaviour
    {
        public string text = "";
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Loads at the next frame; a name not in the build is logged and nothing loads.</summary>
        public static void LoadScene(string sceneName)
        {
            if (Host.scenes.ContainsKey(sceneName)) Host.pendingScene = sceneName;
            else Debug.LogError($"Scene '{sceneName}' can't be loaded: it is not in the build.");
        }
    }
}
