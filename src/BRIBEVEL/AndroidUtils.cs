/*
 * Copies a string-keyed dictionary into a new java.util.HashMap through raw JNI calls, converting
 * every value to a Java string with ToString. A null dictionary gives an empty map, and the caller
 * receives the map object to dispose.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace BRIBEVEL
{
    public static class AndroidUtils
    {
        public static AndroidJavaObject HashMapFromDictionary(IDictionary<string,object> parameters)
        {
            AndroidJavaObject android_map = null;
            android_map = new AndroidJavaObject("java.util.HashMap");
            if (parameters != null)
            {
                // The put method ID is looked up once and reused for each entry, and the one args
                // array is refilled for each entry.
                IntPtr method_Put = AndroidJNIHelper.GetMethodID (android_map.GetRawClass(), "put", "(Ljava/lang/Object;Ljava/lang/Object;)Ljava/lang/Object;");
                object[] args = new object[2];
                foreach (KeyValuePair<string, object> kvp in parameters)
                {
                    // An entry is dropped if its key is empty, its value is null, or its value's
                    // ToString is empty, so {"a": 1, "b": ""} becomes just a="1".
                    if (kvp.Key != null && !String.IsNullOrEmpty(kvp.Key) && kvp.Value != null && !String.IsNullOrEmpty(kvp.Value.ToString()))
                    {
                        using (AndroidJavaObject K = new AndroidJavaObject ("java.lang.String", kvp.Key)) {
                            using (AndroidJavaObject V = new AndroidJavaObject ("java.lang.String", kvp.Value.ToString())) {
                                args [0] = K;
                                args [1] = V;
                                AndroidJNI.CallObjectMethod (android_map.GetRawObject (), method_Put, AndroidJNIHelper.CreateJNIArgArray (args));
                            }
                        }
                    }
                }
            }
            return android_map;
        }
    }
}
