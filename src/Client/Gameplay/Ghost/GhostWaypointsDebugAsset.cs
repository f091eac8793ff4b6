/*
 * Editor-created asset holding a track id, waypoint text files and a debug save whose text
 * GhostLocalSaveHandler parses as KartGhostSave JSON.
 */
using UnityEngine;

namespace BRIBEVEL.Kart.Client.Gameplay.Ghost
{
    [CreateAssetMenu(menuName = "Kart/Ghost Debug Ghost Waypoints")]

    public class GhostWaypointsDebugAsset : ScriptableObject
    {
        [SerializeField] private string     trackId;
        [SerializeField] private TextAsset[] wayPointFiles; 
        [SerializeField] private TextAsset debugCurrentSave; 
        
        public string     TrackId         => trackId;
        public TextAsset[] WayPointFiles   => wayPointFiles; 
        public TextAsset DebugCurrentSave   => debugCurrentSave; 

    }
}
