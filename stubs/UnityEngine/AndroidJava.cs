// Stand-in for the Android Java bridge (AndroidJavaObject/Class, AndroidJNI, jvalue): a device whose classes answer defaults.
using System;
using System.Collections.Generic;

#pragma warning disable CS8981 // jvalue is the engine's name

namespace UnityEngine
{
    public struct jvalue
    {
        public object l;
    }

    public class AndroidJavaObject : IDisposable
    {
        // Java classes that a stand-in plays (e.g. a billing plugin): class name -> (method, args) -> result.
        // A class not here answers every call with the default of its return type.
        internal static readonly Dictionary<string, Func<string, object[], object>> plugins = new Dictionary<string, Func<string, object[], object>>
        {
            { BillingPlugin.ClassName, BillingPlugin.Answer }
        };

        readonly string className;

        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        object Answer(string methodName, object[] args)
        {
            return plugins.TryGetValue(className, out var plugin) ? plugin(methodName, args) : null;
        }

        static T As<T>(object value)
        {
            if (value is T t) return t;
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject("java.lang.Object");
            return default(T);
        }

        public void CallStatic(string methodName, params object[] args) { Answer(methodName, args); }
        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { return As<ReturnType>(Answer(methodName, args)); }
        public FieldType GetStatic<FieldType>(string fieldName) { return As<FieldType>(Answer(fieldName, new object[0])); }
        /// <summary>
        /// GetRawObject and GetRawClass always give IntPtr.Zero in this stub, unlike Unity, which
        /// returns the JNI reference to the Java object or class.
        /// </summary>
        public IntPtr GetRawObject() { return IntPtr.Zero; }
        public IntPtr GetRawClass() { return IntPtr.Zero; }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public static class AndroidJNI
    {
        public static IntPtr CallObjectMethod(IntPtr obj, IntPtr methodID, jvalue[] args) { return IntPtr.Zero; }
    }

    public static class AndroidJNIHelper
    {
        public static IntPtr GetMethodID(IntPtr javaClass, string methodName, string signature) { return IntPtr.Zero; }

        public static jvalue[] CreateJNIArgArray(object[] args)
        {
            var values = new jvalue[args.Length];
            // Each argument is stored as it is in l, whereas Unity converts each one into a JNI
            // value.
            for (int i = 0; i < args.Length; i++) values[i].l = args[i];
            return values;
        }
    }
}
