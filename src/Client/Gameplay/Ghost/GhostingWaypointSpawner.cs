using UnityEngine;

using System;
using System.Collections.Generic;
using System.Linq;
using Color = UnityEngine.Color;

namespace BRIBEVEL.Kart.Client.Gameplay.Ghost
{
    public class GhostingWaypointSpawner : MonoBehaviour
    {
        [SerializeField, Tooltip("The frequency in seconds")]
        private float frequency;

        private bool wasDrifting = false;
        private float driftingValue;
        private bool isRecording;
        private DateTime nextSpawn;
        private List<GhostingWaypoint> waypointsList;
        private RaceController raceController;
        private KartPhysics kartPhysics;
        private GhostingSaveProvider saveProvider;

        private bool IsInitialized { get { return waypointsList != null; } }
        
        /// <summary>
        /// While drifting, the steer is stored as one minus its size, so a SteerFactor of 0.8 or
        /// -0.8 is saved as 0.2.
        /// </summary>
        private GhostingWaypoint SpawnWaypoint()
        {
            // Get the steer factor. If we are drifting this factor will play an important role in the way the ghost will
            // turn the wheels to simulate a drift
            var steerFactor = kartPhysics.Drifting ? 
                (1 - Mathf.Abs(kartPhysics.SteerFactor)) : 
                 kartPhysics.SteerFactor;

            // Create the waypoint
            return new GhostingWaypoint(transform.position, kartPhysics.DriftDir, steerFactor, kartPhysics.GroundNormal);
        }

        private void Update()
        {
            // If we are still recording and this waypoint collection list is not null
            if (!isRecording || waypointsList == null)
                return;

            // Spawn at the start of the scene because it is important to known the initial transform and start recording at that point
            if (nextSpawn < AppDateTime.UtcNow)
            {
                // Schedule next waypoint spawn
                nextSpawn = AppDateTime.UtcNow.AddSeconds(frequency);
                waypointsList.Add(SpawnWaypoint());
            }

            // If we have stopped drifting then also spawn a waypoint.
            if (wasDrifting != kartPhysics.Drifting)
            {
                wasDrifting = kartPhysics.Drifting;
                waypointsList.Add(SpawnWaypoint());
            }
        }

        public void StartRecording()
        {
            // Starting again replaces the list, so an earlier recording is dropped.
            Initialize();
            isRecording = true;
        }

        public void StopRecording()
        {
            isRecording = false;
        }

        void Initialize()
        {
            waypointsList = new List<GhostingWaypoint>();
        }

        public void Discard()
        {
            StopRecording();
            if(IsInitialized)
            {
                waypointsList.Clear();
                waypointsList = null;
            }
        }

        public void UpdateDrifting(float currentDrift)
        {
            this.driftingValue = currentDrift;
        }

        public void SetSpawnFrequency(float frequencySpawn)
        {
            this.frequency = frequencySpawn;
        }

        public void Setup(RaceController controller)
        {
            raceController = controller;
            kartPhysics = GetComponent<KartPhysics>();
            saveProvider = new GhostingSaveProvider();
            InitListeners();
        }


        private void OnKartFall()
        {
            // A fall discards this kart's recording, so Save later sees a null list.
            this.Discard();
        }

        private void InitListeners()
        {
            // Every spawner subscribes, so each one starts and stops all spawners on the karts.
            raceController.RaceStarted += StartSpawners; // On race starts, start recording and spawning waypoints for the kart
            raceController.RaceFinished += OnRaceFinished; // On race finish, only do action for current player 
            kartPhysics.KartFell += OnKartFall; // Whenever the kart falls, then discard the recording for the ghost
        }

        private void UnregisterListeners()
        {
            raceController.RaceStarted -= StartSpawners;
            raceController.RaceFinished -= OnRaceFinished;
            kartPhysics.KartFell -= OnKartFall;
        }

        private void OnRaceFinished(bool playerWon)
        {
            StopSpawners();
            UnregisterListeners();

            // On race finish, only do action for current player 
            Save(null);
        }

        private void StartSpawners()
        {
            foreach (var kart in raceController.Karts)
            {
                var spawner = kart.GetComponent<GhostingWaypointSpawner>();
                if (spawner != null)
                {
                    spawner.StartRecording();
                }
            }
        }

        private void StopSpawners()
        {
            foreach (var kart in raceController.Karts)
            {
                var spawner = kart.GetComponent<GhostingWaypointSpawner>();
                if (spawner != null)
                {
                    spawner.StopRecording();
                }
            }
        }

        public void Save(Action onSaveDone = null)
        {
            try
            {
                var trackId = raceController.TrackId;
                var playerId = PlayerProfile.PlayerId;
                // A null list throws here and the exception is swallowed below, so nothing is
                // saved and onSaveDone is not called.
                var waypoints = waypointsList.ToArray();
                var save = new KartGhostSave(waypoints, trackId, playerId);

                var trackName = raceController.TrackId;

                // The track id is used both in the save and as its key.
                saveProvider.Provider.Save(save, trackName, (success) =>
                {
                    onSaveDone?.Invoke();
                });
            }
            catch (Exception)
            {
                // nothing
            }
        }

        public string WaypointsJson { get { return saveProvider.Provider.CurrentSave; } }

        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        private void CheckDebug()
        {
            if (Input.GetKeyDown(KeyCode.F3))
            {
                this.Save(null);
            }
        }
    }
}
