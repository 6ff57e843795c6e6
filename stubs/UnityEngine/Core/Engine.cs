// Stand-in for the engine's player loop: lifecycle messages, frame loop, coroutines, destruction, scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static void RunFrame() { Engine.RunFrame(); }
        public static void SendFocus(bool focus)
        {
            foreach (var c in Engine.Components())
                if (c.m_Awoken && !(c is Transform) && c.m_GameObject.activeInHierarchy && (!(c is Behaviour b) || b.m_Enabled)) Engine.Send(c, "OnApplicationFocus", focus);
        }
        public static void RegisterScene(string name, Action build) { SceneManager.s_Names.Add(name); SceneManager.s_Builders.Add(build); }
        public static void RegisterJavaStatic(string className, string fieldName, object value) { AndroidJavaClass.s_Statics[className + "." + fieldName] = value; }
        public static void Reset() { Engine.Reset(); }
    }

    /// <summary>
    /// Only time, deltaTime and unscaledDeltaTime are exposed here, while Unity's Time also offers
    /// timeScale, frameCount and other members.
    /// </summary>
    public static class Time
    {
        internal static int s_Frame;
        internal static double s_Time;
        /// <summary>
        /// Derived from the frame count at 60 frames per second, so after frame 30 this reads 0.5,
        /// unlike Unity, which measures elapsed real time.
        /// </summary>
        public static float time { get { return (float)s_Time; } }
        /// <summary>
        /// Both deltas are fixed at 1/60 s in this stub, whereas Unity reports the measured
        /// duration of the last frame.
        /// </summary>
        public static float deltaTime { get { return 1f / 60f; } }
        public static float unscaledDeltaTime { get { return 1f / 60f; } }
    }

    internal static class Engine
    {
        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<Component> s_Components = new List<Component>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<Object> s_PendingDestroy = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();

        internal static void Register(GameObject go) { s_Objects.Add(go); }
        internal static void Register(Component c) { s_Components.Add(c); }

        internal static IEnumerable<Component> Components()
        {
            foreach (var c in s_Components.ToArray())
                if (!c.m_Destroyed) yield return c;
        }

        internal static List<GameObject> Subtree(GameObject root)
        {
            var list = new List<GameObject>();
            AddSubtree(root.m_Transform, list);
            return list;
        }

        static void AddSubtree(Transform t, List<GameObject> list)
        {
            list.Add(t.m_GameObject);
            foreach (var c in t.m_Children) AddSubtree(c, list);
        }

        internal static List<Object> FindAll(Type type)
        {
            var list = new List<Object>();
            foreach (var go in s_Objects)
            {
                if (go.m_Destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) list.Add(go);
                foreach (var c in go.m_Components)
                    if (!c.m_Destroyed && type.IsInstanceOfType(c)) list.Add(c);
            }
            return list;
        }

        // Messages, found by name in the component's class or its bases, private or public.
        static MethodInfo FindMethod(Type type, string name, bool withArg)
        {
            var key = (type, withArg ? name + "(1)" : name);
            if (s_Methods.TryGetValue(key, out var m)) return m;
            m = null;
            for (var t = type; t != null && t != typeof(Component) && m == null; t = t.BaseType)
            {
                foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && mi.GetParameters().Length <= (withArg ? 1 : 0) && !mi.IsGenericMethodDefinition) { m = mi; break; }
            }
            s_Methods[key] = m;
            return m;
        }

        internal static bool Send(Component c, string name) { return Send(c, name, null, false); }

        internal static bool Send(Component c, string name, object arg, bool withArg = true)
        {
            var m = FindMethod(c.GetType(), name, withArg);
            if (m == null) return false;
            try
            {
                var result = m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg });
                if (result is IEnumerator e && c is MonoBehaviour mb) StartCoroutine(mb, e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (ArgumentException e) { Debug.LogException(e); }
            return true;
        }

        // Lifecycle.
        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == typeof(Transform)) return go.m_Transform;
            if (type == typeof(RectTransform) || NeedsRect(type)) MakeRect(go);
            if (type == typeof(RectTransform)) return go.m_Transform;
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in new[] { rc.m_Type0, rc.m_Type1 })
                    if (req != null && go.GetComponent(req) == null) AddComponent(go, req);
            var c = (Component)Activator.CreateInstance(type, true);
            // As the engine's serializer does, serialized fields of serializable classes (events) are never null.
            for (var t = type; t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && f.FieldType.IsClass && f.FieldType.IsSerializable && !f.FieldType.IsArray
                        && f.FieldType != typeof(string) && !typeof(Object).IsAssignableFrom(f.FieldType) && f.FieldType.GetConstructor(Type.EmptyTypes) != null && f.GetValue(c) == null)
                        f.SetValue(c, Activator.CreateInstance(f.FieldType));
            c.m_GameObject = go;
            go.m_Components.Add(c);
            Register(c);
            if (go.activeInHierarchy) Wake(c);
            return c;
        }

        static bool NeedsRect(Type type)
        {
            for (var t = type; t != null; t = t.BaseType)
                if (t.Namespace == "UnityEngine.UI") return true;
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (rc.m_Type0 == typeof(RectTransform) || rc.m_Type1 == typeof(RectTransform)) return true;
            return false;
        }

        static void MakeRect(GameObject go)
        {
            var old = go.m_Transform;
            if (old is RectTransform) return;
            var rt = new RectTransform();
            rt.m_GameObject = go;
            rt.m_LocalPosition = old.m_LocalPosition;
            rt.m_AnchoredPosition = old.m_LocalPosition;
            rt.m_LocalRotation = old.m_LocalRotation;
            rt.m_LocalScale = old.m_LocalScale;
            rt.m_Parent = old.m_Parent;
            if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rt;
            foreach (var c in old.m_Children) { c.m_Parent = rt; rt.m_Children.Add(c); }
            old.m_Children.Clear();
            old.m_Parent = null;
            go.m_Transform = rt;
            go.m_Components[0] = rt;
        }

        static void Wake(Component c)
        {
            if (c.m_Destroyed || !c.m_GameObject.activeInHierarchy) return;
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                if (!(c is Transform)) Send(c, "Awake");
            }
            if (c is Behaviour b && b.m_Enabled && !b.m_EnableCalled && !b.m_Destroyed && b.m_GameObject.activeInHierarchy) CallEnable(b);
        }

        internal static void CallEnable(Behaviour b)
        {
            if (b.m_EnableCalled) return;
            b.m_EnableCalled = true;
            Send(b, "OnEnable");
        }

        internal static void CallDisable(Behaviour b)
        {
            if (!b.m_EnableCalled) return;
            b.m_EnableCalled = false;
            Send(b, "OnDisable");
        }

        internal static void Activate(GameObject root)
        {
            foreach (var go in Subtree(root))
            {
                if (!go.activeInHierarchy) continue;
                foreach (var c in go.m_Components.ToArray()) Wake(c);
            }
        }

        internal static void Deactivate(GameObject root)
        {
            foreach (var go in Subtree(root))
            {
                foreach (var c in go.m_Components.ToArray())
                {
                    if (c is Behaviour b) CallDisable(b);
                    if (c is MonoBehaviour mb) StopCoroutines(mb);
                }
            }
        }

        // Destruction: at the end of the frame (or after a delay), or now.
        internal static void Destroy(Object obj)
        {
            if (Object.IsNull(obj)) return;
            s_PendingDestroy.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            if (obj is GameObject go) DestroyObject(go);
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (obj is Component c) DestroyComponent(c);
            else obj.m_Destroyed = true;
        }

        static void DestroyObject(GameObject root)
        {
            var all = Subtree(root);
            foreach (var go in all)
                foreach (var c in go.m_Components.ToArray())
                    if (c is Behaviour b) CallDisable(b);
            foreach (var go in all)
                foreach (var c in go.m_Components.ToArray())
                {
                    if (c is MonoBehaviour mb) StopCoroutines(mb);
                    if (c.m_Awoken && !(c is Transform) && !c.m_Destroyed) Send(c, "OnDestroy");
                }
            foreach (var go in all)
            {
                foreach (var c in go.m_Components) c.m_Destroyed = true;
                go.m_Destroyed = true;
            }
            root.m_Transform.Attach(null);
        }

        static void DestroyComponent(Component c)
        {
            if (c is Behaviour b) CallDisable(b);
            if (c is MonoBehaviour mb) StopCoroutines(mb);
            if (c.m_Awoken) Send(c, "OnDestroy");
            c.m_Destroyed = true;
            c.m_GameObject.m_Components.Remove(c);
        }

        static void ProcessDestroys()
        {
            for (int guard = 0; guard < 100 && s_PendingDestroy.Count > 0; guard++)
            {
                var due = s_PendingDestroy.ToArray();
                s_PendingDestroy.Clear();
                foreach (var obj in due) DestroyNow(obj);
            }
            s_Objects.RemoveAll(o => o.m_Destroyed);
            s_Components.RemoveAll(c => c.m_Destroyed);
        }

        internal static void DestroyAll(bool keepDontDestroy)
        {
            foreach (var go in s_Objects.ToArray())
            {
                if (go.m_Destroyed || go.m_Transform.m_Parent != null) continue;
                if (keepDontDestroy && go.m_DontDestroy) continue;
                DestroyObject(go);
            }
            s_Objects.RemoveAll(o => o.m_Destroyed);
            s_Components.RemoveAll(c => c.m_Destroyed);
        }

        internal static void Reset()
        {
            DestroyAll(true);
            s_PendingDestroy.Clear();
            SceneManager.s_Pending = -1;
            SceneManager.s_Active = -1;
        }

        // Rects: OnRectTransformDimensionsChange goes to the objects whose rect size changed.
        internal static void RectChange(Transform t, Action change)
        {
            if (t.m_GameObject == null || !t.m_GameObject.activeInHierarchy) { change(); return; }
            var before = new List<KeyValuePair<RectTransform, Vector2>>();
            foreach (var go in Subtree(t.m_GameObject))
                if (go.m_Transform is RectTransform rt) before.Add(new KeyValuePair<RectTransform, Vector2>(rt, rt.rect.size));
            change();
            foreach (var p in before)
            {
                if (p.Key.rect.size == p.Value || !p.Key.m_GameObject.activeInHierarchy) continue;
                foreach (var c in p.Key.m_GameObject.m_Components.ToArray())
                    if (!(c is Transform) && c.m_Awoken && !c.m_Destroyed) Send(c, "OnRectTransformDimensionsChange");
            }
        }

        internal static void ScreenChange(Action change)
        {
            var roots = new List<Transform>();
            foreach (var go in s_Objects)
                if (!go.m_Destroyed && go.m_Transform is RectTransform rt && rt.IsRootCanvas) roots.Add(rt);
            Action all = change;
            foreach (var r in roots) { var inner = all; var rr = r; all = () => RectChange(rr, inner); }
            all();
        }

        // Coroutines.
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { m_Owner = owner };
            co.m_Stack.Push(routine);
            s_Coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var co in s_Coroutines)
                if (ReferenceEquals(co.m_Owner, owner)) co.m_Done = true;
        }

        static void Step(Coroutine co)
        {
            co.m_Wait = null;
            co.m_EndOfFrame = false;
            while (!co.m_Done)
            {
                var top = co.m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.m_Done = true; return; }
                if (co.m_Done) return;
                if (!moved)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0) { co.m_Done = true; return; }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested) { co.m_Stack.Push(nested); continue; }
                co.m_Frame = Time.s_Frame;
                if (y is WaitForSeconds ws) co.m_ResumeAt = Time.s_Time + ws.m_Seconds;
                else if (y is WaitForEndOfFrame) co.m_EndOfFrame = true;
                else co.m_Wait = y;
                if (!(y is WaitForSeconds)) co.m_ResumeAt = 0;
                return;
            }
        }

        static bool Ready(Coroutine co)
        {
            if (co.m_Done || co.m_EndOfFrame || Object.IsNull(co.m_Owner) || co.m_Frame >= Time.s_Frame) return false;
            switch (co.m_Wait)
            {
                case Coroutine other: return other.m_Done;
                case AsyncOperation op: return op.isDone;
            }
            return Time.s_Time + 1e-9 >= co.m_ResumeAt;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in s_Coroutines.ToArray())
            {
                if (endOfFrame ? (co.m_EndOfFrame && !co.m_Done && !Object.IsNull(co.m_Owner)) : Ready(co)) Step(co);
            }
            s_Coroutines.RemoveAll(c => c.m_Done || Object.IsNull(c.m_Owner));
        }

        // The frame.
        static void RunStarts()
        {
            for (int guard = 0; guard < 100; guard++)
            {
                bool any = false;
                foreach (var c in s_Components.ToArray())
                {
                    if (c.m_Started || c.m_Destroyed || !c.m_Awoken || c is Transform) continue;
                    if (c is Behaviour b ? !b.isActiveAndEnabled : !c.m_GameObject.activeInHierarchy) continue;
                    c.m_Started = true;
                    any = true;
                    Send(c, "Start");
                }
                if (!any) break;
            }
        }

        static void RunMessage(string name)
        {
            foreach (var c in s_Components.ToArray())
            {
                if (!c.m_Started || c.m_Destroyed) continue;
                if (c is Behaviour b ? !b.isActiveAndEnabled : !c.m_GameObject.activeInHierarchy) continue;
                Send(c, name);
            }
        }

        /// <summary>
        /// Unlike Unity's player loop, a frame here sends no FixedUpdate, OnGUI or rendering
        /// messages.
        /// </summary>
        internal static void RunFrame()
        {
            Time.s_Frame++;
            Time.s_Time = Time.s_Frame / 60.0;
            RunStarts();
            RunMessage("Update");
            RunCoroutines(false);
            RunMessage("LateUpdate");
            RunCoroutines(true);
            ProcessDestroys();
            SceneManager.ProcessLoad();
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal double m_ResumeAt;
        internal int m_Frame;
        internal bool m_EndOfFrame;
        internal bool m_Done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Always true in this stub, so a yielded operation resumes on the next frame, whereas
        /// Unity's isDone stays false until the operation finishes.
        /// </summary>
        public virtual bool isDone { get { return true; } }
    }
}
