using System;
using System.Collections.Generic;
using Protos;

namespace BRIBEVEL.Kart.Client.Metagame
{
    /// <summary>
    /// Race requests of a race in a cup or a quick race: RaceClientCup asks the server,
    /// RaceClientLocal answers at once for a track started outside the menus.
    /// </summary>
    public interface IRaceClient
    {
        void StartQuickRace(int kartCC, Action<BotRacer[]> success, Action failure);

        void FinishQuickRace(IReadOnlyCollection<RaceResult> results, float playerHandicap, Action<RewardMap> success, Action failure);

        /// <summary>
        /// The success argument tells whether the race's ghost is to be uploaded.
        /// </summary>
        void StartRace(Action<bool> success, Action failure);

        void FinishRace(IReadOnlyCollection<RaceResult> results, float playerHandicap, Action<RewardMap> success, Action failure);

        /// <summary>
        /// The success arguments are the ghost id and the signed URL to upload the ghost to.
        /// </summary>
        void UploadGhostData(string trackName, int laps, int kartCC, int millis, Action<string, string> success, Action failure);

        void GhostUploaded(string ghostId, Action success, Action failure);
    }
}
