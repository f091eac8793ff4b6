/*
 * Each test drives a store flow through the running game and then checks the caches and the
 * request bodies that reached the fake server. A test builds a StartedGame, optionally rewrites
 * one route's canned JSON through Restart, calls the views' public handlers (cells are tapped
 * through Tap) and steps the game with RunUntil until the expected controller is topmost. Top
 * casts with as, so it yields null while another view covers the target, and that null is what the
 * waits poll on. Refusals come from SetError on a route; TryAgain clears the error, presses the
 * connection popup's button and waits for the reload. A hard balance of 500 is what the flows that
 * spend nothing leave untouched, so each cost shows as the difference.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using BRIBEVEL.Kart.Client.UI.Common;
using BRIBEVEL.Kart.Client.UI.Framework;
using BRIBEVEL.Kart.Client.UI.GameModes;
using BRIBEVEL.Kart.Client.UI.GenericPopup;
using BRIBEVEL.Kart.Client.UI.Inventory;
using BRIBEVEL.Kart.Client.UI.MainMenu;
using BRIBEVEL.Kart.Client.UI.Store;
using BRIBEVEL.Kart.Utils;
using BRIBEVEL.Modules.IAPModule;
using Kart.Tests.Start;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Kart.Tests.Jobs
{
    // Store jobs from the main menu: energy refill, gacha, offers, IAP and consumables.
    [Collection("EngineLoop")]
    public class StoreJobsTests
    {
        [Fact]
        public void EnergyBarRefillsEnergyForHardCurrency()
        {
            using var game = new StartedGame();
            // Energy 3 keeps the bar below its maximum, so the bar click leads to the refill popup
            // instead of being a no-op.
            Restart(game, "metagame.playerHandler.authenticate", answer => answer["player"]["player"]["energy"] = Energy(3));
            var player = game.Caches.PlayerCache;

            Only<TopBarView>().OnEnergyBarClick();
            Top<EnergyRefillPopupViewController>(game).View.OnConfirm();
            // Waiting for the main menu to be topmost again means the refill popup has closed
            // after the server answered.
            game.RunUntil(() => Top<MainMenuViewController>(game) != null, 5);

            Assert.True(player.IsEnergyAtMax);
            // The refill costs 20 hard: 500 - 20 = 480.
            Assert.Equal(480, player.Hard);
        }

        [Fact]
        public void RefillShortOfHardOffersTheIapPacksInstead()
        {
            using var game = new StartedGame();
            Restart(game, "metagame.playerHandler.authenticate", answer =>
            {
                answer["player"]["player"]["energy"] = Energy(3);
                // Five hard cannot pay the refill (it costs 20, as the first test shows), so
                // confirming opens the IAP pack popup and spends nothing.
                answer["player"]["player"]["hardCurrency"] = 5;
            });

            Only<TopBarView>().OnEnergyBarClick();
            Top<EnergyRefillPopupViewController>(game).View.OnConfirm();

            // No step runs between OnConfirm and this line, so the pack popup must be topmost
            // right away; otherwise Top returns null and .View throws.
            var packs = Top<BuyIapPopupViewController>(game).View.GetComponentsInChildren<IapCellView>();
            Assert.NotEmpty(packs);
            Assert.False(game.Caches.PlayerCache.IsEnergyAtMax);
            Assert.Equal(5, game.Caches.PlayerCache.Hard);
        }

        [Fact]
        public void CupItemsPopupRefillsEnergyWithAnItem()
        {
            using var game = new StartedGame();
            // Out of energy and of soft currency, the main menu suggests going on with the running cup.
            Restart(game, "metagame.playerHandler.authenticate", answer =>
            {
                answer["player"]["player"]["energy"] = Energy(0);
                answer["player"]["player"]["softCurrency"] = 0;
            });
            var caches = game.Caches;

            // The cup opens the refill popup by itself; the player takes an item instead.
            Only<ContextMetagameView>().OnClicked();
            game.RunUntil(() => Top<EnergyRefillPopupViewController>(game) != null, 5);
            Top<EnergyRefillPopupViewController>(game).View.OnCancel();
            game.RunUntil(() => Top<CurrentCupViewController>(game) != null, 5);
            Top<CurrentCupViewController>(game).View.OnItemsButton();
            var popup = Top<ConsumeItemPopupViewController>(game);
            // The energyRefill cell is found by its localized label, not by its position in the
            // grid.
            Tap(Named(popup.View.GridContent.GetComponentsInChildren<ConsumableItemCellView>(), "energyRefill"));
            var answered = false;
            // The handler is attached before OnConsume, so an inventory update that lands in the
            // next frames cannot be missed.
            caches.InventoryCache.CacheUpdated += () => answered = true;
            popup.View.OnConsume();
            // The popup closes at once; the server's inventory lands later.
            game.RunUntil(() => answered && Top<CurrentCupViewController>(game) != null, 5);

            Assert.True(caches.PlayerCache.IsEnergyAtMax);
            // Refilling with an item leaves the hard balance at 500 and uses up one of the
            // player's energyRefill items.
            Assert.Equal(500, caches.PlayerCache.Hard);
            Assert.Equal(1, caches.InventoryCache.GetItemAmount("energyRefill"));
            Assert.Equal("{\"itemId\":\"energyRefill\"}", game.Server.LastRequest("metagame.itemHandler.consumeRefillEnergy"));
        }

        [Fact]
        public void ContextGachaOpensTheOwnedBoxAndShowsItsRewards()
        {
            using var game = new StartedGame();
            var caches = game.Caches;

            Only<ContextGachaView>().OnClicked();
            // The results view is awaited until both reward cells exist, because the cells are
            // added after the controller becomes current.
            game.RunUntil(() => game.Wireframe.CurrentViewController is GachaResultsViewController results
                && results.View.RewardsContent.GetComponentsInChildren<CellView>().Length == 2, 10);

            Assert.Equal(0, caches.GachaCache.GetGachaItem("gachaTime").Amount);
            // Opening by amount spends the owned gachaTime box instead of currency, and adds 200
            // soft to the 10000 that the IAP test sees untouched.
            Assert.Equal(10200, caches.PlayerCache.Soft);
            Assert.Equal(13, caches.InventoryCache.GetItemAmount("levelUpBasic1"));
            Assert.Equal("{\"gachaId\":\"gachaTime\",\"openMethod\":\"amount\"}", game.Server.LastRequest("metagame.itemHandler.openGacha"));
        }

        [Fact]
        public void StoreOfferIsBoughtForHardCurrency()
        {
            using var game = new StartedGame();
            var caches = game.Caches;

            MainMenu(game).OnGachaButton();
            // Refused first: the connection-error popup stays up until its Try again reconnects.
            game.Server.SetError(BuyOffer, "KAR-500", "refused");
            Tap(OfferCell(game, "starterOffer"));
            TryAgain(game, BuyOffer);
            // The second tap goes to a route that answers again after TryAgain has cleared its
            // error.
            Tap(OfferCell(game, "starterOffer"));
            game.RunUntil(() => Top<StoreViewController>(game) != null, 5);

            Assert.Null(caches.StoreCache.GetOffer("starterOffer"));
            // The offer costs 50 hard and gives 1000 soft; once bought, it is dropped from the
            // cache and from the offer tab.
            Assert.Equal(450, caches.PlayerCache.Hard);
            Assert.Equal(11000, caches.PlayerCache.Soft);
            Assert.Equal(15, caches.InventoryCache.GetItemAmount("levelUpBasic1"));
            Assert.Single(Cells<OfferCellView>(game));
            Assert.Equal("{\"offerID\":\"starterOffer\"}", game.Server.LastRequest(BuyOffer));
        }

        [Fact]
        public void GachaTabCellOpensItsGachaForItsCostAndARefusalTakesNothing()
        {
            using var game = new StartedGame();
            var player = game.Caches.PlayerCache;

            MainMenu(game).OnGachaButton();
            // OnTabSelect takes the tab as an int, so the enum is cast.
            Store(game).View.OnTabSelect((int)StoreViewController.StoreTab.Gacha);
            game.Server.SetError(OpenGacha, "KAR-500", "refused");
            Tap(Named(Cells<GachaCellView>(game), "gachaCurrency"));
            game.RunUntil(() => Top<GenericPopupViewController>(game) != null, 5);
            // While the refusal popup is up, no hard has been taken.
            Assert.Equal(500, player.Hard);
            TryAgain(game, OpenGacha);

            // The gacha tab is selected again after the reconnect, because Cells reads whatever
            // tab the store shows.
            Store(game).View.OnTabSelect((int)StoreViewController.StoreTab.Gacha);
            Tap(Named(Cells<GachaCellView>(game), "gachaCurrency"));
            game.RunUntil(() => game.Wireframe.CurrentViewController is GachaResultsViewController results
                && results.View.RewardsContent.GetComponentsInChildren<CellView>().Length == 2, 10);
            // gachaCurrency costs 150 hard: 500 - 150 = 350.
            Assert.Equal(350, player.Hard);
            Assert.Equal(10200, player.Soft);
            Assert.Equal("{\"gachaId\":\"gachaCurrency\",\"openMethod\":\"currency\",\"currency\":\"hard\"}", game.Server.LastRequest(OpenGacha));
        }

        [Fact]
        public void IapBackedOfferIsNotGivenWhileItsPurchaseIsUnpaid()
        {
            using var game = new StartedGame();
            // A hard price of 25 marks an offer paid through the platform store (the remote config's offer IAP).
            Restart(game, "metagame.offerHandler.availableOffers", answer => answer["offers"][0]["price"]["currencies"]["hard"] = 25);
            var caches = game.Caches;

            MainMenu(game).OnGachaButton();
            Tap(OfferCell(game, "starterOffer"));
            game.RunUntil(() => Top<GenericPopupViewController>(game) != null, 5);

            // The platform purchase never completes here, so the popup shows the localized
            // iap_error text and the offer stays in the cache.
            Assert.Contains(Localization.Get("iap_error"), Texts(Top<GenericPopupViewController>(game)));
            Assert.NotNull(caches.StoreCache.GetOffer("starterOffer"));
            Assert.Equal(500, caches.PlayerCache.Hard);
            Assert.Equal(10000, caches.PlayerCache.Soft);
        }

        [Fact]
        public void IapPackGivesItsRewardsOnlyWhenPaid()
        {
            using var game = new StartedGame();
            var player = game.Caches.PlayerCache;

            Only<TopBarView>().OnCurrencyClick("hard");
            // First is the pack with the lowest Index, since Cells sorts by it.
            Tap(Cells<IapCellView>(game).First());
            game.RunUntil(() => Top<GenericPopupViewController>(game) != null, 5);
            Assert.Contains(Localization.Get("iap_error"), Texts(Top<GenericPopupViewController>(game)));
            Assert.Equal(500, player.Hard);

            // Closing the error popup returns to the store, where the billing callback can land.
            Top<GenericPopupViewController>(game).View.OnSingleButtonClick();
            game.RunUntil(() => Top<StoreViewController>(game) != null, 5);
            // The billing plugin reports a paid purchase of the pack.
            Only<AndroidBillingBinding>().onPurchaseFinished("hard_pack_1;order-1;token-1;false;0;SUCCESS");

            // Only the reported purchase pays the pack: 500 + 100 = 600.
            Assert.Equal(600, player.Hard);
        }

        [Fact]
        public void ConsumableIsBoughtInTheStore()
        {
            using var game = new StartedGame();
            var caches = game.Caches;

            MainMenu(game).OnGachaButton();
            ((StoreViewController)game.Wireframe.CurrentViewController).View.OnTabSelect((int)StoreViewController.StoreTab.Consumable);
            // The energyRefill cell is picked by its localized name on the consumable tab.
            Tap(Named(Cells<ConsumableStoreCellView>(game), "energyRefill"));
            Top<BuyConsumableItemPopupViewController>(game).View.OnBuy();
            game.RunUntil(() => Top<StoreViewController>(game) != null, 5);

            // One energyRefill costs 20 hard, and the inventory count rises to 3.
            Assert.Equal(480, caches.PlayerCache.Hard);
            Assert.Equal(3, caches.InventoryCache.GetItemAmount("energyRefill"));
            Assert.Equal("{\"itemId\":\"energyRefill\",\"amount\":1}", game.Server.LastRequest("metagame.itemHandler.buyConsumableItem"));
        }

        const string BuyOffer = "metagame.offerHandler.buyOffer";
        const string OpenGacha = "metagame.itemHandler.openGacha";

        // The refused route's connection-error popup stays up; with the route answering again, its Try again
        // reconnects to the store: the player is signed in again and the caches are reloaded.
        static void TryAgain(StartedGame game, string route)
        {
            // The refusal popup must be up before the route is cleared, so the refused request has
            // been answered with its error first.
            game.RunUntil(() => Top<GenericPopupViewController>(game) != null, 5);
            game.Step(10);
            game.Server.SetError(route, null, null);
            var reloaded = false;
            // The handler is attached before the click, so the TaskCache reload that ends the
            // reconnect is seen.
            game.Caches.TaskCache.CacheUpdated += () => reloaded = true;
            Top<GenericPopupViewController>(game).View.OnSingleButtonClick();
            // Waiting stops only when the caches have been reloaded and the store is topmost
            // again.
            game.RunUntil(() => reloaded && Top<StoreViewController>(game) != null, 5);
            Assert.NotNull(game.Server.LastRequest("metagame.playerHandler.authenticate"));
        }

        static MainMenuView MainMenu(StartedGame game)
        {
            // The cast throws InvalidCastException unless the main menu is the current controller,
            // so callers must be on the main menu.
            return ((MainMenuViewController)game.Wireframe.CurrentViewController).View;
        }

        static StoreViewController Store(StartedGame game)
        {
            return (StoreViewController)game.Wireframe.CurrentViewController;
        }

        static T Only<T>() where T : Object
        {
            // Single throws if there are no instances or several, so a stale view left from an
            // earlier screen fails the test.
            return Object.FindObjectsOfType<T>().Single();
        }

        static T Top<T>(StartedGame game) where T : ViewController
        {
            // The as cast yields null rather than throwing when another controller is topmost.
            return game.Wireframe.CurrentViewController.TopMostViewController as T;
        }

        // The cells of the store tab shown, in their order.
        static T[] Cells<T>(StartedGame game) where T : CellView
        {
            // Sorting by Index gives the display order, independent of the order the cells sit in
            // the hierarchy.
            return ((StoreViewController)game.Wireframe.CurrentViewController).View.StorePanel.GetComponentsInChildren<T>()
                .OrderBy(cell => cell.Index).ToArray();
        }

        // The offer tab lists the cached offers in their order.
        static OfferCellView OfferCell(StartedGame game, string offerId)
        {
            // The lookup relies on the offer tab listing offers in cache order; an unknown offerId
            // gives -1, and the array index then throws.
            return Cells<OfferCellView>(game)[game.Caches.StoreCache.Offers.FindIndex(offer => offer.OfferId == offerId)];
        }

        // The cell labelled with the item's name.
        static T Named<T>(T[] cells, string itemId) where T : CellView
        {
            // Single throws unless exactly one cell carries a Text equal to the item's localized
            // name.
            return cells.Single(cell => cell.GetComponentsInChildren<Text>().Any(label => label.text == Localization.Get(itemId)));
        }

        static string[] Texts(GenericPopupViewController popup)
        {
            return popup.View.GetComponentsInChildren<Text>().Select(label => label.text).ToArray();
        }

        /// <summary>
        /// The click is sent with null event data, so this only works while the listener's handler
        /// ignores its argument.
        /// </summary>
        static void Tap(CellView cell)
        {
            ((IPointerClickHandler)cell.GetComponent<InputListener>()).OnPointerClick(null);
        }

        static JsonObject Energy(int amount)
        {
            // startDate is the current UTC time in round-trip ISO 8601 form, so the energy counts
            // from the moment of restart.
            return new JsonObject { ["energy"] = amount, ["startDate"] = DateTime.UtcNow.ToString("O") };
        }

        // Runs the game again with the route's answer file changed, e.g. the player's state at the next authentication.
        static void Restart(StartedGame game, string route, Action<JsonNode> change)
        {
            // The base answer is read from the route's JSON file under the test output's
            // data/routes folder.
            var answer = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", "routes", route + ".json")));
            change(answer);
            game.Server.SetAnswer(route, answer.ToJsonString());
            // Quitting and starting again makes the game request the route anew and receive the
            // changed answer.
            game.Quit();
            game.Start();
        }
    }
}
