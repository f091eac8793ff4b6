/*
 * Holds the player's name, currencies, level, experience, energy and linked account ids, and
 * notifies observers when they change. UpdateCache replaces the values from server data, while the
 * Add, Spend and Save methods apply local changes and record the last change in the matching Diff
 * property. Experience rolls over into levels using PlayerConfig, and a level change resets max
 * energy and refills it. Handicap and start turbo use are kept in player prefs.
 */
using System;
using Protos;
using BRIBEVEL.Kart.Utils;

namespace BRIBEVEL.Kart.Client.Metagame
{
    public class PlayerCache : MetagameCache
    {
        private readonly Player player;
        private readonly PlayerConfig playerConfig;
        public Player Player => player;

        public string Id => player.PublicId;

        public string GameCenterId { get; private set; }
        public string FacebookId { get; private set; }
        public string GooglePlayId { get; private set; }

        public int Soft { get; private set; }
        public int Hard { get; private set; }
        public string Name { get; private set; }
        public int Level { get; private set; }
        public int Xp { get; private set; }

        /// <summary>
        /// Each holds the signed change from the latest local save of its value; for example,
        /// SoftDiff is -30 after SpendSoft(30). UpdateCache does not set them.
        /// </summary>
        public int SoftDiff { get; set; }
        public int HardDiff { get; set; }
        public int LevelDiff { get; set; }
        public int XpDiff { get; set; }

        private EnergyWrapper EnergyWrapper { get; set; }
        /// <summary>
        /// Before any energy data arrives the wrapper is null. Energy and MaxEnergy then read 0,
        /// IsEnergyAtMax reads true, and the full recharge time reads as now.
        /// </summary>
        public int Energy => EnergyWrapper?.Amount ?? 0;
        public int MaxEnergy => EnergyWrapper?.MaxAmount ?? 0;
        public bool IsEnergyAtMax => Energy == MaxEnergy;

        public DateTime EnergyFullRechargeTime =>
            EnergyWrapper?.FullRechargeEnergyTime ?? AppDateTime.UtcNow;

        public float Handicap { get; private set; }
        public int StartTurboUsed { get; private set; }

        private const string kHandicapKey = "playerKartHandicap";
        private const string kStartTurboUsedKey = "playerKartStartTurboUsed";

        public PlayerCache(Player player, PlayerConfig playerConfig)
        {
            this.player = player;
            this.playerConfig = playerConfig;
            // On first run the defaults apply: handicap 1 and start turbo not used.
            Handicap = EnvPlayerPrefs.GetFloat(kHandicapKey, 1);
            StartTurboUsed = EnvPlayerPrefs.GetInt(kStartTurboUsedKey, 0);
        }

        public void UpdateCache(Protos.Player playerData)
        {
            // The lock silences the notification inside UpdateEnergy, so observers get one update
            // at unlock. Level is set before UpdateEnergy so that max energy and refresh duration
            // use the new level.
            LockCacheUpdated();
              Name = playerData.Name;
              Soft = playerData.SoftCurrency;
              Hard = playerData.HardCurrency;
              Level = playerData.Level;
              Xp = playerData.Xp;
              UpdateEnergy(playerData.Energy);
              UpdateAccounts(playerData.Accounts);
            UnlockCacheUpdated(true);
        }

        public void SetName(string name)
        {
            Name = name;
            NotifyObservers();
        }

        /// <summary>
        /// A null message leaves current energy unchanged. The start date is converted to UTC,
        /// formatted, then parsed back through TimeFormatter before use.
        /// </summary>
        public void UpdateEnergy(Protos.Energy energyData)
        {
            if (energyData == null) return;
            var startDateString = energyData.StartDate.ToDateTime().ToUniversalTime()
                .ToString("yyyy-MM-dd'T'HH:mm:ssZ");
            EnergyWrapper = new EnergyWrapper
                            (
                               energyData.Energy_,
                               playerConfig.GetMaxEnergy(Level),
                               TimeFormatter.ParseStringDate(startDateString),
                               playerConfig.GetEnergyRefreshDurationInSeconds(Level)
                            );
            NotifyObservers();
        }

        /// <summary>
        /// Only providers present in the message overwrite their id; missing ones keep their
        /// earlier value.
        /// </summary>
        private void UpdateAccounts(Protos.Accounts accountData)
        {
            if (accountData.Accounts_.ContainsKey("facebook")) FacebookId = accountData.Accounts_["facebook"];
            if (accountData.Accounts_.ContainsKey("gamecenter")) GameCenterId = accountData.Accounts_["gamecenter"];
            if (accountData.Accounts_.ContainsKey("googleplay")) GooglePlayId = accountData.Accounts_["googleplay"];
        }

        /// <summary>
        /// Needs energy to be loaded first. It does not notify; the inventory's refill prediction
        /// notifies right after calling it.
        /// </summary>
        public void RefillEnergy()
        {
            EnergyWrapper.Refill();
        }

        public void AddSoft(int amount)
        {
            SaveSoft(Soft + amount);
        }

        public void SpendSoft(int amount)
        {
            SaveSoft(Soft - amount);
        }

        public void AddHard(int amount)
        {
            SaveHard(Hard + amount);
        }

        public void SpendHard(int amount)
        {
            SaveHard(Hard - amount);
        }

        private void AddXp(int amount)
        {
            SaveXp(Xp + amount);
        }

        /// <summary>
        /// Any other key is ignored. This is the only way to add experience, since AddXp is
        /// private.
        /// </summary>
        public void AddCurrency(string currencyKey, int amount)
        {
            switch (currencyKey)
            {
                case "soft":
                    AddSoft(amount);
                    return;
                case "hard":
                    AddHard(amount);
                    return;
                case "xp":
                    AddXp(amount);
                    return;
            }
        }

        private void SaveSoft(int newGold)
        {
            SoftDiff = newGold - Soft;
            Soft = newGold;
            NotifyObservers();
        }

        private void SaveHard(int newHard)
        {
            HardDiff = newHard - Hard;
            Hard = newHard;
            NotifyObservers();
        }

        /// <summary>
        /// Example: level 3 with 80 xp plus 50 gives 130. If level 3 needs 100, xp becomes 30 and
        /// the level 4, and the loop repeats while the remainder fills the next level. SaveLevel
        /// runs even without a level-up and then sets LevelDiff to 0.
        /// </summary>
        private void SaveXp(int newXp)
        {
            XpDiff = newXp - Xp;
            Xp = newXp;

            var curLevel = Level;
            while (Xp >= playerConfig.GetMaxXpForLevel(curLevel))
            {
                Xp -= playerConfig.GetMaxXpForLevel(curLevel);
                curLevel++;
            }

            SaveLevel(curLevel);
        }

        /// <summary>
        /// Max energy follows the new level every time, but a refill happens only when the level
        /// actually changed. With no energy loaded, only the level is saved.
        /// </summary>
        private void SaveLevel(int newLevel)
        {
            LevelDiff = newLevel - Level;
            Level = newLevel;
            if (EnergyWrapper != null)
            {
                EnergyWrapper.MaxAmount = playerConfig.GetMaxEnergy(Level);
                if (LevelDiff != 0)
                    EnergyWrapper.Refill();
            }

            NotifyObservers();
        }

        /// <summary>
        /// Requires energy to be loaded first.
        /// </summary>
        public void SpendEnergy(int amount)
        {
            EnergyWrapper.Use(amount);
            NotifyObservers();
        }

        public void SetHandicap(float handicap)
        {
            Handicap = handicap;
            EnvPlayerPrefs.SetFloat(kHandicapKey, Handicap);
            EnvPlayerPrefs.Save();
            NotifyObservers();
        }

        /// <summary>
        /// Stored as 1 or 0 because the prefs value is an int.
        /// </summary>
        public void SetStartTurboUsed(bool used)
        {
            StartTurboUsed = used ? 1 : 0;
            EnvPlayerPrefs.SetInt(kStartTurboUsedKey, StartTurboUsed);
            EnvPlayerPrefs.Save();
            NotifyObservers();
        }

        /// <summary>
        /// Unknown providers are ignored, and no observers are notified.
        /// </summary>
        public void SetSyncProviderId(SyncProviderType provider, string id)
        {
            switch (provider)
            {
                case SyncProviderType.GameCenter:
                    GameCenterId = id;
                    break;
                case SyncProviderType.Facebook:
                    FacebookId = id;
                    break;
                case SyncProviderType.GooglePlay:
                    GooglePlayId = id;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Known providers return null if never set; any other provider returns an empty string.
        /// </summary>
        public string GetSyncProviderId(SyncProviderType provider)
        {
            switch (provider)
            {
                case SyncProviderType.GameCenter:
                    return GameCenterId;
                case SyncProviderType.Facebook:
                    return FacebookId;
                case SyncProviderType.GooglePlay:
                    return GooglePlayId;
                default:
                    return String.Empty;
            }
        }
    }
}
