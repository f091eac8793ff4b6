using Protos;
using System;
using System.Collections.Generic;
using BRIBEVEL.Kart.Utils;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.Metagame {
    /// <summary>
    /// Coordinates the download of configuration data from the server.
    /// </summary>
    public class ConfigClient {
        private readonly MetagameClientQueue queue;

        public ConfigClient(MetagameClientQueue queue) => this.queue = queue;

        /// <summary>
        /// Downloads all configs from the server and reads the updated values into the associated client immediately.
        /// </summary>
        /// <param name="configCollection">The current configs.</param>
        /// <param name="success">The success configuration callback.</param>
        /// <param name="failure">The fail configuration callback.</param>
        public void GetMetagameConfigs(in ConfigCollection configCollection, Action success, Action<string, string> failure) {
            // The copy is what the lambdas capture; since the callbacks run later, only that copy
            // is filled in, so the caller sees the new values only if ConfigCollection is a
            // reference type.
            var collection = configCollection; // collect copy to avoid modifying 'in' parameter in async call - which is not allowed.

            DownloadHashes(hashes => {
                DownloadConfigs(hashes, cfg => {
                    InjectConfigs(cfg, collection);

                    // execute the success callback
                    success?.Invoke();
                }, failure);
            }, failure);
        }

        /// <summary>
        /// Downloads the hashes of all configuration files.
        /// </summary>
        /// <param name="success">The success callback.</param>
        /// <param name="failure">The failure callback.</param>
        private void DownloadHashes(Action<IDictionary<string, string>> success, Action<string, string> failure) {
            var hashes = new Google.Protobuf.Collections.MapField<string, string>();
            var taskBarrier = new TaskBarrier();

            // The completion runs once the single "hashes" task is done; it reads the field at
            // that moment, so it passes the server map rather than the empty map it started with.
            taskBarrier.AddCompletion(() => success?.Invoke(hashes));
            taskBarrier.AddTask("hashes");

            queue.Request<MetagameHashResponse>(
                "metagame.metagameHandler.metagameHash",
                null,
                res => {
                    hashes = res.Hashes;
                  
                    taskBarrier.TaskDone("hashes");
                },
                (code, message) => {
                    // On failure the success completion is swapped for the failure one before the
                    // task is marked done, so exactly one of the two callbacks fires.
                    taskBarrier.ClearCompletionCallbacks();
                    taskBarrier.AddCompletion(() => failure?.Invoke(code, message));
                    taskBarrier.TaskDone("hashes");
                }
            );
        }

        /// <summary>
        /// Downloads the configurations from the CDN when loading from a new version,
        /// or loads the local versions otherwise.
        /// </summary>
        /// <param name="hashes">The server-side config hashes.</param>
        /// <param name="success">The callback to trigger once all config files are fetched.</param>
        /// <param name="failure">The callback to trigger if any request fails.</param>
        private void DownloadConfigs(IDictionary<string, string> hashes, Action<ConfigLoader<SimpleJson.JsonObject>> success, Action<string, string> failure) {
            // The loader is built from the server's config names, so configs the server no longer
            // lists are not loaded.
            var configLoader = new ConfigLoader<SimpleJson.JsonObject>(hashes.Keys);
            var taskBarrier = new TaskBarrier();

            taskBarrier.AddCompletion(() => success(configLoader));
            // All tasks are registered before any can finish, so a cached config marked done
            // synchronously cannot complete the barrier while later names are still pending.
            foreach (var entry in hashes) {
                taskBarrier.AddTask($"data-{entry.Key}");
            }

            foreach (var entry in hashes) {
                var configName = entry.Key;
                var hash = entry.Value;

                // A config is downloaded only when its local hash differs from the server hash,
                // including when no local copy exists.
                if (configLoader.Hash(configName) == hash) {
                    // A local version is available and matches the server version.
                    configLoader.LoadLocalConfig(configName);
                    taskBarrier.TaskDone($"data-{configName}");
                    continue;
                }

                // Download the updated configuration file.
                var clientConfigUrl = "https://config-host.example/";
                // The hash is passed with the request, so each download is keyed by the server
                // hash for that config.
                Modules.SecureNetworking.Get(clientConfigUrl, hash, null, null, (res) => {
                    if (res.IsSuccess) {
                        configLoader.LoadConfig(configName, hash, res.DataAsText.ToJson<SimpleJson.JsonObject>());
                        taskBarrier.TaskDone($"data-{configName}");
                    }
                    else {
                        // Data download failed
                        taskBarrier.ClearCompletionCallbacks();
                        taskBarrier.AddCompletion(() => failure?.Invoke(res.StatusCode.ToString(), res.DataAsText));
                        taskBarrier.TaskDone($"data-{configName}");
                    }
                }, null);
            }

            // The taskbarrier is already counting down, allowing immediate local-only configs to complete without error.
            // Remote configs are executed asynchronously.
        }

        /// <summary>
        /// Injects the configs for all relevant managers.
        /// </summary>
        /// <param name="configLoader">The config provider.</param>
        /// <param name="configCollection">The injectable config instances.</param>
        private void InjectConfigs(ConfigLoader<SimpleJson.JsonObject> configLoader, in ConfigCollection configCollection) {
            // Several configs are built from the same "item" data; the name passed to Config
            // decides which server file each one reads.
            configCollection.ItemConfig = new MetagameItemConfig(configLoader.Config("item"));
            configCollection.UpgradeConfig = new UpgradeConfig(configLoader.Config("upgrade"));
            configCollection.KartConfig = new KartConfig(configLoader.Config("item"));
            configCollection.GachaConfig = new GachaConfig(configLoader.Config("item"));
            configCollection.IapConfig = new IapConfig(configLoader.Config("product"));
            configCollection.GameModesConfig = new GameModesConfig(configLoader.Config("cup"));
            configCollection.PlayerConfig = new PlayerConfig(configLoader.Config("player"));
            configCollection.TaskConfig = new TaskConfig(configLoader.Config("task"));
        }
    }
}
