/*
 * Gathers the race's scene objects by searching the loaded scene once with FindObjectOfType,
 * leaving a field null when no such object exists.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace BRIBEVEL.Kart.Client.Gameplay
{
    public class RaceContext
    {
        public Track Track;
        public WaypointsContainer Waypoints;
        public RaceController RaceController;
        public FinishLine FinishLine;
        public CameraManager CameraManager;
        public MiniMapTextures MiniMapTextures;

        /// <summary>
        /// Private, so instances come only from Create.
        /// </summary>
        private RaceContext()
        {
        }

        /// <summary>
        /// TRaceController chooses which RaceController subtype is searched for, and the match is
        /// stored in RaceController.
        /// </summary>
        public static RaceContext Create<TRaceController>() where TRaceController : RaceController
        {
            return new RaceContext
            {
                Track = Object.FindObjectOfType<Track>(),
                Waypoints = Object.FindObjectOfType<WaypointsContainer>(),
                RaceController = Object.FindObjectOfType<TRaceController>(),
                FinishLine = Object.FindObjectOfType<FinishLine>(),
                CameraManager = Object.FindObjectOfType<CameraManager>(),
                MiniMapTextures = Object.FindObjectOfType<MiniMapTextures>(),
            };
        }
    }
}
