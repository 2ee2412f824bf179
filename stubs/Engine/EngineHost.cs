// Stand-in for the Unity engine's player loop and scene manager. Unity itself is not rebuilt: EngineHost
// is what host/ and the tests call to register scenes (a builder per scene name, in build order), build
// prefabs, and run frames. It sends the script messages in Unity's documented order: Awake, OnEnable,
// Start, FixedUpdate (then the physics step), Update, coroutines, LateUpdate, then destroys and loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
        static readonly List<Component> pendingWake = new List<Component>();
        static readonly List<KeyValuePair<int, AsyncOperation>> pendingLoads = new List<KeyValuePair<int, AsyncOperation>>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static int prefabDepth, buildDepth;
        static float fixedTimeLeft;

        public static int frameCount { get; private set; }
        public static bool quitRequested { get; internal set; }

        // Forgets every object, scene and pending work: a fresh start for the next run.
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray()) if (go.transform.parent == null) DestroyNow(go);
            objects.Clear(); components.Clear(); coroutines.Clear(); scenes.Clear();
            pendingDestroys.Clear(); pendingWake.Clear(); pendingLoads.Clear();
            fixedTimeLeft = 0; frameCount = 0; quitRequested = false;
            Time.Reset();
            Input.Reset();
            Physics.Reset();
            Application.loadedLevel = -1;
        }

        public static void AddScene(string name, Action build) => scenes.Add(new KeyValuePair<string, Action>(name, build));

        // Builds objects that stand in no scene and get no messages: originals for Instantiate.
        public static T MakePrefab<T>(Func<T> build)
        {
            prefabDepth++;
            try { return build(); }
            finally { prefabDepth--; }
        }

        internal static int SceneIndex(string name) => scenes.FindIndex(s => s.Key == name);

        internal static bool QueueLoad(int index, AsyncOperation op, string name)
        {
            if (index < 0 || index >= scenes.Count)
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return false;
            }
            pendingLoads.Add(new KeyValuePair<int, AsyncOperation>(index, op));
            return true;
        }

        // Loads a scene at once (the host's first scene).
        public static void LoadNow(int index)
        {
            if (QueueLoad(index, null, index.ToString())) ProcessLoads();
        }

        static void ProcessLoads()
        {
            while (pendingLoads.Count > 0)
            {
                var load = pendingLoads[0];
                pendingLoads.RemoveAt(0);
                if (load.Value == null)
                    foreach (GameObject go in objects.ToArray())
                        if (go.transform.parent == null && !go.keep) DestroyNow(go);
                Build(scenes[load.Key].Value);
                DestroyDue(); // what a scene's Awake destroys goes before its Start, as in Unity
                if (load.Value != null) { load.Value.isDone = true; continue; }
                Application.loadedLevel = load.Key;
                foreach (Component c in Live().ToArray())
                    if (c is MonoBehaviour mb && mb.isActiveAndEnabled && mb.awoken) Send(mb, "OnLevelWasLoaded", load.Key);
            }
        }

        static void Build(Action build)
        {
            buildDepth++;
            try { build(); }
            finally { buildDepth--; }
            var wake = pendingWake.ToArray();
            pendingWake.Clear();
            foreach (Component c in wake) Activate(c);
        }

        // Wakes a component once its object is active in a built scene (Awake, then OnEnable).
        internal static void Activate(Component c)
        {
            if (c.gameObject.prefab || c.awoken || c.destroyed) return;
            if (buildDepth > 0) { if (!pendingWake.Contains(c)) pendingWake.Add(c); return; }
            if (!c.gameObject.activeInHierarchy) return;
            c.awoken = true;
            Send(c, "Awake");
            if (!c.destroyed && c is Behaviour b && b.enabled && c.gameObject.activeInHierarchy) Send(c, "OnEnable");
            if (!c.destroyed) c.OnWoken();
        }

        static IEnumerable<Component> Live() => components.Where(c => !c.destroyed);

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderByDescending(x => x.GetParameters().Length).FirstOrDefault();
            return methods[(type, name)] = m;
        }

        // Calls a script message by name; an exception is logged and the loop goes on, as in Unity.
        internal static bool Send(Component c, string name, object arg = null)
        {
            if (!(c is MonoBehaviour)) return false;
            MethodInfo m = FindMethod(c.GetType(), name);
            if (m == null) return false;
            try
            {
                object result = m.Invoke(c, m.GetParameters().Length == 1 ? new[] { arg } : null);
                if (result is IEnumerator routine) StartCoroutine((MonoBehaviour)c, routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return true;
        }

        public static void Destroy(Object obj, float t)
        {
            if (obj) pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        public static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            if (obj is GameObject go)
            {
                var all = go.transform.Subtree().Select(t => t.gameObject).ToList();
                foreach (GameObject g in all)
                    foreach (Component c in g.components.ToArray())
                        if (c.awoken && c is Behaviour b && b.enabled && g.activeInHierarchy) Send(c, "OnDisable");
                foreach (GameObject g in all)
                    foreach (Component c in g.components.ToArray())
                        if (c.awoken) Send(c, "OnDestroy");
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.components) c.destroyed = true;
                    g.destroyed = true;
                    objects.Remove(g);
                }
                go.transform.parent?.children.Remove(go.transform);
                components.RemoveAll(c => c.destroyed);
            }
            else if (obj is Component comp)
            {
                if (comp is Transform) { Debug.LogError("Can't destroy Transform component."); return; }
                if (comp.awoken && comp is Behaviour b && b.enabled && comp.gameObject.activeInHierarchy) Send(comp, "OnDisable");
                if (comp.awoken) Send(comp, "OnDestroy");
                comp.destroyed = true;
                comp.gameObject.components.Remove(comp);
                components.Remove(comp);
            }
            else obj.destroyed = true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            co.Step();
            return co;
        }

        // Runs the given number of frames of dt seconds each.
        public static void Run(int frames, float dt = 1f / 60f)
        {
            for (int i = 0; i < frames && !quitRequested; i++) Frame(dt);
        }

        public static void Frame(float dt)
        {
            Time.Advance(dt);
            RunStarts();
            fixedTimeLeft += Time.deltaTime;
            while (fixedTimeLeft >= Time.fixedDeltaTime - 1e-6f && Time.timeScale > 0f)
            {
                fixedTimeLeft -= Time.fixedDeltaTime;
                float frameDelta = Time.deltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Call("FixedUpdate");
                Physics.Step();
                Time.deltaTime = frameDelta;
            }
            Call("Update");
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (!co.owner || !co.owner.gameObject.activeInHierarchy) co.done = true;
                else if (co.Ready()) co.Step();
            }
            coroutines.RemoveAll(c => c.done);
            Call("LateUpdate");
            Input.EndFrame();
            DestroyDue();
            ProcessLoads();
            frameCount++;
        }

        static void DestroyDue()
        {
            foreach (var d in pendingDestroys.ToArray())
                if (d.Value <= Time.time + 1e-5f) { pendingDestroys.Remove(d); DestroyNow(d.Key); }
        }

        static void RunStarts()
        {
            while (true)
            {
                var due = Live().OfType<MonoBehaviour>().Where(mb => mb.awoken && !mb.started && mb.isActiveAndEnabled).ToArray();
                if (due.Length == 0) return;
                foreach (MonoBehaviour mb in due)
                {
                    if (mb.destroyed || mb.started) continue;
                    mb.started = true;
                    Send(mb, "Start");
                }
            }
        }

        static void Call(string message)
        {
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed && mb.started && mb.isActiveAndEnabled) Send(mb, message);
        }
    }

    public class YieldInstruction { }
    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    /// <summary>
    /// Here it derives from YieldInstruction, and Coroutine.Ready recognises it by its type. In
    /// Unity it is a CustomYieldInstruction, which a coroutine steps as an enumerator.
    /// </summary>
    public class WaitForSecondsRealtime : YieldInstruction
    {
        internal float seconds;
        public WaitForSecondsRealtime(float time) { seconds = time; }
    }
    /// <summary>
    /// Only isDone is kept here. Unity's AsyncOperation also has progress, priority,
    /// allowSceneActivation and a completed event.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        object waitFor;
        float resumeAt;
        int resumeFrame;

        internal bool Ready()
        {
            if (EngineHost.frameCount < resumeFrame) return false;
            switch (waitFor)
            {
                case WaitForSeconds _: return Time.time >= resumeAt - 1e-5f;
                case WaitForSecondsRealtime _: return Time.unscaledTime >= resumeAt - 1e-5f;
                case AsyncOperation op: return op.isDone;
                case Coroutine co: return co.done;
                // Any other yielded value, WaitForFixedUpdate and WaitForEndOfFrame included, lets
                // the coroutine go on in the next frame after Update, as yield return null does.
                // Unity resumes those two after the physics step and at the end of the frame.
                default: return true;
            }
        }

        internal void Step()
        {
            while (stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); done = true; return; }
                if (!more) { stack.Pop(); continue; }
                waitFor = top.Current;
                if (waitFor is IEnumerator nested) { stack.Push(nested); continue; }
                resumeFrame = EngineHost.frameCount + 1;
                if (waitFor is WaitForSeconds w) resumeAt = Time.time + w.seconds;
                if (waitFor is WaitForSecondsRealtime r) resumeAt = Time.unscaledTime + r.seconds;
                if (waitFor is AsyncOperation op && op.isDone || waitFor is Coroutine co && co.done) resumeFrame = EngineHost.frameCount;
                return;
            }
            done = true;
        }
    }
}
