/*
 * Stores a player id in PlayerPrefs behind a static property and raises PlayerIdChanged whenever a
 * new non-empty id is stored. PlayerInfo reads its key lazily, caches the string and saves at once
 * on each change.
 */
using System;
using UnityEngine;

namespace BRIBEVEL
{
    public static class PlayerProfile
    {
        private static PlayerInfo playerId;
        public static string PlayerId
        {
            get => playerId.Info;
            set => playerId.Info = value;
        }

        public static event Action PlayerIdChanged;

        static PlayerProfile()
        {
            playerId = new PlayerInfo("BRIBEVEL.Core.PlayerProfile.PlayerId");
            // Relays the inner event so subscribers need no access to the private PlayerInfo.
            playerId.Changed += () => PlayerIdChanged?.Invoke();
        }

        private class PlayerInfo
        {
            public event Action Changed;

            private string Key;
            private string currentInfo;

            public PlayerInfo(string key)
            {
                Key = key;
            }

            public string Info
            {
                get
                {
                    // An empty cache is read from PlayerPrefs again on each access until a value
                    // is found.
                    if (string.IsNullOrEmpty(currentInfo))
                    {
                        currentInfo = PlayerPrefs.GetString(Key);
                    }

                    return currentInfo;
                }

                set
                {
                    // Null or empty values cannot clear the id, and setting the same value raises
                    // no event.
                    if (string.IsNullOrEmpty(value) || value == currentInfo)
                    {
                        return;
                    }

                    currentInfo = value;
                    PlayerPrefs.SetString(Key, value);
                    PlayerPrefs.Save();

                    Changed?.Invoke();
                }
            }

            public bool InfoAsBool
            {
                get
                {
                    // Compares with bool.TrueString ("True"), the text that the setter's
                    // bool.ToString writes.
                    return Info == bool.TrueString;
                }

                set
                {
                    Info = value.ToString();
                }
            }
        }
    }
}
