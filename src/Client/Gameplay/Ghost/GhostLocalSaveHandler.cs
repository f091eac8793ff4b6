using System.IO;
using UnityEngine;
using System;
#if UNITY_WEBGL
#endif

namespace BRIBEVEL.Kart.Client.Gameplay.Ghost
{
    public class GhostLocalSaveHandler : BaseSaveProvider
    {
        
        public override string CurrentSave { get; protected set; }
        
        const string SavePath = "Kart/Client/Temp/GhostSaves/";
        const string ResourcesPath = "GhostData/";
        public override void Load(string playerId, string trackId, Action<KartGhostSave> onLoadDone)
        {
            var ghostResource = Resources.Load(ResourcesPath + "/Debug Save") as GhostWaypointsDebugAsset;
            string debugJson = ghostResource.DebugCurrentSave.text;
            KartGhostSave save = JsonUtility.FromJson<KartGhostSave>(debugJson);
            onLoadDone?.Invoke(save);
        }

        public override void Save(KartGhostSave ghostSave, string trackId, Action<bool> onSaveDone)
        {
        }

        private async void WriteSave(StreamWriter writer, string content)
        {
            await writer.WriteAsync(content);
            writer.Close();
        }
    }
}
