// A plain stand-in for Unity, its Input System and TextMesh Pro: only what src/ and the host in
// example/ use. Its only physics is an overlap test; each sound started writes "plays NAME".
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public record struct Vector2(float x, float y)
    {
        public static Vector2 zero => default;
    }

    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 zero => default;

        public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);
    }

    public record struct LayerMask(int value);

    public enum CapsuleDirection2D { Vertical, Horizontal }

    public class Object
    {
        public string name;
        private bool destroyed;

        public static implicit operator bool(Object o) => o is not null && !o.destroyed;

        /// <summary>
        /// Takes effect at once here, unlike Unity, which destroys the object only at the end of
        /// the current frame.
        /// </summary>
        public static void Destroy(Object o)
        {
            o.destroyed = true;
            if (o is Component component)
            {
                component.gameObject.components.Remove(component);
            }
            else if (o is GameObject g)
            {
                GameObject.all.Remove(g);
                g.components.ForEach(c => c.destroyed = true);
            }
        }

        public static T[] FindObjectsOfType<T>() where T : Object =>
            GameObject.all.SelectMany(g => g.components).OfType<T>().ToArray();
    }

    public class GameObject : Object
    {
        public static List<GameObject> all = new();
        public List<Component> components = new();
        public string tag = "Untagged";
        public int layer;
        public Transform transform;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            all.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public void SendMessage(string method, object value)
        {
            foreach (MonoBehaviour script in components.OfType<MonoBehaviour>())
            {
                script.Call(method, value);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public bool CompareTag(string tag) => gameObject.tag == tag;
    }

    public class Transform : Component
    {
        public Vector3 position;
    }

    public class MonoBehaviour : Component
    {
        public bool enabled = true;

        // The clock that the host advances, and the calls that Invoke put off.
        public static float time;
        public static List<(float at, MonoBehaviour script, string method)> invoked = new();

        public void Invoke(string method, float seconds) => invoked.Add((time + seconds, this, method));

        public static void Advance(float seconds)
        {
            time += seconds;
            foreach (var call in invoked.Where(call => call.at <= time + 0.001f).ToList())
            {
                invoked.Remove(call);
                call.script.Call(call.method);
            }
        }

        /// <summary>
        /// Looks only at non-public methods, unlike Unity, whose messages also reach public ones.
        /// </summary>
        public void Call(string method, params object[] args) =>
            GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic)?.Invoke(this, args);
    }

    public class Collider2D : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Vector2 size = new(1, 1);

        public bool Overlaps(Vector2 center, Vector2 box) =>
            Math.Abs(transform.position.x - center.x) * 2 < size.x + box.x
            && Math.Abs(transform.position.y - center.y) * 2 < size.y + box.y;
    }

    public class Rigidbody2D : Component
    {
        public Vector2 linearVelocity;
    }

    public static class Physics2D
    {
        public static float defaultContactOffset;

        /// <summary>
        /// Ignores direction and angle and tests a box, unlike Unity, which tests a capsule.
        /// </summary>
        public static Collider2D OverlapCapsule(Vector2 point, Vector2 size, CapsuleDirection2D direction, float angle, LayerMask layerMask) =>
            Object.FindObjectsOfType<Collider2D>().FirstOrDefault(c =>
                c.enabled && (layerMask.value >> c.gameObject.layer & 1) == 1 && c.Overlaps(point, size));
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public bool loop;
        public bool isPlaying;

        public void Play()
        {
            isPlaying = true;
            Console.WriteLine("plays " + clip.name);
        }

        public void Stop() => isPlaying = false;

        public void PlayOneShot(AudioClip oneShot, float volume = 1) => Console.WriteLine("plays " + oneShot.name);
    }

    public class Animator : Component
    {
        public Dictionary<string, float> floats = new();

        public void SetFloat(string name, float value) => floats[name] = value;
    }

    public class SpriteRenderer : Component
    {
        public bool flipX;
    }

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Application
    {
        public static bool hasQuit;

        /// <summary>
        /// Only prints and sets a flag, and the program runs on, unlike a built Unity player, which
        /// closes.
        /// </summary>
        public static void Quit()
        {
            Console.WriteLine("quits");
            hasQuit = true;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public record struct Scene(int buildIndex);

    public static class SceneManager
    {
        public static Scene GetActiveScene() => default;

        /// <summary>
        /// Only prints, unlike Unity, which loads the scene.
        /// </summary>
        public static void LoadScene(int buildIndex) => Console.WriteLine("loads scene " + buildIndex);
    }
}

namespace UnityEngine.InputSystem
{
    public class InputAction
    {
        public record struct CallbackContext(bool performed, object value)
        {
            public T ReadValue<T>() where T : struct => (T)value;
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI
    {
        public string text;
    }
}
