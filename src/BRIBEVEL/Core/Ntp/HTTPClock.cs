/*
 * Fetches a time value from a remote HTTP endpoint, driven as a Unity coroutine. On success it
 * parses the body as an integer epoch and keeps it as ServerTime, then sets Ready and raises
 * OnReady. A failed request or an unparsable body leaves Ready false.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using System;

namespace BRIBEVEL.Core.Ntp
{
    public class HTTPClock
    {
        public bool Ready { get; private set; }
        public DateTime ServerTime { get; private set; }
        public event Action OnReady;

        public IEnumerator Sync()
        {
            // Cleared first so callers polling Ready during a resync do not read the previous
            // result.
            Ready = false;

            string serverUrl = "https://clock.game-services.example/";
            UnityWebRequest www = UnityWebRequest.Get(serverUrl);
            yield return www.SendWebRequest();

            if (!www.isHttpError && !www.isNetworkError)
            {
                long epoch = 0;
                // A body that is not a plain integer is dropped without a log, unlike a transport
                // error.
                if (long.TryParse(www.downloadHandler.text, out epoch))
                {
                    // ServerTime is a snapshot taken when the response arrives and does not
                    // advance afterwards.
                    ServerTime = DateTimeExtensions.FromEpoch(epoch);
                    Ready = true;
                    OnReady?.Invoke();
                }
            }
            else
            {
                Debug.LogWarning("Core: error while getting remote clock: " + www.error);
            }
        }
    }
}
