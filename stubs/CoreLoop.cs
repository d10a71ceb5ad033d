// Stand-in for the Unity player loop: game time in fixed steps, Awake/Start/Update in script execution
// order, coroutines (null, WaitForSeconds, WaitForEndOfFrame, WWW, AsyncOperation), Invoke, destroys at
// the end of the frame and scene loading. The host registers the scenes and drives the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>Where Debug.Log and the services' records are printed.</summary>
        public static TextWriter Output = Console.Out;
        /// <summary>Game time of one frame.</summary>
        public static float FixedStep = 1f / 30f;
        /// <summary>Game time an asynchronous scene load takes.</summary>
        public static float AsyncLoadSeconds = 0.5f;

        internal static double time;
        internal static int frameCount;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static bool behavioursSorted = true;
        private static readonly List<Routine> routines = new List<Routine>();
        private static readonly List<Timer> timers = new List<Timer>();
        private static readonly Dictionary<Type, int> executionOrder = new Dictionary<Type, int>();
        private static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        private static List<MonoBehaviour> awakeQueue;
        private static int pendingScene = -1;
        private static AsyncOperation pendingAsync;
        private static double pendingAsyncStart;

        private class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator enumerator;
            public object wait;
            public double resumeAt;
            public int frame;
        }

        private class Timer
        {
            public double at;
            public int frame;
            public Action action;
        }

        public static string ActiveScene { get; private set; } = "";

        /// <summary>Every live object, prefab assets included, in creation order.</summary>
        public static List<GameObject> Objects => objects.ToList();

        /// <summary>Ends every object and all engine and service state, as a new start of the player.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects) go.destroyed = true;
            foreach (MonoBehaviour b in behaviours) b.destroyed = true;
            objects.Clear();
            behaviours.Clear();
            routines.Clear();
            timers.Clear();
            pendingDestroy.Clear();
            executionOrder.Clear();
            scenes.Clear();
            pendingScene = -1;
            pendingAsync = null;
            awakeQueue = null;
            time = 0;
            frameCount = 0;
            ActiveScene = "";
            Random.InitState(Environment.TickCount);
            Physics.autoSimulation = true;
            Physics2D.autoSimulation = true;
            PlayerPrefs.ResetState();
            Social.ResetState();
            GooglePlayGames.PlayGamesPlatform.ResetState();
            Advertisements.Advertisement.ResetState();
            Purchasing.UnityPurchasing.ResetState();
            Firebase.Analytics.FirebaseAnalytics.ResetState();
            Firebase.Messaging.FirebaseMessaging.ResetState();
            OneSignal.ResetState();
        }

        /// <summary>Registers a scene under the next build index; build creates its objects.</summary>
        public static void RegisterScene(string name, Action build)
        {
            scenes.Add(new KeyValuePair<string, Action>(name, build));
        }

        /// <summary>Unity's script execution order: lower runs first, 0 is the default.</summary>
        public static void SetExecutionOrder(Type type, int order)
        {
            executionOrder[type] = order;
            behavioursSorted = false;
        }

        /// <summary>Runs the action once game time has advanced by the delay (0: next frame).</summary>
        public static void Schedule(float delaySeconds, Action action)
        {
            timers.Add(new Timer { at = time + delaySeconds, frame = frameCount, action = action });
        }

        /// <summary>Runs frames until the given game time has passed.</summary>
        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / FixedStep);
            for (int i = 0; i < frames; i++) Frame();
        }

        /// <summary>One frame: scene switch, Start, Update, coroutines and timers, end of frame, destroys.</summary>
        public static void Frame()
        {
            if (frameCount > 0) time += FixedStep;
            frameCount++;
            ProcessSceneLoads();

            foreach (MonoBehaviour b in Ordered())
            {
                if (!b.started && Runs(b))
                {
                    b.started = true;
                    Call(b, "Start");
                }
            }
            foreach (MonoBehaviour b in Ordered())
            {
                if (b.started && Runs(b)) Call(b, "Update");
            }

            foreach (Routine r in routines.ToList())
            {
                if (r.frame < frameCount && routines.Contains(r) && !(r.wait is WaitForEndOfFrame) && Ready(r)) Resume(r);
            }
            foreach (Timer t in timers.ToList())
            {
                if (t.frame < frameCount && time >= t.at - 1e-6)
                {
                    timers.Remove(t);
                    Guard(t.action, "a timer");
                }
            }
            foreach (Routine r in routines.ToList())
            {
                if (routines.Contains(r) && r.wait is WaitForEndOfFrame) Resume(r);
            }
            ProcessDestroys();
        }

        private static bool Runs(MonoBehaviour b)
        {
            return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;
        }

        private static List<MonoBehaviour> Ordered()
        {
            if (!behavioursSorted)
            {
                List<MonoBehaviour> sorted = behaviours.OrderBy(Order).ThenBy(b => b.instanceId).ToList();
                behaviours.Clear();
                behaviours.AddRange(sorted);
                behavioursSorted = true;
            }
            return behaviours.ToList();
        }

        private static int Order(MonoBehaviour b)
        {
            return executionOrder.TryGetValue(b.GetType(), out int order) ? order : 0;
        }

        internal static void Register(MonoBehaviour b)
        {
            behaviours.Add(b);
            behavioursSorted = false;
        }

        internal static void Awake(MonoBehaviour b)
        {
            if (b.awoken) return;
            if (awakeQueue != null)
            {
                if (!awakeQueue.Contains(b)) awakeQueue.Add(b);
                return;
            }
            b.awoken = true;
            Call(b, "Awake");
        }

        internal static void AwakeHierarchy(GameObject root)
        {
            foreach (MonoBehaviour b in root.GetComponentsInChildren<MonoBehaviour>())
            {
                if (b.gameObject.activeInHierarchy) Awake(b);
            }
        }

        // ---- messages ----

        /// <summary>Calls a message method (private allowed) if the script has it; exceptions are logged
        /// as Unity logs them, and the frame goes on.</summary>
        public static bool Call(MonoBehaviour target, string methodName, params object[] args)
        {
            MethodInfo method = FindMethod(target.GetType(), methodName);
            if (method == null) return false;
            Guard(() => method.Invoke(target, method.GetParameters().Length == 0 ? null : args), target.GetType().Name + "." + methodName);
            return true;
        }

        private static MethodInfo FindMethod(Type type, string name)
        {
            if (!methods.TryGetValue((type, name), out MethodInfo found))
            {
                for (Type t = type; t != null && found == null; t = t.BaseType)
                {
                    found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name);
                }
                methods[(type, name)] = found;
            }
            return found;
        }

        private static void Guard(Action action, string where)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Exception inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                Debug.LogException(new Exception(where + ": " + inner.GetType().FullName + ": " + inner.Message, inner));
            }
        }

        /// <summary>Sends a message to every script on the object, as Unity does for OnMouseUpAsButton.</summary>
        public static bool SendMessage(GameObject target, string methodName, params object[] args)
        {
            bool received = false;
            foreach (MonoBehaviour b in target.GetComponents<MonoBehaviour>())
            {
                received |= Call(b, methodName, args);
            }
            return received;
        }

        /// <summary>Sends a message to every running script, as for OnApplicationPause.</summary>
        public static void Broadcast(string methodName, params object[] args)
        {
            foreach (MonoBehaviour b in Ordered())
            {
                if (!b.destroyed && b.gameObject.activeInHierarchy) Call(b, methodName, args);
            }
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in objects)
            {
                if (!go.activeInHierarchy) continue;
                if (type == typeof(GameObject)) return go;
                Component c = go.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var r = new Routine { owner = owner, enumerator = routine };
            Resume(r);
            return new Coroutine();
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            routines.RemoveAll(r => r.owner == owner && ReferenceEquals(r.enumerator, routine));
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            routines.RemoveAll(r => ReferenceEquals(r.owner, owner));
        }

        private static bool Ready(Routine r)
        {
            switch (r.wait)
            {
                case WaitForSeconds _: return time >= r.resumeAt - 1e-6;
                case WWW www: return www.Wait();
                case AsyncOperation op: return op.isDone;
                // Any other yielded value resumes on the next frame here, including a nested
                // IEnumerator, a Coroutine or a custom yield instruction. Unity instead waits for
                // a yielded Coroutine or IEnumerator to finish, and for a CustomYieldInstruction's
                // keepWaiting to turn false.
                default: return true;
            }
        }

        private static void Resume(Routine r)
        {
            routines.Remove(r);
            bool more = false;
            Guard(() => more = r.enumerator.MoveNext(), r.owner.GetType().Name + " coroutine");
            if (!more || r.owner.destroyed || !r.owner.gameObject.activeInHierarchy) return;
            r.wait = r.enumerator.Current;
            r.frame = frameCount;
            if (r.wait is WaitForSeconds w) r.resumeAt = time + w.seconds;
            routines.Add(r);
        }

        // ---- scenes and destroys ----

        internal static void LoadScene(int index)
        {
            pendingScene = index;
        }

        internal static int SceneIndex(string name)
        {
            return scenes.FindIndex(s => s.Key == name);
        }

        internal static AsyncOperation LoadSceneAsync(int index)
        {
            pendingAsync = new AsyncOperation { sceneIndex = index };
            pendingAsyncStart = time;
            return pendingAsync;
        }

        private static void ProcessSceneLoads()
        {
            if (pendingAsync != null)
            {
                double elapsed = time - pendingAsyncStart;
                if (elapsed >= AsyncLoadSeconds - 1e-6)
                {
                    AsyncOperation op = pendingAsync;
                    pendingAsync = null;
                    BuildScene(op.sceneIndex);
                    op.progress = 1f;
                    op.isDone = true;
                }
                else
                {
                    pendingAsync.progress = (float)Math.Min(0.9, 0.9 * elapsed / AsyncLoadSeconds);
                }
            }
            if (pendingScene >= 0)
            {
                int index = pendingScene;
                pendingScene = -1;
                BuildScene(index);
            }
        }

        private static void BuildScene(int index)
        {
            foreach (GameObject go in objects.Where(o => o.transform.parent == null && !o.persistent).ToList()) DestroyNow(go);
            ActiveScene = scenes[index].Key;
            Debug.Log("[scene] " + ActiveScene);
            awakeQueue = new List<MonoBehaviour>();
            try
            {
                scenes[index].Value();
            }
            finally
            {
                List<MonoBehaviour> queued = awakeQueue.OrderBy(Order).ThenBy(b => b.instanceId).ToList();
                awakeQueue = null;
                foreach (MonoBehaviour b in queued)
                {
                    if (!b.destroyed && b.gameObject.activeInHierarchy) Awake(b);
                }
            }
        }

        private static void ProcessDestroys()
        {
            List<Object> list = pendingDestroy.ToList();
            pendingDestroy.Clear();
            foreach (Object o in list)
            {
                if (o is GameObject go) DestroyNow(go);
                else if (o is Component c && !c.destroyed) DestroyComponent(c);
            }
        }

        private static void DestroyNow(GameObject go)
        {
            if (go.destroyed) return;
            foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
            foreach (Component c in go.components.ToList()) DestroyComponent(c);
            go.transform.SetParent(null, false);
            go.destroyed = true;
            objects.Remove(go);
        }

        private static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (mb.awoken && mb.gameObject.activeInHierarchy) Call(mb, "OnDestroy");
                StopAllCoroutines(mb);
                behaviours.Remove(mb);
            }
            c.gameObject.components.Remove(c);
            c.destroyed = true;
        }

        /// <summary>Marks a root object as a prefab asset: it is never part of the running scene, only
        /// a source for Instantiate.</summary>
        public static void MakePrefab(GameObject root)
        {
            root.isPrefabRoot = true;
        }
    }
}
