// A stand-in for the Unity player that hosts the game, written from the game's calls; not the engine.
// It keeps the objects, runs their life cycle frame by frame, loads scenes registered by name, copies
// prefabs, and plays the device, event system, editor menu and screen from typed commands.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace StandIn
{
    public static class Host
    {
        /// <summary>
        /// Each frame advances time by exactly this step and runs FixedUpdate once, whereas in
        /// Unity, frame time varies and FixedUpdate can run zero or several times in a frame.
        /// </summary>
        internal const float FrameSeconds = 0.02f;
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<(double due, long order, Action run)> timers = new List<(double, long, Action)>();
        static List<Action> endOfFrame = new List<Action>();
        static HashSet<(MeshCollider, BoxCollider)> contacts = new HashSet<(MeshCollider, BoxCollider)>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static double now;
        static long order;

        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static string firstScene, sceneName;
        internal static string pendingScene;

        internal static TextWriter output = Console.Out;
        internal static bool quitting, assetScope;
        // Above zero while a scene is built or a copy is made: nothing runs then.
        internal static int quiet;

        internal static Vector2 pointer;
        internal static bool buttonDown, buttonHeld, buttonUp;
        internal static KeyCode? keyDown;
        // What the event system and the editor menu do in the coming frame, before the behaviours' Update.
        static Action events;

        /// <summary>Registers a scene's builder; the first scene registered is the one loaded at start.</summary>
        public static void AddScene(string name, Action build)
        {
            firstScene ??= name;
            scenes[name] = build;
        }

        /// <summary>Makes prefabs: what is made here belongs to no scene and never runs.</summary>
        public static T Asset<T>(Func<T> make)
        {
            assetScope = true;
            try { return make(); }
            finally { assetScope = false; }
        }

        /// <summary>The scene file's part: sets a serialized field by name, before Awake.</summary>
        public static void Set(Object target, string field, object value)
        {
            // Any field of that name is set, including private fields without SerializeField and
            // auto-property backing fields, which a Unity scene file would leave at their initial
            // values; a name that matches no field throws ArgumentException.
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var found = type.GetField(field, Members) ?? type.GetField($"<{field}>k__BackingField", Members);
                if (found == null) continue;
                found.SetValue(target, value);
                return;
            }
            throw new ArgumentException($"{target.GetType().Name} has no field {field}");
        }

        /// <summary>Loads the first scene, then plays the commands read from input until its end or Application.Quit.</summary>
        public static void Run(TextReader input, TextWriter output)
        {
            Host.output = output;
            foreach (var list in new IList[] { objects, behaviours, pendingStart, destroyQueue, timers }) list.Clear();
            endOfFrame.Clear();
            contacts.Clear();
            now = 0;
            quitting = buttonDown = buttonHeld = buttonUp = false;
            keyDown = null;
            events = null;
            Screen.fullScreen = false;
            pendingScene = firstScene;
            try
            {
                Frame();
                for (string line; !quitting && (line = input.ReadLine()) != null;)
                {
                    line = line.Trim();
                    if (line.Length == 0 || line.StartsWith("#")) continue;
                    try { Command(line); }
                    catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException) { output.WriteLine("unknown command " + line); }
                }
            }
            finally
            {
                foreach (var root in Roots().ToList()) DestroyNow(root);
                output.Flush();
            }
        }

        static IEnumerable<GameObject> Roots() => objects.Where(o => o.transform.parent is null);

        internal static IEnumerable<T> Live<T>() => objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>());

        static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

        static void Command(string line)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var rest = line.Substring(words[0].Length).Trim();
            switch (words[0])
            {
                case "screen":
                    Show();
                    return;
                case "wait":
                    for (int frames = Math.Max(1, (int)Math.Round(Number(words[1]) / FrameSeconds)); frames > 0 && !quitting; frames--) Frame();
                    return;
                case "down":
                case "move":
                case "up":
                    pointer = new Vector2(Number(words[1]), Number(words[2]));
                    buttonDown = words[0] == "down";
                    buttonUp = words[0] == "up";
                    buttonHeld = buttonDown || (buttonHeld && !buttonUp);
                    break;
                case "key":
                    if (Enum.TryParse<KeyCode>(rest, out var key)) keyDown = key;
                    else output.WriteLine("no key " + rest);
                    break;
                case "click":
                    // The first live Button with that object name is clicked even when the
                    // component is disabled, unlike Unity, whose Button ignores clicks while it is
                    // disabled or not interactable.
                    var button = Live<Button>().FirstOrDefault(b => b.name == rest);
                    if (button is null) output.WriteLine("no button " + rest);
                    else events = button.onClick.Invoke;
                    break;
                case "slide":
                    var sliderName = string.Join(' ', words.Skip(1).SkipLast(1));
                    var slider = Live<Slider>().FirstOrDefault(s => s.name == sliderName);
                    if (slider is null) output.WriteLine("no slider " + sliderName);
                    else events = () => slider.value = Number(words[^1]);
                    break;
                case "menu":
                    var item = rest.Substring(words[1].Length).Trim();
                    var entry = Live<MonoBehaviour>().Where(b => b.name == words[1])
                        .SelectMany(b => b.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                            .Where(m => m.GetCustomAttribute<UnityEngine.ContextMenu>()?.item == item).Select(m => (b, m)))
                        .FirstOrDefault();
                    if (entry.b is null) output.WriteLine($"no menu {words[1]} {item}");
                    else events = () => Call(entry.b, entry.m.Name);
                    break;
                default:
                    output.WriteLine("unknown command " + line);
                    return;
            }
            Frame();
        }

        /// <summary>One frame: scene load, Start, FixedUpdate, contacts, events, Update, timers and coroutines, end of frame, Destroy.</summary>
        static void Frame()
        {
            now += FrameSeconds;
            if (pendingScene != null) LoadScene();
            foreach (var b in pendingStart.ToList())
            {
                if (b.destroyed || !b.enabled || !b.gameObject.activeInHierarchy) continue;
                pendingStart.Remove(b);
                b.started = true;
                Call(b, "Start");
            }
            foreach (var b in behaviours.ToList()) if (Runs(b)) Call(b, "FixedUpdate");
            Contacts();
            if (events != null) Guard(events);
            events = null;
            foreach (var b in behaviours.ToList()) if (Runs(b)) Call(b, "Update");
            var due = timers.Where(t => t.due <= now + 1e-6).OrderBy(t => t.due).ThenBy(t => t.order).ToList();
            timers.RemoveAll(t => t.due <= now + 1e-6);
            foreach (var timer in due) Guard(timer.run);
            var last = endOfFrame;
            endOfFrame = new List<Action>();
            foreach (var run in last) Guard(run);
            // Destroyed objects are removed here after the end-of-frame work, while Unity destroys
            // them after the Update loop and before rendering, ahead of WaitForEndOfFrame
            // coroutines.
            while (destroyQueue.Count > 0)
            {
                var doomed = destroyQueue.ToList();
                destroyQueue.Clear();
                doomed.ForEach(DestroyNow);
            }
            buttonDown = buttonUp = false;
            keyDown = null;
        }

        static bool Runs(MonoBehaviour b) => !b.destroyed && b.started && b.enabled && b.gameObject.activeInHierarchy;

        static void LoadScene()
        {
            var name = pendingScene;
            pendingScene = null;
            foreach (var root in Roots().Where(o => !o.kept).ToList()) DestroyNow(root);
            int first = behaviours.Count;
            quiet++;
            try { scenes[name](); }
            finally { quiet--; }
            sceneName = name;
            output.WriteLine("scene " + name);
            WakeAll(behaviours.Skip(first).ToList());
        }

        internal static Component Attach(GameObject owner, Component component)
        {
            component.gameObject = owner;
            owner.components.Add(component);
            if (component is MonoBehaviour b && !owner.asset) behaviours.Add(b);
            return component;
        }

        internal static void Wake(MonoBehaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                pendingStart.Add(b);
                Call(b, "Awake");
            }
            if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Call(b, "OnEnable");
        }

        static void WakeAll(List<MonoBehaviour> list)
        {
            foreach (var b in list) if (!b.awoken && !b.destroyed && b.gameObject.activeInHierarchy) Wake(b);
        }

        internal static void Activated(GameObject go, bool active)
        {
            foreach (var b in go.components.OfType<MonoBehaviour>().ToList())
            {
                if (active && !b.awoken) Wake(b);
                else if (active && b.enabled) Call(b, "OnEnable");
                else if (!active)
                {
                    b.lives++;
                    if (b.awoken && b.enabled) Call(b, "OnDisable");
                }
            }
            foreach (var child in go.transform.children.ToList()) if (child.gameObject.activeSelf) Activated(child.gameObject, active);
        }

        static void DestroyNow(Object target)
        {
            if (target is null || target.destroyed) return;
            if (target is GameObject go)
            {
                foreach (var child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                foreach (var component in go.components.ToList()) DestroyNow(component);
                go.transform.parent?.children.Remove(go.transform);
                objects.Remove(go);
            }
            else if (target is Component component)
            {
                if (component is MonoBehaviour b)
                {
                    if (b.awoken && b.enabled && b.gameObject.activeInHierarchy) Call(b, "OnDisable");
                    if (b.awoken) Call(b, "OnDestroy");
                    b.lives++;
                    behaviours.Remove(b);
                    pendingStart.Remove(b);
                }
                component.gameObject.components.Remove(component);
            }
            target.destroyed = true;
        }

        /// <summary>Calls a behaviour's method by name; an exception is logged, as Unity does, and play goes on.</summary>
        internal static void Call(object target, string method, params object[] args)
        {
            var key = (target.GetType(), method, args.Length);
            if (!methods.TryGetValue(key, out var found))
            {
                for (var type = key.Item1; found == null && type != null; type = type.BaseType)
                    found = type.GetMethods(Members).FirstOrDefault(m => m.Name == method && m.GetParameters().Length == args.Length);
                methods[key] = found;
            }
            try { found?.Invoke(target, args); }
            catch (TargetInvocationException e) { Console.Error.WriteLine(e.InnerException); }
        }

        static void Guard(Action run)
        {
            try { run(); }
            catch (Exception e) { Console.Error.WriteLine(e); }
        }

        internal static void Later(float seconds, Action run) => timers.Add((now + seconds, order++, run));

        /// <summary>Runs a coroutine to its next yield, and books its next step.</summary>
        internal static void Step(MonoBehaviour owner, int lives, IEnumerator routine)
        {
            if (owner.destroyed || owner.lives != lives) return;
            try
            {
                if (!routine.MoveNext()) return;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                return;
            }
            Action next = () => Step(owner, lives, routine);
            if (routine.Current is WaitForSeconds wait) Later(wait.seconds, next);
            else if (routine.Current is WaitForEndOfFrame) endOfFrame.Add(next);
            else Later(FrameSeconds / 2, next);
        }

        static void Contacts()
        {
            var boxes = Live<BoxCollider>().Where(b => b.enabled).ToList();
            var touching = new HashSet<(MeshCollider, BoxCollider)>();
            // Contact here needs no Rigidbody and tests only the mesh's vertices, offset by their
            // object's position, against each box, sending OnCollisionEnter once when a pair
            // starts touching. Unity needs a Rigidbody, tests the whole shapes, and also sends
            // OnCollisionStay and OnCollisionExit, which this host never calls.
            foreach (var mesh in Live<MeshCollider>().Where(m => m.enabled && m.sharedMesh != null))
                foreach (var box in boxes)
                    if (mesh.sharedMesh.vertices.Any(v => box.Holds(v + mesh.transform.position))) touching.Add((mesh, box));
            foreach (var (mesh, box) in touching.Where(pair => !contacts.Contains(pair)).ToList())
            {
                Collide(mesh.gameObject, box.gameObject);
                Collide(box.gameObject, mesh.gameObject);
            }
            contacts = touching;
        }

        static void Collide(GameObject go, GameObject other)
        {
            foreach (var b in go.components.OfType<MonoBehaviour>().ToList()) if (Runs(b)) Call(b, "OnCollisionEnter", new Collision(other));
        }

        /// <summary>Copies an object with its children and components; references inside the copy point at the copy.</summary>
        internal static T Clone<T>(T original, Vector3? position) where T : Object
        {
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<object, object>();
            GameObject copy;
            quiet++;
            try
            {
                copy = Copy(source, map);
                foreach (var pair in map.ToList())
                    if (pair.Key is Component from && !(from is Transform)) CopyFields(from, pair.Value, typeof(Component), map);
            }
            finally { quiet--; }
            copy.name = source.name + "(Clone)";
            if (position.HasValue) copy.transform.position = position.Value;
            if (quiet == 0 && !copy.asset) WakeAll(map.Values.OfType<MonoBehaviour>().ToList());
            return (T)map[original];
        }

        static GameObject Copy(GameObject source, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name) { layer = source.layer };
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.SetActive(source.activeSelf);
            foreach (var component in source.components.Where(c => !(c is Transform)))
                map[component] = Attach(copy, (Component)Activator.CreateInstance(component.GetType()));
            foreach (var child in source.transform.children) Copy(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        static void CopyFields(object from, object to, Type above, Dictionary<object, object> map)
        {
            // Every instance field not marked NonSerialized is copied, including private fields
            // without SerializeField, whereas Unity's Instantiate copies only serialized fields
            // and leaves the rest at their initial values.
            for (var type = from.GetType(); type != above; type = type.BaseType)
                foreach (var field in type.GetFields(Members))
                    if (!field.IsDefined(typeof(NonSerializedAttribute))) field.SetValue(to, CopyValue(field.GetValue(from), map));
        }

        /// <summary>A reference into the copied hierarchy becomes the copy's; lists, arrays and events are copied, not shared.</summary>
        static object CopyValue(object value, Dictionary<object, object> map)
        {
            switch (value)
            {
                case Object o:
                    return map.TryGetValue(o, out var mapped) ? mapped : o;
                case Array array:
                    var newArray = (Array)array.Clone();
                    for (int i = 0; i < array.Length; i++) newArray.SetValue(CopyValue(array.GetValue(i), map), i);
                    return newArray;
                case IList list:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var element in list) newList.Add(CopyValue(element, map));
                    return newList;
                case IDictionary dictionary:
                    var newDictionary = (IDictionary)Activator.CreateInstance(value.GetType());
                    foreach (DictionaryEntry entry in dictionary) newDictionary[CopyValue(entry.Key, map)] = CopyValue(entry.Value, map);
                    return newDictionary;
                case UnityEventBase unityEvent:
                    var newEvent = Activator.CreateInstance(value.GetType());
                    CopyFields(unityEvent, newEvent, typeof(UnityEventBase), map);
                    return newEvent;
                // Instances of plain classes, such as a serializable class held in an array, come
                // back unchanged, so the copy shares them with the original, whereas Unity's
                // Instantiate gives the copy its own.
                default:
                    return value;
            }
        }

        // The screen: each object active in hierarchy, what shows of it, indented by depth.
        static void Show()
        {
            output.WriteLine($"screen {sceneName} fullscreen={Screen.fullScreen}");
            foreach (var root in Roots().Where(o => o.activeSelf).ToList()) Show(root, 0);
        }

        static void Show(GameObject go, int depth)
        {
            var line = new StringBuilder(new string(' ', 2 * depth) + go.name);
            if (go.components.Any(c => c is Collider2D || c is Collider || c is LineRenderer || c is Light2D || c is Camera))
                line.Append(' ').Append(Point(go.transform.position));
            foreach (var component in go.components) line.Append(Shows(component));
            output.WriteLine(line);
            foreach (var child in go.transform.children) if (child.gameObject.activeSelf) Show(child.gameObject, depth + 1);
        }

        static string Shows(Component c) => c switch
        {
            TextMeshProUGUI t => $" text \"{t.text}\"",
            Slider s => $" slider {Number(s.value)}/{Number(s.maxValue)}",
            Image i => $" image {i.sprite?.name ?? "none"}",
            Button => " button",
            LineRenderer l => $" line {Colour(l.startColor)}" + string.Concat(l.points.Select(p => " " + Point(p))),
            Light2D l => $" light radius {Number(l.pointLightOuterRadius)} intensity {Number(l.intensity)}",
            Animator a => " anim" + (a.enabled ? "" : " off") + string.Concat(a.bools.Where(b => b.Value).Select(b => " " + b.Key))
                + string.Concat(a.ints.Select(i => $" {i.Key}={i.Value}")) + (a.trigger is null ? "" : " trigger=" + a.trigger),
            AudioSource s => $" audio {s.clip?.name ?? "none"} {(s.isPlaying ? "playing" : "stopped")} volume {Number(s.volume)}",
            _ => ""
        };

        static string Number(float f) => (MathF.Round(f, 2) + 0f).ToString("0.##", CultureInfo.InvariantCulture);
        static string Point(Vector3 p) => $"({Number(p.x)}, {Number(p.y)})";

        static string Colour(Color c)
        {
            var named = new[] { ("red", Color.red), ("yellow", Color.yellow), ("cyan", Color.cyan), ("green", Color.green), ("white", Color.white) };
            foreach (var (name, colour) in named) if (colour.Equals(c)) return name;
            return $"rgba({Number(c.r)}, {Number(c.g)}, {Number(c.b)}, {Number(c.a)})";
        }
    }
}
