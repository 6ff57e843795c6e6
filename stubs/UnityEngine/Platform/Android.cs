// Stand-in for the engine's Java bridge: a "Java object" is a .NET object the host registered; calls go to its public members by name.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        internal object m_Target;

        internal AndroidJavaObject(object target) { m_Target = target; }

        internal static AndroidJavaObject Wrap(object o) { return o == null ? null : o as AndroidJavaObject ?? new AndroidJavaObject(o); }

        internal static object Convert(object value, Type type)
        {
            if (type == typeof(void)) return null;
            if (type == typeof(AndroidJavaObject)) return Wrap(value);
            if (value is AndroidJavaObject ajo && !type.IsInstanceOfType(value)) value = ajo.m_Target;
            if (value == null || type.IsInstanceOfType(value) || type == typeof(object)) return value;
            return System.Convert.ChangeType(value, type);
        }

        internal static object InvokeByName(object target, Type type, string methodName, object[] args, BindingFlags flags)
        {
            args = args ?? new object[0];
            foreach (var m in type.GetMethods(flags))
            {
                var ps = m.GetParameters();
                if (m.Name != methodName || ps.Length != args.Length) continue;
                var call = new object[args.Length];
                for (int i = 0; i < args.Length; i++) call[i] = Convert(args[i], ps[i].ParameterType);
                try { return m.Invoke(target, call); }
                catch (TargetInvocationException e) { throw e.InnerException ?? e; }
            }
            throw new MissingMethodException(type.Name, methodName);
        }

        public void Call(string methodName, params object[] args)
        {
            if (m_Target != null) InvokeByName(m_Target, m_Target.GetType(), methodName, args, BindingFlags.Public | BindingFlags.Instance);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            if (m_Target == null) return default(T);
            return (T)Convert(InvokeByName(m_Target, m_Target.GetType(), methodName, args, BindingFlags.Public | BindingFlags.Instance), typeof(T));
        }

        public T Get<T>(string fieldName)
        {
            if (m_Target == null) return default(T);
            var t = m_Target.GetType();
            var f = t.GetField(fieldName, BindingFlags.Public | BindingFlags.Instance);
            object v = f != null ? f.GetValue(m_Target) : t.GetProperty(fieldName, BindingFlags.Public | BindingFlags.Instance)?.GetValue(m_Target);
            return (T)Convert(v, typeof(T));
        }

        public virtual T GetStatic<T>(string fieldName) { return default(T); }

        /// <summary>
        /// Here the target is pinned in a new GCHandle, where Unity returns a JNI reference; only
        /// AndroidJNIHelper.ConvertFromJNIArray frees that handle.
        /// </summary>
        public IntPtr GetRawObject() { return m_Target == null ? IntPtr.Zero : GCHandle.ToIntPtr(GCHandle.Alloc(m_Target)); }

        /// <summary>
        /// Dispose does nothing here; Unity releases the Java reference that the object holds.
        /// </summary>
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        internal static readonly Dictionary<string, object> s_Statics = new Dictionary<string, object>();
        readonly string m_ClassName;

        public AndroidJavaClass(string className) : base((object)null) { m_ClassName = className; }

        public override T GetStatic<T>(string fieldName)
        {
            // Statics come from s_Statics, keyed as class name, a dot and the field name, which
            // the host fills; Unity reads the Java static field instead, while a missing key here
            // gives default(T).
            s_Statics.TryGetValue(m_ClassName + "." + fieldName, out var v);
            return (T)Convert(v, typeof(T));
        }
    }

    public class AndroidJavaProxy
    {
        public readonly AndroidJavaClass javaInterface;

        public AndroidJavaProxy(string javaInterface) { this.javaInterface = new AndroidJavaClass(javaInterface); }

        public virtual AndroidJavaObject Invoke(string methodName, object[] args)
        {
            return AndroidJavaObject.Wrap(AndroidJavaObject.InvokeByName(this, GetType(), methodName, args, BindingFlags.Public | BindingFlags.Instance));
        }
    }

    public static class AndroidJNIHelper
    {
        public static ArrayType ConvertFromJNIArray<ArrayType>(IntPtr array)
        {
            if (array == IntPtr.Zero) return default(ArrayType);
            var h = GCHandle.FromIntPtr(array);
            var v = h.Target;
            h.Free();
            return (ArrayType)v;
        }
    }
}
