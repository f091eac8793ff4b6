/*
 * Runs a callback after a delay in milliseconds, 1000 by default, without blocking the caller; a
 * null callback is skipped.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace BRIBEVEL.Kart.Utils
{
    public static class AsyncUtils
    {
        public static async void  DelayAction(Action callback, int delay = 1000)
        {
            await Task.Delay(delay);

            callback?.Invoke();
        }

    }
}
