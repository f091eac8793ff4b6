/*
 * Next returns the following value in Enum.GetValues order and wraps from the last value to the
 * first, so C gives A for {A, B, C}.
 */
using System;

namespace BRIBEVEL.Kart.Utils
{
    public static class EnumExtensions
    {
        public static T Next<T>(this T src) where T : Enum
        {
            T[] Arr = (T[]) Enum.GetValues(src.GetType());
            int j = Array.IndexOf<T>(Arr, src) + 1;
            return (Arr.Length==j) ? Arr[0] : Arr[j];            
        }
    }
}
