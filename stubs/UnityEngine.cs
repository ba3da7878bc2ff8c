// Stand-in for the Unity engine (namespace UnityEngine), which no registry serves. It holds only the members
// this project calls, written from those calls: a scene tree of GameObjects and components, frames with
// Start, Update, coroutines and delayed destroys, PlayerPrefs in a plain text file. There is no renderer
// and no sound device. Engine, Input.ReleaseKey and PlayerPrefs.filePath are the host's side of it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Anything in the scene: it has a name, and compares equal to null once destroyed.
    /// </summary>
    public class Object
    {
        internal bool destroyed;
        string objectName;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        /// <summary>
        /// Copies a GameObject with its children and components, at the scene's root.
        /// </summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = ((GameObject)original).Copy(null);
            copy.transform.localPosition = position;
            return copy;
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0);
        }

        /// <summary>
        /// Destroys the object at the end of the first frame that is t seconds on.
        /// </summary>
        public static void Destroy(Object obj, float t)
        {
            Engine.destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        public static implicit operator bool(Object obj)
        {
            return obj != null;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aGone = a is null || a.destroyed;
            bool bGone = b is null || b.destroyed;
            return aGone || bGone ? aGone && bGone : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    /// <summary>
    /// A node of the scene tree: a Transform, other components, children.
    /// </summary>
    public class GameObject : Object
    {
        internal static List<GameObject> roots = new List<GameObject>();
        internal List<Component> components = new List<Component>();
        bool active = true;

        public Transform transform { get; private set; }

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            roots.Add(this);
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get { return active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            active = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// The T components of this object and its children, active ones only.
        /// </summary>
        public T[] GetComponentsInChildren<T>()
        {
            List<T> found = new List<T>();
            Collect(found);
            return found.ToArray();
        }

        void Collect<T>(List<T> found)
        {
            if (!active) return;
            found.AddRange(components.OfType<T>());
            foreach (Transform child in transform.children) child.gameObject.Collect(found);
        }

        /// <summary>
        /// Calls the method of that name on every MonoBehaviour of this object.
        /// </summary>
        public void SendMessage(string methodName)
        {
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToArray())
            {
                Engine.Call(behaviour, methodName);
            }
        }

        internal GameObject Copy(Transform parent)
        {
            GameObject copy = new GameObject(parent is null ? name + "(Clone)" : name);
            copy.active = active;
            copy.transform.localPosition = transform.localPosition;
            copy.transform.parent = parent;
            foreach (Component component in components.Where(c => c != transform))
            {
                Component clone = component.Clone();
                clone.gameObject = copy;
                copy.components.Add(clone);
            }
            foreach (Transform child in transform.children.ToArray()) child.gameObject.Copy(copy.transform);
            return copy;
        }

        internal void DestroyNow()
        {
            if (destroyed) return;
            if (transform.parent is null) roots.Remove(this);
            else transform.parent.children.Remove(transform);
            MarkDestroyed();
        }

        void MarkDestroyed()
        {
            destroyed = true;
            foreach (Component component in components) component.destroyed = true;
            foreach (Transform child in transform.children) child.gameObject.MarkDestroyed();
        }
    }

    /// <summary>
    /// A part of a GameObject.
    /// </summary>
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return gameObject.GetComponentsInChildren<T>();
        }

        internal Component Clone()
        {
            Component clone = (Component)MemberwiseClone();
            if (clone is MonoBehaviour behaviour) behaviour.started = false;
            return clone;
        }
    }

    /// <summary>
    /// Place in the tree: parent, children and a position (no rotation or scale here).
    /// </summary>
    public class Transform : Component
    {
        internal List<Transform> children = new List<Transform>();
        Transform parentTransform;
        public Vector3 localPosition;

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                if (parentTransform is null) GameObject.roots.Remove(gameObject);
                else parentTransform.children.Remove(this);
                parentTransform = value;
                if (value is null) GameObject.roots.Add(gameObject);
                else value.children.Add(this);
            }
        }

        public Vector3 position
        {
            get { return parentTransform is null ? localPosition : parentTransform.position + localPosition; }
        }
    }

    /// <summary>
    /// A script: Start and Update are called by the frames, coroutines resumed by them.
    /// </summary>
    public class MonoBehaviour : Component
    {
        internal bool started;

        /// <summary>
        /// Runs the routine to its first yield now, and on from there in the frames.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            Engine.Step(this, routine);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }

    /// <summary>
    /// The host's side: runs frames and clears the scene.
    /// </summary>
    public static class Engine
    {
        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public int frame;
            public float time;
        }

        static List<Routine> routines = new List<Routine>();
        internal static List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
        static int frameCount;

        /// <summary>
        /// One frame: Start once, then Update, on the behaviours of active objects; then the coroutines that are
        /// due; then the destroys that are due.
        /// </summary>
        public static void RunFrame(float deltaTime)
        {
            frameCount++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Input.NextFrame();

            List<MonoBehaviour> live = new List<MonoBehaviour>();
            foreach (GameObject root in GameObject.roots.ToArray()) live.AddRange(root.GetComponentsInChildren<MonoBehaviour>());
            foreach (MonoBehaviour behaviour in live.Where(b => !b.started))
            {
                behaviour.started = true;
                Call(behaviour, "Start");
            }
            foreach (MonoBehaviour behaviour in live)
            {
                if (!behaviour.destroyed && behaviour.gameObject.activeInHierarchy) Call(behaviour, "Update");
            }

            foreach (Routine routine in routines.Where(r => r.frame <= frameCount && r.time <= Time.time).ToArray())
            {
                routines.Remove(routine);
                if (!routine.owner.destroyed && routine.owner.gameObject.activeInHierarchy) Step(routine.owner, routine.body);
            }

            foreach (KeyValuePair<Object, float> due in destroys.Where(d => d.Value <= Time.time).ToArray())
            {
                destroys.Remove(due);
                if (due.Key is GameObject gameObject) gameObject.DestroyNow();
                else due.Key.destroyed = true;
            }
        }

        /// <summary>
        /// Empties the scene and sets the clock back to 0.
        /// </summary>
        public static void Reset()
        {
            GameObject.roots.Clear();
            routines.Clear();
            destroys.Clear();
            frameCount = 0;
            Time.time = 0;
            Application.loadedLevelName = null;
        }

        internal static void Step(MonoBehaviour owner, IEnumerator body)
        {
            if (!body.MoveNext()) return;
            WaitForSeconds wait = body.Current as WaitForSeconds;
            routines.Add(new Routine { owner = owner, body = body, frame = frameCount + 1, time = wait == null ? 0 : Time.time + wait.seconds });
        }

        internal static void Call(MonoBehaviour behaviour, string methodName)
        {
            MethodInfo method = behaviour.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            if (method != null) method.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public enum KeyCode
    {
        Escape
    }

    public static class Input
    {
        static HashSet<KeyCode> released = new HashSet<KeyCode>();
        static HashSet<KeyCode> releasedThisFrame = new HashSet<KeyCode>();

        /// <summary>
        /// The host says the player let go of the key: GetKeyUp is true for it in the next frame.
        /// </summary>
        public static void ReleaseKey(KeyCode key)
        {
            released.Add(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return releasedThisFrame.Contains(key);
        }

        internal static void NextFrame()
        {
            releasedThisFrame = released;
            released = new HashSet<KeyCode>();
        }
    }

    public static class Random
    {
        static System.Random random = new System.Random();

        /// <summary>
        /// A whole number from min up to max, max excluded; min when max is not above it.
        /// </summary>
        public static int Range(int min, int max)
        {
            return max <= min ? min : random.Next(min, max);
        }
    }

    /// <summary>
    /// Saved values, kept as "key=value" lines in a plain text file.
    /// </summary>
    public static class PlayerPrefs
    {
        static string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Onet", "prefs.txt");
        static Dictionary<string, string> values;

        public static string filePath
        {
            get { return path; }
            set { path = value; values = null; }
        }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, string>();
                    if (File.Exists(path))
                    {
                        foreach (string line in File.ReadAllLines(path))
                        {
                            int split = line.IndexOf('=');
                            if (split > 0) values[line.Substring(0, split)] = line.Substring(split + 1);
                        }
                    }
                }
                return values;
            }
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static int GetInt(string key)
        {
            int value;
            int.TryParse(GetString(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
            return value;
        }

        public static float GetFloat(string key)
        {
            float value;
            float.TryParse(GetString(key), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
            return value;
        }

        public static string GetString(string key)
        {
            string value;
            return Values.TryGetValue(key, out value) ? value : "";
        }

        public static void SetInt(string key, int value)
        {
            SetString(key, value.ToString(CultureInfo.InvariantCulture));
        }

        public static void SetFloat(string key, float value)
        {
            SetString(key, value.ToString("R", CultureInfo.InvariantCulture));
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            Save();
        }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
            Save();
        }

        static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllLines(path, Values.Select(pair => pair.Key + "=" + pair.Value));
        }
    }

    public static class Application
    {
        /// <summary>
        /// The scene last asked for; nothing here loads it.
        /// </summary>
        public static string loadedLevelName { get; internal set; }

        public static void LoadLevel(string name)
        {
            loadedLevelName = name;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    /// <summary>
    /// Plays nothing: there is no sound device, so it prints the clip and the volume.
    /// </summary>
    public class AudioSource : Component
    {
        public float volume = 1;
        public AudioClip clip;

        public void Play()
        {
            Console.WriteLine("sound: " + (clip is null ? "none" : clip.name) + " at volume " + volume);
        }
    }

    public class AudioClip : Object
    {
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Vector3
    {
        public static readonly Vector3 zero = new Vector3(0, 0, 0);
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y) : this(x, y, 0)
        {
        }

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator /(Vector3 a, float d)
        {
            return new Vector3(a.x / d, a.y / d, a.z / d);
        }
    }

    public struct Quaternion
    {
        public static readonly Quaternion identity = new Quaternion();
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }
}
