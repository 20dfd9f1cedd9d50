// Stand-in for the Unity engine: object registry, lifecycle messages, coroutines, invokes, Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction
    {
        /// <summary>
        /// Only keepWaiting is declared. In Unity, CustomYieldInstruction implements IEnumerator,
        /// and its MoveNext returns keepWaiting. Here the class is not an enumerator, and the
        /// coroutine runner reads keepWaiting directly.
        /// </summary>
        public abstract bool keepWaiting { get; }
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Always reports done with full progress. In Unity, isDone stays false and progress climbs
        /// until the operation finishes. A coroutine that yields one of these here resumes on the
        /// next frame.
        /// </summary>
        public bool isDone => true;
        public float progress => 1f;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int readyFrame;
        internal double readyTime;
        internal bool done;

        internal Coroutine() { }
        internal bool Runs(IEnumerator e) => stack.Contains(e);
        internal void Stop()
        {
            done = true;
            owner?.coroutines.Remove(this);
            Coroutines.all.Remove(this);
        }
    }

    internal static class Lifecycle
    {
        static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<Behaviour> behaviours = new List<Behaviour>();
        static readonly List<Behaviour> pendingStart = new List<Behaviour>();
        static readonly List<Object> destroyQueue = new List<Object>();
        internal static string pendingScene;

        internal static void AddRoot(GameObject go)
        {
            if (go != null && !go.isPrefabRoot && !go.destroyed && !roots.Contains(go)) roots.Add(go);
        }
        internal static void RemoveRoot(GameObject go) => roots.Remove(go);
        internal static int RootIndex(GameObject go) => roots.IndexOf(go);
        internal static GameObject[] Roots() => roots.Where(r => !r.destroyed).ToArray();

        // Every active object of the scene, depth first.
        internal static IEnumerable<GameObject> ActiveObjects()
        {
            foreach (var r in Roots())
                foreach (var g in ActiveTree(r)) yield return g;
        }
        static IEnumerable<GameObject> ActiveTree(GameObject go)
        {
            if (go.destroyed || !go.activeSelfFlag) yield break;
            yield return go;
            foreach (var c in go.transform.children.ToArray())
                foreach (var g in ActiveTree(c.gameObject)) yield return g;
        }

        internal static void Register(Behaviour b) { if (!behaviours.Contains(b)) behaviours.Add(b); }

        // Brings every behaviour of go and its children in line with activity (Awake, OnEnable, OnDisable).
        internal static void UpdateTree(GameObject go)
        {
            if (go == null || go.destroyed) return;
            foreach (var c in go.components.ToArray()) UpdateComponent(c);
            foreach (var child in go.transform.children.ToArray()) UpdateTree(child.gameObject);
        }

        internal static void UpdateComponent(Component c)
        {
            if (!(c is Behaviour b) || b.destroyed || b.gameObject == null) return;
            var go = b.gameObject;
            if (!b.awoken && go.activeInHierarchy)
            {
                b.awoken = true;
                Messages.Call(b, "Awake");
                if (b is AudioSource a && a.playOnAwake && a.clip != null) a.Play();
            }
            bool should = !b.destroyed && b.enabledFlag && go.activeInHierarchy;
            if (should && !b.enabledState)
            {
                b.enabledState = true;
                if (!b.started && !pendingStart.Contains(b)) pendingStart.Add(b);
                Messages.Call(b, "OnEnable");
            }
            else if (!should && b.enabledState)
            {
                b.enabledState = false;
                if ((!go.activeInHierarchy || b.destroyed) && b is MonoBehaviour mb) mb.StopAllCoroutines();
                Messages.Call(b, "OnDisable");
            }
        }

        internal static void EnsureStarted(Behaviour b)
        {
            if (b.started || !b.enabledState || b.destroyed) return;
            b.started = true;
            pendingStart.Remove(b);
            var r = Messages.Call(b, "Start");
            if (r is IEnumerator e && b is MonoBehaviour mb) mb.StartCoroutine(e);
        }

        internal static void RunPendingStarts()
        {
            while (pendingStart.Count > 0)
            {
                var list = pendingStart.ToArray();
                pendingStart.Clear();
                foreach (var b in list) EnsureStarted(b);
            }
        }

        internal static void RunUpdate()
        {
            foreach (var b in behaviours.ToArray())
            {
                if (b.destroyed || !b.enabledState) continue;
                EnsureStarted(b);
                if (!b.destroyed && b.enabledState) Messages.Call(b, "Update");
            }
        }

        internal static IEnumerable<T> ActiveBehaviours<T>() => behaviours.Where(b => b.enabledState && !b.destroyed).OfType<T>().ToArray();

        internal static void QueueDestroy(Object obj)
        {
            if (obj is null || obj.destroyed || destroyQueue.Contains(obj)) return;
            destroyQueue.Add(obj);
        }

        internal static void ProcessDestroy()
        {
            while (destroyQueue.Count > 0)
            {
                var list = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (var o in list) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject go)
            {
                var all = new List<GameObject>();
                Subtree(go, all);
                foreach (var g in all)
                    foreach (var b in g.components.OfType<Behaviour>().ToArray()) Disable(b);
                foreach (var g in all)
                    foreach (var b in g.components.OfType<Behaviour>().ToArray())
                        if (b.awoken && !b.destroyed) Messages.Call(b, "OnDestroy");
                var t = go.transform;
                if (t.parentRef != null) t.parentRef.children.Remove(t);
                else roots.Remove(go);
                foreach (var g in all)
                {
                    g.destroyed = true;
                    foreach (var c in g.components) Forget(c);
                }
            }
            else if (obj is Component c)
            {
                if (c is Transform) { EngineHost.Log("Error: Destroying the transform component is not allowed."); return; }
                if (c is Behaviour b)
                {
                    Disable(b);
                    if (b.awoken) Messages.Call(b, "OnDestroy");
                }
                c.gameObject?.components.Remove(c);
                Forget(c);
            }
            else obj.destroyed = true;
        }

        static void Disable(Behaviour b)
        {
            if (b.destroyed) return;
            if (b is MonoBehaviour mb) mb.StopAllCoroutines();
            if (!b.enabledState) return;
            b.enabledState = false;
            Messages.Call(b, "OnDisable");
        }

        static void Forget(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour mb) mb.StopAllCoroutines();
            if (c is Behaviour b) { behaviours.Remove(b); pendingStart.Remove(b); }
        }

        static void Subtree(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (var c in go.transform.children.ToArray()) Subtree(c.gameObject, all);
        }

        internal static void RunPendingSceneLoad()
        {
            while (pendingScene != null)
            {
                var name = pendingScene;
                pendingScene = null;
                LoadScene(name);
                ProcessDestroy();
            }
        }

        internal static void LoadScene(string name)
        {
            var survivors = new List<Behaviour>();
            foreach (var root in Roots())
            {
                if (root.dontDestroyOnLoad) survivors.AddRange(root.GetComponentsInChildren<Behaviour>(true));
                else DestroyNow(root);
            }
            EngineHost.ActiveScene = name;
            try { EngineHost.sceneBuilders[name](); }
            catch (Exception e) { EngineHost.Log("Exception in scene builder " + name + ": " + e); }
            SceneManager.RaiseSceneLoaded(new Scene(name));
            foreach (var b in survivors)
                if (!b.destroyed && b.enabledState) Messages.Call(b, "OnLevelWasLoaded");
        }

        // Reset: every object silently counts as destroyed.
        internal static void ForgetAll(GameObject prefabRoot)
        {
            var all = new List<GameObject>();
            foreach (var r in roots) Subtree(r, all);
            if (prefabRoot != null) Subtree(prefabRoot, all);
            foreach (var g in all)
            {
                g.destroyed = true;
                foreach (var c in g.components) c.destroyed = true;
            }
            roots.Clear();
            behaviours.Clear();
            pendingStart.Clear();
            destroyQueue.Clear();
            pendingScene = null;
        }
    }

    internal static class Coroutines
    {
        internal static readonly List<Coroutine> all = new List<Coroutine>();
        static bool inEndOfFrame;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            owner.coroutines.Add(co);
            all.Add(co);
            Advance(co);
            return co;
        }

        // Runs the coroutine until it yields something to wait for, or ends.
        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Messages.LogException(e, co.owner, "coroutine");
                    co.Stop();
                    return;
                }
                if (co.done) return;
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { co.Stop(); return; }
                    continue;
                }
                var cur = top.Current;
                if (cur is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.wait = cur;
                co.readyFrame = EngineHost.FrameCount + (cur is WaitForEndOfFrame && !inEndOfFrame ? 0 : 1);
                if (cur is WaitForSeconds w) co.readyTime = EngineHost.scaledTime + w.seconds;
                return;
            }
        }

        static bool Ready(Coroutine co)
        {
            if (EngineHost.FrameCount < co.readyFrame) return false;
            switch (co.wait)
            {
                case WaitForSeconds _: return EngineHost.scaledTime >= co.readyTime - 1e-5;
                case WWW w: return w.isDone;
                case Coroutine c: return c.done;
                case CustomYieldInstruction y: return !y.keepWaiting;
                default: return true;
            }
        }

        static bool OwnerGone(Coroutine co) =>
            co.owner.destroyed || co.owner.gameObject == null || !co.owner.gameObject.activeInHierarchy;

        internal static void RunFrame()
        {
            foreach (var co in all.ToArray())
            {
                if (co.done || co.wait is WaitForEndOfFrame) continue;
                if (OwnerGone(co)) { co.Stop(); continue; }
                if (!Ready(co)) continue;
                Lifecycle.EnsureStarted(co.owner);
                if (!co.done) Advance(co);
            }
        }

        internal static void RunEndOfFrame()
        {
            inEndOfFrame = true;
            try
            {
                foreach (var co in all.ToArray())
                {
                    if (co.done || !(co.wait is WaitForEndOfFrame) || EngineHost.FrameCount < co.readyFrame) continue;
                    if (OwnerGone(co)) { co.Stop(); continue; }
                    Lifecycle.EnsureStarted(co.owner);
                    if (!co.done) Advance(co);
                }
            }
            finally { inEndOfFrame = false; }
        }

        internal static void Clear()
        {
            foreach (var co in all.ToArray()) co.Stop();
            all.Clear();
        }
    }

    internal static class Invokes
    {
        class Entry { public MonoBehaviour target; public string method; public double due; public float rate; }
        static readonly List<Entry> entries = new List<Entry>();

        internal static void Add(MonoBehaviour target, string method, float delay, float rate) =>
            entries.Add(new Entry { target = target, method = method, due = EngineHost.scaledTime + delay, rate = rate });

        internal static void Cancel(MonoBehaviour target, string method) =>
            entries.RemoveAll(e => e.target == (object)target && (method == null || e.method == method));

        internal static bool IsInvoking(MonoBehaviour target, string method) =>
            entries.Any(e => ReferenceEquals(e.target, target) && e.method == method);

        internal static void Clear() => entries.Clear();

        internal static void Run()
        {
            foreach (var e in entries.ToArray())
            {
                if (!entries.Contains(e)) continue;
                if (e.target.destroyed) { entries.Remove(e); continue; }
                if (EngineHost.scaledTime < e.due - 1e-5) continue;
                if (e.rate < 0) entries.Remove(e);
                else e.due += e.rate > 0 ? e.rate : Time.deltaTime;
                if (e.target.gameObject == null || !e.target.gameObject.activeInHierarchy) continue;
                var m = Messages.Find(e.target.GetType(), e.method, 0);
                if (m == null) { EngineHost.Log("Trying to Invoke method: " + e.target.GetType().Name + "." + e.method + " couldn't be called."); continue; }
                Messages.Invoke(e.target, m, null, e.method);
            }
        }
    }

    // Instantiate: deep copy of a GameObject hierarchy with component fields remapped into the copy.
    internal static class Cloner
    {
        static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        internal static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (original is null || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                // Assets that are neither GameObjects nor components get a shallow
                // MemberwiseClone, so reference-type fields are shared with the original. Unity
                // instead copies an asset through serialization.
                var asset = (Object)memberwiseClone.Invoke(original, null);
                asset.name = original.name + "(Clone)";
                return asset;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var copy = CloneTree(src, map);
            foreach (var pair in map.ToArray())
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
            copy.name = src.name + "(Clone)";

            var t = copy.transform;
            var srcParent = src.transform.parentRef;
            if (srcParent != null) { t.parentRef = srcParent; srcParent.children.Add(t); }
            else Lifecycle.AddRoot(copy);
            t.SetParentRaw(parent, worldStays);
            if (position.HasValue) t.position = position.Value;
            if (rotation.HasValue) t.rotation = rotation.Value;

            foreach (var c in map.Values.OfType<Component>())
            {
                c.OnAttached();
                if (c is Behaviour b) Lifecycle.Register(b);
            }
            Lifecycle.UpdateTree(copy);
            return original is GameObject ? copy : (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            Transform tr = src.transform is RectTransform ? new RectTransform() : new Transform();
            tr.CopyFrom(src.transform);
            var go = new GameObject(src.name, src.activeSelfFlag, tr) { tag = src.tag, layer = src.layer };
            map[src] = go;
            map[src.transform] = tr;
            foreach (var c in src.components.Skip(1))
            {
                if (c.destroyed) continue;
                Component nc;
                try { nc = (Component)Activator.CreateInstance(c.GetType(), true); }
                catch { nc = (Component)RuntimeHelpers.GetUninitializedObject(c.GetType()); }
                nc.gameObject = go;
                go.components.Add(nc);
                map[c] = nc;
            }
            foreach (var child in src.transform.children)
            {
                var cg = CloneTree(child.gameObject, map);
                cg.transform.parentRef = tr;
                tr.children.Add(cg.transform);
            }
            return go;
        }

        static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            // Every instance field declared below MonoBehaviour is copied, including private and
            // unserialized ones, with lists, arrays, events and delegates remapped. Unity copies
            // only serialized fields, so in a Unity clone non-serialized fields keep their
            // defaults and plain delegates are not carried over.
            for (Type t = from.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(to, Remap(f.GetValue(from), map));
            if (from is Behaviour fb && to is Behaviour tb) tb.enabledFlag = fb.enabledFlag;
        }

        // Objects inside the copied hierarchy map to their copies; arrays, lists and events are copied.
        internal static object Remap(object value, Dictionary<object, object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case Array a when a.Rank == 1:
                    var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(Remap(a.GetValue(i), map), i);
                    return na;
                case IList l when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var nl = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var x in l) nl.Add(Remap(x, map));
                    return nl;
                case Events.UnityEventBase ev: return ev.CloneRemapped(x => Remap(x, map));
                case Delegate d:
                    Delegate result = null;
                    foreach (var part in d.GetInvocationList())
                    {
                        var target = part.Target is Object to && map.TryGetValue(to, out var mt) ? mt : part.Target;
                        var nd = ReferenceEquals(target, part.Target) ? part : Delegate.CreateDelegate(part.GetType(), target, part.Method);
                        result = Delegate.Combine(result, nd);
                    }
                    return result;
                // Any other reference value, such as a Dictionary or an instance of a plain class,
                // is shared with the original rather than copied. Unity's serialization gives a
                // clone its own copy of serializable class instances and does not carry Dictionary
                // fields at all.
                default: return value;
            }
        }
    }
}
