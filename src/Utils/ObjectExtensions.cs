using System;

namespace BRIBEVEL.Kart.Utils
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// Passes the value to a function and returns its result, so a value can be reshaped inside
        /// an expression.
        /// </summary>
        public static R Also<T, R>(this T self, Func<T, R> f)
        {
            return f(self);
        }
    }
}
