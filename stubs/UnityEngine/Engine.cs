// Stand-in for the Unity engine's player loop, scenes, Time, Input and Debug: a plain host written
// for this project, not Unity's code. `Engine` is the stand-in's own class (Unity has none by that
// name): the example and the tests use it to register scenes and prefabs, step frames and set input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal sealed class SceneData
        {
            public string name;
            public int buildIndex = -1;
            public bool loaded = true;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        /// <summary>The scenes loaded, and those being loaded (not loaded yet) behind them.</summary>
        internal static readonly List<SceneData> loadedScenes = new List<SceneData>();
        internal static SceneData activeScene;
        private static readonly SceneData dontDestroyScene = new SceneData { name = "DontDestroyOnLoad" };
        private static readonly Dictionary<string, (int index, Action build)> sceneDefinitions = new Dictionary<string, (int, Action)>();
        private static readonly List<Component> pendingAwake = new List<Component>();
        private static readonly List<(Object obj, float at)> pendingDestroy = new List<(Object, float)>();
        private static readonly List<SceneLoad> pendingLoads = new List<SceneLoad>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        private static int deferDepth, prefabDepth;

        /// <summary>Seconds that one frame lasts.</summary>
        public static float frameTime = 1f / 30f;
        /// <summary>Messages given to Debug.LogError and the exceptions that scripts threw.</summary>
        public static readonly List<string> errors = new List<string>();
        public static readonly List<string> log = new List<string>();
        /// <summary>Set by Application.Quit.</summary>
        public static bool quitRequested;

        internal static SceneData CreationScene { get { return prefabDepth > 0 ? null : activeScene; } }

        static Engine() { Reset(); }

        // ---- what the host sets up --------------------------------------------------------------

        /// <summary>Makes a scene known by name and build index; build creates its objects.</summary>
        public static void RegisterScene(string name, int buildIndex, Action build) { sceneDefinitions[name] = (buildIndex, build); }

        /// <summary>Serves an asset to Resources.Load under this path.</summary>
        public static void RegisterResource(string path, Object asset) { resources[path] = asset; }

        /// <summary>Builds objects outside any scene, as prefab assets: no script runs on them.</summary>
        public static T BuildPrefab<T>(Func<T> build)
        {
            prefabDepth++;
            try { return build(); } finally { prefabDepth--; }
        }

        /// <summary>Builds objects whose Awake and OnEnable wait until build is over, as a scene's do.</summary>
        public static T Build<T>(Func<T> build)
        {
            deferDepth++;
            try { return build(); }
            finally
            {
                if (--deferDepth == 0)
                {
                    List<Component> wake = pendingAwake.ToList();
                    pendingAwake.Clear();
                    foreach (Component c in wake) if (!c.destroyed && c.go.activeInHierarchy) Wake(c);
                }
            }
        }

        /// <summary>Destroys every scene object, stops every routine and clears time, input and saved-data caches.</summary>
        public static void Reset()
        {
            // Prefab assets (in no scene) stay, as their registered resources do.
            foreach (GameObject g in objects.Where(g => g.sceneData != null && (object)g.transform.parent == null).ToList()) DestroyNow(g);
            objects.RemoveAll(g => g.sceneData != null);
            coroutines.Clear();
            pendingAwake.Clear();
            pendingDestroy.Clear();
            pendingLoads.Clear();
            loadedScenes.Clear();
            activeScene = new SceneData { name = "Untitled" };
            loadedScenes.Add(activeScene);
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Reload();
            DG.Tweening.DOTween.KillAllTweens();
            errors.Clear();
            log.Clear();
            quitRequested = false;
        }

        /// <summary>Loads a scene now, as if a frame had passed after SceneManager.LoadScene.</summary>
        public static void Load(string sceneName)
        {
            SceneManager.LoadScene(sceneName);
            ProcessLoads();
        }

        // ---- input ------------------------------------------------------------------------------

        /// <summary>Touches seen by the next frame only.</summary>
        public static void SetTouches(params Touch[] touches) { Input.touches = touches; }
        /// <summary>The mouse pointer and whether its left button is held, from the next frame on.</summary>
        public static void SetMouse(Vector2 position, bool held) { Input.mouse = position; Input.held = held; }
        /// <summary>A key pressed during the next frame.</summary>
        public static void PressKey(KeyCode key) { Input.keysDown.Add(key); }

        // ---- the frame loop ---------------------------------------------------------------------

        /// <summary>True while a routine runs, a web request is out or a scene load waits.</summary>
        public static bool Busy { get { return coroutines.Any(c => !c.done) || AsyncOperation.pendingRequests > 0 || pendingLoads.Count > 0; } }

        /// <summary>Runs frames: Start, Update, routines, tweens, LateUpdate, end of frame, destroys, loads.</summary>
        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++) Frame();
        }

        /// <summary>Runs frames for this many seconds of game time.</summary>
        public static void Run(float seconds)
        {
            float end = Time.time + seconds - frameTime / 2;
            while (Time.time < end) Frame();
        }

        /// <summary>Runs frames until the condition holds or the game time runs out; waits a little
        /// real time per frame while a web request is out. Returns the condition.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds = 30f)
        {
            float end = Time.time + maxSeconds;
            while (!condition())
            {
                if (Time.time >= end) return false;
                if (AsyncOperation.pendingRequests > 0) System.Threading.Thread.Sleep(5);
                Frame();
            }
            return true;
        }

        private static void Frame()
        {
            Time.Advance(frameTime);
            RunStarts();
            // Trigger checks run once per frame here and FixedUpdate is never called. Unity runs
            // physics and FixedUpdate on their own fixed time step.
            Physics.UpdateTriggers();
            foreach (MonoBehaviour m in Behaviours()) if (Live(m) && m.started) Call(m, "Update");
            ResumeCoroutines(false);
            DG.Tweening.DOTween.Tick(Time.deltaTime);
            foreach (MonoBehaviour m in Behaviours()) if (Live(m) && m.started) Call(m, "LateUpdate");
            ResumeCoroutines(true);
            foreach (var d in pendingDestroy.Where(d => d.at <= Time.time + 1e-4f).ToList())
            {
                pendingDestroy.Remove(d);
                DestroyNow(d.obj);
            }
            ProcessLoads();
            Input.EndFrame();
        }

        private static List<MonoBehaviour> Behaviours()
        {
            return objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
        }

        private static bool Live(Behaviour b) { return !b.destroyed && b.isActiveAndEnabled; }

        private static void RunStarts()
        {
            while (true)
            {
                List<MonoBehaviour> toStart = Behaviours().Where(m => Live(m) && m.awoken && !m.started).ToList();
                if (toStart.Count == 0) return;
                foreach (MonoBehaviour m in toStart)
                {
                    if (m.started || !Live(m)) continue;
                    m.started = true;
                    Call(m, "Start");
                }
            }
        }

        private static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToList())
            {
                if (c.done || c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
                if (c.WaitsForEndOfFrame == endOfFrame && c.Ready()) c.Step();
            }
            coroutines.RemoveAll(c => c.done);
        }

        // ---- lifecycle --------------------------------------------------------------------------

        /// <summary>Calls a script's method by name, as the engine does for Awake, Update and the
        /// like; a throw is logged, not passed on. Returns whether the method exists.</summary>
        internal static bool Call(Component c, string method, params object[] args)
        {
            MethodInfo m = FindMethod(c.GetType(), method, args.Length);
            if (m == null) return false;
            try { m.Invoke(c, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            return true;
        }

        private static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            if (methods.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(mi => mi.Name == name && mi.GetParameters().Length == argCount);
                if (found != null) break;
            }
            return methods[key] = found;
        }

        internal static void Added(Component c)
        {
            if (deferDepth > 0) pendingAwake.Add(c);
            else if (c.go.activeInHierarchy) Wake(c);
        }

        private static void Wake(Component c)
        {
            if (c.awoken || c.destroyed) return;
            c.awoken = true;
            Call(c, "Awake");
            if (c is Behaviour b && !c.destroyed && b.enabled && c.go.activeInHierarchy) Call(c, "OnEnable");
        }

        internal static IEnumerable<GameObject> Hierarchy(GameObject g)
        {
            yield return g;
            foreach (Transform child in g.transform.children.ToList())
                foreach (GameObject d in Hierarchy(child.gameObject)) yield return d;
        }

        internal static void ActivationChanged(GameObject root, List<GameObject> before)
        {
            foreach (GameObject g in Hierarchy(root).ToList())
            {
                bool now = g.activeInHierarchy, was = before.Contains(g);
                if (now == was) continue;
                foreach (Component c in g.components.ToList())
                {
                    if (now)
                    {
                        if (deferDepth > 0) { if (!c.awoken) pendingAwake.Add(c); }
                        else if (!c.awoken) Wake(c);
                        else if (c is Behaviour b && b.enabled) Call(c, "OnEnable");
                    }
                    else if (c.awoken && c is Behaviour b && b.enabled)
                    {
                        Call(c, "OnDisable");
                    }
                }
            }
        }

        internal static void ParentChanged(GameObject g, List<GameObject> before)
        {
            Transform parent = g.transform.parent;
            if (parent != null && parent.gameObject.sceneData != g.sceneData)
                foreach (GameObject d in Hierarchy(g)) d.sceneData = parent.gameObject.sceneData;
            ActivationChanged(g, before);
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            GameObject g = target is Component c ? c.gameObject : target as GameObject;
            if (g == null) return;
            foreach (GameObject d in Hierarchy(g.transform.root.gameObject)) d.sceneData = dontDestroyScene;
        }

        internal static void Destroy(Object obj, float t)
        {
            if (!Object.IsNull(obj)) pendingDestroy.Add((obj, Time.time + t));
        }

        /// <summary>
        /// A Transform reaches the final branch and is only marked destroyed; it stays among its
        /// object's components. Unity refuses to destroy a Transform and logs an error.
        /// </summary>
        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            if (obj is GameObject g)
            {
                List<GameObject> all = Hierarchy(g).ToList();
                foreach (GameObject d in all) foreach (Component c in d.components.ToList()) Teardown(c, d.activeInHierarchy);
                foreach (GameObject d in all)
                {
                    d.destroyed = true;
                    objects.Remove(d);
                }
                Transform parent = g.transform.parent;
                if (parent != null) parent.children.Remove(g.transform);
            }
            else if (obj is Component c && !(c is Transform))
            {
                Teardown(c, c.go.activeInHierarchy);
                c.go.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        private static void Teardown(Component c, bool active)
        {
            if (c.destroyed) return;
            if (c.awoken && active && c is Behaviour b && b.enabled) Call(c, "OnDisable");
            if (c.awoken) Call(c, "OnDestroy");
            c.destroyed = true;
        }

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            foreach (GameObject g in objects.ToList())
            {
                if (g.destroyed || !g.activeInHierarchy) continue;
                if (type.IsInstanceOfType(g)) yield return g;
                foreach (Component c in g.components.ToList())
                    if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        // ---- Instantiate ------------------------------------------------------------------------

        /// <summary>Clones an object's hierarchy, copying each script's serialized fields; references
        /// into the cloned hierarchy are pointed at the clones.</summary>
        internal static Object Clone(Object original, Transform parent, bool placed, Vector3 position, Quaternion rotation)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original is Component oc ? oc.gameObject : (GameObject)original;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component from, Component to)>();
            SceneData scene = parent != null ? parent.gameObject.sceneData : CreationScene;

            GameObject CloneObject(GameObject from, Transform into)
            {
                GameObject to = new GameObject(from.name);
                to.sceneData = scene;
                if (from.transform is RectTransform) to.SwapTransform(new RectTransform());
                to.transform.CopyFrom(from.transform, false);
                to.layer = from.layer;
                to.tag = from.tag;
                to.SetActiveQuietly(from.activeSelf);
                if (into != null) to.transform.AttachQuietly(into);
                map[from] = to;
                map[from.transform] = to.transform;
                foreach (Component c in from.components.Where(c => !(c is Transform) && !c.destroyed))
                {
                    Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                    to.Attach(copy);
                    map[c] = copy;
                    pairs.Add((c, copy));
                }
                foreach (Transform child in from.transform.children.ToList())
                    if (!child.destroyed) CloneObject(child.gameObject, to.transform);
                return to;
            }

            GameObject root = CloneObject(source, null);
            root.name = source.name + "(Clone)";
            foreach (var p in pairs) CopyFields(p.from, p.to, map, 0);
            if (parent != null) root.transform.AttachQuietly(parent);
            if (placed)
            {
                root.transform.position = position;
                root.transform.rotation = rotation;
            }
            foreach (GameObject g in Hierarchy(root).ToList())
                foreach (Component c in g.components.ToList())
                    if (g.activeInHierarchy) Added(c);
            return original is GameObject ? root : (Object)map[original];
        }

        /// <summary>Unity serializes public fields and [SerializeField] ones that are not static,
        /// readonly or [NonSerialized].</summary>
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)))
                        yield return f;
        }

        internal static bool IsSerializableClass(Type t)
        {
            return t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly
                && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t);
        }

        /// <summary>As Unity's serializer does, fills serialized fields left null: strings with "",
        /// arrays and lists with empty ones, serializable classes with new instances.</summary>
        internal static void InitSerialized(object obj, int depth)
        {
            foreach (FieldInfo f in SerializedFields(obj.GetType()))
            {
                if (f.GetValue(obj) != null) continue;
                Type t = f.FieldType;
                if (t == typeof(string)) f.SetValue(obj, "");
                else if (t.IsArray) f.SetValue(obj, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(obj, Activator.CreateInstance(t));
                else if ((IsSerializableClass(t) || typeof(Events.UnityEventBase).IsAssignableFrom(t)) && !t.IsAbstract && depth < 7)
                {
                    object value = Activator.CreateInstance(t, true);
                    InitSerialized(value, depth + 1);
                    f.SetValue(obj, value);
                }
            }
        }

        private static readonly object Skip = new object();

        private static void CopyFields(object from, object to, Dictionary<object, object> map, int depth)
        {
            foreach (FieldInfo f in SerializedFields(from.GetType()))
            {
                object v = CopyValue(f.GetValue(from), map, depth);
                if (v != Skip) f.SetValue(to, v);
            }
        }

        private static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null) return null;
            Type t = v.GetType();
            if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
            if (t.IsValueType || v is string) return v;
            if (v is Array a)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) { object e = CopyValue(a.GetValue(i), map, depth); copy.SetValue(e == Skip ? null : e, i); }
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) { object c = CopyValue(e, map, depth); copy.Add(c == Skip ? null : c); }
                return copy;
            }
            // A UnityEvent in the clone starts as a new, empty event with no listeners. Unity's
            // Instantiate copies the event's persistent listeners.
            if (v is Events.UnityEventBase) return Activator.CreateInstance(t, true);
            if (IsSerializableClass(t) && depth < 7)
            {
                object copy = Activator.CreateInstance(t, true);
                CopyFields(v, copy, map, depth + 1);
                return copy;
            }
            return Skip;
        }

        // ---- scenes -----------------------------------------------------------------------------

        internal sealed class SceneLoad : AsyncOperation
        {
            public string name;
            public SceneData scene;
            public int frames;
            public bool loaded;
            public override bool isDone { get { return loaded; } }
            public override float progress { get { return loaded ? 1f : frames > 0 ? 0.9f : 0f; } }
        }

        internal static string SceneName(int buildIndex)
        {
            return sceneDefinitions.Where(d => d.Value.index == buildIndex).Select(d => d.Key).FirstOrDefault();
        }

        internal static SceneLoad QueueLoad(string name, bool allowActivation)
        {
            if (name == null || !sceneDefinitions.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            SceneLoad load = new SceneLoad { name = name, allowSceneActivation = allowActivation };
            load.scene = new SceneData { name = name, buildIndex = sceneDefinitions[name].index, loaded = false };
            loadedScenes.Add(load.scene);
            pendingLoads.Add(load);
            return load;
        }

        /// <summary>
        /// Only queues the scene's root objects for destruction. The scene stays in loadedScenes
        /// and isLoaded keeps returning true, whereas Unity removes an unloaded scene.
        /// </summary>
        internal static void QueueUnload(SceneData scene)
        {
            foreach (GameObject g in objects.Where(g => g.sceneData == scene && (object)g.transform.parent == null).ToList()) Destroy(g, 0);
        }

        private static void ProcessLoads()
        {
            foreach (SceneLoad load in pendingLoads.ToList())
            {
                load.frames++;
                if (!load.allowSceneActivation) continue;
                pendingLoads.Remove(load);
                foreach (GameObject g in objects.Where(g => g.sceneData != dontDestroyScene && g.sceneData != null && (object)g.transform.parent == null).ToList())
                    DestroyNow(g);
                pendingDestroy.RemoveAll(d => Object.IsNull(d.obj));
                loadedScenes.RemoveAll(d => d.loaded);
                activeScene = load.scene;
                activeScene.loaded = true;
                Build<object>(() => { sceneDefinitions[load.name].build(); return null; });
                load.loaded = true;
            }
        }
    }

    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            deltaTime = dt * timeScale;
            time += deltaTime;
            frameCount++;
        }

        internal static void Reset()
        {
            time = 0;
            deltaTime = 0;
            frameCount = 0;
            timeScale = 1f;
        }
    }

    /// <summary>
    /// Unity's TouchPhase also has Canceled, which is absent here, so a touch can never end that
    /// way.
    /// </summary>
    public enum TouchPhase { Began, Moved, Stationary, Ended }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
    }

    public enum KeyCode
    {
        Escape = 27, Space = 32
    }

    /// <summary>Touches and the mouse are separate here: a touch does not also press the mouse.</summary>
    public static class Input
    {
        internal static Touch[] touches = new Touch[0];
        internal static Vector3 mouse;
        internal static bool held, wasHeld;
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static int touchCount { get { return touches.Length; } }
        public static Touch GetTouch(int index) { return touches[index]; }
        public static Vector3 mousePosition { get { return mouse; } }
        /// <summary>
        /// Only button 0, the left button, exists here. Buttons 1 and 2, which Unity reports,
        /// always read as released.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && held; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && held && !wasHeld; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && !held && wasHeld; }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

        internal static void EndFrame()
        {
            touches = new Touch[0];
            wasHeld = held;
            keysDown.Clear();
        }

        internal static void Reset()
        {
            EndFrame();
            held = wasHeld = false;
            mouse = Vector3.zero;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Engine.log.Add(Convert.ToString(message)); }
        /// <summary>
        /// Warnings go into the same list as plain logs and are not marked apart, unlike Unity's
        /// console, which shows them as warnings.
        /// </summary>
        public static void LogWarning(object message) { Log(message); }
        public static void LogError(object message) { Error(Convert.ToString(message)); }
        public static void LogError(object message, Object context) { Error(message + (Object.IsNull(context) ? "" : " (" + context.name + ")")); }
        public static void LogException(Exception exception) { Error(exception.ToString()); }
        /// <summary>Pauses the editor in Unity; there is no editor here.</summary>
        public static void Break() { }

        private static void Error(string message)
        {
            Engine.errors.Add(message);
            Console.Error.WriteLine(message);
        }
    }

    /// <summary>Progress of a scene load or a web request; the frame loop polls isDone.</summary>
    public class AsyncOperation : YieldInstruction
    {
        internal static int pendingRequests;
        public bool allowSceneActivation { get; set; } = true;
        public virtual bool isDone { get { return true; } }
        public virtual float progress { get { return isDone ? 1f : 0f; } }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    public struct Scene
    {
        internal readonly Engine.SceneData data;
        internal Scene(Engine.SceneData data) { this.data = data; }

        public string name { get { return data?.name; } }
        public int buildIndex { get { return data?.buildIndex ?? -1; } }
        public bool isLoaded { get { return data != null && data.loaded && Engine.loadedScenes.Contains(data); } }
    }

    /// <summary>Scenes are the ones the host registered with Engine.RegisterScene; a load happens
    /// at the end of the frame and replaces every object but those kept with DontDestroyOnLoad.</summary>
    public static class SceneManager
    {
        public static Scene GetActiveScene() { return new Scene(Engine.activeScene); }
        public static Scene GetSceneByName(string name) { return new Scene(Engine.loadedScenes.FirstOrDefault(s => s.name == name)); }
        public static Scene GetSceneByBuildIndex(int buildIndex) { return new Scene(Engine.loadedScenes.FirstOrDefault(s => s.buildIndex == buildIndex)); }
        /// <summary>Returns false for a scene that is not loaded.</summary>
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            Engine.activeScene = scene.data;
            return true;
        }

        /// <summary>
        /// The mode is ignored: every load replaces all objects except those kept with
        /// DontDestroyOnLoad, which matches Unity's Single mode only.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { Engine.QueueLoad(sceneName, true); }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) { Engine.QueueLoad(Engine.SceneName(sceneBuildIndex), true); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { return Engine.QueueLoad(sceneName, true); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) { return Engine.QueueLoad(Engine.SceneName(sceneBuildIndex), true); }
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (scene.isLoaded) Engine.QueueUnload(scene.data);
            // The returned operation is already done, even though the objects are destroyed only
            // in a later frame. Unity's unload operation finishes only when the unload has
            // happened.
            return new AsyncOperation();
        }
    }
}
