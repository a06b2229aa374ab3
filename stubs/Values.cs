// A stand-in for Unity's API, written from the game's calls: vectors, colours, maths, random numbers,
// layers, time, logging, the screen, the application, gizmos and input. Not the engine.
using System;
using StandIn;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new Vector2(0, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        internal float magnitude => MathF.Sqrt(x * x + y * y + z * z);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static bool operator ==(Vector3 a, Vector3 b) => (a - b).magnitude < 1e-5f;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
        public override bool Equals(object other) => other is Vector3 v && this == v;
        public override int GetHashCode() => (x, y, z).GetHashCode();

        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;

        /// <summary>Turns a's direction towards b's by t of the angle between them, and its length by t.</summary>
        public static Vector3 Slerp(Vector3 a, Vector3 b, float t)
        {
            t = Mathf.Clamp(t, 0, 1);
            float la = a.magnitude, lb = b.magnitude;
            var straight = a + (b - a) * t;
            if (la == 0 || lb == 0) return straight;
            Vector3 da = a * (1 / la), db = b * (1 / lb);
            float cos = Mathf.Clamp(da.x * db.x + da.y * db.y + da.z * db.z, -1, 1);
            var across = db - da * cos;
            if (across.magnitude < 1e-6f) return straight;
            float angle = MathF.Acos(cos) * t;
            var direction = da * MathF.Cos(angle) + across * (MathF.Sin(angle) / across.magnitude);
            return direction * (la + (lb - la) * t);
        }
    }

    public struct Quaternion
    {
        public static Quaternion identity => new Quaternion();
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color red => new Color(1, 0, 0);
        public static Color yellow => new Color(1, 0.92156863f, 0.015686275f);
        public static Color cyan => new Color(0, 1, 1);
        public static Color green => new Color(0, 1, 0);
        public static Color white => new Color(1, 1, 1);
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp(t, 0, 1);
        public static int RoundToInt(float f) => (int)Math.Round(f);
    }

    public static class Random
    {
        static System.Random source = new System.Random();
        public static void InitState(int seed) => source = new System.Random(seed);
        public static float value => (float)source.NextDouble();
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + value * (maxInclusive - minInclusive);
        public static int Range(int minInclusive, int maxExclusive) => maxExclusive > minInclusive ? source.Next(minInclusive, maxExclusive) : minInclusive;
    }

    public struct LayerMask
    {
        // Unity's built-in layers, then the game's user layer.
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "neuron" };
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int bits) => new LayerMask { value = bits };
        public static int NameToLayer(string layerName) => Array.IndexOf(names, layerName);

        public static int GetMask(params string[] layerNames)
        {
            int bits = 0;
            foreach (var layerName in layerNames)
                if (NameToLayer(layerName) >= 0) bits |= 1 << NameToLayer(layerName);
            return bits;
        }
    }

    public static class Time
    {
        public static float deltaTime => Host.FrameSeconds;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine("error: " + message);
    }

    public static class Screen
    {
        public static bool fullScreen { get; set; }
    }

    public static class Application
    {
        public static void Quit()
        {
            // Unity closes the player here; this stub only prints a quit line to the host's output
            // and sets the host's quitting flag.
            Host.output.WriteLine("quit");
            Host.quitting = true;
        }
    }

    /// <summary>Editor drawing: nothing is drawn here.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public enum KeyCode { Escape }

    public static class Input
    {
        /// <summary>
        /// Only button 0 can ever report true here, whereas Unity also reports the right and middle
        /// buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && Host.buttonDown;
        public static bool GetMouseButton(int button) => button == 0 && Host.buttonHeld;
        public static bool GetMouseButtonUp(int button) => button == 0 && Host.buttonUp;
        public static bool GetKeyDown(KeyCode key) => Host.keyDown == key;

        /// <summary>The pointer's world point seen through the camera as it stands now.</summary>
        public static Vector3 mousePosition
        {
            get
            {
                // Unity gives the pointer's pixel position on the screen. Here it is rebuilt from
                // the host's pointer, offset from the camera's x and y and scaled by
                // Camera.PixelsPerUnit; with no main camera, the eye is taken at the origin.
                var eye = Camera.main is null ? Vector3.zero : Camera.main.transform.position;
                return new Vector3(960 + (Host.pointer.x - eye.x) * Camera.PixelsPerUnit, 540 + (Host.pointer.y - eye.y) * Camera.PixelsPerUnit, 0);
            }
        }
    }
}
