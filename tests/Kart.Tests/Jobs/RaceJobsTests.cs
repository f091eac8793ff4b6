using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using BRIBEVEL.Kart.App;
using BRIBEVEL.Kart.Client.Gameplay;
using BRIBEVEL.Kart.Client.Gameplay.Ghost;
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Client.UI.GameModes;
using BRIBEVEL.Kart.Client.UI.GenericPopup;
using BRIBEVEL.Kart.Client.UI.Gameplay;
using BRIBEVEL.Kart.Client.UI.MainMenu;
using BRIBEVEL.Kart.Utils.AssetBundleLibrary;
using Kart.Tests.Gameplay;
using Kart.Tests.Start;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using Track = BRIBEVEL.Kart.Client.Gameplay.Track;

namespace Kart.Tests.Jobs
{
    // Race jobs from the main menu: a quick race, a cup race, and the ghost a cup race uploads. The track
    // scenes aren't shipped: RaceContent builds RaceSetup's round track in them. The player's kart steers
    // under the AI handlers once the race starts, as in the tutorial race, but uses its items from the HUD.
    [Collection("EngineLoop")]
    public class RaceJobsTests
    {
        const string Route = "metagame.cupHandler.";

        /// <summary>
        /// The main menu's quick race: the best kart against the server's bots for one lap of a random unlocked
        /// track, picking up an item box and using its item on the way, the results to finishQuickRace and its
        /// reward to the player; a quick race uploads no ghost.
        /// </summary>
        [Fact]
        public void QuickRaceRunsOneLapAndPaysTheServersReward()
        {
            using var game = new StartedGame();
            using var content = new RaceContent();
            var soft = game.Caches.PlayerCache.Soft;

            Object.FindObjectsOfType<MainMenuView>().Single().OnQuickRaceButton();
            var player = RunRace(game, null);

            Assert.Equal(1, player.Laps);
            var metrics = player.GetComponent<KartMetricsBehaviour>().Gameplay;
            Assert.True(metrics.ItemBoxesCaught > 0 && metrics.ItemsUsed > 0);
            Assert.All(Object.FindObjectsOfType<GameplayKart>().Where(k => k.IsAI), bot => Assert.True(bot.WayPointHandler.TraveledWaypoints > 8));
            Assert.Equal("{\"kartCC\":50}", game.Server.LastRequest(Route + "startQuickRace"));
            var finish = game.Server.LastRequest(Route + "finishQuickRace");
            Assert.Equal(4, finish.Split("\"playerId\"").Length - 1);
            Assert.Contains("\"kartId\":\"kart-red\"", finish);
            Assert.Equal(soft + 50, game.Caches.PlayerCache.Soft);
            Assert.Null(game.Server.LastRequest(Route + "uploadGhost"));
            NextToMainMenu(game);
        }

        /// <summary>
        /// The HUD's menu button leaves a quick race for the main menu over the garage, and the next quick race
        /// starts from there.
        /// </summary>
        [Fact]
        public void MenuButtonLeavesTheRaceAndTheNextRaceStarts()
        {
            using var game = new StartedGame();
            using var content = new RaceContent();

            Object.FindObjectsOfType<MainMenuView>().Single().OnQuickRaceButton();
            game.RunUntil(() => game.Wireframe.CurrentViewController is GameplayViewController, 10);
            Object.FindObjectsOfType<GameplayView>().Single().OnMenuButton();
            game.RunUntil(() => game.Wireframe.CurrentViewController is MainMenuViewController
                && Object.FindObjectsOfType<GarageFeaturedKartSpawnPoint>().Any(point => point.transform.childCount > 0), 10);

            Object.FindObjectsOfType<MainMenuView>().Single().OnQuickRaceButton();
            RunRace(game, null);
            NextToMainMenu(game);
        }

        /// <summary>
        /// A triple item picked up in a race gives three uses from the HUD's item button: the triple is the
        /// current item until the first use, None only after the third, and no shell is left on the kart. The
        /// bots leave the track at the start, so nothing but the button uses the shells.
        /// </summary>
        [Fact]
        public void TripleItemGivesThreeUsesFromTheItemButton()
        {
            using var game = new StartedGame();
            using var content = new RaceContent();
            Object.FindObjectsOfType<MainMenuView>().Single().OnQuickRaceButton();
            game.RunUntil(() => game.Wireframe.CurrentViewController is GameplayViewController, 10);
            var race = Object.FindObjectsOfType<RaceController>().Single();
            var player = race.Karts.Single(k => !k.IsAI);
            var started = false;
            race.RaceStarted += () => started = true;
            StepUntil(game, () => started, 20);
            foreach (var bot in race.Karts.Where(k => k.IsAI))
            {
                bot.gameObject.SetActive(false);
            }

            game.Step(10);
            // Items come and go on the wall clock: the frames take real time while the HUD rolls the item (a
            // second), and each use waits half a second after the last.
            void Run(float seconds)
            {
                for (var frame = 0; frame * StartedGame.Frame < seconds; frame++)
                {
                    game.Step(1);
                    Thread.Sleep(TimeSpan.FromSeconds(StartedGame.Frame));
                }
            }

            player.AddItem(ItemId.TripleGreenShell);
            Run(1.5f);
            var seen = new ItemId[4];
            for (var use = 0; use < 3; use++)
            {
                seen[use] = player.CurrentItem;
                Object.FindObjectsOfType<AnalogControllerView>().Single().OnItemUp();
                Run(0.6f);
            }
            seen[3] = player.CurrentItem;

            Assert.Equal(ItemId.TripleGreenShell, seen[0]);
            Assert.DoesNotContain(ItemId.None, seen.Take(3));
            Assert.Equal(ItemId.None, seen[3]);
            Assert.Empty(player.GetComponentsInChildren<BaseItem>());
            Assert.Equal(3, player.GetComponent<KartMetricsBehaviour>().Gameplay.ItemsUsed);
        }

        /// <summary>
        /// The next story cup started from the story screen (its first race starts at once), run for the cup's
        /// laps; the server doesn't ask for the ghost this time.
        /// </summary>
        [Fact]
        public void CupRaceRunsTheCupsLapsAndAdvancesTheCup()
        {
            using var game = new StartedGame();
            using var content = new RaceContent();
            var startRace = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", "routes", Route + "startRace.json"));
            game.Server.SetAnswer(Route + "startRace", startRace.Replace("\"uploadGhost\": true", "\"uploadGhost\": false"));
            var soft = game.Caches.PlayerCache.Soft;

            StartStoryCup(game);
            var player = RunRace(game, null);

            Assert.Equal(3, player.Laps);
            Assert.Contains("\"cupId\":\"cup_summer_games\"", game.Server.LastRequest(Route + "startRace"));
            var finish = game.Server.LastRequest(Route + "finishRace");
            Assert.Equal(4, finish.Split("\"playerId\"").Length - 1);
            // The kart's status carries the endurance the player finished with (items may wear it after the finish).
            var sent = JsonNode.Parse(finish);
            Assert.Equal("kart-red", (string)sent["kartStatus"]["kartId"]);
            Assert.Equal((int)sent["raceResults"]["results"].AsArray().Single(r => (string)r["playerId"] == "player-1")["endurance"], (int)sent["kartStatus"]["endurance"]);
            Assert.Equal(1, game.Caches.CupCache.CurrentCup.TrackIndex);
            Assert.Equal(soft + 100, game.Caches.PlayerCache.Soft);
            game.RunUntil(() => Object.FindObjectsOfType<VictoryPopupView>().Any(), 10);
            Object.FindObjectsOfType<VictoryPopupView>().Single().OnCloseButton();
            Assert.Null(game.Server.LastRequest(Route + "uploadGhost"));
            NextToMainMenu(game);
        }

        /// <summary>
        /// A cup race (shortened to one lap through RaceController.MaxLaps) whose start the server answers with
        /// uploadGhost: the player's recorded ghost goes to the signed URL, then ghostUploaded.
        /// </summary>
        [Fact]
        public void CupRaceUploadsThePlayersGhostWhenTheServerAsks()
        {
            using var game = new StartedGame();
            using var content = new RaceContent();

            StartStoryCup(game);
            RunRace(game, race => race.MaxLaps = 1);
            game.RunUntil(() => game.Server.LastRequest(Route + "ghostUploaded") != null, 10);

            Assert.Contains("{\"trackName\":\"REDWOOD\",\"laps\":1,\"kartCC\":50,", game.Server.LastRequest(Route + "uploadGhost"));
            var ghost = JsonUtility.FromJson<KartGhostSave>(game.Server.Uploaded("/ghosts/ghost-1"));
            Assert.Equal("REDWOOD", ghost.TrackName);
            Assert.Equal("player-1", ghost.PlayerId);
            // Recorded from the player's grid slot (the fourth: the player is the last racer).
            Assert.True(Vector3.Distance(Object.FindObjectsOfType<Track>().Single().SpawnPoints[3].position, ghost.Waypoints[0].Pos) < 5f);
            Assert.Equal("{\"ghostId\":\"ghost-1\"}", game.Server.LastRequest(Route + "ghostUploaded"));
        }

        /// <summary>
        /// A cup race whose ghost the signed URL doesn't take (plain HTTP to the storage's HTTPS port): the
        /// failed upload isn't confirmed with ghostUploaded.
        /// </summary>
        [Fact]
        public void FailedGhostUploadIsNotConfirmed()
        {
            using var game = new StartedGame();
            using var content = new RaceContent();
            game.Server.SetAnswer(Route + "uploadGhost", "{\"ghostID\": \"ghost-1\", \"signedUrl\": \"http://config-host.example/ghosts/ghost-1\"}");

            StartStoryCup(game);
            RunRace(game, race => race.MaxLaps = 1);
            game.RunUntil(() => game.Server.LastRequest(Route + "uploadGhost") != null, 10);
            var clock = Stopwatch.StartNew();
            while (clock.Elapsed < TimeSpan.FromSeconds(3))
            {
                game.Step(1);
            }

            Assert.Null(game.Server.Uploaded("/ghosts/ghost-1"));
            Assert.Null(game.Server.LastRequest(Route + "ghostUploaded"));
        }

        /// <summary>
        /// A won cup race whose cup results leave a bot out: its row shows no cup points, the others move to
        /// their cup places, and the victory popup follows.
        /// </summary>
        [Fact]
        public void CupResultsWithoutABotsEntryStillEndInTheVictoryPopup()
        {
            using var game = new StartedGame();
            using var content = new RaceContent();
            var finishRace = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", "routes", Route + "finishRace.json"));
            game.Server.SetAnswer(Route + "finishRace", finishRace.Replace("{\"playerId\": \"bot-3\", \"position\": 4, \"score\": 5}", "").Replace("\"score\": 6},", "\"score\": 6}"));

            StartStoryCup(game);
            RunRace(game, race => race.MaxLaps = 1);

            game.RunUntil(() => Object.FindObjectsOfType<VictoryPopupView>().Any(), 10);
        }

        /// <summary>
        /// A cup race whose finish the server refuses: the connection-error popup stands over the race's TRY AGAIN
        /// page; once its Try again has reconnected, TRY AGAIN sends the same results again and the cup advances.
        /// </summary>
        [Fact]
        public void RefusedFinishIsSentAgainAfterReconnecting()
        {
            using var game = new StartedGame();
            using var content = new RaceContent();
            game.Server.SetError(Route + "finishRace", "KAR-500", "try later");

            StartStoryCup(game);
            RunRace(game, race => race.MaxLaps = 1);
            var refused = game.Server.LastRequest(Route + "finishRace");
            game.RunUntil(() => game.Wireframe.CurrentViewController.TopMostViewController is GenericPopupViewController, 10);
            game.Server.SetError(Route + "finishRace", null, null);
            Object.FindObjectsOfType<GenericPopupView>().Single().OnSingleButtonClick();
            game.RunUntil(() => game.Server.LastRequest("metagame.playerHandler.authenticate") != null, 10);
            game.Step(30);

            Object.FindObjectsOfType<ResultsView>().Single().OnNextButton();
            game.RunUntil(() => game.Caches.CupCache.CurrentCup.TrackIndex == 1, 10);
            Assert.Equal(refused, game.Server.LastRequest(Route + "finishRace"));
            game.RunUntil(() => Object.FindObjectsOfType<VictoryPopupView>().Any(), 10);
        }

        static void StartStoryCup(StartedGame game)
        {
            Object.FindObjectsOfType<MainMenuView>().Single().OnRaceButton();
            game.RunUntil(() => game.Wireframe.CurrentViewController is StoryViewController, 5);
            ((StoryViewController)game.Wireframe.CurrentViewController).View.OnStartCupClick();
            game.RunUntil(() => Object.FindObjectsOfType<ChallengingRacePopupView>().Any(), 5);
            Object.FindObjectsOfType<ChallengingRacePopupView>().Single().OnRaceButtonClick();
        }

        /// <summary>
        /// Steps until the race's gameplay page is presented (setup may then change the race), hands the
        /// player's steering to the AI handlers when the race starts (their item use off, as the tutorial race has it), taps the HUD's item button while the
        /// player holds an item, and steps until the results page shows.
        /// </summary>
        static GameplayKart RunRace(StartedGame game, Action<RaceController> setup)
        {
            game.RunUntil(() => game.Wireframe.CurrentViewController is GameplayViewController, 10);
            var race = Object.FindObjectsOfType<RaceController>().Single();
            var player = race.Karts.Single(k => !k.IsAI);
            setup?.Invoke(race);
            race.RaceStarted += () =>
            {
                player.GetComponent<PlayerInputHandler>().enabled = false;
                player.gameObject.AddComponent<AIItemHandler>().enabled = false;
                player.gameObject.AddComponent<AIInputHandler>().Controllable = player.GetComponent<KartPhysics>();
            };
            StepUntil(game, () =>
            {
                // Items come and go on the wall clock: while the player holds one, the frames take real time.
                if (player.CurrentItem != ItemId.None && !player.FinishedRace)
                {
                    Object.FindObjectsOfType<AnalogControllerView>().Single().OnItemUp();
                    Thread.Sleep(TimeSpan.FromSeconds(StartedGame.Frame));
                }
                return Object.FindObjectsOfType<ResultsView>().Any();
            }, 120);
            return player;
        }

        /// <summary>
        /// Steps until done holds; fails once that many seconds have passed both in the game and in real time
        /// (a race is many frames of work, and the server's answers come in real time).
        /// </summary>
        static void StepUntil(StartedGame game, Func<bool> done, float seconds)
        {
            var clock = Stopwatch.StartNew();
            for (var frame = 0; !done(); frame++)
            {
                Assert.True(frame * StartedGame.Frame < seconds || clock.Elapsed.TotalSeconds < seconds, "not reached in " + seconds + " s");
                game.Step(1);
            }
        }

        /// <summary>
        /// Leaves the results for the main menu over the garage, until its deferred kart preview stands there.
        /// </summary>
        static void NextToMainMenu(StartedGame game)
        {
            Object.FindObjectsOfType<ResultsView>().Single().OnNextButton();
            game.RunUntil(() => game.Wireframe.CurrentViewController is MainMenuViewController
                && Object.FindObjectsOfType<GarageFeaturedKartSpawnPoint>().Any(point => point.transform.childCount > 0), 10);
            Assert.False(SceneManager.GetSceneByName("REDWOOD").isLoaded || SceneManager.GetSceneByName("GREEN").isLoaded);
        }

        /// <summary>
        /// While alive, each track scene that loads gets the round track built in it, as its scene file holds it.
        /// </summary>
        sealed class RaceContent : IDisposable
        {
            public RaceContent()
            {
                SceneManager.sceneLoaded += Build;
            }

            static void Build(Scene scene, LoadSceneMode mode)
            {
                if (scene.name != "GREEN" && scene.name != "REDWOOD")
                {
                    return;
                }

                var active = SceneManager.GetActiveScene();
                SceneManager.SetActiveScene(scene);
                RaceSetup.BuildTrack(4);
                SceneManager.SetActiveScene(active);
            }

            /// <summary>
            /// Unloads a track scene the test left loaded (the results page not left), so no race outlives it.
            /// </summary>
            public void Dispose()
            {
                SceneManager.sceneLoaded -= Build;
                foreach (var track in new[] { "GREEN", "REDWOOD" }.Where(track => SceneManager.GetSceneByName(track).isLoaded))
                {
                    SceneManager.UnloadSceneAsync(track);
                }
                EngineLoop.Step(StartedGame.Frame);
            }
        }
    }
}
