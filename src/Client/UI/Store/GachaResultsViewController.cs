/*
 * Runs the gacha results screen. The constructor hides the reward panels, places the gacha object
 * in the garage and at once asks the server to open it. On success, the callback stores the
 * rewards, starts a coroutine on the view that plays the opening and reveals reward cells one by
 * one, and charges the cost in the local caches. On failure, it shows a message and returns to the
 * last screen. Presenting turns off garage camera rotation, and dismissing turns it back on and
 * clears the gacha object.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Client.UI.Framework;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.UI.Store
{
    public class GachaResultsViewController : RootViewController<GachaResultsView>
    {
        /// <summary>
        /// Passed to ScaleIn for every reward cell, so all cells share one scale-in timing.
        /// </summary>
        const float duration = 0.8f;
        const float delayFactor = 0.5f;
        const float scaleFactor = 1.3f;

        private readonly GachaCache gachaCache;
        private readonly PlayerCache playerCache;
        private readonly TutorialCache tutorialCache;
        private readonly GachaClient gachaClient;
        private readonly GachaItem gachaItem;
        private readonly ViewFactory vFactory;
        private readonly AssetsConfig assetsConfig;

        /// <summary>
        /// Assigned only in the success callback and read by GachaOpeningTask, which starts after
        /// the assignment.
        /// </summary>
        private Protos.Reward rewards;

        public GachaResultsViewController(GameObject viewPrefab, SceneWireframe wireframe,
            ViewFactory vFactory, PlayerCache playerCache, GachaCache gachaCache, TutorialCache tutorialCache,
            GachaClient gachaClient, GachaItem gachaItem, AssetsConfig assetsConfig)
            : base(viewPrefab, wireframe, null)
        {
            this.playerCache = playerCache;
            this.gachaCache = gachaCache;
            this.gachaClient = gachaClient;
            this.gachaItem = gachaItem;
            this.vFactory = vFactory;
            this.tutorialCache = tutorialCache;
            this.assetsConfig = assetsConfig;

            // The panels are hidden before the request so that nothing shows until the opening
            // animation has finished.
            HideRewardViews();
            RequestOpenGacha();
        }

        private void HideRewardViews()
        {
            View.SetRewardViewsVisible(false);
        }
        private void ShowRewardViews()
        {
            View.SetRewardViewsVisible(true);
        }

        private void RequestOpenGacha()
        {
            // open gacha object inside garage
            SetupGacha();

            // This is the same owned-box override used by GachaCellView, so an item with Amount >
            // 0 is opened as an AmountGacha, and its open method and currency come from that
            // object.
            var itemGacha = gachaItem.Amount > 0 ? new AmountGacha(gachaItem.Gacha.Id) : gachaItem.Gacha;
            var openMethod = itemGacha.GetGachaOpenMethod();

            gachaClient.OpenGacha(itemGacha.Id, openMethod, itemGacha.GachaCost.Currency, res =>
            {
                rewards = res.Reward;
                // DoGachaOpening only starts the coroutine, so HandleGachaOpening's cache updates
                // run before the first reward cell appears.
                DoGachaOpening();
                HandleGachaOpening();
            }, message =>
            {
                // Tells of the failure, then returns to the previous screen.
                HandleGachaOpenFailure();
                Close();
            });
        }

        private void SetupGacha()
        {
            // open the gacha object
            Wireframe.GarageController.SetGacha(gachaItem);
        }

        private void Close()
        {
            Wireframe.PresentLast();
        }

        private void CreateCell(string rewardId, int rewardValue, bool isKart, bool hasGachaFragment = false)
        {
            // Kart cells get the fragment flag and no value; item and currency cells get their
            // amount.
            var cellView = isKart
                ? vFactory.CreateGachaRewardKartCellView(View.RewardsContent, rewardId, hasGachaFragment)
                : vFactory.CreateGachaRewardItemCellView(View.RewardsContent, rewardId, rewardValue);

            cellView.ScaleIn(duration, delayFactor, scaleFactor);
        }

        public override void OnPresent()
        {
            Wireframe.GarageController.SetCameraRotationEnabled(false);
        }

        public override void OnDismiss()
        {
            Wireframe.GarageController.SetCameraRotationEnabled(true);
            Wireframe.GarageController.ClearGacha();
        }

        public override void OnApplicationFocus(bool focus)
        {
        }

        public override void OnApplicationPause(bool pause)
        {
        }

        private void DoGachaOpening()
        {
            View.StartCoroutine(GachaOpeningTask());
        }

        private IEnumerator GachaOpeningTask()
        {
            // If the garage has no gacha object, the coroutine ends before it shows any rewards or
            // wires the OK button.
            var gacha = Wireframe.GarageController.GetGacha();
            if (gacha == null)
            {
                yield break;
            }
            // A fixed 1.5 s pause, then the coroutine waits on whatever TriggerGachaOpening
            // returns before it reveals rewards.
            yield return new WaitForSeconds(1.5f);

            yield return gacha.TriggerGachaOpening();
            // True if any reward item's metagame type is GachaFragment; only the kart cell
            // receives this flag.
            var hasGachaFragment = rewards.Items.Any(kvp => assetsConfig.MetagameItems.GetById(kvp.Key).ItemType == MetagameItemData.MetagameItemType.GachaFragment);
            ShowRewardViews();
            // Only the first kart of the reward is shown, always with value 1.
            if (rewards.Karts.Count > 0)
            {
                var kart = rewards.Karts.First();

                CreateCell(kart.Key, 1, true, hasGachaFragment);
                yield return new WaitForSeconds(0.5f);
            }

            // Cells appear as the kart first, then items, then currencies, each followed by 0.5 s;
            // one kart, two items and one currency give four cells over about 2 s.
            foreach (var item in rewards.Items.ToItemAmountMap())
            {
                CreateCell(item.Key, item.Value, false);
                yield return new WaitForSeconds(0.5f);
            }
            foreach (var item in rewards.Currencies.ToItemAmountMap())
            {
                CreateCell(item.Key, item.Value, false);
                yield return new WaitForSeconds(0.5f);
            }

            // OK is wired only after every cell has been created, so the screen cannot be closed
            // partway through the reveal.
            View.Setup(Close);
        }

        private void HandleGachaOpening()
        {
            var itemGacha = gachaItem.Amount > 0 ? new AmountGacha(gachaItem.Gacha.Id) : gachaItem.Gacha;
            switch (itemGacha)
            {
                case CurrencyGacha _:
                    // Only the exact string "hard" spends hard currency; any other currency value
                    // spends soft.
                    if (gachaItem.Gacha.GachaCost.Currency == "hard")
                    {
                        playerCache.SpendHard(gachaItem.Gacha.GachaCost.Cost);
                    }
                    else
                    {
                        playerCache.SpendSoft(gachaItem.Gacha.GachaCost.Cost);
                    }
                    break;

                case FragmentGacha _:
                    // Fragments are clamped at zero: 12 owned at a cost of 10 leaves 2, and 5
                    // owned at a cost of 10 leaves 0.
                    gachaItem.Fragments = Mathf.Max(0, gachaItem.Fragments - gachaItem.Gacha.GachaCost.Cost);
                    gachaCache.SaveGachaItem(gachaItem);
                    break;

                case TimedGacha _:
                    // The cached item is re-read by id, and its next unlock is set to now plus the
                    // unlock span; a 4-hour span locks it until four hours from this moment.
                    var item = gachaCache.GetGachaItem(gachaItem.Gacha.Id);
                    item.TimeToBeAvailable = AppDateTime.UtcNow + gachaItem.Gacha.GetTimeSpanToUnlock();
                    gachaCache.SaveGachaItem(item);
                    break;

                case AmountGacha _:
                    // One owned box is used up, for example 3 becomes 2, and the change is saved
                    // to the cache.
                    gachaItem.Amount--;
                    gachaCache.SaveGachaItem(gachaItem);
                    break;
            }
        }

        /// <summary>
        /// HandleGachaOpening runs only on success, so a refused opening has nothing to give back.
        /// </summary>
        private void HandleGachaOpenFailure()
        {
            Wireframe.GarageController.ShowFeedbackMessage("Could not complete purchase.");
        }
    }
}
