using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Client.UI.Common;
using BRIBEVEL.Kart.Client.UI.GameModes;
using BRIBEVEL.Kart.Client.UI.Gameplay;
using BRIBEVEL.Kart.Client.UI.GenericPopup;
using BRIBEVEL.Kart.Client.UI.Inventory;
using BRIBEVEL.Kart.Client.UI.MainMenu;
using BRIBEVEL.Kart.Client.UI.Store;
using BRIBEVEL.Kart.Client.UI.Tasks.Source.Leaderboard;
using BRIBEVEL.Kart.Client.UI.Tutorial;
using BRIBEVEL.Kart.Utils;
using Kart.Tests.Gameplay;
using Kart.Tests.Start;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Kart.Tests.Jobs
{
    // Cup jobs from the main menu: story, event and ranked cups up to the race request (the race factory
    // takes over from there), ranked rewards and leaderboard, leaving a cup, cup consumables, and the
    // tutorial's metagame steps.
    [Collection("EngineLoop")]
    public class CupJobsTests
    {
        const string Cup = "metagame.cupHandler.";
        const string Item = "metagame.itemHandler.";

        [Fact]
        public void RaceButtonStartsTheNextStoryCupAndRequestsItsFirstRace()
        {
            using var game = new StartedGame();
            using var race = new RaceDrop(game);
            var cups = game.Caches.CupCache;

            Tap<MainMenuView>().OnRaceButton();
            Current<StoryViewController>(game).View.OnStartCupClick();
            // The equipped kart's 50 CC is under the cup's recommended 55: the player races anyway.
            var challenging = Tap<ChallengingRacePopupView>();
            Assert.Contains(challenging.GetComponentsInChildren<Text>(), text => text.text.StartsWith("For this race is recommended a kart with 55CC."));
            challenging.OnRaceButtonClick();
            game.RunUntil(RaceRequested, 5);

            // The story cup under way is left first, then the next one started with the equipped kart.
            Assert.Equal("{\"cupId\":\"cup_summer_games\"}", game.Server.LastRequest(Cup + "leaveCup"));
            Assert.Equal("{\"cupId\":\"cup_summer_games\",\"selectedKarts\":[\"kart-red\"],\"teamCC\":50}", game.Server.LastRequest(Cup + "startCup"));
            Assert.True(cups.IsSPStatusOngoing);
            Assert.Equal("kart-red", cups.CurrentCup.CurrentRaceKartId);
        }

        [Fact]
        public void EventCupStartsWithTheBestPartyAndRequestsItsFirstRace()
        {
            using var game = new StartedGame();
            using var race = new RaceDrop(game);
            Restart(game, (Item + "getInventory", Inventory(("red", 2), ("green", 1), ("blue", 1), ("yellow", 1))));
            game.Server.SetAnswer(Cup + "startCup", Answer(Cup + "startCup", json =>
            {
                json["cup"]["cupId"] = "event_cup_easy";
                json["cup"]["kartsStatus"] = Karts("red", "green", "blue");
            }));
            var cups = game.Caches.CupCache;

            // A kart above rank 1 opens the game modes from the upgrade screen's Race button.
            Tap<MainMenuView>().OnUpgradeButton();
            Current<UpgradeViewController>(game).View.KartLevelUpgradeView.OnRaceButtonClick();
            Current<GameModesViewController>(game).View.OnEventsButton();
            Current<EventsViewController>(game).View.OnStartCupClick();
            // "Yes" to leaving the story cup under way.
            Tap<GenericPopupView>().OnRightButtonClick();
            Current<PartySelectionViewController>(game).View.OnAcceptButton();
            game.RunUntil(RaceRequested, 5);

            // The three best karts of four (75, 60 and 50 CC) make the party; the best one races first.
            Assert.Equal("{\"cupId\":\"cup_summer_games\"}", game.Server.LastRequest(Cup + "leaveCup"));
            Assert.Matches("\\{\"cupId\":\"event_cup_easy\",\"selectedKarts\":\\[\"kart-green\",\"kart-red\",\"kart-(blue|yellow)\"\\],\"teamCC\":185\\}",
                game.Server.LastRequest(Cup + "startCup"));
            Assert.Equal("event_cup_easy", cups.CurrentSpCupId);
            Assert.Equal("kart-green", cups.CurrentCup.CurrentRaceKartId);
        }

        [Fact]
        public void RankedCupStartsWithThePartyOnCooldownAndRequestsItsFirstRace()
        {
            using var game = new StartedGame();
            using var race = new RaceDrop(game);
            RestartShortOfSoft(game);
            game.Server.SetAnswer(Cup + "startCup", Answer(Cup + "startCup", json =>
            {
                json["cup"]["cupId"] = "ranked_cup_start";
                json["cup"]["kartsStatus"] = Karts("red", "blue", "yellow");
            }));
            var cups = game.Caches.CupCache;

            // The suggestion panel sends a player who can't pay the next level to the ranked cups.
            Tap<ContextMetagameView>().OnClicked();
            game.RunUntil(() => Object.FindObjectsOfType<RankedCupCellView>().Any(), 5);
            Current<RankedViewController>(game).View.OnStartCupClick();
            game.RunUntil(RaceRequested, 5);

            Assert.Matches("\\{\"cupId\":\"ranked_cup_start\",\"selectedKarts\":\\[(\"kart-(red|blue|yellow)\",?){3}\\]\\}", game.Server.LastRequest(Cup + "startCup"));
            Assert.All(game.Caches.KartCache.Karts, kart => Assert.True(kart.IsOnCooldown));
            Assert.Equal("ranked_cup_start", cups.CurrentMpCupId);
            Assert.NotNull(cups.RankedCup.CurrentRaceKartId);
        }

        [Fact]
        public void RankedViewClaimsTheCupsTaskRewardAndShowsItsLeaderboard()
        {
            using var game = new StartedGame();
            RestartShortOfSoft(game);
            // Since the start the ranked task passed its first milestone (20), whose reward waits in the stash.
            game.Server.SetAnswer("metagame.taskHandler.availableTasksRanking", "{\"tasks\": [{\"taskId\": \"task_ranked\", \"score\": 25}]}");
            game.Server.SetAnswer(Item + "getInventory", Answer(Item + "getInventory", json =>
                json["inventory"]["rewardStash"]["rewards"][0]["source"] = "milestone-task_ranked-20"));
            var ranked = game.Caches.TaskCache.GetTaskEvent("task_ranked");

            Tap<ContextMetagameView>().OnClicked();
            // The milestone makes the view load the inventory again before it shows the cups.
            game.RunUntil(() => Object.FindObjectsOfType<RankedCupCellView>().Any()
                && game.Caches.InventoryCache.GetRewardFromSource(ranked.GetSource(20)) != null, 5);
            Current<RankedViewController>(game).View.OnClaimClick();
            game.RunUntil(() => game.Caches.InventoryCache.Rewards.Count == 0, 5);
            // The view is built again after the claim, with the first current cup still shown.
            Assert.DoesNotContain(Current<RankedViewController>(game).View.GetComponentsInChildren<Text>(), text => text.text == "CHOOSE CUP");
            Current<RankedViewController>(game).View.OnLeaderboardClick();
            game.RunUntil(() => ranked.Rank.RankIsLoaded, 5);

            Assert.Equal("{\"instanceIds\":[\"reward-1\"]}", game.Server.LastRequest(Item + "claimStashRewardsByID"));
            Assert.Equal(100, game.Caches.PlayerCache.Soft);
            Assert.Equal("{\"taskId\":\"task_ranked\"}", game.Server.LastRequest("metagame.taskHandler.ranking"));
            Assert.IsType<LeaderboardViewController>(game.Wireframe.CurrentViewController.TopMostViewController);
            Assert.Equal(2, ranked.Rank.TaskRanking.Player.Rank);
        }

        [Fact]
        public void ExitLeavesTheCurrentCupForTheMainMenu()
        {
            using var game = new StartedGame();
            RestartInCup(game, ("red", 1000), ("blue", 1000));
            var cups = game.Caches.CupCache;

            Tap<ContextMetagameView>().OnClicked();
            Current<CurrentCupViewController>(game).View.OnExitButton();
            // "YES" to the confirmation.
            Tap<GenericPopupView>().OnLeftButtonClick();
            Current<MainMenuViewController>(game);

            Assert.Equal("{\"cupId\":\"cup_summer_games\"}", game.Server.LastRequest(Cup + "leaveCup"));
            Assert.Null(cups.CurrentSpCupId);
            Assert.False(cups.IsSPStatusOngoing);
        }

        [Fact]
        public void ExitLeavesTheRankedCupForTheMainMenu()
        {
            using var game = new StartedGame();
            // In the ranked cup at its second track, beside the story cup.
            game.Server.SetAnswer(Cup + "currentCups", Answer(Cup + "currentCups", json => json["cups"].AsArray().Add(JsonNode.Parse(
                "{\"cupId\": \"ranked_cup_start\", \"active\": true, \"trackIndex\": 1, \"kartsStatus\": " + Karts("red", "blue", "yellow").ToJsonString() + "}"))));
            game.Server.SetAnswer(Cup + "leaveCup", Answer(Cup + "leaveCup", json => json["cup"]["cupId"] = "ranked_cup_start"));
            RestartShortOfSoft(game);

            Tap<ContextMetagameView>().OnClicked();
            game.RunUntil(() => Object.FindObjectsOfType<RankedCupCellView>().Any(), 5);
            Current<RankedViewController>(game).View.OnStartCupClick();
            Current<RankedCupViewController>(game).View.OnExitButton();
            Tap<GenericPopupView>().OnLeftButtonClick();
            Current<MainMenuViewController>(game);

            Assert.Equal("{\"cupId\":\"ranked_cup_start\"}", game.Server.LastRequest(Cup + "leaveCup"));
            Assert.Null(game.Caches.CupCache.RankedCup);
        }

        [Fact]
        public void FixRebuildsTheBrokenKartWithAnOwnedRebuildItem()
        {
            using var game = new StartedGame();
            RestartInCup(game, ("red", 0));
            var cups = game.Caches.CupCache;

            Tap<ContextMetagameView>().OnClicked();
            Current<CurrentCupViewController>(game).View.OnFixButton();
            // The only owned item that fixes a kart is selected already.
            Tap<ConsumeItemPopupView>().OnConsume();
            // The use's answer: the kart at full endurance, the item used up.
            game.RunUntil(() => cups.CurrentCup.GetKartStatus("kart-red").Endurance == 1000, 5);

            Assert.Equal("{\"itemId\":\"rebuild1\",\"kartId\":\"kart-red\",\"cupId\":\"cup_summer_games\"}", game.Server.LastRequest(Item + "consumeRebuildItem"));
            Assert.Equal(0, game.Caches.InventoryCache.GetConsumableItem("rebuild1").Amount);
            // The other items stay as they were.
            Assert.Equal(2, game.Caches.InventoryCache.GetItem("rankUpBasic1").Amount);
            Assert.Single(game.Caches.InventoryCache.Rewards);
        }

        [Fact]
        public void LowEnduranceWarningLeadsToBuyingAndUsingAnEnduranceItem()
        {
            using var game = new StartedGame();
            RestartInCup(game, ("red", 10));
            var cups = game.Caches.CupCache;

            Tap<ContextMetagameView>().OnClicked();
            Current<CurrentCupViewController>(game).View.OnRaceButton();
            // "NO" to racing with low endurance: no endurance item is owned, so the store for them opens.
            Tap<GenericPopupView>().OnRightButtonClick();
            game.RunUntil(() => Object.FindObjectsOfType<BuyItemPopupView>().Any(), 5);
            var cells = Object.FindObjectsOfType<BuyItemPopupView>().Single().GetComponentsInChildren<ConsumableStoreCellView>();
            ((IPointerClickHandler)cells[0].GetComponent<InputListener>()).OnPointerClick(null);
            Tap<BuyConsumableItemPopupView>().OnBuy();
            // The use's answer: the kart at full endurance.
            game.RunUntil(() => cups.CurrentCup.GetKartStatus("kart-red").Endurance == 1000, 5);

            Assert.Equal("{\"itemId\":\"endurance1\",\"amount\":1}", game.Server.LastRequest(Item + "buyConsumableItem"));
            Assert.Equal("{\"itemId\":\"endurance1\",\"kartId\":\"kart-red\",\"cupId\":\"cup_summer_games\"}", game.Server.LastRequest(Item + "consumeEnduranceItem"));
            Assert.Equal(480, game.Caches.PlayerCache.Hard);
        }

        [Fact]
        public void TutorialUpgradeStepLeadsToTheNextTutorialCupsRace()
        {
            using var game = new StartedGame();
            using var race = new RaceDrop(game);
            // A fresh install (the prefs hold the saved player), for a player with one kart who has won
            // the first tutorial cup.
            game.Quit();
            PlayerPrefs.DeleteAll();
            Restart(game,
                (Cup + "cups", "{\"cups\": [{\"cupId\": \"cup_tutorial_0\", \"progress\": {\"stars\": 1}}]}"),
                (Cup + "currentCups", "{}"),
                (Item + "getInventory", Inventory(("red", 1))),
                (Cup + "startCup", Answer(Cup + "startCup", json =>
                {
                    json["cup"]["cupId"] = "cup_tutorial_1";
                    json["cup"]["kartsStatus"] = Karts("red");
                })));
            var tutorial = game.Caches.TutorialCache;

            // The overlay over the Upgrade button, then the one over the level-up button.
            TapOverlay(game);
            Current<UpgradeViewController>(game);
            TapOverlay(game);
            game.RunUntil(() => Object.FindObjectsOfType<GenericPopupView>().Any(), 5);
            Tap<GenericPopupView>().OnSingleButtonClick();
            // Back on the main menu the next tutorial cup starts by itself, with the kart now of 55 CC.
            game.RunUntil(RaceRequested, 5);

            Assert.Equal(MetagameTutorialStep.Race, tutorial.CurrentStep);
            Assert.Equal("{\"cupId\":\"cup_tutorial_1\",\"selectedKarts\":[\"kart-red\"],\"teamCC\":55}", game.Server.LastRequest(Cup + "startCup"));
            Assert.Equal("kart-red", game.Caches.CupCache.CurrentCup.CurrentRaceKartId);
        }

        [Fact]
        public void TutorialRaceStepLeadsToTheFirstStoryCup()
        {
            using var game = new StartedGame();
            using var race = new RaceDrop(game);
            // A fresh install, for a player who has won both tutorial cups and done the upgrade step.
            game.Quit();
            PlayerPrefs.DeleteAll();
            EnvPlayerPrefs.SetInt("tutorialCurrentStep", (int)MetagameTutorialStep.Race);
            Restart(game,
                (Cup + "cups", "{\"cups\": [{\"cupId\": \"cup_tutorial_0\", \"progress\": {\"stars\": 1}}, {\"cupId\": \"cup_tutorial_1\", \"progress\": {\"stars\": 1}}]}"),
                (Cup + "currentCups", "{}"),
                (Cup + "startCup", Answer(Cup + "startCup", json => json["cup"]["cupId"] = "cup_summer_sword")));
            var tutorial = game.Caches.TutorialCache;

            // The overlay over the Race button leads to the story screen, whose Start ends the tutorial.
            TapOverlay(game);
            Current<StoryViewController>(game).View.OnStartCupClick();
            game.RunUntil(RaceRequested, 5);

            Assert.Equal(MetagameTutorialStep.Completed, tutorial.CurrentStep);
            Assert.Equal("{\"cupId\":\"cup_summer_sword\",\"selectedKarts\":[\"kart-red\"],\"teamCC\":50}", game.Server.LastRequest(Cup + "startCup"));
        }

        /// <summary>
        /// The one view of that type there is, for a tap on it.
        /// </summary>
        static T Tap<T>() where T : Object => Object.FindObjectsOfType<T>().Single();

        /// <summary>
        /// Steps until the wireframe presents a controller of that type.
        /// </summary>
        static T Current<T>(StartedGame game) where T : class
        {
            game.RunUntil(() => game.Wireframe.CurrentViewController is T, 5);
            return game.Wireframe.CurrentViewController as T;
        }

        /// <summary>
        /// A tap through the tutorial overlay's hole, on the button under it.
        /// </summary>
        static void TapOverlay(StartedGame game)
        {
            game.RunUntil(() => Object.FindObjectsOfType<RelayOverlayPanel>().Any(), 5);
            Tap<RelayOverlayPanel>().GetComponentsInChildren<Button>().Single().onClick.Invoke();
        }

        // The race factory has taken over once it built the gameplay view (the tests stop there).
        static bool RaceRequested() => Object.FindObjectsOfType<GameplayView>().Any();

        /// <summary>
        /// Drops the race a test leaves requested: the race factory's loading goes on after the request
        /// and would bring the race up in a later test. The track gets RaceSetup's round track when it
        /// loads (the track scenes aren't shipped); once the race is presented, it is unloaded with it.
        /// </summary>
        sealed class RaceDrop : IDisposable
        {
            readonly StartedGame game;

            public RaceDrop(StartedGame game)
            {
                this.game = game;
            }

            public void Dispose()
            {
                if (!RaceRequested())
                {
                    return;
                }

                SceneManager.sceneLoaded += Build;
                try
                {
                    Current<GameplayViewController>(game);
                }
                finally
                {
                    SceneManager.sceneLoaded -= Build;
                }
                SceneManager.UnloadSceneAsync(SceneManager.GetActiveScene().name);
                game.Step(1);
            }

            static void Build(Scene scene, LoadSceneMode mode)
            {
                var active = SceneManager.GetActiveScene();
                SceneManager.SetActiveScene(scene);
                RaceSetup.BuildTrack(4);
                SceneManager.SetActiveScene(active);
            }
        }

        /// <summary>
        /// The next run of the saved player, with these answers from its start.
        /// </summary>
        static void Restart(StartedGame game, params (string route, string json)[] answers)
        {
            foreach (var (route, json) in answers)
            {
                game.Server.SetAnswer(route, json);
            }
            game.Quit();
            game.Start();
        }

        /// <summary>
        /// Three rank 1 karts and no soft currency to level them: the main menu suggests the ranked cups.
        /// </summary>
        static void RestartShortOfSoft(StartedGame game)
        {
            Restart(game,
                ("metagame.playerHandler.authenticate", Answer("metagame.playerHandler.authenticate", json => json["player"]["player"]["softCurrency"] = 0)),
                (Item + "getInventory", Inventory(("red", 1), ("blue", 1), ("yellow", 1))));
        }

        /// <summary>
        /// In the story cup at its second track (so its race doesn't start by itself) with these karts'
        /// endurance, with no level items (the main menu then suggests the cup) and one rebuild item as the
        /// only consumable.
        /// </summary>
        static void RestartInCup(StartedGame game, params (string color, int endurance)[] karts)
        {
            Restart(game,
                (Cup + "currentCups", Answer(Cup + "currentCups", json =>
                {
                    json["cups"][0]["trackIndex"] = 1;
                    json["cups"][0]["kartsStatus"] = new JsonArray(karts.Select(k => JsonNode.Parse(
                        "{\"kartId\": \"kart-" + k.color + "\", \"endurance\": " + k.endurance + "}")).ToArray());
                })),
                (Item + "getInventory", Answer(Item + "getInventory", json =>
                {
                    json["inventory"].AsObject().Remove("levelUp");
                    foreach (var item in json["inventory"]["consumable"]["items"].AsArray().Where(i => (string)i["itemId"] != "rebuild1"))
                    {
                        item["amount"] = 0;
                    }
                })));
        }

        /// <summary>
        /// The route's answer file, changed by edit.
        /// </summary>
        static string Answer(string route, Action<JsonNode> edit)
        {
            var json = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", "routes", route + ".json")));
            edit(json);
            return json.ToJsonString();
        }

        /// <summary>
        /// The inventory answer with these karts: kart-color of character char_color, level 1, off cooldown.
        /// </summary>
        static string Inventory(params (string color, int rank)[] karts) => Answer(Item + "getInventory", json =>
            json["inventory"]["kart"]["karts"] = new JsonArray(karts.Select(k => JsonNode.Parse("{\"id\": \"kart-" + k.color
                + "\", \"character\": {\"partId\": \"char_" + k.color + "\", \"level\": 1, \"rank\": " + k.rank
                + ", \"cooldown\": \"2026-01-01T00:00:00Z\"}}")).ToArray()));

        /// <summary>
        /// A cup's kart statuses: these karts at full endurance.
        /// </summary>
        static JsonArray Karts(params string[] colors) =>
            new JsonArray(colors.Select(color => JsonNode.Parse("{\"kartId\": \"kart-" + color + "\", \"endurance\": 1000}")).ToArray());
    }
}
