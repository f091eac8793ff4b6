using Pitaya;
using System;
using System.Threading;
using BRIBEVEL.Kart.Utils;
using BRIBEVEL.Kart.Client.UI.Framework;
using UnityEngine;



#if UNITY_WEBGL
#endif

namespace BRIBEVEL.Kart.Client.Gameplay.Ghost
{
    public class GhostSaveHandler : BaseSaveProvider
    {
        
        public override string CurrentSave { get; protected set; }
        
        const string SavePath = "Kart/Client/Temp/GhostSaves/";
        const string ResourcesPath = "GhostData/";

        private Thread convertThread;
        private KartGhostSave saveToConvert;
        private bool isRunning = false;
        
        public GhostSaveHandler()
        {
            convertThread = new Thread(ThreadProcess);
        }
        
        private void ThreadProcess()
        {
            CurrentSave = JsonUtility.ToJson(saveToConvert);
        }        
        
        
        public override void Load(string playerId, string trackId, Action<KartGhostSave> onLoadDone)
        {
        }

        public override void Save(KartGhostSave ghostSave, string trackId, Action<bool> onSaveDone)
        {
            saveToConvert = ghostSave;
            CurrentSave = JsonUtility.ToJson(saveToConvert);
            onSaveDone?.Invoke(true);
        }
    }
}
