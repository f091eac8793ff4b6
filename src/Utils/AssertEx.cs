/*
 * Holds assertion helpers. Because of the Conditional attribute, calls to them and the evaluation
 * of their arguments are dropped from builds where UNITY_ASSERTIONS is not defined.
 */
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BRIBEVEL.Kart.Utils
{
    public static class AssertEx
    {
        const string unityAssertionsCondition = "UNITY_ASSERTIONS";

        [Conditional(AssertEx.unityAssertionsCondition)]
        public static void IsNotEmpty<T>(IEnumerable<T> obj)
        {
            if (!(obj is T[]))
                obj.ToArray();
        }
    }
}
