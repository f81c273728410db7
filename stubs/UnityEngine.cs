// Stand-in for the Unity engine (UnityEngine and UnityEngine.UI), which can't be had outside Unity:
// only the members the Earstim scripts call, plus the few the example needs to play the engine.
// No rendering, no scene files; GameObjects live in one list, and SendMessage calls methods by name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class GameObject
    {
        private static List<GameObject> all = new List<GameObject>();
        private List<Component> components = new List<Component>();
        public string name;
        public bool activeSelf = true;

        public GameObject(string name)
        {
            this.name = name;
            all.Add(this);
        }

        public GameObject gameObject { get { return this; } }

        /// <summary>
        /// Only sets the flag; Unity also runs OnEnable or OnDisable, which this stub never calls.
        /// </summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        // the newest active object of that name, so that a scene built later wins
        public static GameObject Find(string name)
        {
            return all.LastOrDefault(go => go.activeSelf && go.name == name);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            Call(component, "Awake", null);
            return component;
        }

        /// <summary>
        /// A component without the method is skipped silently, whereas Unity by default logs an
        /// error when no component receives the message.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (Component component in components.ToList())
            {
                Call(component, methodName, value);
            }
        }

        private static void Call(Component component, string methodName, object value)
        {
            MethodInfo method = component.GetType().GetMethod(methodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (method != null)
            {
                object[] args = method.GetParameters().Length == 0 ? null : new object[] { value };
                method.Invoke(component, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
        }
    }

    public class Component
    {
        public GameObject gameObject;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class MonoBehaviour : Component
    {
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public struct Color32
    {
        public byte r, g, b, a;

        public Color32(byte r, byte g, byte b, byte a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static implicit operator Color(Color32 c)
        {
            return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
        }
    }

    public class Sprite
    {
        public string name;
    }

    public class Shader
    {
    }

    public class TextAsset
    {
        public string text;
    }

    public class AudioSource : Component
    {
        public bool isPlaying = false;

        /// <summary>
        /// isPlaying never turns back to false here; in Unity it does once the clip ends.
        /// </summary>
        public void Play()
        {
            isPlaying = true;
        }
    }

    public static class Time
    {
        /// <summary>
        /// A settable field, so the example can fix each frame at 0.1 s; in Unity it is read-only.
        /// </summary>
        public static float deltaTime = 0f;
    }

    public static class Application
    {
        public static event Action quitting;

        public static void Quit()
        {
            quitting?.Invoke();
        }
    }

    public static class Resources
    {
        // the file Resources/path.* beside the build output, as a Sprite named path or a TextAsset
        public static T Load<T>(string path) where T : class
        {
            string[] files = Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources"), path + ".*");
            if (files.Length == 0)
            {
                return null;
            }
            if (typeof(T) == typeof(Sprite))
            {
                return new Sprite { name = path } as T;
            }
            if (typeof(T) == typeof(TextAsset))
            {
                return new TextAsset { text = File.ReadAllText(files[0]) } as T;
            }
            return null;
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
    }

    public class InputField : Component
    {
        public string text = "";
    }

    public class Image : Component
    {
        public Color color;
        public Sprite sprite;
    }

    public class Toggle : Component
    {
    }
}
