/*
 * Caches named configs of one JSON type on disk under Unity's temporary cache path, with one
 * "-hash" file and one "-data" file per name. The constructor reads each stored hash, or an empty
 * string when none exists, and Hash exposes it. LoadConfig keeps new data in memory and writes
 * both files, while LoadLocalConfig re-parses the saved data file. Config only returns what one of
 * those two load methods has stored for that name.
 */
using System.Collections.Generic;
using System.IO;
using BRIBEVEL.Kart.Utils;

namespace BRIBEVEL.Kart.Client.Metagame
{
    public class ConfigLoader<TJson> where TJson : class
    {
        private readonly IDictionary<string, string> hashes;
        private readonly IDictionary<string, TJson> configs;

        public ConfigLoader(IEnumerable<string> configNames)
        {
            this.hashes = new Dictionary<string, string>();
            this.configs = new Dictionary<string, TJson>();

            foreach(var insecureConfigName in configNames)
            {
                // Stays empty when no hash file has been written for this name yet.
                string configHash = string.Empty;
                string insecureConfigHashPath = this.HashFilePath(insecureConfigName);
                if(File.Exists(insecureConfigHashPath))
                {
                    configHash = File.ReadAllText(insecureConfigHashPath);
                }
                this.hashes[insecureConfigName] = configHash;
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException for a name not passed to the constructor; LoadConfig does
        /// not touch this dictionary, so it keeps the hash read at construction.
        /// </summary>
        public string Hash(string configName)
        {
            return this.hashes[configName];
        }

        /// <summary>
        /// Throws KeyNotFoundException until LoadConfig or LoadLocalConfig has stored this name.
        /// </summary>
        public TJson Config(string configName)
        {
            return this.configs[configName];
        }

        public void LoadConfig(string configName, string configHash, TJson configData)
        {
            this.configs[configName] = configData;
            // The data file holds the ToString text of the config, which LoadLocalConfig later
            // reads back through ToJson.
            File.WriteAllText(DataFilePath(configName), configData.ToString());
            File.WriteAllText(HashFilePath(configName), configHash);
        }

        public void LoadLocalConfig(string configName)
        {
            // File.ReadAllText throws if no data file has been written for this name.
            string localConfigJson = File.ReadAllText(DataFilePath(configName));
            this.configs[configName] = localConfigJson.ToJson<TJson>();
        }

        private string HashFilePath(string configName)
        {
            return Path.Combine(UnityEngine.Application.temporaryCachePath, this.HashFilename(configName));
        }

        private string DataFilePath(string configName)
        {
            return Path.Combine(UnityEngine.Application.temporaryCachePath, this.DataFilename(configName));
        }

        private string HashFilename(string configName)
        {
            return configName + "-hash";
        }

        private string DataFilename(string configName)
        {
            return configName + "-data";
        }
    }
}
