/*
 * Wraps Unity PlayerPrefs so that every key read, written, checked or deleted gets the "prod_"
 * prefix from BuildEnvKey; DeleteAll and Save pass straight through.
 */
using UnityEngine;

namespace BRIBEVEL.Kart.Utils
{
    public static class EnvPlayerPrefs
    {
        public static void SetInt(string key, int value)
        {
            PlayerPrefs.SetInt(BuildEnvKey(key), value);
        }

        public static int GetInt(string key, int defaultValue)
        {
            return PlayerPrefs.GetInt(BuildEnvKey(key), defaultValue);
        }

        public static int GetInt(string key)
        {
            // With no default given, PlayerPrefs returns 0 for a missing key.
            return PlayerPrefs.GetInt(BuildEnvKey(key));
        }

        public static void SetFloat(string key, float value)
        {
            PlayerPrefs.SetFloat(BuildEnvKey(key), value);
        }

        public static float GetFloat(string key, float defaultValue)
        {
            return PlayerPrefs.GetFloat(BuildEnvKey(key), defaultValue);
        }

        public static float GetFloat(string key)
        {
            return PlayerPrefs.GetFloat(BuildEnvKey(key));
        }

        public static void SetString(string key, string value)
        {
            PlayerPrefs.SetString(BuildEnvKey(key), value);
        }

        public static string GetString(string key, string defaultValue)
        {
            return PlayerPrefs.GetString(BuildEnvKey(key), defaultValue);
        }

        public static string GetString(string key)
        {
            return PlayerPrefs.GetString(BuildEnvKey(key));
        }

        public static bool HasKey(string key)
        {
            // Checks the prefixed key, so a value stored under the bare name directly through
            // PlayerPrefs is not found.
            return PlayerPrefs.HasKey(BuildEnvKey(key));
        }

        public static void DeleteKey(string key)
        {
            PlayerPrefs.DeleteKey(BuildEnvKey(key));
        }

        public static void DeleteAll()
        {
            // This call is not prefixed, so it clears every PlayerPrefs key, including keys
            // written outside this class.
            PlayerPrefs.DeleteAll();
        }

        public static void Save()
        {
            PlayerPrefs.Save();
        }

        /// <summary>
        /// SetInt("coins", 5) stores the value under "prod_coins", and only calls through this
        /// class find it under "coins".
        /// </summary>
        private static string BuildEnvKey(string key)
        {
            return "prod_" + key;
        }
    }

}
