// Stand-in for the Unity engine (not Unity's code): the runtime behind the object model. Keeps the live
// objects, sends script messages by reflection, runs coroutines, InvokeRepeating, deferred Destroy, Instantiate
// and scene loads, and steps a frame.
//
// Script order (fixed and deterministic): scripts are called in creation order, that is the order of
// AddComponent calls; Instantiate and scene builds add components object by object, parent before
// children, each object's components in their order. One frame (EngineHost.Frame) runs:
//   1. pending level loads, then the host's input for this frame and the clock (Time.deltaTime = 1/60 s
//      scaled by Time.timeScale);
//   2. Start of every enabled script that has not started;
//   3. fixed steps, as many as the scaled time allows (Time.fixedDeltaTime each): FixedUpdate, trigger
//      messages (Physics.cs), coroutines waiting for WaitForFixedUpdate, then Start of new scripts;
//   4. Update; InvokeRepeating calls that are due; coroutines (yield null, WaitForSeconds, finished
//      Coroutine/AsyncOperation/WWW); animation states advance (Animation.cs);
//   5. LateUpdate; OnGUI (once); coroutines waiting for WaitForEndOfFrame;
//   6. deferred Destroy, then level loads asked for during the frame; the one-frame input is cleared.
// Awake and OnEnable run at once when a script is added to (or instantiated with) an active object, or
// when its object becomes active; inside a scene build they wait until the builder returns, as a scene's
// objects are all made before any Awake. A Start, Update etc. that returns IEnumerator runs as a
// coroutine. Exceptions thrown by scripts are logged (Debug.LogException) and the frame goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// Keeps the live objects and scripts in creation-ordered lists that the frame loop walks, next
    /// to lists of running coroutines, pending Invoke calls, timed destroys and queued scene loads,
    /// which are dropped as they finish. Message methods are found by reflection once for each type
    /// and name, then cached. While a scene builder runs, the loading count is above zero, so
    /// scripts that would wake go to the sleeping list, and LoadNow wakes them once the builder
    /// returns.
    /// </summary>
    internal static class Engine
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        static readonly List<MonoBehaviour> scripts = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> sleeping = new List<MonoBehaviour>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();
        internal static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        static readonly List<Action> pendingLoads = new List<Action>();
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo[]> methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo[]>();
        static int loading;
        internal static bool BuildingAsset; // set while Resources builds a prefab: its objects stay out of the scene

        internal sealed class Routine
        {
            internal MonoBehaviour owner; internal IEnumerator root; internal string name;
            internal readonly Coroutine handle = new Coroutine();
            internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
            internal object wait; internal int frame; internal float until;
        }
        sealed class Invocation { internal MonoBehaviour mb; internal string name; internal float due, rate; internal bool cancelled; }

        static bool Alive(MonoBehaviour mb) { return !mb.destroyed && mb.go != null && mb.go.activeInHierarchy; }

        // ---- components and activation ----
        // A class by name (full or short) in every loaded assembly; loads the game's assembly "Game" if needed.
        internal static Type FindType(string name)
        {
            Type t;
            if (types.TryGetValue(name, out t)) return t;
            for (int pass = 0; pass < 2 && t == null; pass++)
            {
                if (pass == 1) try { Assembly.Load("Game"); } catch (Exception) { }
                var all = AppDomain.CurrentDomain.GetAssemblies();
                t = all.Select(a => a.GetType(name, false)).FirstOrDefault(x => x != null)
                    ?? all.SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); } })
                        .FirstOrDefault(x => x.Name == name && typeof(Object).IsAssignableFrom(x));
            }
            if (t != null) types[name] = t;
            return t;
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type == typeof(Transform))
            {
                Debug.LogError("AddComponent asked for a type that can't be added: " + type);
                return null;
            }
            var c = Create(go, type);
            if (c is MonoBehaviour && !go.isAsset) Wake((MonoBehaviour)c);
            return c;
        }

        static Component Create(GameObject go, Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            go.Attach(c);
            if (c is MonoBehaviour && !go.isAsset) scripts.Add((MonoBehaviour)c);
            return c;
        }

        static void Wake(MonoBehaviour mb)
        {
            if (loading > 0) { sleeping.Add(mb); return; }
            if (mb.awoken || !Alive(mb)) return;
            mb.awoken = true;
            Call(mb, "Awake");
            if (mb.enabled && Alive(mb)) Enable(mb);
        }
        static void Enable(MonoBehaviour mb) { if (!mb.enableSent) { mb.enableSent = true; Call(mb, "OnEnable"); } }
        static void Disable(MonoBehaviour mb) { if (mb.enableSent) { mb.enableSent = false; Call(mb, "OnDisable"); } }

        internal static void EnabledChanged(Behaviour b)
        {
            var mb = b as MonoBehaviour;
            if (mb == null || !mb.awoken || !Alive(mb)) return;
            if (mb.enabled) Enable(mb); else Disable(mb);
        }

        internal static void SetActive(GameObject go, bool value, bool recursive)
        {
            var before = new HashSet<GameObject>(go.Tree(false));
            go.activeSelfFlag = value;
            if (recursive) foreach (var g in go.Tree(true)) g.activeSelfFlag = value;
            if (go.isAsset) return;
            foreach (var g in go.Tree(true).ToList())
            {
                bool was = before.Contains(g), now = g.activeInHierarchy;
                if (was == now) continue;
                foreach (var mb in g.comps.OfType<MonoBehaviour>().ToList())
                {
                    if (now) { if (!mb.awoken) Wake(mb); else if (mb.enabled) Enable(mb); }
                    else { Disable(mb); StopRoutines(mb, r => true); }
                }
            }
        }

        // ---- messages ----
        static MethodInfo[] Methods(Type type, string name)
        {
            var key = new KeyValuePair<Type, string>(type, name);
            MethodInfo[] found;
            if (!methods.TryGetValue(key, out found))
            {
                var list = new List<MethodInfo>();
                for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition));
                methods[key] = found = list.ToArray();
            }
            return found;
        }

        internal static bool Has(MonoBehaviour mb, string name) { return Methods(mb.GetType(), name).Length > 0; }

        // Calls the script's method of that name (any visibility, inherited too); one taking a parameter gets
        // the value, one taking none is called without it. Returns whether the method exists.
        internal static bool Call(MonoBehaviour mb, string name, object value = null)
        {
            var ms = Methods(mb.GetType(), name);
            if (ms.Length == 0) return false;
            var r = Invoke(mb, ms, value);
            if (r is IEnumerator) StartRoutine(mb, (IEnumerator)r, null);
            return true;
        }

        internal static object CallForResult(MonoBehaviour mb, string name, object value)
        {
            var ms = Methods(mb.GetType(), name);
            return ms.Length == 0 ? null : Invoke(mb, ms, value);
        }

        static object Invoke(MonoBehaviour mb, MethodInfo[] ms, object value)
        {
            var m = ms.FirstOrDefault(x => x.GetParameters().Length == (value == null ? 0 : 1)) ?? ms[0];
            var ps = m.GetParameters();
            object[] args = null;
            if (ps.Length == 1)
            {
                var pt = ps[0].ParameterType;
                args = new[] { value == null ? (pt.IsValueType ? Activator.CreateInstance(pt) : null) : value };
            }
            try { return m.Invoke(mb, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (ArgumentException e) { Debug.LogError("Failed to call function " + m.Name + " of class " + mb.GetType().Name + ": " + e.Message); }
            return null;
        }

        internal static void Send(IEnumerable<GameObject> gos, string name, object value, SendMessageOptions options)
        {
            bool any = false;
            foreach (var go in gos.ToList())
                if (go.activeInHierarchy)
                    foreach (var mb in go.comps.OfType<MonoBehaviour>().ToList())
                        if (!mb.destroyed && Call(mb, name, value)) any = true;
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        // Sends a message to every active script, enabled or not (OnApplicationQuit, OnApplicationPause...).
        internal static void SendAll(string name, object value = null)
        {
            foreach (var mb in scripts.ToList()) if (mb.awoken && Alive(mb)) Call(mb, name, value);
        }

        static void Each(string name, bool needStart = true)
        {
            foreach (var mb in scripts.ToList())
                if ((mb.started || !needStart) && mb.awoken && mb.enabled && Alive(mb) && Has(mb, name)) Call(mb, name);
        }

        static void RunStarts()
        {
            for (bool again = true; again;)
            {
                again = false;
                foreach (var mb in scripts.ToList())
                    if (!mb.started && mb.awoken && mb.enabled && Alive(mb)) { mb.started = true; again = true; Call(mb, "Start"); }
            }
        }

        // ---- coroutines ----
        internal static Coroutine StartRoutine(MonoBehaviour mb, IEnumerator e, string name)
        {
            if (e == null) return null;
            if (!Alive(mb))
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!");
                return null;
            }
            var r = new Routine { owner = mb, root = e, name = name };
            r.stack.Push(e);
            routines.Add(r);
            Step(r);
            return r.handle;
        }

        static void Step(Routine r)
        {
            while (!r.handle.done)
            {
                if (!Alive(r.owner)) { r.handle.done = true; return; }
                var top = r.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); r.handle.done = true; return; }
                if (!more)
                {
                    r.stack.Pop();
                    if (r.stack.Count == 0) r.handle.done = true;
                    continue;
                }
                var cur = top.Current;
                if (cur is IEnumerator) { r.stack.Push((IEnumerator)cur); continue; }
                r.wait = cur;
                r.frame = Time.frameCount;
                if (cur is WaitForSeconds) r.until = Time.time + ((WaitForSeconds)cur).seconds;
                return;
            }
        }

        static bool Ready(Routine r, int phase)
        {
            var w = r.wait;
            if (phase == 1) return w is WaitForFixedUpdate;
            if (phase == 2) return w is WaitForEndOfFrame;
            if (w is WaitForEndOfFrame || w is WaitForFixedUpdate) return false;
            if (w is WaitForSeconds) return Time.time >= r.until;
            if (w is Coroutine) return ((Coroutine)w).done;
            if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
            if (w is WWW) return ((WWW)w).isDone;
            return Time.frameCount > r.frame;
        }

        // phase 0: after Update, 1: after a fixed step, 2: end of frame.
        static void RunRoutines(int phase)
        {
            foreach (var r in routines.ToList()) if (!r.handle.done && Ready(r, phase)) Step(r);
            routines.RemoveAll(r => r.handle.done);
        }

        internal static void StopRoutines(MonoBehaviour mb, Func<Routine, bool> which)
        {
            foreach (var r in routines) if (r.owner == (object)mb && which(r)) r.handle.done = true;
        }

        // ---- Invoke ----
        internal static void AddInvoke(MonoBehaviour mb, string name, float time, float rate)
        {
            invokes.Add(new Invocation { mb = mb, name = name, due = Time.time + time, rate = rate });
        }
        static void RunInvokes()
        {
            foreach (var i in invokes.ToList())
            {
                if (i.cancelled || i.mb.destroyed || Time.time < i.due) continue;
                if (i.rate > 0f) i.due += i.rate; else i.cancelled = true;
                Call(i.mb, i.name);
            }
            invokes.RemoveAll(i => i.cancelled || i.mb.destroyed);
        }

        // ---- destruction ----
        internal static void DestroyLater(Object o, float t) { doomed.Add(new KeyValuePair<Object, float>(o, Time.time + t)); }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject) { var go = (GameObject)o; go.transform.Detach(); Kill(go); }
            else if (o is Transform) Debug.LogError("Can't destroy Transform component of '" + o.name + "'.");
            else if (o is Component)
            {
                var c = (Component)o;
                KillComponent(c);
                c.go.comps.Remove(c);
            }
            else o.destroyed = true;
        }

        static void KillComponent(Component c)
        {
            var mb = c as MonoBehaviour;
            if (mb != null && mb.awoken) { Disable(mb); Call(mb, "OnDestroy"); }
            c.destroyed = true;
        }

        static void Kill(GameObject go)
        {
            foreach (var c in go.comps.ToList()) KillComponent(c);
            foreach (var child in go.transform.children.ToList()) Kill(child.gameObject);
            go.destroyed = true;
            Objects.Remove(go);
        }

        static void RunDestroys()
        {
            var due = doomed.Where(d => Time.time >= d.Value).ToList();
            doomed.RemoveAll(due.Contains);
            foreach (var d in due) DestroyNow(d.Key);
            scripts.RemoveAll(s => s.destroyed);
        }

        // ---- Instantiate ----
        // Copies the GameObject tree of the original (or of its GameObject, for a component): names, tags,
        // layers, active flags, transforms and every component. Script fields are copied as Unity serializes
        // them (public or [SerializeField], of serializable types; [Serializable] classes, arrays and lists
        // become new copies); engine components copy all their fields. A reference to an object or
        // component inside the original tree points to its copy; other references stay.
        internal static Object Clone(Object original, Action<Transform> place)
        {
            if (!original) throw new ArgumentException("The thing you want to instantiate is null.");
            var src = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
            if (src == null) { var copy = original.Copy(); copy.name = original.name + "(Clone)"; return copy; }
            var map = new Dictionary<object, object>();
            var made = new List<MonoBehaviour>();
            var root = CopyTree(src, null, map, made);
            root.name = src.name + "(Clone)";
            root.transform.localPosition = src.transform.position;
            root.transform.localRotation = src.transform.rotation;
            foreach (var kv in map.ToList())
                if (kv.Key is Component && !(kv.Key is Transform))
                {
                    CopyFields(kv.Key, kv.Value, map, kv.Key.GetType().Assembly == typeof(Engine).Assembly, 0);
                    ((Component)kv.Value).Cloned((Component)kv.Key);
                }
            if (place != null) place(root.transform);
            foreach (var mb in made) Wake(mb);
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map, List<MonoBehaviour> made)
        {
            var g = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            g.activeSelfFlag = src.activeSelfFlag;
            map[src] = g;
            map[src.transform] = g.transform;
            g.transform.localPosition = src.transform.localPosition;
            g.transform.localRotation = src.transform.localRotation;
            g.transform.localScale = src.transform.localScale;
            if (parent != null) g.transform.SetParent(parent, false);
            foreach (var c in src.comps.ToList())
                if (!(c is Transform) && !c.destroyed)
                {
                    var n = Create(g, c.GetType());
                    map[c] = n;
                    if (n is Behaviour) ((Behaviour)n).enabled = ((Behaviour)c).enabled;
                    if (n is MonoBehaviour) made.Add((MonoBehaviour)n);
                }
            foreach (var child in src.transform.children.ToList()) CopyTree(child.gameObject, g.transform, map, made);
            return g;
        }

        static readonly object Skip = new object();

        static void CopyFields(object from, object to, Dictionary<object, object> map, bool all, int depth)
        {
            for (var t = from.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly) continue;
                    if (!all && !f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    var v = CloneValue(f.GetValue(from), f.FieldType, map, all, depth);
                    if (v != Skip) f.SetValue(to, v);
                }
        }

        internal static bool Serializable(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.Namespace == "UnityEngine" && t.IsValueType
                || !typeof(Delegate).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericType && t.IsSerializable && t.Namespace != "System";
        }

        static object CloneValue(object v, Type declared, Dictionary<object, object> map, bool all, int depth)
        {
            if (!all && !Serializable(declared)) return Skip;
            if (v == null) return null;
            object m;
            if (v is Object) return map.TryGetValue(v, out m) ? m : v;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType && t.Namespace == "UnityEngine") return v;
            if (depth > 7) return Skip;
            if (v is Array)
            {
                var a = (Array)v;
                var copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) { var e = CloneValue(a.GetValue(i), t.GetElementType(), map, all, depth + 1); if (e != Skip) copy.SetValue(e, i); }
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                var et = t.GetGenericArguments()[0];
                foreach (var e in (IList)v) { var c = CloneValue(e, et, map, all, depth + 1); list.Add(c == Skip ? null : c); }
                return list;
            }
            if (t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t) && t.Namespace != "System")
            {
                var copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(t, true) : FormatterServices.GetUninitializedObject(t);
                CopyFields(v, copy, map, all, depth + 1);
                return copy;
            }
            return all ? v : Skip;
        }

        // ---- scenes ----
        internal static AsyncOperation QueueLoad(string name, bool additive)
        {
            var op = new AsyncOperation();
            pendingLoads.Add(() => { LoadNow(name, additive); op.done = true; });
            return op;
        }

        static void RunLoads()
        {
            while (pendingLoads.Count > 0) { var a = pendingLoads[0]; pendingLoads.RemoveAt(0); a(); }
        }

        // Destroys every root object not kept by DontDestroyOnLoad (unless additive), then runs the host's
        // builder for the scene and wakes what it made.
        static void LoadNow(string name, bool additive)
        {
            Action build;
            if (!Scenes.TryGetValue(name, out build))
            {
                Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            if (!additive)
            {
                foreach (var go in Objects.Where(g => g.transform.parent == null && !g.keepOnLoad).ToList()) DestroyNow(go);
                doomed.RemoveAll(d => d.Key.destroyed);
                Application.loadedLevelName = name;
            }
            loading++;
            try { build(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { loading--; }
            if (loading > 0) return;
            var woken = sleeping.ToList();
            sleeping.Clear();
            foreach (var mb in woken) Wake(mb);
        }

        // ---- the frame ----
        internal static void Frame()
        {
            RunLoads();
            Input.BeginFrame();
            Time.BeginFrame();
            RunStarts();
            // The number of fixed steps in a frame has no cap here. At timeScale 10 a frame adds
            // 1/6 s, which gives about 8 steps of 0.02 s, and that count keeps growing with the
            // scale. Unity limits how much time a frame can add with Time.maximumDeltaTime.
            while (Time.TakeFixedStep())
            {
                Each("FixedUpdate");
                Physics.StepTriggers();
                RunRoutines(1);
                Time.EndFixedStep();
                RunStarts();
            }
            Each("Update");
            RunInvokes();
            RunRoutines(0);
            Animation.StepAll();
            Each("LateUpdate");
            GUI.BeginFrame();
            Each("OnGUI", false);
            RunRoutines(2);
            RunDestroys();
            RunLoads();
            Input.EndFrame();
        }

        internal static void Reset()
        {
            foreach (var go in Objects.Where(g => g.transform.parent == null).ToList()) DestroyNow(go);
            Objects.Clear(); scripts.Clear(); sleeping.Clear(); routines.Clear(); invokes.Clear(); doomed.Clear();
            Scenes.Clear(); pendingLoads.Clear();
            Application.loadedLevelName = "";
            Time.Reset(); Input.Reset(); GUI.Reset(); PlayerPrefs.Reset(); Resources.Reset(); Physics.Reset(); Random.Reset();
        }
    }
}
