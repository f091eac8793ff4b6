/*
 * Turns bot racer entries into race profiles. Each bot's CC is mapped to a kart quality by the
 * upgrade config, and a random kart from KartFactory is cloned with that quality. The result keeps
 * the input order with one profile per bot, and an empty list gives an empty result.
 */
using System.Collections.Generic;
using BRIBEVEL.Kart.Client.Metagame;

namespace BRIBEVEL.Kart.Client.Gameplay
{
    public class GameplayPlayerProfileFactory
    {
        private readonly AssetsConfig assetsConfig;
        private readonly UpgradeConfig upgradeConfig;
        private readonly KartFactory kartFactory;

        public GameplayPlayerProfileFactory(AssetsConfig assetsConfig, UpgradeConfig upgradeConfig, KartFactory kartFactory)
        {
            this.assetsConfig = assetsConfig;
            this.upgradeConfig = upgradeConfig;
            this.kartFactory = kartFactory;
        }

        private GameplayPlayerProfile CreateBotProfile(string id, string name, KartQuality quality, int endurance)
        {
            // Only the kart model is random; quality, id, name and endurance all come from the bot
            // entry.
            var randomKart = kartFactory.CreateRandomKart();
            var kart = randomKart.CloneKartWithQuality(quality);
            return new GameplayPlayerProfile(id, name, kart, endurance);
        }

        public List<GameplayPlayerProfile> CreateBotProfiles(List<Protos.BotRacer> listRacers)
        {
            List<GameplayPlayerProfile> result = new List<GameplayPlayerProfile>();
            foreach (var bot in listRacers)
            {
                var quality = this.upgradeConfig.EvaluateKartQualityByCC(bot.Cc);
                result.Add(CreateBotProfile(bot.Id, bot.Name, quality, bot.Endurance));
            }

            return result;
        }
    }
}
