// Stand-in for the Unity player loop: scenes, object lifecycle, frame phases, Instantiate cloning, and the Headless control class.
#pragma warning disable SYSLIB0050 // IsSerializable/IsNotSerialized mirror Unity's [Serializable]/[NonSerialized] rules
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal class SceneData
    {
        static int nextHandle;
        public readonly int handle = ++nextHandle;
        public string name;
        public int buildIndex;
        public bool building, loaded = true;
        public readonly List<GameObject> roots = new List<GameObject>();
        public SceneData(string name, int buildIndex) { this.name = name; this.buildIndex = buildIndex; }
        public List<Transform> RootTransforms() => roots.Select(r => r.transform).ToList();
    }

    /// <summary>Stand-in-only control of the headless engine (scenes, prefabs, frames, input).</summary>
    public static class Headless
    {
        public static void AddScene(string name, Action build) => Engine.sceneDefs.Add((name, build));
        public static void AddPrefab(string name, Func<GameObject> build) => Engine.prefabDefs[name] = build;
        public static void Reset() => Engine.Reset();
        public static void Start(string dataDir) => Engine.Start(dataDir);
        public static void Frame() => Engine.Frame();
        public static void Wait(float seconds) => Engine.Wait(seconds);
        public static int RequestsInFlight;
        public static bool QuitRequested;
        public static IEnumerable<GameObject> RootObjects() => Engine.Scenes().SelectMany(s => s.roots.ToArray());
        public static Action<string> Log = Console.WriteLine;
        public static void SetAxis(string name, float value) => Input.axes[name] = value;
        public static void SetButton(string name, bool down) => Input.SetButton(name, down);
        public static void PressKey(KeyCode key) { lock (Input.pressed) Input.pressed.Add(key); }
        public static void MainThread(Action a) => Engine.mainQueue.Enqueue(a);
    }

    internal sealed class MainThreadContext : SynchronizationContext
    {
        public override void Post(SendOrPostCallback d, object state) => Engine.mainQueue.Enqueue(() => d(state));
        public override void Send(SendOrPostCallback d, object state)
        {
            if (Current == this) { d(state); return; }
            using var done = new ManualResetEventSlim();
            Engine.mainQueue.Enqueue(() => { try { d(state); } finally { done.Set(); } });
            done.Wait();
        }
        public override SynchronizationContext CreateCopy() => this;
    }

    internal static class Engine
    {
        internal static readonly List<(string name, Action build)> sceneDefs = new List<(string, Action)>();
        internal static readonly Dictionary<string, Func<GameObject>> prefabDefs = new Dictionary<string, Func<GameObject>>();
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        internal static readonly List<SceneData> scenes = new List<SceneData>();
        internal static SceneData ddol = new SceneData("DontDestroyOnLoad", -1);
        internal static SceneData active;
        static readonly Stack<SceneData> builds = new Stack<SceneData>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<(Object obj, double at)> destroyQueue = new List<(Object, double)>();
        static readonly List<(int index, LoadSceneMode mode, AsyncOperation op)> pendingLoads = new List<(int, LoadSceneMode, AsyncOperation)>();
        internal static readonly ConcurrentQueue<Action> mainQueue = new ConcurrentQueue<Action>();
        static readonly MainThreadContext context = new MainThreadContext();
        internal static string dataDir = System.IO.Directory.GetCurrentDirectory();

        /// <summary>
        /// Each frame advances Time by this fixed step, scaled by timeScale, however much real time
        /// passes, unlike Unity, where deltaTime is measured from the real time between frames.
        /// </summary>
        internal const float FrameTime = 1f / 60f;
        internal static int frame;
        internal static double time, unscaledTime, levelLoadTime, fixedAccum;
        internal static bool inFixed, inEndOfFrame;

        class InvokeEntry { public MonoBehaviour mb; public string method; public double at; public float repeat; }

        // ---- control ----
        internal static void Reset()
        {
            foreach (var go in Scenes().SelectMany(s => s.roots.ToArray()).Concat(prefabs.Values).SelectMany(r => r.Descendants(true)).ToList())
            {
                go.destroyed = true;
                foreach (var c in go.components) c.destroyed = true;
            }
            sceneDefs.Clear(); prefabDefs.Clear(); prefabs.Clear(); scenes.Clear();
            ddol = new SceneData("DontDestroyOnLoad", -1); active = null; builds.Clear();
            behaviours.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear(); pendingLoads.Clear();
            while (mainQueue.TryDequeue(out _)) { }
            frame = 0; time = unscaledTime = levelLoadTime = fixedAccum = 0; inFixed = inEndOfFrame = false;
            Time.timeScale = 1f; Time.fixedDeltaTime = 0.02f;
            Input.Reset(); Random.InitState(System.Random.Shared.Next()); PlayerPrefs.Clear(); Physics.Reset();
            SceneManager.ClearEvents(); Application.targetFrameRate = -1;
            Headless.RequestsInFlight = 0; Headless.QuitRequested = false;
        }

        internal static void Start(string dir)
        {
            dataDir = dir;
            System.IO.Directory.CreateDirectory(dir);
            PlayerPrefs.Load();
            SynchronizationContext.SetSynchronizationContext(context);
            LoadScene(0, LoadSceneMode.Single, null);
            Frame();
        }

        internal static void Wait(float seconds)
        {
            int n = (int)Math.Ceiling(seconds / FrameTime - 1e-4);
            for (int i = 0; i < n; i++) Frame();
            var sw = System.Diagnostics.Stopwatch.StartNew();
            int quiet = 0;
            while (quiet < 2 && sw.Elapsed.TotalSeconds < 20)
            {
                Frame();
                if (Headless.RequestsInFlight <= 0 && mainQueue.IsEmpty) quiet++;
                else { quiet = 0; Thread.Sleep(2); }
            }
        }

        internal static void Frame()
        {
            if (SynchronizationContext.Current != context) SynchronizationContext.SetSynchronizationContext(context);
            frame++;
            time += FrameTime * Time.timeScale;
            unscaledTime += FrameTime;
            Input.BeginFrame();
            ProcessLoads();
            foreach (var mb in behaviours.ToArray())
                if (!mb.started && !mb.destroyed && mb.isActiveAndEnabled)
                {
                    mb.started = true;
                    if (Call(mb, "Start") is IEnumerator e) StartCoroutine(mb, e, null);
                }
            fixedAccum += FrameTime * Time.timeScale;
            while (Time.fixedDeltaTime > 0 && fixedAccum >= Time.fixedDeltaTime - 1e-6)
            {
                fixedAccum -= Time.fixedDeltaTime;
                inFixed = true;
                Broadcast("FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
                inFixed = false;
            }
            Broadcast("Update");
            RunMainQueue();
            RunCoroutines(false);
            RunInvokes();
            Broadcast("LateUpdate");
            Renderer.UpdateVisibility();
            inEndOfFrame = true;
            RunCoroutines(true);
            inEndOfFrame = false;
            RunDestroys();
            Input.EndFrame();
        }

        static void Broadcast(string message)
        {
            foreach (var mb in behaviours.ToArray())
                if (mb.started && !mb.destroyed && mb.isActiveAndEnabled) Call(mb, message);
        }

        static void RunMainQueue()
        {
            for (int n = mainQueue.Count; n > 0 && mainQueue.TryDequeue(out var a); n--)
            {
                try { a(); } catch (Exception e) { Debug.LogException(e); }
            }
        }

        // ---- messages ----
        static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();
        internal static MethodInfo FindMethod(Type type, string name)
        {
            lock (methodCache)
            {
                if (methodCache.TryGetValue((type, name), out var m)) return m;
                for (var t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition)
                        .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
                return methodCache[(type, name)] = m;
            }
        }

        // Calls a Unity message (or SendMessage/Invoke target) if the behaviour has it; exceptions are logged as Unity does.
        internal static object Call(MonoBehaviour mb, string name, object arg = null)
        {
            var m = FindMethod(mb.GetType(), name);
            if (m == null) return null;
            try
            {
                var ps = m.GetParameters();
                return m.Invoke(mb, ps.Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (ArgumentException e) { Debug.LogException(e); }
            return null;
        }

        internal static void SendToAll(string name)
        {
            foreach (var mb in behaviours.ToArray()) if (!mb.destroyed) Call(mb, name);
        }

        // ---- scenes ----
        internal static IEnumerable<SceneData> Scenes() => scenes.Concat(new[] { ddol }).ToArray();
        internal static int SceneIndex(string name) => sceneDefs.FindIndex(d => d.name == name || d.name.EndsWith("/" + name));
        internal static SceneData NewObjectScene()
        {
            if (builds.Count > 0) return builds.Peek();
            if (active == null) { active = new SceneData("Untitled", -1); scenes.Add(active); }
            return active;
        }
        internal static bool IsLive(GameObject go) => go.sceneData != null && !go.sceneData.building;

        internal static AsyncOperation LoadScene(int index, LoadSceneMode mode, AsyncOperation op)
        {
            if (index < 0 || index >= sceneDefs.Count) { Debug.LogError($"Scene with build index {index} couldn't be loaded"); return null; }
            pendingLoads.Add((index, mode, op));
            return op;
        }

        static void ProcessLoads()
        {
            var loads = pendingLoads.ToArray();
            pendingLoads.Clear();
            foreach (var (index, mode, op) in loads)
            {
                if (mode == LoadSceneMode.Single)
                {
                    foreach (var s in scenes.ToArray())
                    {
                        foreach (var r in s.roots.ToArray()) DestroyNow(r);
                        s.loaded = false;
                        SceneManager.RaiseUnloaded(new Scene(s));
                    }
                    scenes.Clear();
                }
                var sd = new SceneData(sceneDefs[index].name, index) { building = true };
                scenes.Add(sd);
                if (mode == LoadSceneMode.Single || active == null || !active.loaded) active = sd;
                builds.Push(sd);
                try { sceneDefs[index].build(); }
                catch (Exception e) { Debug.LogException(e); }
                finally { builds.Pop(); sd.building = false; }
                if (mode == LoadSceneMode.Single) levelLoadTime = time;
                foreach (var r in sd.roots.ToArray()) if (r.activeSelf && !r.destroyed) ActivateTree(r);
                op?.SetDone();
                SceneManager.RaiseLoaded(new Scene(sd), mode);
            }
        }

        internal static GameObject LoadPrefab(string name)
        {
            if (prefabs.TryGetValue(name, out var go) && !go.destroyed) return go;
            if (!prefabDefs.TryGetValue(name, out var build)) return null;
            builds.Push(null);
            try { go = build(); }
            finally { builds.Pop(); }
            if (go != null) prefabs[name] = go;
            return go;
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.go;
            // As Unity: only a root object (or a component on one) is kept; a child stays in its scene.
            if (go == null || go.sceneData == null || go.transform.parent != null) return;
            var root = go;
            if (root.sceneData == ddol) return;
            root.sceneData.roots.Remove(root);
            SetScene(root, ddol);
            ddol.roots.Add(root);
        }

        static void SetScene(GameObject go, SceneData sd)
        {
            go.sceneData = sd;
            foreach (var c in go.transform.children) SetScene(c.go, sd);
        }

        // ---- finding ----
        internal static IEnumerable<GameObject> AllObjects(bool includeInactive) =>
            Scenes().SelectMany(s => s.roots.ToArray()).SelectMany(r => r.Descendants(includeInactive));

        internal static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (!name.Contains('/')) return AllObjects(false).FirstOrDefault(g => g.name == name);
            bool absolute = name.StartsWith("/");
            var parts = name.Trim('/').Split('/');
            foreach (var g in AllObjects(false))
            {
                if (g.name != parts[parts.Length - 1]) continue;
                var t = g.transform.parentValue;
                int i = parts.Length - 2;
                for (; i >= 0 && t != null && t.go.name == parts[i]; i--) t = t.parentValue;
                if (i < 0 && (!absolute || t == null)) return g;
            }
            return null;
        }

        // ---- lifecycle ----
        internal static Component AddComponent(GameObject go, Type type)
        {
            if (go.destroyed) return null;
            if (type == typeof(Transform)) return go.transform;
            if (type == typeof(RectTransform)) return ToRectTransform(go);
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (t != null && go.GetComponent(t) == null) AddComponent(go, t);
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = go;
            go.components.Add(c);
            ApplyDefaults(c, 0);
            if (c is MonoBehaviour mb && IsLive(go) && go.activeInHierarchy) Wake(mb);
            return c;
        }

        static RectTransform ToRectTransform(GameObject go)
        {
            if (go.transform is RectTransform r) return r;
            var old = go.transform;
            var rt = new RectTransform { lp = old.lp, lr = old.lr, ls = old.ls, parentValue = old.parentValue };
            rt.children.AddRange(old.children);
            foreach (var c in rt.children) c.parentValue = rt;
            if (old.parentValue != null) old.parentValue.children[old.parentValue.children.IndexOf(old)] = rt;
            go.components.Remove(old);
            old.destroyed = true;
            go.Attach(rt);
            return rt;
        }

        // Unity's serialised-field defaults: "" strings, empty lists/arrays, new [Serializable] class instances;
        // a multidimensional array is not serialised and stays null.
        static void ApplyDefaults(object obj, int depth)
        {
            // Nested [Serializable] instances are filled in only down to depth 6 here, while Unity
            // fills them down to its serialisation depth limit of 10.
            if (depth > 6) return;
            foreach (var f in Fields(obj.GetType(), true))
            {
                if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                if (f.IsNotSerialized || f.IsInitOnly || f.GetValue(obj) != null) continue;
                var t = f.FieldType;
                object v = null;
                if (t == typeof(string)) v = "";
                else if (t.IsArray && t.GetArrayRank() == 1) v = Array.CreateInstance(t.GetElementType(), 0);
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(t);
                else if (t.IsClass && !t.IsArray && !t.IsAbstract && t.IsSerializable && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
                         && !IsFramework(t))
                {
                    // Unity builds a class without a parameterless constructor without running one.
                    v = t.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(t) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
                    ApplyDefaults(v, depth + 1);
                }
                if (v != null) f.SetValue(obj, v);
            }
        }

        static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                behaviours.Add(mb);
                Call(mb, "Awake");
            }
            if (mb.enabledFlag && !mb.enableSent && !mb.destroyed && mb.go.activeInHierarchy)
            {
                mb.enableSent = true;
                Call(mb, "OnEnable");
            }
        }

        internal static void ActivateTree(GameObject root)
        {
            foreach (var g in root.Descendants(false).ToList())
                foreach (var mb in g.components.OfType<MonoBehaviour>().ToArray())
                    if (!mb.destroyed && g.activeInHierarchy) Wake(mb);
        }

        static void Deactivate(GameObject g)
        {
            foreach (var mb in g.components.OfType<MonoBehaviour>().ToArray())
            {
                StopCoroutines(mb, c => true);
                if (mb.enableSent) { mb.enableSent = false; Call(mb, "OnDisable"); }
            }
            foreach (var c in g.transform.children.ToArray()) if (c.go.activeSelfFlag) Deactivate(c.go);
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            if (!IsLive(go)) return;
            bool now = go.activeInHierarchy;
            if (wasActive && !now) Deactivate(go);
            else if (!wasActive && now) ActivateTree(go);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || mb.go == null || !IsLive(mb.go) || !mb.go.activeInHierarchy) return;
            if (mb.enabledFlag) Wake(mb);
            else if (mb.enableSent) { mb.enableSent = false; Call(mb, "OnDisable"); }
        }

        internal static void SetParent(Transform t, Transform p, bool stays)
        {
            if (p == t.parentValue || t.destroyed) return;
            if (p != null && p.IsChildOf(t)) return;
            var go = t.go;
            bool was = IsLive(go) && go.activeInHierarchy;
            Vector3 wp = t.position, wsc = t.lossyScale;
            Quaternion wr = t.rotation;
            if (t.parentValue != null) t.parentValue.children.Remove(t);
            else go.sceneData?.roots.Remove(go);
            t.parentValue = p;
            if (p != null) { p.children.Add(t); SetScene(go, p.go.sceneData); }
            else go.sceneData?.roots.Add(go);
            if (stays)
            {
                t.position = wp; t.rotation = wr;
                var ps = p == null ? Vector3.one : p.lossyScale;
                t.ls = new Vector3(ps.x == 0 ? 0 : wsc.x / ps.x, ps.y == 0 ? 0 : wsc.y / ps.y, ps.z == 0 ? 0 : wsc.z / ps.z);
            }
            bool now = IsLive(go) && go.activeInHierarchy;
            if (was && !now) Deactivate(go);
            else if (!was && now) ActivateTree(go);
        }

        // ---- destroy ----
        internal static void QueueDestroy(Object obj, float t)
        {
            if (t <= 0) { if (obj.destroyQueued) return; obj.destroyQueued = true; }
            destroyQueue.Add((obj, t <= 0 ? double.MinValue : time + t));
        }

        static void RunDestroys()
        {
            var due = destroyQueue.Where(d => d.at <= time + 1e-6).ToList();
            destroyQueue.RemoveAll(d => d.at <= time + 1e-6);
            foreach (var d in due) DestroyNow(d.obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                if (IsLive(go) && go.activeInHierarchy) Deactivate(go);
                var all = go.Descendants(true).ToList();
                foreach (var g in all)
                    foreach (var mb in g.components.OfType<MonoBehaviour>().ToArray())
                        if (mb.awoken && !mb.destroyed) Call(mb, "OnDestroy");
                var t = go.transform;
                if (t.parentValue != null) t.parentValue.children.Remove(t);
                else go.sceneData?.roots.Remove(go);
                foreach (var g in all)
                {
                    g.destroyed = true;
                    foreach (var c in g.components) Forget(c);
                }
            }
            else if (obj is Component c)
            {
                // Destroying a Transform does nothing here and logs nothing, unlike Unity, which
                // logs an error for it.
                if (c is Transform || c.go == null) return;
                if (c is MonoBehaviour mb)
                {
                    if (mb.enableSent) { mb.enableSent = false; Call(mb, "OnDisable"); }
                    if (mb.awoken) Call(mb, "OnDestroy");
                }
                c.go.components.Remove(c);
                Forget(c);
            }
            else obj.destroyed = true;
        }

        static void Forget(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour mb)
            {
                behaviours.Remove(mb);
                StopCoroutines(mb, x => true);
                invokes.RemoveAll(i => i.mb == mb);
            }
        }

        // ---- coroutines and Invoke ----
        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string method)
        {
            if (routine == null) return null;
            if (mb.destroyed || mb.go == null || !mb.go.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{mb.name}' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = mb, root = routine, method = method };
            c.stack.Push(routine);
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            c.endOfFrame = false;
            while (c.stack.Count > 0 && !c.done)
            {
                var top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.done = true; break; }
                if (c.done) break;
                if (!moved) { c.stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator e2 && !(y is CustomYieldInstruction)) { c.stack.Push(e2); continue; }
                c.wait = y;
                c.resumeFrame = frame + 1;
                if (y is WaitForSeconds w) c.resumeAt = time + w.seconds;
                else if (y is WaitForSecondsRealtime wr) c.resumeAt = unscaledTime + wr.waitTime;
                else if (y is WaitForEndOfFrame) { c.endOfFrame = true; c.resumeFrame = inEndOfFrame ? frame + 1 : frame; }
                return;
            }
            c.done = true;
        }

        static bool Ready(Coroutine c)
        {
            if (frame < c.resumeFrame) return false;
            switch (c.wait)
            {
                case WaitForSeconds _: return time + 1e-6 >= c.resumeAt;
                case WaitForSecondsRealtime _: return unscaledTime + 1e-6 >= c.resumeAt;
                case Coroutine other: return other.done;
                case AsyncOperation op: return op.isDone;
                case CustomYieldInstruction cy: return !cy.keepWaiting;
                default: return true;
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (c.owner.destroyed || !c.owner.go.activeInHierarchy) { c.done = true; continue; }
                if (c.endOfFrame == endOfFrame && Ready(c)) Advance(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void StopCoroutines(MonoBehaviour mb, Func<Coroutine, bool> match)
        {
            foreach (var c in coroutines) if (c.owner == mb && !c.done && match(c)) c.done = true;
        }

        internal static void AddInvoke(MonoBehaviour mb, string method, float t, float repeat) =>
            invokes.Add(new InvokeEntry { mb = mb, method = method, at = time + Math.Max(0, t), repeat = repeat });
        internal static void CancelInvoke(MonoBehaviour mb, string method) => invokes.RemoveAll(i => i.mb == mb && (method == null || i.method == method));
        internal static bool IsInvoking(MonoBehaviour mb, string method) => invokes.Any(i => i.mb == mb && (method == null || i.method == method));

        static void RunInvokes()
        {
            foreach (var i in invokes.ToArray())
            {
                if (i.at > time + 1e-6 || !invokes.Contains(i)) continue;
                if (i.repeat > 0) i.at += i.repeat; else invokes.Remove(i);
                if (!i.mb.destroyed) Call(i.mb, i.method);
            }
        }

        // ---- Instantiate ----
        static readonly HashSet<Type> engineBases = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(GameObject) };

        // Instance fields declared below the engine's base classes (engine-internal [NonSerialized] fields excluded).
        internal static IEnumerable<FieldInfo> Fields(Type type, bool stopAtEngineBases)
        {
            for (var t = type; t != null && t != typeof(object) && !(stopAtEngineBases && engineBases.Contains(t)); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!(f.IsNotSerialized && f.DeclaringType.Assembly == typeof(Engine).Assembly)) yield return f;
        }

        static bool IsFramework(Type t)
        {
            var n = t.Assembly.GetName().Name;
            return n.StartsWith("System") || n.StartsWith("Microsoft") || n == "mscorlib" || n == "netstandard"
                || n.StartsWith("Newtonsoft") || n.StartsWith("IronPython");
        }

        internal static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcRoot = original as GameObject ?? (original as Component)?.go;
            if (srcRoot == null)
            {
                // An object that is neither a GameObject nor a component is copied shallowly here,
                // so its list, array and class fields stay shared with the original; Unity's
                // Instantiate gives the copy its own serialised fields instead.
                var copy = (Object)CloneShallow(original);
                copy.id = Object.NextId(); copy.destroyQueued = false;
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var target = parent != null ? parent.go.sceneData : NewObjectScene();
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component src, Component dst)>();
            var clone = CloneTree(srcRoot, target, map, pairs);
            clone.name = srcRoot.name + "(Clone)";
            foreach (var (src, dst) in pairs)
            {
                if (src is Transform st)
                {
                    var dt = (Transform)dst;
                    dt.lp = st.lp; dt.lr = st.lr; dt.ls = st.ls;
                }
                else if (src is Behaviour sb) ((Behaviour)dst).enabledFlag = sb.enabledFlag;
                // Every instance field below the engine base classes is deep-copied here,
                // including private fields without [SerializeField], [NonSerialized] fields
                // declared outside this assembly, dictionaries, delegates and multidimensional
                // arrays; Unity copies only serialised fields, so in its clone such fields keep
                // the values their initialisers give.
                foreach (var f in Fields(src.GetType(), true)) f.SetValue(dst, DeepCopy(f.GetValue(src), map));
            }
            var ct = clone.transform;
            if (parent != null)
            {
                ct.parentValue = parent;
                parent.children.Add(ct);
                if (worldStays && position == null)
                {
                    ct.position = srcRoot.transform.position; ct.rotation = srcRoot.transform.rotation;
                }
            }
            else target?.roots.Add(clone);
            if (position != null) { ct.position = position.Value; ct.rotation = rotation.Value; }
            if (IsLive(clone) && clone.activeInHierarchy) ActivateTree(clone);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, SceneData scene, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var dstT = src.transform is RectTransform ? new RectTransform() : new Transform();
            var dst = new GameObject(src.name, scene, dstT) { tag = src.tag, layer = src.layer, activeSelfFlag = src.activeSelfFlag };
            map[src] = dst;
            map[src.transform] = dstT;
            pairs.Add((src.transform, dstT));
            foreach (var c in src.components)
            {
                if (c is Transform) continue;
                var d = (Component)Activator.CreateInstance(c.GetType(), true);
                d.go = dst;
                dst.components.Add(d);
                map[c] = d;
                pairs.Add((c, d));
            }
            foreach (var child in src.transform.children)
            {
                var cc = CloneTree(child.go, scene, map, pairs);
                cc.transform.parentValue = dstT;
                dstT.children.Add(cc.transform);
            }
            return dst;
        }

        static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        static object CloneShallow(object o) => memberwiseClone.Invoke(o, null);

        static object DeepCopy(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            var t = v.GetType();
            if (v is Object uo) return map.TryGetValue(uo, out var m) ? m : uo;
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal || v is Type || v is YieldInstruction) return v;
            if (map.TryGetValue(v, out var seen)) return seen;
            if (v is Delegate d)
            {
                Delegate result = null;
                foreach (var part in d.GetInvocationList())
                {
                    var p = part;
                    if (part.Target is Object to && map.TryGetValue(to, out var mt))
                        p = Delegate.CreateDelegate(part.GetType(), mt, part.Method);
                    // A lambda standing for a persistent call (argument ignored or given) targets the clone's own objects.
                    else if (part.Target != null && part.Target.GetType().IsDefined(typeof(CompilerGeneratedAttribute), false))
                        p = Delegate.CreateDelegate(part.GetType(), DeepCopy(part.Target, map), part.Method);
                    result = Delegate.Combine(result, p);
                }
                return map[v] = result;
            }
            if (t.IsValueType)
            {
                if (IsPlainValue(t)) return v;
                var box = CloneShallow(v);
                foreach (var f in Fields(t, false)) f.SetValue(box, DeepCopy(f.GetValue(v), map));
                return box;
            }
            if (v is Array a)
            {
                if (a.Rank != 1) return map[v] = a.Clone();
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                map[v] = na;
                for (int i = 0; i < a.Length; i++) na.SetValue(DeepCopy(a.GetValue(i), map), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                map[v] = nl;
                foreach (var item in (IList)v) nl.Add(DeepCopy(item, map));
                return nl;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                var nd = (IDictionary)Activator.CreateInstance(t);
                map[v] = nd;
                foreach (DictionaryEntry e in (IDictionary)v) nd[DeepCopy(e.Key, map)] = DeepCopy(e.Value, map);
                return nd;
            }
            if (IsFramework(t)) return v;
            var copy = RuntimeHelpers.GetUninitializedObject(t);
            map[v] = copy;
            foreach (var f in Fields(t, false)) f.SetValue(copy, DeepCopy(f.GetValue(v), map));
            return copy;
        }

        static readonly Dictionary<Type, bool> plainCache = new Dictionary<Type, bool>();
        static bool IsPlainValue(Type t)
        {
            if (plainCache.TryGetValue(t, out var p)) return p;
            plainCache[t] = true;
            p = t.IsPrimitive || t.IsEnum || t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .All(f => f.FieldType.IsValueType && IsPlainValue(f.FieldType));
            return plainCache[t] = p;
        }
    }
}
