// Stand-in for the Unity engine's player loop: the host's controls (scene and prefab registry, frame loop,
// touch input, pause and quit), lifecycle messages, coroutines and the task scheduler that runs
// continuations posted to the main thread between frames; as in Unity, a plain ContinueWith runs on a
// pool thread, where engine calls throw. Game code never calls Host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        public static Action<string> Output = line => { Console.WriteLine(line); Console.Out.Flush(); };
        public static readonly List<string> Records = new List<string>();
        public static readonly List<string> Errors = new List<string>();

        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>();
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static readonly List<Action> resetActions = new List<Action>();
        internal static readonly List<Action> endOfFrame = new List<Action>();

        static List<GameObject> roots = new List<GameObject>();
        static List<Component> components = new List<Component>();
        static List<GameObject> pendingDestroy = new List<GameObject>();
        static List<Component> pendingComponentDestroy = new List<Component>();
        static Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static readonly FrameScheduler scheduler = new FrameScheduler();
        static Thread mainThread;

        internal static bool building;
        internal static string activeScene = "";
        internal static string pendingScene;
        internal static List<AsyncOperation> pendingLoads = new List<AsyncOperation>();

        public static void Record(string source, string text)
        {
            string line = "[" + source + "] " + text;
            lock (Records)
            {
                Records.Add(line);
            }
            Output(line);
        }

        public static void RegisterScene(string name, Action build) { scenes[name] = build; }
        public static void RegisterPrefab(string path, Func<GameObject> build) { prefabBuilders[path] = build; }

        // Stand-ins register here what a new launch of the app must forget (signed-in users and the like).
        public static void AddResetAction(Action action) { resetActions.Add(action); }

        public static string ActiveScene { get { return activeScene; } }
        public static IEnumerable<GameObject> RootObjects { get { return Roots(); } }

        // Starts the app: a new launch on the data folder, at the given scene.
        public static void Launch(string scene)
        {
            Reset();
            Run(() => LoadSceneNow(scene));
        }

        public static void Frame(float dt = 1f / 60f)
        {
            Run(() =>
            {
                Time.frameCount++;
                Time.timeNow += dt;
                Time.delta = dt;
                if (pendingScene != null)
                {
                    string s = pendingScene;
                    pendingScene = null;
                    LoadSceneNow(s);
                }
                foreach (AsyncOperation op in pendingLoads.ToList())
                {
                    if (op.allowSceneActivation)
                    {
                        pendingLoads.Remove(op);
                        LoadSceneNow(op.scene);
                        op.progress = 1f;
                        op.done = true;
                    }
                    else
                    {
                        op.progress = 0.9f;
                    }
                }
                Input.Latch();
                RunStarts();
                // Runs every 0.02 s fixed step that fits in the elapsed time, with no cap; Unity
                // limits this catch-up by Time.maximumDeltaTime.
                while (Time.fixedTimeNow + Time.fixedDeltaTime <= Time.timeNow + 1e-5f)
                {
                    Time.fixedTimeNow += Time.fixedDeltaTime;
                    Time.inFixedStep = true;
                    CallAll("FixedUpdate");
                    Physics.Step(Time.fixedDeltaTime);
                    Time.inFixedStep = false;
                }
                RunStarts();
                CallAll("Update");
                StepCoroutines();
                CallAll("LateUpdate");
                foreach (Action a in endOfFrame.ToList())
                {
                    a();
                }
                endOfFrame.Clear();
            });
        }

        public static void Frames(int n)
        {
            for (int i = 0; i < n; i++)
            {
                Frame();
            }
        }

        public static void Wait(float seconds)
        {
            Frames(Mathf.RoundToInt(seconds * 60f));
        }

        public static void TouchDown(float x, float y) { Input.Press(new Vector3(x, y, 0)); }
        public static void TouchMove(float x, float y) { Input.Move(new Vector3(x, y, 0)); }
        public static void TouchUp() { Input.Release(); }

        // Finds an active object by its path from a root, e.g. "Canvas/Home/Play"; "Name#2" picks the third
        // active sibling of that name.
        public static GameObject Find(string path)
        {
            Transform found = null;
            IEnumerable<Transform> level = Roots().Select(r => r.transform);
            foreach (string part in path.Split('/'))
            {
                int hash = part.LastIndexOf('#');
                string name = hash < 0 ? part : part.Substring(0, hash);
                int index = hash < 0 ? 0 : int.Parse(part.Substring(hash + 1));
                found = level.Where(t => t.name == name && t.gameObject.activeInHierarchy).Skip(index).FirstOrDefault();
                if (found == null)
                {
                    return null;
                }
                level = found.children.ToList();
            }
            return found == null ? null : found.gameObject;
        }

        // Invokes the button at a path; false when there is no active, interactable button there.
        public static bool Click(string path)
        {
            GameObject go = Find(path);
            UI.Button button = go == null ? null : go.GetComponent<UI.Button>();
            if (button == null || !button.interactable)
            {
                return false;
            }
            Run(() => button.onClick.Invoke());
            return true;
        }

        // Drags the scroll view at a path so that its content sits at the given height.
        public static bool Scroll(string path, float y)
        {
            GameObject go = Find(path);
            UI.ScrollRect scroll = go == null ? null : go.GetComponent<UI.ScrollRect>();
            if (scroll == null || scroll.content == null)
            {
                return false;
            }
            Run(() =>
            {
                scroll.content.anchoredPosition = new Vector2(scroll.content.anchoredPosition.x, y);
                scroll.ReportMove();
            });
            return true;
        }

        public static void Pause(bool paused)
        {
            Run(() => SendToAll("OnApplicationPause", paused));
        }

        public static void Quit()
        {
            Run(() => SendToAll("OnApplicationQuit"));
            PlayerPrefs.Save();
        }

        // Forgets everything of the running app, as when its process ends (no messages are sent).
        public static void Reset()
        {
            foreach (GameObject go in roots.ToList())
            {
                foreach (Transform t in go.transform.Descendants(true))
                {
                    t.gameObject.destroyed = true;
                    foreach (Component c in t.gameObject.components)
                    {
                        c.destroyed = true;
                    }
                }
            }
            foreach (GameObject go in prefabs.Values)
            {
                go.destroyed = true;
            }
            roots = new List<GameObject>();
            components = new List<Component>();
            pendingDestroy = new List<GameObject>();
            pendingComponentDestroy = new List<Component>();
            prefabs.Clear();
            pendingScene = null;
            pendingLoads.Clear();
            endOfFrame.Clear();
            activeScene = "";
            scheduler.Clear();
            Time.Reset();
            Input.Reset();
            Physics.Reset();
            SceneManager.Reset();
            PlayerPrefs.Reload();
            lock (Records)
            {
                Records.Clear();
            }
            Errors.Clear();
            foreach (Action a in resetActions)
            {
                a();
            }
        }

        // Runs host or game code on the main thread, then the continuations posted to it.
        public static void Run(Action action)
        {
            mainThread = Thread.CurrentThread;
            try
            {
                action();
            }
            catch (Exception e)
            {
                LogException(e);
            }
            FlushDestroys();
            scheduler.Drain();
            FlushDestroys();
        }

        // The frame loop's scheduler: what is posted to the main thread runs there between frames.
        internal static TaskScheduler MainThread { get { return scheduler; } }

        internal static void CheckMainThread(string what)
        {
            if (mainThread != null && Thread.CurrentThread != mainThread)
            {
                // Throws InvalidOperationException here; Unity throws UnityException with a
                // message of this form.
                throw new InvalidOperationException(what + " can only be called from the main thread.");
            }
        }

        internal static void LogException(Exception e)
        {
            if (e is TargetInvocationException && e.InnerException != null)
            {
                e = e.InnerException;
            }
            string line = "Exception: " + e.GetType().Name + ": " + e.Message + " " + (e.StackTrace ?? "").Split('\n').FirstOrDefault()?.Trim();
            Errors.Add(line);
            Output(line);
        }

        internal static void LoadSceneNow(string name)
        {
            if (!scenes.TryGetValue(name, out Action build))
            {
                Debug.LogError("Scene '" + name + "' is not registered");
                return;
            }
            foreach (GameObject go in roots.ToList())
            {
                if (!go.keepOnLoad)
                {
                    DestroyNow(go);
                }
            }
            activeScene = name;
            List<GameObject> before = roots.ToList();
            building = true;
            try
            {
                build();
            }
            finally
            {
                building = false;
            }
            foreach (GameObject go in roots.Except(before).ToList())
            {
                if (go.activeInHierarchy)
                {
                    Activate(go);
                }
            }
            SceneManager.RaiseLoaded(name);
        }

        internal static GameObject LoadPrefab(string path)
        {
            if (prefabs.TryGetValue(path, out GameObject go))
            {
                return go;
            }
            if (!prefabBuilders.TryGetValue(path, out Func<GameObject> build))
            {
                return null;
            }
            bool was = building;
            building = true;
            try
            {
                go = build();
            }
            finally
            {
                building = was;
            }
            RemoveRoot(go);
            go.isAsset = true;
            prefabs[path] = go;
            return go;
        }

        internal static IEnumerable<GameObject> Roots() { return roots.Where(r => !r.destroyed).ToList(); }
        internal static IEnumerable<Component> AllComponents() { return components.Where(c => !c.destroyed).ToList(); }

        internal static void AddRoot(GameObject go)
        {
            if (!roots.Contains(go))
            {
                roots.Add(go);
            }
        }

        internal static void RemoveRoot(GameObject go) { roots.Remove(go); }

        internal static void Register(Component c)
        {
            components.Add(c);
        }

        internal static void Activate(GameObject go)
        {
            if (building)
            {
                return;
            }
            foreach (Transform t in go.transform.Descendants(true))
            {
                GameObject g = t.gameObject;
                foreach (Component c in g.components.ToList())
                {
                    if (!g.activeInHierarchy)
                    {
                        break;
                    }
                    if (c is MonoBehaviour && !c.destroyed)
                    {
                        Awaken(c);
                    }
                }
            }
        }

        internal static void Awaken(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null)
            {
                return;
            }
            if (!mb.awoken)
            {
                mb.awoken = true;
                Invoke(mb, "Awake");
            }
            if (mb.enabledFlag && mb.gameObject.activeInHierarchy && !mb.destroyed)
            {
                Invoke(mb, "OnEnable");
            }
        }

        internal static void Deactivate(GameObject go)
        {
            if (building)
            {
                return;
            }
            DisableTree(go.transform, true);
        }

        static void DisableTree(Transform t, bool top)
        {
            if (!top && !t.gameObject.activeSelfFlag)
            {
                return;
            }
            foreach (Component c in t.gameObject.components.ToList())
            {
                if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed)
                {
                    mb.StopAllCoroutines();
                    if (mb.enabledFlag)
                    {
                        Invoke(mb, "OnDisable");
                    }
                }
            }
            foreach (Transform child in t.children.ToList())
            {
                DisableTree(child, false);
            }
        }

        internal static void DestroyLater(GameObject go)
        {
            if (!pendingDestroy.Contains(go))
            {
                pendingDestroy.Add(go);
            }
        }

        internal static void DestroyComponentLater(Component c)
        {
            if (!pendingComponentDestroy.Contains(c))
            {
                pendingComponentDestroy.Add(c);
            }
        }

        static void FlushDestroys()
        {
            while (pendingDestroy.Count > 0 || pendingComponentDestroy.Count > 0)
            {
                List<GameObject> gos = pendingDestroy;
                List<Component> cs = pendingComponentDestroy;
                pendingDestroy = new List<GameObject>();
                pendingComponentDestroy = new List<Component>();
                foreach (Component c in cs)
                {
                    RemoveComponent(c);
                }
                foreach (GameObject go in gos)
                {
                    DestroyNow(go);
                }
            }
        }

        internal static void DestroyNow(GameObject go)
        {
            if (go.destroyed)
            {
                return;
            }
            if (go.activeInHierarchy)
            {
                DisableTree(go.transform, true);
            }
            foreach (Transform t in go.transform.Descendants(true))
            {
                foreach (Component c in t.gameObject.components.ToList())
                {
                    if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed)
                    {
                        Invoke(mb, "OnDestroy");
                    }
                }
            }
            foreach (Transform t in go.transform.Descendants(true))
            {
                t.gameObject.destroyed = true;
                foreach (Component c in t.gameObject.components)
                {
                    c.destroyed = true;
                    components.Remove(c);
                }
            }
            Transform p = go.transform.parentRef;
            if (p != null)
            {
                p.children.Remove(go.transform);
            }
            roots.Remove(go);
        }

        internal static void RemoveComponent(Component c)
        {
            if (c.destroyed)
            {
                return;
            }
            if (c is MonoBehaviour mb && mb.awoken)
            {
                mb.StopAllCoroutines();
                if (mb.enabledFlag && mb.gameObject.activeInHierarchy)
                {
                    Invoke(mb, "OnDisable");
                }
                Invoke(mb, "OnDestroy");
            }
            c.destroyed = true;
            c.gameObject.components.Remove(c);
            components.Remove(c);
        }

        static bool Live(MonoBehaviour mb)
        {
            return !mb.destroyed && mb.awoken && mb.enabledFlag && mb.gameObject.activeInHierarchy;
        }

        static void RunStarts()
        {
            foreach (Component c in components.ToList())
            {
                if (c is MonoBehaviour mb && !mb.started && Live(mb))
                {
                    mb.started = true;
                    object result = Invoke(mb, "Start");
                    if (result is IEnumerator routine)
                    {
                        mb.StartCoroutine(routine);
                    }
                }
            }
        }

        static void CallAll(string method)
        {
            foreach (Component c in components.ToList())
            {
                if (c is MonoBehaviour mb && mb.started && Live(mb))
                {
                    Invoke(mb, method);
                }
            }
        }

        static void SendToAll(string method, params object[] args)
        {
            foreach (Component c in components.ToList())
            {
                if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed && mb.gameObject.activeInHierarchy)
                {
                    Invoke(mb, method, args);
                }
            }
        }

        static void StepCoroutines()
        {
            foreach (Component c in components.ToList())
            {
                if (c is MonoBehaviour mb && !mb.destroyed && mb.gameObject.activeInHierarchy)
                {
                    foreach (Coroutine co in mb.coroutines.ToList())
                    {
                        if (!co.done && co.Ready())
                        {
                            co.Step();
                        }
                    }
                }
            }
        }

        internal static void SendTrigger(GameObject target, Collider other)
        {
            foreach (Component c in target.components.ToList())
            {
                if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed)
                {
                    Invoke(mb, "OnTriggerEnter", other);
                }
            }
        }

        internal static object Invoke(Component c, string name, params object[] args)
        {
            args = args ?? new object[0];
            Type type = c.GetType();
            var key = (type, name, args.Length);
            if (!methods.TryGetValue(key, out MethodInfo m))
            {
                for (Type t = type; t != null && m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args.Length);
                }
                methods[key] = m;
            }
            if (m == null)
            {
                return null;
            }
            try
            {
                return m.Invoke(c, args);
            }
            catch (Exception e)
            {
                LogException(e);
                return null;
            }
        }

        sealed class FrameScheduler : TaskScheduler
        {
            readonly Queue<Task> queue = new Queue<Task>();

            protected override void QueueTask(Task task)
            {
                lock (queue)
                {
                    queue.Enqueue(task);
                }
            }

            // A task for the main thread runs at once only when asked from the main thread.
            protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
            {
                return Thread.CurrentThread == mainThread && !taskWasPreviouslyQueued && TryExecuteTask(task);
            }

            protected override IEnumerable<Task> GetScheduledTasks()
            {
                lock (queue)
                {
                    return queue.ToArray();
                }
            }

            internal void Drain()
            {
                while (true)
                {
                    Task t;
                    lock (queue)
                    {
                        if (queue.Count == 0)
                        {
                            return;
                        }
                        t = queue.Dequeue();
                    }
                    TryExecuteTask(t);
                    if (t.IsFaulted)
                    {
                        LogException(t.Exception.InnerException);
                    }
                    FlushDestroys();
                }
            }

            internal void Clear()
            {
                lock (queue)
                {
                    queue.Clear();
                }
            }
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        object wait;
        float resumeAt;
        int lastStep;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            root = routine;
            stack.Push(routine);
        }

        internal bool Ready()
        {
            bool nextFrame = Time.frameCount > lastStep;
            switch (wait)
            {
                case WaitForSeconds _:
                    return nextFrame && Time.time >= resumeAt - 1e-5f;
                case WWW www:
                    www.WaitDone();
                    return true;
                case AsyncOperation op:
                    return op.isDone;
                case Coroutine co:
                    return co.done;
                default:
                    return nextFrame;
            }
        }

        internal void Step()
        {
            lastStep = Time.frameCount;
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Host.LogException(e);
                    Stop();
                    return;
                }
                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0)
                    {
                        Stop();
                        return;
                    }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                wait = current;
                if (current is WaitForSeconds w)
                {
                    resumeAt = Time.time + w.seconds;
                }
                return;
            }
        }

        internal void Stop()
        {
            done = true;
            owner.coroutines.Remove(this);
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal string scene;
        internal bool done;

        public bool allowSceneActivation = true;
        public float progress { get; internal set; }
        public bool isDone { get { return done; } }
    }

    public static class Time
    {
        internal static float timeNow, delta, fixedTimeNow;
        internal static bool inFixedStep;

        public static float time { get { return inFixedStep ? fixedTimeNow : timeNow; } }
        public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : delta; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; internal set; }

        internal static void Reset()
        {
            timeNow = 0;
            delta = 0;
            fixedTimeNow = 0;
            frameCount = 0;
            inFixedStep = false;
        }
    }

    public static class Input
    {
        static Vector3 position;
        static bool held, pendingDown, pendingUp;
        static int downFrame = -1, upFrame = -1;

        /// <summary>
        /// Only stored: no input code here reads it, while in Unity it switches multi-touch
        /// handling.
        /// </summary>
        public static bool multiTouchEnabled { get; set; } = true;
        public static Vector3 mousePosition { get { return position; } }
        /// <summary>
        /// Only button 0 exists here, fed by the host's single touch; Unity also reports buttons 1
        /// and 2 from a mouse.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && downFrame == Time.frameCount; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && upFrame == Time.frameCount; }
        public static bool GetMouseButton(int button) { return button == 0 && (held || downFrame == Time.frameCount); }

        internal static void Press(Vector3 p)
        {
            position = p;
            held = true;
            pendingDown = true;
        }

        internal static void Move(Vector3 p) { position = p; }

        internal static void Release()
        {
            held = false;
            pendingUp = true;
        }

        internal static void Latch()
        {
            if (pendingDown)
            {
                downFrame = Time.frameCount;
                pendingDown = false;
            }
            if (pendingUp)
            {
                upFrame = Time.frameCount;
                pendingUp = false;
            }
        }

        internal static void Reset()
        {
            position = Vector3.zero;
            held = pendingDown = pendingUp = false;
            downFrame = upFrame = -1;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed 1080 by 1920 here; Unity reports the actual screen or window size.
        /// </summary>
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
    }
}
