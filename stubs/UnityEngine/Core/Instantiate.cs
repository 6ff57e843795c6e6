// Stand-in for the engine's Instantiate: clones a hierarchy, copies fields, remaps references inside the clone, wakes it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

#pragma warning disable SYSLIB0050

namespace UnityEngine
{
    internal static partial class Cloner
    {
        static readonly object Skip = new object();

        internal static Object Clone(Object original, Transform parent)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            // Any Object that is neither a GameObject nor a Component comes back as the same
            // instance, not a copy, whereas Unity's Instantiate also duplicates such objects, for
            // example a ScriptableObject or a Material.
            if (srcGo == null) return original;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<KeyValuePair<Component, Component>>();
            var go = CloneTree(srcGo, map, pairs);
            go.name = srcGo.name + "(Clone)";
            var memo = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            foreach (var p in pairs) CopyFields(p.Key, p.Value, p.Key.GetType(), map, memo);
            if (parent != null) go.m_Transform.Attach(parent);
            if (go.activeInHierarchy) Engine.Activate(go);
            return original is GameObject ? go : (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var st = src.m_Transform;
            var go = new GameObject(src.name, st is RectTransform);
            go.m_ActiveSelf = src.m_ActiveSelf;
            go.tag = src.tag;
            go.layer = src.layer;
            var t = go.m_Transform;
            t.m_LocalPosition = st.m_LocalPosition;
            t.m_LocalRotation = st.m_LocalRotation;
            t.m_LocalScale = st.m_LocalScale;
            if (t is RectTransform rt) rt.CopyFrom((RectTransform)st);
            map[src] = go;
            map[st] = t;
            foreach (var c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_GameObject = go;
                if (c is Behaviour b) ((Behaviour)copy).m_Enabled = b.m_Enabled;
                go.m_Components.Add(copy);
                Engine.Register(copy);
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (var child in st.m_Children)
            {
                if (child.m_Destroyed) continue;
                var cgo = CloneTree(child.m_GameObject, map, pairs);
                cgo.m_Transform.Attach(t);
            }
            return go;
        }

        static bool IsEngineBase(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(object);
        }

        static void CopyFields(object src, object dst, Type type, Dictionary<object, object> map, Dictionary<object, object> memo)
        {
            for (var t = type; t != null && !IsEngineBase(t); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Every instance field is copied unless it is marked NonSerialized, private
                    // fields without SerializeField included. Unity copies only serialized fields
                    // and leaves the rest of the clone at the values its constructor gives.
                    if ((f.Attributes & FieldAttributes.NotSerialized) != 0) continue;
                    var v = CopyValue(f.GetValue(src), map, memo);
                    if (v != Skip) f.SetValue(dst, v);
                }
            }
        }

        static bool IsPlain(Type t)
        {
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime) || t == typeof(TimeSpan) || t == typeof(Type) || t.IsPointer || t == typeof(IntPtr);
        }

        static bool HasReferences(Type t)
        {
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (!IsPlain(f.FieldType) && (!f.FieldType.IsValueType || HasReferences(f.FieldType))) return true;
            return false;
        }

        static object CopyValue(object v, Dictionary<object, object> map, Dictionary<object, object> memo)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            if (IsPlain(t)) return v;
            // Delegates are copied, and targets inside the cloned hierarchy are pointed at their
            // clones. Unity does not serialize plain delegate fields, so a Unity clone keeps its
            // constructor's value there.
            if (v is Delegate d) return CopyDelegate(d, map);
            if (t.IsValueType)
            {
                if (!HasReferences(t)) return v;
                var boxed = RuntimeHelpers.GetUninitializedObject(t);
                CopyFields(v, boxed, t, map, memo);
                return boxed;
            }
            if (memo.TryGetValue(v, out var done)) return done;
            if (v is Array a)
            {
                if (a.Rank != 1) return Skip;
                var elem = t.GetElementType();
                var na = Array.CreateInstance(elem, a.Length);
                memo[v] = na;
                for (int i = 0; i < a.Length; i++)
                {
                    var e = CopyValue(a.GetValue(i), map, memo);
                    if (e != Skip) na.SetValue(e, i);
                }
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                memo[v] = list;
                foreach (var item in (IList)v)
                {
                    var e = CopyValue(item, map, memo);
                    list.Add(e == Skip ? null : e);
                }
                return list;
            }
            if (v is YieldInstruction || v is IDisposable) return Skip;
            if (((t.Attributes & TypeAttributes.Serializable) != 0 && !(t.Namespace ?? "").StartsWith("System")) || t.Assembly == typeof(Object).Assembly)
            {
                object n;
                try { n = Activator.CreateInstance(t, true); }
                catch (MissingMethodException) { n = RuntimeHelpers.GetUninitializedObject(t); }
                memo[v] = n;
                CopyFields(v, n, t, map, memo);
                return n;
            }
            return Skip;
        }

        static Delegate CopyDelegate(Delegate d, Dictionary<object, object> map)
        {
            Delegate result = null;
            foreach (var inv in d.GetInvocationList())
            {
                var copy = inv;
                if (inv.Target is Object o && map.TryGetValue(o, out var m))
                    copy = Delegate.CreateDelegate(inv.GetType(), m, inv.Method);
                result = Delegate.Combine(result, copy);
            }
            return result;
        }
    }
}
