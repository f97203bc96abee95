// Stand-in for the Unity engine: only the members the game's scripts call. There are no frames here:
// a coroutine runs to its end at once, and a level load only unloads the objects it would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public static void DontDestroyOnLoad(Object target)
        {
            (target is Component component ? component.gameObject : (GameObject)target).kept = true;
        }
    }

    public class GameObject : Object
    {
        static List<GameObject> scene = new List<GameObject>();
        List<Component> components = new List<Component>();
        internal bool kept;
        public string name;
        public Transform transform = new Transform();
        public bool activeSelf = true;

        public GameObject(string name)
        {
            this.name = name;
            scene.Add(this);
        }

        public static GameObject Find(string name)
        {
            return scene.FirstOrDefault(o => o.activeSelf && o.name == name);
        }

        public T GetComponent<T>() where T : Component
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            // The stub sends OnEnable to every component on the object again and sends no Awake;
            // Unity sends Awake and OnEnable only to the added component.
            if (activeSelf)
            {
                SendMessage("OnEnable");
            }
            return component;
        }

        public void SetActive(bool value)
        {
            if (activeSelf != value)
            {
                activeSelf = value;
                SendMessage(value ? "OnEnable" : "OnDisable");
            }
        }

        // Reaches the method of that name on each component, public or not, as the engine does
        public void SendMessage(string methodName, object value = null)
        {
            foreach (Component component in components.ToList())
            {
                MethodInfo method = component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                // A component without the method is skipped silently here, whereas Unity's
                // SendMessage by default logs an error when a message finds no receiver.
                if (method != null)
                {
                    method.Invoke(component, method.GetParameters().Length == 0 ? null : new[] { value });
                }
            }
        }

        internal static void unloadScene()
        {
            foreach (GameObject o in scene.Where(o => !o.kept).ToList())
            {
                o.SetActive(false);
                scene.Remove(o);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public AudioSource audio
        {
            get { return gameObject.GetComponent<AudioSource>(); }
        }
    }

    public class MonoBehaviour : Component
    {
        public void StartCoroutine(IEnumerator routine)
        {
            while (routine.MoveNext())
            {
                if (routine.Current is IEnumerator inner)
                {
                    StartCoroutine(inner);
                }
            }
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }

    public class Transform
    {
        public Vector3 position;
        public Vector3 localPosition;
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }
    }

    public class WaitForSeconds
    {
        /// <summary>
        /// The stub drops the time, so a coroutine goes on at once instead of after that many
        /// seconds as in Unity.
        /// </summary>
        public WaitForSeconds(float seconds)
        {
        }
    }

    public class Application
    {
        public static string loadedLevelName;

        public static void LoadLevel(string name)
        {
            loadedLevelName = name;
            GameObject.unloadScene();
        }
    }

    public class SerializeField : Attribute
    {
    }

    public class AudioSource : Component
    {
        public bool isPlaying;

        public void Play()
        {
            isPlaying = true;
        }
    }

    public class TextMesh : Component
    {
        public string text;
    }

    public class PlayerPrefs
    {
        /// <summary>
        /// The stub keeps values in memory only, so they are lost when the process ends; Unity
        /// writes PlayerPrefs to disk.
        /// </summary>
        static Dictionary<string, int> ints = new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue)
        {
            return ints.TryGetValue(key, out int value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            ints[key] = value;
        }
    }

    // A real HTTP POST, made at once
    public class WWW
    {
        static HttpClient client = new HttpClient();
        public string error;
        public string text;

        public WWW(string url, byte[] postData, Hashtable headers)
        {
            ByteArrayContent content = new ByteArrayContent(postData);
            foreach (DictionaryEntry header in headers)
            {
                content.Headers.TryAddWithoutValidation((string)header.Key, (string)header.Value);
            }
            try
            {
                HttpResponseMessage response = client.PostAsync(url, content).Result;
                text = response.Content.ReadAsStringAsync().Result;
                error = response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        public static string EscapeURL(string s)
        {
            return WebUtility.UrlEncode(s);
        }
    }
}
