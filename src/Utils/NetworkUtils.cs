using System;

namespace BRIBEVEL.Kart.Utils
{
    public class NetworkUtils
    {
        /// <summary>
        /// Jittered exponential backoff:
        /// https://en.wikipedia.org/wiki/Exponential_backoff#Exponential_backoff_algorithm
        /// </summary>
        public static int CalculateRetryBackoff(int retry, int cap)
        {
            // Half of min(2^(retry+1), cap); for example, retry=3 and cap=100 gives min(16,100)/2
            // = 8, so the result falls between 8 and 15.
            var halfBackoff = Math.Min((int)Math.Pow(2, retry + 1), cap) / 2;
            // halfBackoff must be at least 1, or the modulo throws; a cap below 2 produces halfBackoff 0.
            return halfBackoff + new Random().Next() % halfBackoff;
        }
    }
}
