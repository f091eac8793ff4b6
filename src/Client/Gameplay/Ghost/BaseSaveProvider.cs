/*
 * Abstract contract for ghost save storage: it loads a KartGhostSave by player and track, saves
 * one for a track, and reports results through callbacks.
 */
using UnityEngine;

namespace BRIBEVEL.Kart.Client.Gameplay.Ghost
{
    public abstract class BaseSaveProvider
    {
        public abstract string CurrentSave  { get; protected set; }
        
        public abstract void Load(string playerId, string trackId, System.Action<KartGhostSave> onLoadDone);
        
        public abstract void Save(KartGhostSave ghostSave, string trackId, System.Action<bool>    onSaveDone);
    }
}
