// Stand-in for Unity (the engine), written for this project: the engine's own work (scenes, the
// scripts' messages, coroutines, invokes, cloning) and the API through which a host drives it,
// frame by frame, each frame a fixed 0.02 s of game time. Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>The host's side of the engine.</summary>
    public static class Engine
    {
        internal const float FrameTime = 0.02f;
        const int LoadFrames = 50; // an async load rises to 0.9 over one second of game time

        /// <summary>Where Debug.Log, exceptions and the stand-ins print; Console.WriteLine by default.</summary>
        public static Action<string> Output = Console.WriteLine;

        /// <summary>How many exceptions the scripts have thrown (each is printed and the game goes on).</summary>
        public static int ExceptionCount { get; private set; }

        public static bool IsInFrame { get; private set; }

        /// <summary>The name of the scene loaded last; null before any.</summary>
        public static string ActiveSceneName { get; private set; }

        /// <summary>The current scene's root objects in creation order.</summary>
        public static IReadOnlyList<GameObject> Roots => roots.ToArray();

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>(); // all but transforms
        static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Invocation> invocations = new List<Invocation>();
        static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
        static readonly Dictionary<int, (string name, Action build)> scenes = new Dictionary<int, (string, Action)>();
        static readonly List<MonoBehaviour> pending = new List<MonoBehaviour>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static int frame, completedFrames, deferDepth, requestedScene = -1;
        static bool paused;

        sealed class Invocation
        {
            public MonoBehaviour target;
            public string method;
            public double due;
            public float rate;
        }

        internal static double Now => completedFrames * (double)FrameTime;
        /// <summary>The frame running now, or the next one between frames.</summary>
        internal static int CurrentFrame => IsInFrame ? frame : frame + 1;

        // ---- Host API ----

        /// <summary>A scene the game can load by index or name; build creates its objects and wires them.</summary>
        public static void RegisterScene(int index, string name, Action build) => scenes[index] = (name, build);

        /// <summary>Loads the scene now: the old scene's objects get OnDisable and are destroyed, then the
        /// new one is built; its components get Awake then OnEnable, one by one in creation order.</summary>
        public static void LoadScene(int index)
        {
            if (!scenes.TryGetValue(index, out var scene))
            {
                Debug.LogError("Scene with build index " + index + " is not registered");
                return;
            }
            TearDown();
            ActiveSceneName = scene.name;
            Deferred(scene.build);
        }

        /// <summary>Keeps a root object (and its children) out of the scene: it never runs, is never
        /// found, and survives scene loads. Instantiate makes running copies of it.</summary>
        public static void MakePrefab(GameObject go)
        {
            if (go.transform.parentT != null) go.transform.parentT.children.Remove(go.transform);
            go.transform.parentT = null;
            roots.Remove(go);
            go.prefab = true;
            ActiveChanged(go);
        }

        /// <summary>One frame: pending Starts, Update, coroutines, invokes, animators, scene loads;
        /// then the input of the frame is cleared and the game time moves on by 0.02 s.</summary>
        public static void Frame()
        {
            if (IsInFrame) throw new InvalidOperationException("Engine.Frame called inside a frame");
            if (requestedScene >= 0) LoadRequested();
            IsInFrame = true;
            frame++;
            try
            {
                components.RemoveAll(c => c.destroyed);
                objects.RemoveAll(o => o.destroyed);
                Component[] all = components.ToArray();
                foreach (Component c in all)
                    if (c is MonoBehaviour mb && !mb.started && mb.awoken && mb.isActiveAndEnabled)
                    {
                        mb.started = true;
                        Send(mb, "Start");
                    }
                foreach (Component c in all)
                    if (c is MonoBehaviour mb && mb.started && mb.isActiveAndEnabled) Send(mb, "Update");
                foreach (Coroutine co in coroutines.ToArray())
                    if (!co.done && Ready(co)) Step(co);
                coroutines.RemoveAll(co => co.done);
                RunInvokes();
                foreach (Component c in components.ToArray())
                    if (c is Animator animator && animator.isActiveAndEnabled) animator.Advance(0.02 * animator.speed);
                foreach (AsyncOperation op in loads.ToArray())
                {
                    if (op.frames < LoadFrames)
                    {
                        op.frames++;
                        op.progress = 0.9f * op.frames / LoadFrames;
                    }
                    else if (op.allowSceneActivation)
                    {
                        loads.Remove(op);
                        LoadScene(op.scene);
                        op.progress = 1f;
                        op.isDone = true;
                    }
                }
                if (requestedScene >= 0) LoadRequested();
            }
            finally
            {
                IsInFrame = false;
                Input.Clear();
                completedFrames++;
            }
        }

        /// <summary>Frames until that much game time has passed.</summary>
        public static void Run(float seconds)
        {
            for (int n = (int)Math.Round(seconds / FrameTime); n > 0; n--) Frame();
        }

        /// <summary>The app goes to the background: OnApplicationPause(true), then OnApplicationFocus(false),
        /// to every active and enabled MonoBehaviour.</summary>
        public static void Pause()
        {
            if (paused) return;
            paused = true;
            Broadcast("OnApplicationPause", true);
            Broadcast("OnApplicationFocus", false);
        }

        /// <summary>The app comes back: OnApplicationPause(false), then OnApplicationFocus(true).</summary>
        public static void Resume()
        {
            if (!paused) return;
            paused = false;
            Broadcast("OnApplicationPause", false);
            Broadcast("OnApplicationFocus", true);
        }

        /// <summary>The app closes: OnDisable on every enabled script of the scene, then all is destroyed.</summary>
        public static void Quit()
        {
            TearDown();
            loads.Clear();
            requestedScene = -1;
            ActiveSceneName = null;
        }

        /// <summary>Runs host code as the engine runs a script: an exception is printed and counted.</summary>
        public static void Invoke(Action action)
        {
            try { action(); }
            catch (Exception e) { Report(e); }
        }

        /// <summary>A fresh engine for a new start: the scene is torn down as by Quit (so the scripts
        /// leave the game's static events), then everything is forgotten: scenes, objects, prefabs,
        /// time, input, EventSystem.current, the PlayerPrefs read from disk, the exception count.
        /// Output, Application.persistentDataPath, Screen and UnityWebRequest.RedirectTo are the host's and stay.</summary>
        public static void Reset()
        {
            TearDown();
            foreach (GameObject go in objects) MarkDestroyed(go);
            foreach (Component c in components) c.destroyed = true;
            objects.Clear();
            components.Clear();
            roots.Clear();
            coroutines.Clear();
            invocations.Clear();
            loads.Clear();
            scenes.Clear();
            pending.Clear();
            frame = completedFrames = deferDepth = 0;
            requestedScene = -1;
            paused = IsInFrame = false;
            ActiveSceneName = null;
            ExceptionCount = 0;
            Input.Clear();
            EventSystem.current = null;
            PlayerPrefs.DropCache();
            Random.Reseed();
        }

        // ---- Scenes ----

        internal static void RequestScene(int index)
        {
            if (!scenes.ContainsKey(index)) Debug.LogError("Scene with build index " + index + " is not registered");
            else requestedScene = index;
        }

        static void LoadRequested()
        {
            int index = requestedScene;
            requestedScene = -1;
            LoadScene(index);
        }

        internal static AsyncOperation LoadAsync(string name)
        {
            foreach (var scene in scenes)
                if (scene.Value.name == name)
                {
                    var op = new AsyncOperation { scene = scene.Key };
                    loads.Add(op);
                    return op;
                }
            Debug.LogError("Scene '" + name + "' is not registered");
            return null;
        }

        static void TearDown()
        {
            GameObject[] old = roots.ToArray();
            foreach (MonoBehaviour mb in old.SelectMany(Behaviours).ToList())
                if (mb.enabledState)
                {
                    mb.enabledState = false;
                    Send(mb, "OnDisable");
                }
            foreach (GameObject go in old)
            {
                roots.Remove(go);
                MarkDestroyed(go);
            }
            StopDeadWork();
        }

        // ---- Objects ----

        internal static void Created(GameObject go)
        {
            objects.Add(go);
            roots.Add(go);
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (go.GetComponent(required.type) == null) AddComponent(go, required.type);
            Component c = Attach(go, type);
            if (c is MonoBehaviour mb) Sync(mb);
            return c;
        }

        static Component Attach(GameObject go, Type type)
        {
            if (!typeof(Component).IsAssignableFrom(type) || typeof(Transform).IsAssignableFrom(type) || type.IsAbstract)
                throw new ArgumentException("Unity stand-in: cannot add a component of type " + type);
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = go;
            go.components.Add(c);
            components.Add(c);
            return c;
        }

        internal static void Reparent(Transform t, Transform parent)
        {
            if (t.parentT == parent) return;
            if (t.parentT != null) t.parentT.children.Remove(t);
            else roots.Remove(t.go);
            t.parentT = parent;
            if (parent != null) parent.children.Add(t);
            else if (!t.go.prefab) roots.Add(t.go);
            ActiveChanged(t.go);
        }

        /// <summary>Brings the scripts of the object and its descendants up to date with their activity;
        /// when it goes inactive, their Animators are reset.</summary>
        internal static void ActiveChanged(GameObject go)
        {
            foreach (MonoBehaviour mb in Behaviours(go)) Sync(mb);
            if (go.activeInHierarchy) return;
            Rebind(go);
            StopDeadWork();
        }

        static void Rebind(GameObject go)
        {
            foreach (Animator animator in go.components.OfType<Animator>()) animator.Rebind();
            foreach (Transform child in go.transform.children) Rebind(child.go);
        }

        /// <summary>Immediate: OnDisable on enabled scripts, then the object is gone (== null).</summary>
        internal static void Destroy(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (MonoBehaviour mb in Behaviours(go))
                    if (mb.enabledState)
                    {
                        mb.enabledState = false;
                        Send(mb, "OnDisable");
                    }
                if (go.transform.parentT != null) go.transform.parentT.children.Remove(go.transform);
                else roots.Remove(go);
                MarkDestroyed(go);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed");
                return;
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb && mb.enabledState)
                {
                    mb.enabledState = false;
                    Send(mb, "OnDisable");
                }
                c.destroyed = true;
                c.go.components.Remove(c);
            }
            else obj.destroyed = true;
            StopDeadWork();
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components) c.destroyed = true;
            foreach (Transform child in go.transform.children) MarkDestroyed(child.go);
        }

        /// <summary>The MonoBehaviours of the object and its descendants, parents first.</summary>
        static List<MonoBehaviour> Behaviours(GameObject go)
        {
            var found = new List<MonoBehaviour>(go.components.OfType<MonoBehaviour>());
            foreach (Transform child in go.transform.children.ToArray()) found.AddRange(Behaviours(child.go));
            return found;
        }

        /// <summary>
        /// Instantiate: copies the object, its children and components (every instance field, public
        /// or not, shallow), points references to objects inside the original (also in arrays and
        /// List&lt;T&gt;) at their copies, leaves events and delegates empty and gives each UnityEvent
        /// field a new empty UnityEvent. The copy is a root of the current scene; its scripts get
        /// Awake and OnEnable at once (after the scene's build when cloned during one).
        /// </summary>
        internal static GameObject Clone(GameObject original)
        {
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component from, Component to)>();
            GameObject copy;
            deferDepth++;
            try
            {
                copy = CloneTree(original, null, map, pairs);
                copy.name = original.name + "(Clone)";
                foreach (var (from, to) in pairs) CopyFields(from, to, map);
                foreach (var (_, to) in pairs)
                    if (to is MonoBehaviour mb) Sync(mb);
            }
            finally { deferDepth--; }
            if (deferDepth == 0) Flush();
            return copy;
        }

        static GameObject CloneTree(GameObject from, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(from.name) { tag = from.tag, active = from.active };
            go.transform.CopyFrom(from.transform);
            map[from] = go;
            map[from.transform] = go.transform;
            if (parent != null)
            {
                roots.Remove(go);
                go.transform.parentT = parent;
                parent.children.Add(go.transform);
            }
            foreach (Component c in from.components)
                if (!(c is Transform))
                {
                    Component to = Attach(go, c.GetType());
                    map[c] = to;
                    pairs.Add((c, to));
                }
            foreach (Transform child in from.transform.children) CloneTree(child.go, go.transform, map, pairs);
            return go;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
            {
                if (t == typeof(MonoBehaviour)) continue;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(to, Remap(f.GetValue(from), map));
            }
            if (to is Animator animator) animator.Cloned();
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o:
                    return map.TryGetValue(o, out Object copy) ? copy : o;
                case Delegate _:
                    return null;
                case UnityEvent _:
                    return new UnityEvent();
                case Array array when array.Rank == 1:
                    var items = (Array)array.Clone();
                    if (!array.GetType().GetElementType().IsValueType)
                        for (int i = 0; i < items.Length; i++) items.SetValue(Remap(items.GetValue(i), map), i);
                    return items;
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>)
                                     && typeof(Object).IsAssignableFrom(value.GetType().GetGenericArguments()[0]):
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list) newList.Add(Remap(item, map));
                    return newList;
                default:
                    return value;
            }
        }

        // ---- Messages ----

        static void Deferred(Action build)
        {
            deferDepth++;
            try { build(); }
            finally { deferDepth--; }
            if (deferDepth == 0) Flush();
        }

        static void Flush()
        {
            while (pending.Count > 0)
            {
                MonoBehaviour[] batch = pending.ToArray();
                pending.Clear();
                foreach (MonoBehaviour mb in batch)
                {
                    mb.pending = false;
                    Sync(mb);
                }
            }
        }

        /// <summary>
        /// Sends what a script is owed: Awake the first time its object is active, then OnEnable or
        /// OnDisable as it becomes enabled-and-active or not. While a scene is built (or an object
        /// cloned) this waits, and runs after, component by component in creation order.
        /// </summary>
        internal static void Sync(MonoBehaviour mb)
        {
            if (mb.destroyed || mb.go == null) return;
            if (deferDepth > 0)
            {
                if (!mb.pending) pending.Add(mb);
                mb.pending = true;
                return;
            }
            bool active = mb.go.activeInHierarchy;
            if (active && !mb.awoken)
            {
                mb.awoken = true;
                Send(mb, "Awake");
                active = !mb.destroyed && mb.go.activeInHierarchy;
            }
            bool on = active && mb.awoken && mb.enabled;
            if (on == mb.enabledState) return;
            mb.enabledState = on;
            Send(mb, on ? "OnEnable" : "OnDisable");
        }

        static void Broadcast(string message, bool value)
        {
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour mb && mb.isActiveAndEnabled) Send(mb, message, value);
        }

        /// <summary>Calls the script's method of that name and arity, whatever its access; an exception is reported.</summary>
        internal static void Send(MonoBehaviour mb, string message, params object[] args)
        {
            MethodInfo method = FindMethod(mb.GetType(), message, args.Length);
            if (method == null) return;
            object result;
            try { result = method.Invoke(mb, args); }
            catch (Exception e)
            {
                Report(e);
                return;
            }
            if (result is IEnumerator routine) StartCoroutine(mb, routine);
        }

        internal static MethodInfo FindMethod(Type type, string name, int arity)
        {
            if (methods.TryGetValue((type, name, arity), out MethodInfo found)) return found;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == arity);
            return methods[(type, name, arity)] = found;
        }

        /// <summary>Prints an exception (type, message, the first lines of its stack) and counts it.</summary>
        internal static void Report(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            ExceptionCount++;
            Output?.Invoke(e.GetType().Name + ": " + e.Message);
            foreach (string line in (e.StackTrace ?? "").Split('\n').Select(l => l.Trim())
                         .Where(l => !l.StartsWith("at System.Reflection.") && !l.StartsWith("at InvokeStub_") && !l.StartsWith("at UnityEngine.Engine.")).Take(3))
                Output?.Invoke("  " + line);
        }

        // ---- Coroutines and invokes ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (owner.destroyed || !owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            try
            {
                if (!co.routine.MoveNext()) co.done = true;
            }
            catch (Exception e)
            {
                co.done = true;
                Report(e);
            }
            if (co.done) return;
            co.wait = co.routine.Current;
            co.readyFrame = frame + 1;
            if (co.wait is WaitForSeconds w) co.readyTime = Now + w.seconds;
            else if (co.wait is IEnumerator nested) co.wait = StartCoroutine(co.owner, nested);
        }

        static bool Ready(Coroutine co)
        {
            if (frame < co.readyFrame) return false;
            switch (co.wait)
            {
                case WaitForSeconds _: return Now + 1e-6 >= co.readyTime;
                case AsyncOperation op: return op.isDone;
                case Coroutine child: return child.done;
                default: return true; // null, WaitForFixedUpdate and anything else: the next frame
            }
        }

        /// <summary>Stops the coroutines of scripts whose object is destroyed or inactive, and the invokes of destroyed ones.</summary>
        static void StopDeadWork()
        {
            foreach (Coroutine co in coroutines)
                if (co.owner.destroyed || !co.owner.go.activeInHierarchy) co.done = true;
            invocations.RemoveAll(i => i.target.destroyed);
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float delay, float rate)
        {
            if (FindMethod(target.GetType(), method, 0) == null)
            {
                Debug.LogError("Trying to Invoke method: " + target.GetType().Name + "." + method + " couldn't be called.");
                return;
            }
            invocations.Add(new Invocation { target = target, method = method, due = Now + delay, rate = rate });
        }

        static void RunInvokes()
        {
            foreach (Invocation i in invocations.ToArray())
            {
                if (i.target.destroyed || Now + 1e-6 < i.due) continue;
                if (i.rate > 0) i.due += i.rate;
                else invocations.Remove(i);
                Send(i.target, i.method);
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Loads the scene at the end of the current frame (at the start of the next one when called between frames).</summary>
        public static void LoadScene(int sceneBuildIndex) => Engine.RequestScene(sceneBuildIndex);

        /// <summary>Progress rises to 0.9 over about a second of game time; then the scene is loaded once allowSceneActivation is set.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName) => Engine.LoadAsync(sceneName);
    }
}
