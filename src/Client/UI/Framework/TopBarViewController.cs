/*
 * Keeps the top bar in step with the player cache and defines the pending currency, level and XP
 * changes the bar animates. On present the controller wires view events and subscribes to cache
 * updates. Each update shows the old value, records at most one pending diff per type, and plays
 * the diffs only while the view is active, zeroing the cache's diff counters once they have
 * played. Buttons route through SceneWireframe: back calls PresentLast, currency icons open the
 * store, and other buttons open popups over the current controller.
 */
using System;
using System.Collections.Generic;
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Client.UI.Common;
using BRIBEVEL.Kart.Client.UI.GenericPopup;
using BRIBEVEL.Kart.Client.UI.MainMenu;
using BRIBEVEL.Kart.Client.UI.Store;
using UnityEngine;
using BRIBEVEL.Kart.Utils;

namespace BRIBEVEL.Kart.Client.UI.Framework
{
    /// <summary>
    /// One pending animation: DiffAmount is the change and TotalValue is the value after it. For
    /// example, soft currency of 120 with a diff of 20 first shows 100 and carries 20 and 120.
    /// </summary>
    public class TopBarDiff
    {
        public readonly int DiffAmount;
        public readonly int TotalValue;
        public readonly TopBarDiffType DiffType;

        public TopBarDiff(int diff, int value, TopBarDiffType diffType)
        {
            DiffAmount = diff;
            TotalValue = value;
            DiffType = diffType;
        }
    }
    
    public class TopBarViewController : ViewController<TopBarView>, IDataProvider
    {
        private readonly PlayerCache playerCache;
        private readonly PlayerConfig playerConfig;
        private readonly ViewControllerFactory vcFactory;
        private readonly SceneWireframe wireframe;
        private List<TopBarDiff> scheduledDiffs;

        public TopBarViewController(GameObject viewPrefab, PlayerCache playerCache, PlayerConfig playerConfig, ViewControllerFactory vcFactory, SceneWireframe wireframe) : base(viewPrefab)
        {
            this.playerCache = playerCache;
            this.playerConfig = playerConfig;
            this.vcFactory = vcFactory;
            this.wireframe = wireframe;
        }

        /// <summary>
        /// Raised once for each diff, right after View.AnimateDiff starts it.
        /// </summary>
        public event Action<TopBarDiff> OnCurrencyDiffAnimationStarted;
        
        public Vector3 SoftCurrencyPosition => View.SoftCurrencyIconPosition;
        public Vector3 HardCurrencyPosition => View.HardCurrencyIconPosition;
        public Vector3 LevelBarPosition => View.LevelBarPosition;
        
        /// <summary>
        /// The back button is shown only when the history holds more than one state, since
        /// PresentLast pops two.
        /// </summary>
        private void Setup()
        {
            View.Setup(this, wireframe.Context.StatesCount > 1, OnBackPress, OnSettingsPress, LeveledUp);
            View.SetSoft(playerCache.Soft);
            View.SetHard(playerCache.Hard);
            View.PressedEnergyBar += OnEnergyBarClicked;
            View.PressedChangeName += OnChangeName;
            View.PressedCurrencyView += OnCurrencyViewClicked;
        }
        
        /// <summary>
        /// Besides subscribing, it runs one refresh after a short delay, so diffs recorded before
        /// the bar was presented are shown too.
        /// </summary>
        public override void OnPresent()
        {
            Setup();
            playerCache.CacheUpdated += OnPlayerCacheUpdated;
            AsyncUtils.DelayAction(OnPlayerCacheUpdated, 32);
        }

        /// <summary>
        /// Removes the cache and view event handlers that OnPresent and Setup added, so a
        /// controller that is presented again does not get each event twice.
        /// </summary>
        public override void OnDismiss()
        {
            playerCache.CacheUpdated -= OnPlayerCacheUpdated;
            View.PressedChangeName -= OnChangeName;
            View.PressedEnergyBar -= OnEnergyBarClicked;
            View.PressedCurrencyView -= OnCurrencyViewClicked;
        }
        
        public void UpdateBackButton()
        {
            View.SetBackButtonVisible(wireframe.Context.StatesCount > 1);
        }
        
        private void OnEnergyBarClicked()
        {
            vcFactory.OpenEnergyPopup(wireframe);
        }
        
        /// <summary>
        /// Any currency type other than "hard" opens the gold tab.
        /// </summary>
        private void OnCurrencyViewClicked(string currencyType)
        {
            var storeTab = currencyType == "hard"
                ? StoreViewController.StoreTab.Iap
                : StoreViewController.StoreTab.Gold;
            
            wireframe.PresentStore(storeTab);
        }

        /// <summary>
        /// For soft and hard currency, a non-zero diff first shows the value before the change and
        /// schedules the animation up to the new value. Example: Soft 150 with SoftDiff 50 shows
        /// 100, then animates to 150. Level and XP only schedule diffs; the level bar is set
        /// straight to the current values.
        /// </summary>
        private void OnPlayerCacheUpdated()
        {
            if (playerCache.SoftDiff != 0)
            {
                View.SetSoft(playerCache.Soft - playerCache.SoftDiff);
                ScheduleDiff(playerCache.SoftDiff, playerCache.Soft, TopBarDiffType.Soft);
            }
            else
            {
                View.SetSoft(playerCache.Soft);
            }

            if (playerCache.HardDiff != 0)
            {
                View.SetHard(playerCache.Hard - playerCache.HardDiff);
                ScheduleDiff(playerCache.HardDiff, playerCache.Hard, TopBarDiffType.Hard);
            }
            else
            {
                View.SetHard(playerCache.Hard);
            }

            if (playerCache.LevelDiff != 0)
            {
                ScheduleDiff(playerCache.LevelDiff, playerCache.Level, TopBarDiffType.Level);
            }

            if (playerCache.XpDiff != 0)
            {
                ScheduleDiff(playerCache.XpDiff, playerCache.Xp, TopBarDiffType.XP);
            }
            
            View.SetPlayerName(playerCache.Name);
            View.SetEnergy(playerCache.Energy, playerCache.MaxEnergy);

            View.SetLevel(playerCache.Level, playerCache.Xp, playerConfig.GetMaxXpForLevel(playerCache.Level));
            
            AnimateScheduledDiffs();
        }

        /// <summary>
        /// Keeps at most one diff per type: a newer diff replaces an unplayed older one rather than
        /// adding to it.
        /// </summary>
        private void ScheduleDiff(int diff, int value, TopBarDiffType type)
        {
            scheduledDiffs ??= new List<TopBarDiff>();
            scheduledDiffs.RemoveAll(d => d.DiffType == type);
            scheduledDiffs.Add(new TopBarDiff(diff, value, type));
        }

        /// <summary>
        /// Returns early while the view is inactive, so diffs stay queued and the cache counters
        /// stay non-zero until ShowView or a later update plays them. The counters are zeroed only
        /// after playing, so the next cache update does not schedule the same changes again.
        /// </summary>
        private void AnimateScheduledDiffs()
        {
            if(scheduledDiffs == null || !View.gameObject.activeSelf)
                return;
            
            foreach (var diff in scheduledDiffs)
            {
                View.AnimateDiff(diff);
                OnCurrencyDiffAnimationStarted?.Invoke(diff);
            }
            scheduledDiffs.Clear();
            
            playerCache.SoftDiff = 0;
            playerCache.HardDiff = 0;
            playerCache.XpDiff = 0;
            playerCache.LevelDiff = 0;
        }

        public void ShowView()
        {
            View.SetTopPanelVisible(true);
            // Plays the diffs that queued while the bar was hidden.
            AnimateScheduledDiffs();
        }
        
        public void HideView()
        {
            View.SetTopPanelVisible(false);
        }

        private void OnChangeName()
        {
            var vc = vcFactory.CreateChangeNameViewController(wireframe);
            vc.Setup(true);
            vc.PresentOver(wireframe.CurrentViewController);
        }
        
        public void HideBackButton()
        {
            View.SetBackButtonVisible(false);
        }
        
        private void OnBackPress()
        {
            wireframe.PresentLast();
        }
        
        private void OnSettingsPress()
        {
            vcFactory.CreateSettingsPopupViewController(wireframe).PresentOver(wireframe.CurrentViewController);
        }

        /// <summary>
        /// Refreshes only the energy display.
        /// </summary>
        void IDataProvider.RequestUpdate()
        {
            View.SetEnergy(playerCache.Energy, playerCache.MaxEnergy);
        }

        /// <summary>
        /// Receives the new level and the number of levels gained. The popup, shown after a delay,
        /// runs from level - diff to level; for example, level 7 with diff 2 gives 5 to 7.
        /// </summary>
        private void LeveledUp(int level, int diff)
        {
            AsyncUtils.DelayAction(() => vcFactory.CreateLevelUpPopupViewController(level - diff, level).PresentOver(wireframe.CurrentViewController), 100);
        }
    }
}
