// Stand-in for Unity's player loop, which the host (example/) runs: the scene's roots, Instantiate's
// cloning, the life-cycle messages, coroutines, the main-thread SynchronizationContext, the canvas
// rebuild and end-of-frame destruction. An exception in any callback is printed and the frame goes on.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Player
    {
        internal class Routine { public MonoBehaviour owner; public IEnumerator routine; public float until; }

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<GameObject> destroyQueue = new List<GameObject>();
        internal static readonly List<Routine> coroutines = new List<Routine>();
        static readonly MainThreadContext context = new MainThreadContext();
        static readonly Stopwatch clock = Stopwatch.StartNew();
        const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static IEnumerable<GameObject> Roots => roots;

        // Every active object, parents before children, in drawing order (what comes later is on top).
        public static IEnumerable<GameObject> Active() => roots.ToList().Where(g => g.active).SelectMany(g => Tree(g, false));

        static IEnumerable<GameObject> Tree(GameObject g, bool inactiveToo)
        {
            yield return g;
            foreach (Transform child in g.transform.children.ToList())
                if (inactiveToo || child.gameObject.active)
                    foreach (GameObject below in Tree(child.gameObject, inactiveToo)) yield return below;
        }

        static IEnumerable<MonoBehaviour> Behaviours(IEnumerable<GameObject> objects) => objects.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();

        public static void Safely(Action action)
        {
            try { action(); }
            catch (Exception e)
            {
                while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                Console.WriteLine(e.GetType().FullName + ": " + e.Message);
            }
        }

        static void Send(MonoBehaviour behaviour, string message)
        {
            MethodInfo method = behaviour.GetType().GetMethod(message, AnyInstance, null, Type.EmptyTypes, null);
            if (method != null) Safely(() => method.Invoke(behaviour, null));
        }

        internal static void Awaken(GameObject g)
        {
            foreach (MonoBehaviour b in Behaviours(Tree(g, false)).Where(b => !b.awoken))
            {
                b.awoken = true;
                // In this stub, waking an object sends only Awake. Unity follows Awake with
                // OnEnable for each enabled behaviour, and this stub never sends OnEnable.
                Send(b, "Awake");
            }
        }

        internal static void Disable(GameObject g)
        {
            // Only OnDisable goes out here, for Destroy and for Quit alike. Unity also sends
            // OnDestroy to destroyed behaviours and OnApplicationQuit on quitting, and this stub
            // sends neither.
            foreach (MonoBehaviour b in Behaviours(Tree(g, false)).Where(b => b.awoken)) Send(b, "OnDisable");
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var r = new Routine { owner = owner, routine = routine };
            coroutines.Add(r);
            Step(r);
        }

        /// <summary>
        /// Only a yielded WaitForSeconds delays the routine. Any other value, a nested IEnumerator
        /// included, resumes it in the next frame's coroutine pass. Unity would first run a nested
        /// routine to its end.
        /// </summary>
        static void Step(Routine r)
        {
            bool more = false;
            Safely(() => more = r.routine.MoveNext());
            if (!more) coroutines.Remove(r);
            else r.until = r.routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
        }

        // One frame: Awake and Start for what is new, Update, queued continuations, coroutines,
        // LateUpdate, canvas rebuild, then what Destroy was given leaves; paced to 60 frames a second.
        public static void Frame()
        {
            SynchronizationContext.SetSynchronizationContext(context);
            float now = (float)clock.Elapsed.TotalSeconds;
            Thread.Sleep(Math.Max(0, (int)((Time.time + 1 / 60f - now) * 1000)));
            now = (float)clock.Elapsed.TotalSeconds;
            Time.deltaTime = now - Time.time;
            Time.time = now;
            List<Routine> routines = coroutines.ToList();
            foreach (GameObject root in roots.ToList()) if (root.active) Awaken(root);
            var behaviours = Behaviours(Active());
            foreach (MonoBehaviour b in behaviours.Where(b => !b.started && b.gameObject.activeInHierarchy))
            {
                b.started = true;
                Send(b, "Start");
            }
            foreach (MonoBehaviour b in behaviours) if (b.gameObject.activeInHierarchy) Send(b, "Update");
            context.Drain();
            foreach (Routine r in routines)
                if (r.owner.gameObject.destroyed) coroutines.Remove(r);
                else if (coroutines.Contains(r) && Time.time >= r.until) Step(r);
            foreach (MonoBehaviour b in behaviours) if (b.gameObject.activeInHierarchy) Send(b, "LateUpdate");
            foreach (Graphic graphic in Active().SelectMany(g => g.components.OfType<Graphic>()).Where(g => g.dirty).ToList())
                Safely(graphic.Rebuild);
            foreach (GameObject g in destroyQueue.Distinct().ToList())
            {
                if (g.activeInHierarchy) Disable(g);
                foreach (GameObject below in Tree(g, true)) below.destroyed = true;
                if (g.transform.parent != null) g.transform.parent.children.Remove(g.transform);
                roots.Remove(g);
            }
            destroyQueue.Clear();
        }

        public static void Quit()
        {
            foreach (GameObject root in roots.ToList()) if (root.active) Disable(root);
        }

        // Instantiate: the hierarchy is copied, the root named "<name>(Clone)"; public and
        // [SerializeField] fields are copied, with references into the original pointed at the copy.
        internal static GameObject Clone(GameObject original, Transform parent, Vector3? position)
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = Copy(original, map);
            foreach (var pair in map)
                if (pair.Key is Component from) CopyFields(from, pair.Value, map);
            copy.name = original.name + "(Clone)";
            copy.transform.SetParent(parent, false);
            if (position.HasValue) copy.transform.position = position.Value;
            if (copy.activeInHierarchy) Awaken(copy);
            return copy;
        }

        static GameObject Copy(GameObject original, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(original.name) { active = original.active };
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach (Component c in original.components.Skip(1))
            {
                var component = (Component)Activator.CreateInstance(c.GetType());
                component.gameObject = copy;
                copy.components.Add(component);
                map[c] = component;
            }
            foreach (Transform child in original.transform.children)
                Copy(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            // Unlike Unity's serializer, this copies public fields marked [NonSerialized] or
            // readonly. Map also copies delegate fields, which Unity does not serialize.
            for (Type t = from.GetType(); t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(AnyInstance | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && Map(f.GetValue(from), map, out object value))
                        f.SetValue(to, value);
        }

        // False where Unity's copy would not come from this value: the scripts' own class-typed
        // fields keep the new component's initial value.
        static bool Map(object value, Dictionary<Object, Object> map, out object result)
        {
            result = value;
            switch (value)
            {
                case null:
                case string _:
                    return true;
                case Object o:
                    if (map.TryGetValue(o, out Object mapped)) result = mapped;
                    return true;
                case Delegate d:
                    if (d.Target is Object target && map.TryGetValue(target, out Object bound)) result = Delegate.CreateDelegate(d.GetType(), bound, d.Method);
                    return true;
                case Array array:
                    Array newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                    {
                        Map(array.GetValue(i), map, out object element);
                        newArray.SetValue(element, i);
                    }
                    result = newArray;
                    return true;
                case IList list:
                    var newList = (IList)Activator.CreateInstance(list.GetType());
                    foreach (object item in list)
                    {
                        Map(item, map, out object element);
                        newList.Add(element);
                    }
                    result = newList;
                    return true;
            }
            if (value.GetType().IsValueType) return true;
            if (value.GetType().Assembly != typeof(Player).Assembly) return false;
            result = Activator.CreateInstance(value.GetType(), true);
            CopyFields(value, result, map);
            return true;
        }

        class MainThreadContext : SynchronizationContext
        {
            readonly ConcurrentQueue<KeyValuePair<SendOrPostCallback, object>> queue = new ConcurrentQueue<KeyValuePair<SendOrPostCallback, object>>();

            public override void Post(SendOrPostCallback d, object state) => queue.Enqueue(new KeyValuePair<SendOrPostCallback, object>(d, state));

            internal void Drain()
            {
                for (int n = queue.Count; n > 0 && queue.TryDequeue(out var post); n--)
                    Safely(() => post.Key(post.Value));
            }
        }
    }
}
