/*
 * Bundles what GameplayAssetsFactory.CreateKart needs to build a racer: an id, a display name that
 * also names the kart object, a race kart, and an endurance that defaults to 1000.
 */
using System;

namespace BRIBEVEL.Kart.Client.Gameplay
{
    [Serializable]
    public class GameplayPlayerProfile
    {
        public string PlayerId;
        public string Name;
        public GameplayPlayerKart Kart;
        public int Endurance;

        public GameplayPlayerProfile(string playerId, string name, Metagame.Kart kart, int endurance = 1000)
        {
            this.PlayerId = playerId;
            this.Name = name;
            this.Kart = new GameplayPlayerKart(kart);
            this.Endurance = endurance;
        }
    }
}
