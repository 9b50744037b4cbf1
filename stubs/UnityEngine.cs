// Stand-in for the Unity engine: only what the plug-ins in src/ call, plus the host's calls to
// add a component, load a scene, set the server flag and advance the clock. Not the real engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
    }

    public class Sprite : Object { }

    public class GameObject : Object
    {
        public bool activeSelf = true;
        public void SetActive(bool value) => activeSelf = value;
        public T AddComponent<T>() where T : MonoBehaviour => (T)AddComponent(typeof(T));

        // As the engine does, the new component's Awake runs at once, public or private.
        public MonoBehaviour AddComponent(Type type)
        {
            var component = (MonoBehaviour)Activator.CreateInstance(type);
            type.GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, null);
            return component;
        }
    }

    public class MonoBehaviour : Object
    {
        public void StartCoroutine(IEnumerator routine) => Time.Resume(routine);
    }

    public class WaitForSeconds
    {
        public float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public static class Time
    {
        public static float time;
        public static List<(float due, IEnumerator routine)> waiting = new List<(float, IEnumerator)>();

        internal static void Resume(IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                waiting.Add((time + ((WaitForSeconds)routine.Current).seconds, routine));
            }
        }

        // Moves the clock on, resuming each waiting coroutine in turn when its wait is over.
        public static void Advance(float seconds)
        {
            float end = time + seconds;
            while (waiting.Count > 0 && waiting.Min(w => w.due) <= end)
            {
                var next = waiting.OrderBy(w => w.due).First();
                waiting.Remove(next);
                time = next.due;
                Resume(next.routine);
            }
            time = end;
        }
    }

    public static class Random
    {
        private static readonly System.Random source = new System.Random();
        public static int Range(int min, int max) => source.Next(min, max);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            float half = angle * (float)Math.PI / 360f;
            float scale = (float)Math.Sin(half) / (float)Math.Sqrt(axis.x * axis.x + axis.y * axis.y + axis.z * axis.z);
            return new Quaternion { x = axis.x * scale, y = axis.y * scale, z = axis.z * scale, w = (float)Math.Cos(half) };
        }

        // v + 2w(q x v) + 2q x (q x v), the rotation of v by the unit quaternion q.
        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            var t = new Vector3(2 * (q.y * v.z - q.z * v.y), 2 * (q.z * v.x - q.x * v.z), 2 * (q.x * v.y - q.y * v.x));
            return v + t * q.w + new Vector3(q.y * t.z - q.z * t.y, q.z * t.x - q.x * t.z, q.x * t.y - q.y * t.x);
        }
    }

    // A bundle file here is the plainest placeholder: the names of its sprites, one a line.
    public class AssetBundle
    {
        private string[] names;
        public static AssetBundle LoadFromFile(string path) => File.Exists(path) ? new AssetBundle { names = File.ReadAllLines(path) } : null;
        public T LoadAsset<T>(string name) where T : Object, new() => names.Contains(name) ? new T { name = name } : null;
    }
}

namespace UnityEngine.Networking
{
    public static class NetworkServer
    {
        public static bool active;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        private static Scene activeScene;
        public static Scene GetActiveScene() => activeScene;
        public static void LoadScene(string sceneName) => activeScene = new Scene { name = sceneName };
    }
}
