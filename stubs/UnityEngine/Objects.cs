// Stand-in for UnityEngine's scene objects and static services, as the project's scripts call them:
// one screen-space canvas, world units are screen pixels (origin bottom left), no rotation.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public static GameObject Instantiate(GameObject original, Transform parent) => Player.Clone(original, parent, null);
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent) => Player.Clone(original, parent, position);
        public static void Destroy(GameObject obj) => Player.destroyQueue.Add(obj);
    }

    public class GameObject : Object
    {
        public string name;
        internal bool active = true, destroyed;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            // Every new object gets a RectTransform here, whereas Unity gives new GameObject(name)
            // a plain Transform.
            AddComponent<RectTransform>();
            Player.roots.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            active = value;
            if (was && !activeInHierarchy) Player.Disable(this);
            if (!was && activeInHierarchy) Player.Awaken(this);
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public static GameObject Find(string name) => Player.Active().FirstOrDefault(g => g.name == name);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string name => gameObject.name;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        public Vector3 localPosition, eulerAngles;
        public Vector3 localScale = new Vector3(1, 1, 1);
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + Vector3.Scale(localPosition, parent.lossyScale);
            set
            {
                if (parent == null) { localPosition = value; return; }
                Vector3 offset = value - parent.position, scale = parent.lossyScale;
                localPosition = new Vector3(offset.x / scale.x, offset.y / scale.y, offset.z / scale.z);
            }
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 world = position;
            if (parent != null) parent.children.Remove(this); else Player.roots.Remove(gameObject);
            parent = newParent;
            if (parent != null) parent.children.Add(this); else Player.roots.Add(gameObject);
            if (worldPositionStays) position = world;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);

        // Bottom left, top left, top right, bottom right.
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            Vector3 origin = position, scale = lossyScale;
            fourCornersArray[0] = origin + Vector3.Scale(new Vector3(r.x, r.y), scale);
            fourCornersArray[1] = origin + Vector3.Scale(new Vector3(r.x, r.y + r.height), scale);
            fourCornersArray[2] = origin + Vector3.Scale(new Vector3(r.x + r.width, r.y + r.height), scale);
            fourCornersArray[3] = origin + Vector3.Scale(new Vector3(r.x + r.width, r.y), scale);
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;
        public void StartCoroutine(IEnumerator routine) => Player.StartCoroutine(this, routine);
        public void StopCoroutine(IEnumerator routine) => Player.coroutines.RemoveAll(c => c.routine == routine);
        public static void print(object message) => Debug.Log(message);
    }

    // The camera maps world to screen one to one.
    public class Camera : Component
    {
        public Vector3 WorldToScreenPoint(Vector3 position) => position;
    }

    public class Canvas : Component { }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 origin = rect.position, scale = rect.lossyScale;
            localPoint = new Vector2((screenPoint.x - origin.x) / scale.x, (screenPoint.y - origin.y) / scale.y);
            return true;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen is fixed at 1920 by 1080 here, while Unity reports the current window's size.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    public enum KeyCode { A, C, D, F, H, S, V, Z, Delete, Escape, LeftControl, LeftShift }

    // The host's keyboard and mouse write here: keys are down for the one frame they are pressed in.
    public static class Input
    {
        public static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        public static Vector3 mousePosition;
        public static int touchCount => 0;
        public static bool GetKey(KeyCode key) => keys.Contains(key);
        /// <summary>
        /// GetKeyDown reads the same set as GetKey here. In Unity, GetKeyDown is true only in the
        /// frame the key went down, and GetKey stays true while the key is held.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public static class Application
    {
        /// <summary>
        /// The data path here is the working directory plus /Data. Unity gives the project's Assets
        /// folder in the editor and the player's data folder in a build.
        /// </summary>
        public static string dataPath => Environment.CurrentDirectory + "/Data";
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    // Time runs unscaled here, so real time and game time are one.
    public class WaitForSecondsRealtime : WaitForSeconds
    {
        public WaitForSecondsRealtime(float time) : base(time) { }
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class MultilineAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
}
