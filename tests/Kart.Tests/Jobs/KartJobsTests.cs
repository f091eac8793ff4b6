using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using BRIBEVEL;
using BRIBEVEL.Kart.Client.UI.Common;
using BRIBEVEL.Kart.Client.UI.Framework;
using BRIBEVEL.Kart.Client.UI.Inventory;
using BRIBEVEL.Kart.Client.UI.KartShop;
using BRIBEVEL.Kart.Client.UI.MainMenu;
using BRIBEVEL.Kart.Client.UI.Offer.Source;
using Kart.Tests.Start;
using UnityEngine.EventSystems;
using Xunit;
using Object = UnityEngine.Object;

namespace Kart.Tests.Jobs
{
    // The kart jobs from the main menu (level and rank up a kart, buy and equip one) and the inventory jobs (sell
    // items, claim the stashes). The inventory screens have no entry point from the main menu in src: they are
    // presented through the wireframe's PresentInventorySelection, as going back through the history would.
    [Collection("EngineLoop")]
    public class KartJobsTests
    {
        [Fact]
        public void UpgradeButtonLevelsUpTheEquippedKart()
        {
            using var game = new StartedGame();
            game.Server.SetAnswer("metagame.itemHandler.levelUpKart", "{\"offers\": [{\"offerId\": \"offer_new\", "
                + "\"price\": {\"currencies\": {\"hard\": 50}}, \"rewards\": {\"currencies\": {\"soft\": 1000}}, \"expiresAt\": \"2060-01-01T00:00:00Z\"}]}");
            var soft = game.Caches.PlayerCache.Soft;

            var upgrade = Open<UpgradeViewController>(game, () => MainMenu().OnUpgradeButton());
            upgrade.View.OnKartUpgradeLevelButton();
            Sent(game, "metagame.itemHandler.levelUpKart", "{\"kartId\":\"kart-red\"}");
            Assert.Equal(2, game.Caches.KartCache.GetKart("kart-red").Level);
            Assert.Equal(soft - 20, game.Caches.PlayerCache.Soft);
            // The answer's offers reach the store.
            Assert.NotNull(game.Caches.StoreCache.GetOffer("offer_new"));
        }

        [Fact]
        public void RankTabRanksUpAKartAtMaxLevel()
        {
            using var game = new StartedGame();
            var upgrade = Open<UpgradeViewController>(game, () => MainMenu().OnUpgradeButton());
            upgrade.View.OnKartUpgradeLevelButton();
            upgrade.View.OnKartUpgradeLevelButton();
            var soft = game.Caches.PlayerCache.Soft;

            upgrade.View.OnRankUpTab();
            upgrade.View.OnKartUpgradeRankButton();

            Sent(game, "metagame.itemHandler.rankUpKart", "{\"kartId\":\"kart-red\"}");
            Assert.Equal(2, game.Caches.KartCache.GetKart("kart-red").Rank);
            Assert.Equal(soft - 500, game.Caches.PlayerCache.Soft);
            Assert.Equal(0, game.Caches.InventoryCache.GetItem("rankUpBasic1").Amount);
        }

        [Fact]
        public void RankUpShortOfSoftSellsTheSoftGachaInItsOffer()
        {
            using var game = new StartedGame();
            // 100 soft: enough for the two level ups, short of the rank up's 500. The offer sells the soft gacha for 60 hard.
            game.Server.SetAnswer("metagame.playerHandler.authenticate", Route("metagame.playerHandler.authenticate").Replace("10000", "100"));
            game.Quit();
            game.Start();
            var upgrade = Open<UpgradeViewController>(game, () => MainMenu().OnUpgradeButton());
            upgrade.View.OnKartUpgradeLevelButton();
            upgrade.View.OnKartUpgradeLevelButton();
            // The kart at max level, the Upgrade screen is opened afresh before the Rank tab.
            Open<MainMenuViewController>(game, () => game.Wireframe.GarageController.View.GetComponentsInChildren<TopBarView>().Single().OnBackClick());
            upgrade = Open<UpgradeViewController>(game, () => MainMenu().OnUpgradeButton());

            upgrade.View.OnRankUpTab();
            upgrade.View.OnKartUpgradeRankButton();
            game.RunUntil(() => upgrade.TopMostViewController is SoftOfferViewController, 5);
            ((SoftOfferViewController)upgrade.TopMostViewController).View.OnPurchaseClick();

            Sent(game, "metagame.itemHandler.openGacha", "{\"gachaId\":\"gachaSoft\",\"openMethod\":\"currency\",\"currency\":\"hard\"}");
            Assert.Equal(440, game.Caches.PlayerCache.Hard);
        }

        [Fact]
        public void KartShopBuysAKartForSoftAndEquipsItForTheNextRun()
        {
            using var game = new StartedGame();
            var soft = game.Caches.PlayerCache.Soft;
            var shop = Open<KartShopViewController>(game, () => MainMenu().OnKartShopButton());

            // The carousel: BLUE_KART_T1 (owned), YELLOW_KART_T1 (5000 soft), GREEN_KART_T2 (200 hard), RED_KART_T1 (owned).
            Select(game, shop, 1);
            shop.View.OnBuy();
            Sent(game, "metagame.itemHandler.buyKartFromShop", "{\"kartId\":\"YELLOW_KART_T1\"}");
            Assert.Equal(soft - 5000, game.Caches.PlayerCache.Soft);
            Assert.Equal("kart-yellow", game.Caches.KartCache.GetKartIdForKeyT("YELLOW_KART_T1"));
            shop.View.OnEquip();

            // The next run: the server's inventory holds the bought kart now.
            var inventory = JsonNode.Parse(Route("metagame.itemHandler.getInventory"));
            inventory["inventory"]["kart"] = JsonNode.Parse(Route("metagame.itemHandler.buyKartFromShop"))["inventory"]["kart"].DeepClone();
            game.Server.SetAnswer("metagame.itemHandler.getInventory", inventory.ToJsonString());
            game.Quit();
            game.Start();
            Assert.Equal("kart-yellow", game.Caches.KartCache.EquippedKartId);
        }

        [Fact]
        public void KartShopPaysAHardPricedKartWithHard()
        {
            using var game = new StartedGame();
            var soft = game.Caches.PlayerCache.Soft;
            var hard = game.Caches.PlayerCache.Hard;
            var shop = Open<KartShopViewController>(game, () => MainMenu().OnKartShopButton());

            Select(game, shop, 2);
            shop.View.OnBuy();

            Sent(game, "metagame.itemHandler.buyKartFromShop", "{\"kartId\":\"GREEN_KART_T2\"}");
            Assert.Equal(hard - 200, game.Caches.PlayerCache.Hard);
            Assert.Equal(soft, game.Caches.PlayerCache.Soft);
        }

        [Fact]
        public void KartSelectionListsEachOwnedKartOnceBeforeTheLockedOnes()
        {
            using var game = new StartedGame();
            var selection = Open<KartSelectionViewController>(game, () => game.Wireframe.PresentKartSelection());
            game.Step(10);

            // kart-red and kart-blue, then GREEN_KART_T2 and YELLOW_KART_T1 locked: a locked one opens the shop.
            Assert.Equal(4, selection.View.CellCollection.Count);
            Open<KartShopViewController>(game, () => Tap(selection.View.CellCollection.Cell(2)));
        }

        [Fact]
        public void LevelItemsSellForTheirSoftValue()
        {
            using var game = new StartedGame();
            var soft = game.Caches.PlayerCache.Soft;
            var selection = Open<InventorySelectionViewController>(game, () => game.Wireframe.PresentInventorySelection());
            var level = Open<InventoryLevelItemViewController>(game, () => selection.View.OnLevelSelect());

            Tap(level.View.CellCollection.Cell(0));
            Tap(level.View.CellCollection.Cell(1));
            level.View.OnSellClick();

            Sent(game, "metagame.itemHandler.sell", "{\"soldItems\":{\"levelUpBasic1\":2}}");
            Assert.Equal(8, game.Caches.InventoryCache.GetItem("levelUpBasic1").Amount);
            Assert.Equal(soft + 10, game.Caches.PlayerCache.Soft);
        }

        [Fact]
        public void StashClaimsItsItemsAndTheTaskReward()
        {
            using var game = new StartedGame();
            // A second reward, for task_level_up's rank: its source's tier is the task's end in milliseconds.
            var rank = "rank-task_level_up-" + game.Caches.TaskCache.GetTaskEvent("task_level_up").GetEndDate().ToMillis();
            game.Server.SetAnswer("metagame.itemHandler.getInventory", Route("metagame.itemHandler.getInventory").Replace("\"rewards\": [",
                "\"rewards\": [{\"id\": \"reward-2\", \"source\": \"" + rank + "\", \"reward\": {}, \"expiresAt\": \"2061-01-01T00:00:00Z\"},"));
            var soft = game.Caches.PlayerCache.Soft;
            var selection = Open<InventorySelectionViewController>(game, () => game.Wireframe.PresentInventorySelection());
            var stash = Open<InventoryStashViewController>(game, () => selection.View.OnStashSelect());
            game.RunUntil(() => stash.View.GridContent.childCount == 1, 5);

            Tap(stash.View.CellCollection.Cell(0));
            stash.View.OnClaim();
            Sent(game, "metagame.itemHandler.claimStashItemsByID", "{\"instanceIds\":[\"stash-1\"]}");
            Assert.Equal(5, game.Caches.InventoryCache.GetItem("levelUpBasic2").Amount);

            stash.View.OnTabSelect((int)StashType.Reward);
            ((RewardStashCell)stash.View.CellCollection.Cell(0)).OnClaim();
            Sent(game, "metagame.itemHandler.claimStashRewardsByID", "{\"instanceIds\":[\"reward-1\"]}");
            Assert.Equal(soft + 100, game.Caches.PlayerCache.Soft);
            // Claim max claims the rank reward left.
            stash.View.OnClaimMax();
            Sent(game, "metagame.itemHandler.claimStashRewardsByID", "{\"instanceIds\":[\"reward-2\"]}");
            Assert.Equal(0, stash.View.CellCollection.Count);
        }

        static MainMenuView MainMenu()
        {
            return Object.FindObjectsOfType<MainMenuView>().Single();
        }

        // Taps, then steps until the wireframe presents a T.
        static T Open<T>(StartedGame game, Action tap) where T : RootViewController
        {
            tap();
            game.RunUntil(() => game.Wireframe.CurrentViewController is T, 5);
            return (T)game.Wireframe.CurrentViewController;
        }

        // Taps the shop's right arrow up to that carousel index and steps the frames the carousel takes to settle.
        static void Select(StartedGame game, KartShopViewController shop, int index)
        {
            for (var i = 0; i < index; i++)
            {
                shop.View.OnRight();
            }

            game.Step(10);
        }

        static void Tap(CellView cell)
        {
            ((IPointerClickHandler)cell.GetComponent<InputListener>()).OnPointerClick(null);
        }

        // The route's last request had this body. A request queued after it (the queue is FIFO) is answered after
        // it, so its answer has been handled too and no request is left pending for Quit to fail.
        static void Sent(StartedGame game, string route, string body)
        {
            var answered = false;
            game.ClientFactory.InventoryClient.GetInventory(res => answered = true, null);
            game.RunUntil(() => answered, 5);
            Assert.Equal(body, game.Server.LastRequest(route));
        }

        static string Route(string route)
        {
            return File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", "routes", route + ".json"));
        }
    }
}
