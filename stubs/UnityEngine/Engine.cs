// Stand-in for the Unity engine (not Unity's code): the player loop that runs frames (Start, Update,
// coroutines, LateUpdate, deferred destroys), Time, Screen, Input (fed by the player), Application,
// Debug and SceneManager.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;

namespace UnityEngine
{
    /// <summary>The frame loop: what the console player and the tests call.</summary>
    public static class EngineLoop
    {
        static readonly List<GameObject> sObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> sBehaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> sCoroutines = new List<Coroutine>();
        static readonly List<Object> sDestroyQueue = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> sMethods = new Dictionary<(Type, string), MethodInfo>();
        static Type sPendingScene;

        /// <summary>Where Debug writes.</summary>
        public static TextWriter Output = Console.Out;
        /// <summary>
        /// Every frame advances game time by this fixed step, where Unity's deltaTime varies with
        /// the real frame time.
        /// </summary>
        public const float FrameTime = 1f / 30f;

        /// <summary>Runs one frame.</summary>
        public static void RunFrame()
        {
            Time.Advance(FrameTime);
            if (sPendingScene != null) LoadPendingScene();
            Input.BeginFrame();
            foreach (var m in sBehaviours.ToArray())
            {
                if (!Runs(m)) continue;
                if (!m.mStarted)
                {
                    m.mStarted = true;
                    if (Call(m, "Start") is IEnumerator lRoutine) m.StartCoroutine(lRoutine);
                }
                if (Runs(m)) Call(m, "Update");
            }
            foreach (var c in sCoroutines.ToArray())
                if (!c.mDone && !c.mStopped && c.mWaitingOn == null && c.mResumeFrame <= Time.frameCount)
                    Step(c);
            foreach (var m in sBehaviours.ToArray())
                if (Runs(m) && m.mStarted) Call(m, "LateUpdate");
            ProcessDestroys();
            sCoroutines.RemoveAll(c => c.mDone || c.mStopped);
        }

        public static void RunFrames(int count) { for (int i = 0; i < count; i++) RunFrame(); }

        /// <summary>Runs frames for that many seconds of game time.</summary>
        public static void RunSeconds(float seconds) { RunFrames(Mathf.Max(1, Mathf.CeilToInt(seconds / FrameTime - 0.001f))); }

        /// <summary>Empties the scene and resets time and input.</summary>
        public static void Reset()
        {
            foreach (var go in sObjects)
            {
                go.mDestroyed = true;
                foreach (var c in go.mComponents) c.mDestroyed = true;
            }
            sObjects.Clear();
            sBehaviours.Clear();
            sCoroutines.Clear();
            sDestroyQueue.Clear();
            sPendingScene = null;
            Time.Reset();
            Input.Reset();
        }

        /// <summary>The active root objects of the scene, in creation order.</summary>
        public static IEnumerable<GameObject> Roots()
        {
            return sObjects.Where(g => !g.mDestroyed && g.transform.parent == null).ToArray();
        }

        internal static IEnumerable<GameObject> LiveObjects() { return sObjects.Where(g => !g.mDestroyed).ToArray(); }
        internal static IEnumerable<T> LiveComponents<T>() { return LiveObjects().SelectMany(g => g.GetComponents<T>()); }

        internal static void Register(GameObject go) { sObjects.Add(go); }

        static bool Runs(MonoBehaviour m) { return !m.mDestroyed && m.enabled && m.gameObject.activeInHierarchy; }

        internal static void OnComponentAdded(Component c)
        {
            if (c is MonoBehaviour m && c.gameObject.activeInHierarchy) Awaken(m);
        }

        static void Awaken(MonoBehaviour m)
        {
            if (!m.mAwoken)
            {
                m.mAwoken = true;
                sBehaviours.Add(m);
                Call(m, "Awake");
            }
            if (m.enabled && !m.mDestroyed && m.gameObject.activeInHierarchy) Call(m, "OnEnable");
        }

        internal static void OnHierarchyActivated(GameObject root)
        {
            if (!root.mLive || !root.activeInHierarchy) return;
            foreach (var go in GameObject.Descendants(root).ToArray())
                if (go.activeInHierarchy)
                    foreach (var m in go.mComponents.OfType<MonoBehaviour>().ToArray()) Awaken(m);
        }

        internal static void OnHierarchyDeactivating(GameObject root)
        {
            if (!root.mLive || !root.activeInHierarchy) return;
            foreach (var go in GameObject.Descendants(root).ToArray())
                if (go.activeInHierarchy)
                    foreach (var m in go.mComponents.OfType<MonoBehaviour>().ToArray())
                    {
                        StopCoroutines(m);
                        if (m.mAwoken && m.enabled) Call(m, "OnDisable");
                    }
        }

        internal static void OnEnabledChanged(MonoBehaviour m, bool value)
        {
            if (value) Awaken(m);
            else if (m.mAwoken) Call(m, "OnDisable");
        }

        static object Call(MonoBehaviour m, string method)
        {
            var lKey = (m.GetType(), method);
            if (!sMethods.TryGetValue(lKey, out var lInfo))
            {
                for (Type t = m.GetType(); t != typeof(MonoBehaviour) && lInfo == null; t = t.BaseType)
                    lInfo = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                sMethods[lKey] = lInfo;
            }
            if (lInfo == null) return null;
            try { return lInfo.Invoke(m, null); }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); return null; }
        }

        #region coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { mOwner = owner };
            c.mStack.Push(routine);
            sCoroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var c in sCoroutines) if (c.mOwner == (object)owner) c.mStopped = true;
        }

        static void Step(Coroutine c)
        {
            while (!c.mStopped && !c.mDone)
            {
                if (c.mOwner.mDestroyed || !c.mOwner.gameObject.activeInHierarchy) { c.mStopped = true; return; }
                IEnumerator e = c.mStack.Peek();
                bool lMore;
                try { lMore = e.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); c.mStopped = true; return; }
                if (!lMore) { Finish(c); return; }
                object y = e.Current;
                c.mResumeFrame = Time.frameCount + 1;
                if (y is IEnumerator lNested) y = StartCoroutine(c.mOwner, lNested);
                if (y is Coroutine w)
                {
                    if (w.mDone) continue;
                    c.mWaitingOn = w;
                    return;
                }
                // Any yielded value other than an IEnumerator or a Coroutine, null included,
                // resumes on the next frame; Unity instead honors yield instructions such as
                // WaitForSeconds or WaitForEndOfFrame.
                return;
            }
        }

        static void Finish(Coroutine c)
        {
            c.mDone = true;
            foreach (var w in sCoroutines.ToArray())
                if (w.mWaitingOn == c && !w.mStopped) { w.mWaitingOn = null; Step(w); }
        }
        #endregion

        #region destroy
        internal static void QueueDestroy(Object obj) { if (!sDestroyQueue.Contains(obj)) sDestroyQueue.Add(obj); }

        static void ProcessDestroys()
        {
            while (sDestroyQueue.Count > 0)
            {
                var lBatch = sDestroyQueue.ToArray();
                sDestroyQueue.Clear();
                foreach (var obj in lBatch) DestroyNow(obj);
            }
        }

        static void DestroyNow(Object obj)
        {
            if (obj.mDestroyed) return;
            if (obj is GameObject g)
            {
                if (g.mLive && g.activeInHierarchy) OnHierarchyDeactivating(g);
                foreach (var go in GameObject.Descendants(g).ToArray())
                {
                    foreach (var m in go.mComponents.OfType<MonoBehaviour>().ToArray())
                        if (m.mAwoken) Call(m, "OnDestroy");
                    foreach (var c in go.mComponents) { c.mDestroyed = true; if (c is MonoBehaviour m) sBehaviours.Remove(m); }
                    go.mDestroyed = true;
                    sObjects.Remove(go);
                }
                if (g.transform.mParent != null) g.transform.mParent.mChildren.Remove(g.transform);
            }
            else if (obj is Component c)
            {
                // Destroying a Transform is silently ignored here, where Unity refuses it and logs
                // an error.
                if (c is Transform) return;
                if (c is MonoBehaviour m)
                {
                    StopCoroutines(m);
                    if (m.mAwoken && m.enabled && m.gameObject.activeInHierarchy) Call(m, "OnDisable");
                    if (m.mAwoken) Call(m, "OnDestroy");
                    sBehaviours.Remove(m);
                }
                c.mDestroyed = true;
                c.gameObject.mComponents.Remove(c);
            }
            else obj.mDestroyed = true;
        }
        #endregion

        #region scenes
        /// <summary>A scene is named after the application class it holds.</summary>
        internal static void QueueScene(string name)
        {
            var lContext = AssemblyLoadContext.GetLoadContext(typeof(Object).Assembly) ?? AssemblyLoadContext.Default;
            Type lType = lContext.Assemblies.SelectMany(a => SafeTypes(a))
                .FirstOrDefault(t => t.Name == name && typeof(MonoBehaviour).IsAssignableFrom(t) && !t.IsAbstract);
            if (lType == null) throw new ArgumentException("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
            sPendingScene = lType;
        }

        static IEnumerable<Type> SafeTypes(Assembly a)
        {
            try { return a.GetTypes(); } catch (ReflectionTypeLoadException ex) { return ex.Types.Where(t => t != null); }
        }

        static void LoadPendingScene()
        {
            Type lType = sPendingScene;
            sPendingScene = null;
            foreach (var lRoot in Roots()) DestroyNow(lRoot);
            // A scene here is only a fresh root object carrying the named MonoBehaviour type,
            // created after all roots are destroyed; Unity instead loads the scene asset
            // registered in the build settings.
            new GameObject(lType.Name).AddComponent(lType);
        }
        #endregion
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        /// <summary>
        /// Returns the raw deltaTime, where Unity smooths this value over recent frames.
        /// </summary>
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static int frameCount { get; private set; }
        internal static void Advance(float dt) { deltaTime = dt; time += dt; frameCount++; }
        internal static void Reset() { time = 0; deltaTime = 0; frameCount = 0; }
    }

    public struct Resolution
    {
        public int width, height;
    }

    public static class Screen
    {
        /// <summary>
        /// The screen size is fixed at 1920 by 1080, where Unity reports the actual window or
        /// display size.
        /// </summary>
        public static int width { get { return 1920; } }
        public static int height { get { return 1080; } }
        public static Resolution currentResolution { get { return new Resolution { width = 1920, height = 1080 }; } }
    }

    public enum KeyCode { Space = 32, Delete = 127 }

    /// <summary>What the player feeds: a mouse (the console has no touch screen) and keys.</summary>
    public static class Input
    {
        static Vector3 sMousePosition;
        static bool sMouse, sMousePrevious, sMouseNext;
        static HashSet<KeyCode> sKeys = new HashSet<KeyCode>(), sKeysPrevious = new HashSet<KeyCode>(), sKeysNext = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get { return sMousePosition; } }
        /// <summary>
        /// Always zero here, where Unity counts the touches on a touch device.
        /// </summary>
        public static int touchCount { get { return 0; } }
        /// <summary>
        /// Only the left button (0) can ever read as pressed; Unity also reports the right and
        /// middle buttons.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && sMouse; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && sMouse && !sMousePrevious; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && !sMouse && sMousePrevious; }
        public static bool GetKeyUp(KeyCode key) { return !sKeys.Contains(key) && sKeysPrevious.Contains(key); }

        /// <summary>The player's side: the state the next frame sees.</summary>
        public static void SetMouse(Vector2 position, bool pressed) { sMousePosition = position; sMouseNext = pressed; }
        public static void SetKey(KeyCode key, bool pressed) { if (pressed) sKeysNext.Add(key); else sKeysNext.Remove(key); }

        internal static void BeginFrame()
        {
            sMousePrevious = sMouse;
            sMouse = sMouseNext;
            sKeysPrevious = sKeys;
            sKeys = new HashSet<KeyCode>(sKeysNext);
        }
        internal static void Reset()
        {
            sMouse = sMousePrevious = sMouseNext = false;
            sKeys.Clear(); sKeysPrevious.Clear(); sKeysNext.Clear();
        }
    }

    public enum LogType { Error = 0, Warning = 2, Log = 3, Exception = 4 }

    public static class Application
    {
        /// <summary>The player's setting: the folder of the streaming assets.</summary>
        public static string streamingAssetsPath { get; set; } = "Assets/StreamingAssets";
        public static event Action<string, string, LogType> logMessageReceived;
        /// <summary>
        /// The stack trace argument is always empty, where Unity passes the trace of the message.
        /// </summary>
        internal static void Notify(string message, LogType type) { logMessageReceived?.Invoke(message, "", type); }
    }

    public static class Debug
    {
        public static void Log(object message) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception); }

        static void Write(LogType type, object message)
        {
            string lText = message == null ? "Null" : message.ToString();
            EngineLoop.Output.WriteLine("[" + type + "] " + lText);
            Application.Notify(lText, type);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The scene loads at the next frame; an unknown name throws.</summary>
        public static void LoadScene(string sceneName) { EngineLoop.QueueScene(sceneName); }
    }
}
