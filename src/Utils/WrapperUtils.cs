/*
 * Wraps a serialized value of type T in a ScriptableObject asset, readable through Data or by
 * implicit conversion to T. The name attribute is kept on types only when the code is compiled
 * with UNITY_EDITOR.
 */
using System;
using System.Diagnostics;
using UnityEngine;

namespace BRIBEVEL.Kart.Utils
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    [Conditional("UNITY_EDITOR")]
    public class WrapperInjectNameAttribute : Attribute { }

    public class ScriptableObjectWrapper<T> : ScriptableObject
    {
        [SerializeField]
        private T data;
        public T Data => this.data;

        /// <summary>
        /// Converting a null wrapper throws NullReferenceException, because Data is read from it.
        /// </summary>
        public static implicit operator T(ScriptableObjectWrapper<T> wrapper)
        {
            return wrapper.Data;
        }

        [Conditional("UNITY_ASSERTIONS")]
        protected void OnValidate()
        {
        }
    }
}
