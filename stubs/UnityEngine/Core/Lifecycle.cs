// Stands in for the engine's message dispatch: MonoBehaviour messages by reflection, Start queue, Invoke,
// coroutine stepping, deferred Destroy and renderer visibility.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static partial class Engine
    {
        sealed class InvokeEntry { public MonoBehaviour mb; public string name; public float due; public int frame; }
        sealed class DestroyEntry { public Object obj; public float due; }

        static readonly List<MonoBehaviour> s_StartQueue = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly List<DestroyEntry> s_Destroys = new List<DestroyEntry>();
        static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();
        static readonly Dictionary<Type, PropertyInfo> s_RendererEnabled = new Dictionary<Type, PropertyInfo>();

        // A method of that name and parameter count, of any access level, declared on the type or a base.
        internal static MethodInfo FindMethod(Type type, string name, int argc)
        {
            var key = (type, name, argc);
            if (s_Methods.TryGetValue(key, out var found)) return found;
            for (var t = type; t != null && found == null; t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == argc) { found = m; break; }
            return s_Methods[key] = found;
        }

        internal static object Call(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }

        internal static object Send(object target, string name, params object[] args)
        {
            var m = FindMethod(target.GetType(), name, args == null ? 0 : args.Length);
            return m == null ? null : Call(target, m, args != null && args.Length == 0 ? null : args);
        }

        internal static void SendMessage(GameObject go, string name, object value, bool hasValue)
        {
            bool found = false;
            foreach (var c in go.m_Components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.m_Destroyed) continue;
                var m = (hasValue ? FindMethod(c.GetType(), name, 1) : null) ?? FindMethod(c.GetType(), name, 0);
                if (m == null) continue;
                found = true;
                Call(mb, m, m.GetParameters().Length == 1 ? new[] { value } : null);
            }
            if (!found) Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        // Brings one behaviour's messages in line with its state: Awake once its object is active in a live
        // hierarchy, OnEnable/OnDisable as (active and enabled) changes; coroutines stop when inactive.
        internal static void Refresh(MonoBehaviour mb)
        {
            if (s_Loading || s_Cloning > 0) return;
            var go = mb.m_GameObject;
            bool running = !mb.m_Destroyed && go.IsRunning;
            if (running && !mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Send(mb, "Awake");
                running = !mb.m_Destroyed && go.IsRunning;
            }
            bool want = running && mb.enabled;
            if (want && !mb.m_OnEnabled)
            {
                mb.m_OnEnabled = true;
                if (!mb.m_Started && !mb.m_StartQueued) { mb.m_StartQueued = true; s_StartQueue.Add(mb); }
                Send(mb, "OnEnable");
            }
            else if (!want && mb.m_OnEnabled)
            {
                mb.m_OnEnabled = false;
                Send(mb, "OnDisable");
            }
            if (!running) StopCoroutines(mb, c => true);
        }

        static void CollectBehaviours(Transform t, List<MonoBehaviour> list)
        {
            foreach (var c in t.m_GameObject.m_Components) if (c is MonoBehaviour mb) list.Add(mb);
            foreach (var child in t.m_Children) CollectBehaviours(child, list);
        }

        internal static void RefreshTree(GameObject go)
        {
            if (s_Loading || s_Cloning > 0) return;
            var list = new List<MonoBehaviour>();
            CollectBehaviours(go.m_Transform, list);
            foreach (var mb in list) Refresh(mb);
        }

        internal static IEnumerable<Object> FindLive(Type type)
        {
            foreach (var go in s_Objects.ToArray())
            {
                if (!go.IsRunning) continue;
                if (type == typeof(GameObject)) { yield return go; continue; }
                foreach (var c in go.m_Components.ToArray()) if (type.IsInstanceOfType(c)) yield return c;
            }
        }

        static IEnumerable<Component> LiveComponents()
        {
            foreach (var go in s_Objects.ToArray())
                if (go.IsRunning)
                    foreach (var c in go.m_Components.ToArray()) yield return c;
        }

        // A pass reaches the behaviours enabled when it starts; one enabled during it waits for the next frame.
        static void SendAll(string message)
        {
            var due = new List<MonoBehaviour>();
            foreach (var c in LiveComponents())
                if (c is MonoBehaviour mb && mb.m_Started && mb.m_OnEnabled && !mb.m_Destroyed) due.Add(mb);
            foreach (var mb in due)
            {
                if (!mb.m_OnEnabled || mb.m_Destroyed) continue;
                var m = FindMethod(mb.GetType(), message, 0);
                if (m != null && mb.m_GameObject.IsRunning) Call(mb, m, null);
            }
        }

        static void Broadcast(string message, object arg)
        {
            var args = arg == null ? null : new[] { arg };
            foreach (var c in LiveComponents())
            {
                if (!(c is MonoBehaviour mb) || !mb.m_Awoken || mb.m_Destroyed) continue;
                var m = FindMethod(c.GetType(), message, args == null ? 0 : 1);
                if (m != null) Call(mb, m, args);
            }
        }

        static void RunStarts()
        {
            for (int i = 0; i < s_StartQueue.Count; i++)
            {
                var mb = s_StartQueue[i];
                mb.m_StartQueued = false;
                if (mb.m_Destroyed || mb.m_Started || !mb.m_OnEnabled) continue;
                mb.m_Started = true;
                if (Send(mb, "Start") is IEnumerator e) StartCoroutine(mb, e);
            }
            s_StartQueue.Clear();
        }

        // Invoke: called on the runtime type after the delay (scaled time), never in the frame it was asked.
        internal static void AddInvoke(MonoBehaviour mb, string name, float time)
        {
            s_Invokes.Add(new InvokeEntry { mb = mb, name = name, due = Time.time + time, frame = Time.frameCount });
        }
        internal static void CancelInvoke(MonoBehaviour mb, string name)
        {
            s_Invokes.RemoveAll(e => e.mb == (object)mb && (name == null || e.name == name));
        }
        internal static bool IsInvoking(MonoBehaviour mb, string name)
        {
            return s_Invokes.Exists(e => e.mb == (object)mb && (name == null || e.name == name));
        }
        static void RunInvokes()
        {
            foreach (var e in s_Invokes.ToArray())
            {
                if (e.mb.m_Destroyed) { s_Invokes.Remove(e); continue; }
                if (Time.frameCount <= e.frame || !Due(e.due) || !s_Invokes.Contains(e)) continue;
                s_Invokes.Remove(e);
                var m = FindMethod(e.mb.GetType(), e.name, 0);
                if (m == null) Debug.LogError("Trying to Invoke method: " + e.mb.GetType().Name + "." + e.name + " couldn't be called.");
                else Call(e.mb, m, null);
            }
        }

        // Coroutines: the first step runs inside StartCoroutine; a yielded IEnumerator runs nested.
        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (!mb.m_GameObject.IsRunning)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { m_Owner = mb, m_Root = routine };
            c.m_Stack.Push(routine);
            s_Coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour mb, Predicate<Coroutine> match)
        {
            foreach (var c in s_Coroutines) if (c.m_Owner == (object)mb && !c.m_Done && match(c)) c.m_Done = true;
        }

        // A coroutine waiting on one that ends goes on at once, as in Unity.
        static void Finish(Coroutine c)
        {
            c.m_Done = true;
            foreach (var w in s_Coroutines.ToArray())
                if (w.m_Wait == c && !w.m_Done) { w.m_Wait = null; Advance(w); }
        }

        static void Advance(Coroutine c)
        {
            while (!c.m_Done)
            {
                var top = c.m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.m_Done = true; return; }
                if (c.m_Done) return;
                if (!more)
                {
                    c.m_Stack.Pop();
                    if (c.m_Stack.Count == 0) { Finish(c); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { c.m_Stack.Push(nested); continue; }
                c.m_Wait = y;
                c.m_WaitFrame = Time.frameCount;
                if (y is WaitForSeconds w) c.m_WaitUntil = Time.time + w.m_Seconds;
                return;
            }
        }

        // Times are sums of float steps, so allow for rounding.
        static bool Due(float time) { return Time.time + 1e-4f >= time; }

        static bool Ready(Coroutine c)
        {
            object w = c.m_Wait;
            if (w is Coroutine sub) return sub.m_Done;
            if (Time.frameCount <= c.m_WaitFrame) return false;
            if (w is WaitForSeconds) return Due(c.m_WaitUntil);
            if (w is CustomYieldInstruction cy)
            {
                try { return !cy.keepWaiting; }
                catch (Exception e) { Debug.LogException(e); c.m_Done = true; return false; }
            }
            return true;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in s_Coroutines.ToArray())
            {
                if (c.m_Done || (c.m_Wait is WaitForEndOfFrame) != endOfFrame) continue;
                if (endOfFrame || Ready(c)) { c.m_Wait = null; Advance(c); }
            }
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        // Destroy: deferred to the end of the frame (or t seconds later).
        internal static void QueueDestroy(Object obj, float t)
        {
            s_Destroys.Add(new DestroyEntry { obj = obj, due = Time.time + t });
        }
        static void ProcessDestroys()
        {
            for (bool any = true; any;)
            {
                any = false;
                foreach (var e in s_Destroys.ToArray())
                    if (Due(e.due)) { s_Destroys.Remove(e); DestroyNow(e.obj); any = true; }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            if (obj is GameObject go)
            {
                var list = new List<MonoBehaviour>();
                CollectBehaviours(go.m_Transform, list);
                foreach (var mb in list)
                    if (mb.m_OnEnabled) { mb.m_OnEnabled = false; Send(mb, "OnDisable"); }
                foreach (var mb in list)
                {
                    StopCoroutines(mb, c => true);
                    if (mb.m_Awoken && !mb.m_Destroyed) Send(mb, "OnDestroy");
                }
                foreach (var t in go.GetComponentsInChildren<Transform>(true))
                {
                    t.m_GameObject.m_Destroyed = true;
                    foreach (var c in t.m_GameObject.m_Components) c.m_Destroyed = true;
                }
                go.m_Transform.SetParentRaw(null);
            }
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (obj is Component comp)
            {
                if (comp is MonoBehaviour mb)
                {
                    if (mb.m_OnEnabled) { mb.m_OnEnabled = false; Send(mb, "OnDisable"); }
                    StopCoroutines(mb, c => true);
                    if (mb.m_Awoken) Send(mb, "OnDestroy");
                }
                comp.m_Destroyed = true;
                comp.m_GameObject.m_Components.Remove(comp);
            }
            else obj.m_Destroyed = true;
        }

        // OnBecameVisible/OnBecameInvisible: an enabled Renderer on an active live object counts as seen.
        static void UpdateVisibility()
        {
            foreach (var go in s_Objects.ToArray())
            {
                if (!go.IsRunning) { go.m_Visible = false; continue; }
                bool hasRenderer = false, visible = false;
                foreach (var c in go.m_Components)
                {
                    var p = RendererEnabled(c.GetType());
                    if (p == null) continue;
                    hasRenderer = true;
                    // Unity counts a renderer as seen only once some camera actually renders it,
                    // so culling or having no camera can keep it hidden there; this stub checks
                    // nothing but the renderer's enabled flag and the object's live state, so it
                    // reports visible cases that Unity would not.
                    if ((bool)p.GetValue(c)) visible = true;
                }
                if (!hasRenderer || visible == go.m_Visible) continue;
                // Held back until the object's scripts have had Start (which may set the hidden state).
                if (go.m_Components.Exists(c => c is MonoBehaviour mb && mb.m_OnEnabled && !mb.m_Started)) continue;
                go.m_Visible = visible;
                foreach (var c in go.m_Components.ToArray())
                    if (c is MonoBehaviour mb && !mb.m_Destroyed) Send(mb, visible ? "OnBecameVisible" : "OnBecameInvisible");
            }
        }
        static PropertyInfo RendererEnabled(Type type)
        {
            if (s_RendererEnabled.TryGetValue(type, out var p)) return p;
            for (var t = type; t != null; t = t.BaseType)
                if (t.FullName == "UnityEngine.Renderer") { p = type.GetProperty("enabled"); break; }
            return s_RendererEnabled[type] = p;
        }
    }
}
