/*
 * Drives the started game through its main-menu hub, top bar, name change, tasks, settings,
 * Facebook account screens and connection popups, acting on the views directly and stepping the
 * engine until a condition holds. Each test builds a StartedGame in a using block so it is
 * disposed when the test ends. Changed server behaviour is set with SetAnswer or SetError, then
 * brought in either by Quit and Start or by stopping the test server so the client reconnects. The
 * helpers at the end find children and labels by GameObject name, read private fields by
 * reflection and wait for popups. Being in the EngineLoop collection, these tests never run in
 * parallel with the others in it.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using BRIBEVEL;
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Client.UI.Framework;
using BRIBEVEL.Kart.Client.UI.Common;
using BRIBEVEL.Kart.Client.UI.GenericPopup;
using BRIBEVEL.Kart.Client.UI.MainMenu;
using BRIBEVEL.Kart.Client.UI.Settings;
using BRIBEVEL.Kart.Client.UI.Tasks.Source.Leaderboard;
using BRIBEVEL.Kart.Client.UI.Tasks.Source.Rewards;
using BRIBEVEL.Kart.Client.UI.Tasks.Source.Tasks;
using BRIBEVEL.Kart.Utils.AssetBundleLibrary;
using Facebook.Unity;
using GameServer;
using Kart.Tests.Start;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Kart.Tests.Jobs
{
    // Main-menu hub, top bar, player name, settings, tasks and the connection popups, from the started game.
    [Collection("EngineLoop")]
    public class MiscJobsTests
    {
        [Fact]
        public void MainMenuNavigatesAndBackAndTheTopBarFollowsTheCaches()
        {
            using var game = new StartedGame();
            // The started game opens on the main menu; the cast throws if another controller is
            // current.
            var menu = (MainMenuViewController)game.Wireframe.CurrentViewController;
            var topBar = TopBar(game);

            // The back button shows on the Upgrade screen and hides again once the menu is back.
            menu.View.OnUpgradeButton();
            game.RunUntil(() => game.Wireframe.CurrentViewController is UpgradeViewController, 5);
            Assert.True(Child(topBar, "backButton").activeSelf);
            topBar.OnBackClick();
            game.RunUntil(() => game.Wireframe.CurrentViewController is MainMenuViewController, 5);
            Assert.False(Child(topBar, "backButton").activeSelf);

            // The route's authenticate answer gives 10000 soft, so adding 250 must show 10250; the
            // label updates on a later frame, hence RunUntil.
            game.Caches.PlayerCache.AddSoft(250);
            game.RunUntil(() => Label(topBar, "goldWalletLabel") == "10250", 5);

            // The store button's offers badge, as the menu's prefab carries it, counts the offers.
            var badge = Object.Instantiate(Placeholder.Create("OffersBadge"), menu.View.transform).GetComponent<BadgeView>();
            // A badge made from a placeholder has no type set, so the serialized field is written
            // through JsonUtility, with the enum given as its integer. Step(1) lets the badge read
            // the store cache.
            JsonUtility.FromJsonOverwrite("{\"type\": " + (int)BadgeType.Store_Offers + "}", badge);
            game.Step(1);
            Assert.Equal("2", Label(badge, "label"));
            // No frame is stepped here, so the badge must react to the cache change at once: with
            // one offer left it shows no count, only the small glow.
            game.Caches.StoreCache.RemoveOffer(game.Caches.StoreCache.Offers[0].OfferId);
            Assert.Equal("", Label(badge, "label"));
            Assert.True(Child(badge, "smallGlow").activeSelf);
        }

        [Fact]
        public void TappingTheNameRenamesThePlayerOnTheServerAndTheTopBar()
        {
            using var game = new StartedGame();
            var topBar = TopBar(game);

            topBar.OnChangeNameClick();
            // Top fails the test unless a ChangeNameViewController is on top.
            var changeName = Top<ChangeNameViewController>(game).View;
            var input = Child(changeName, "nameInputField").GetComponent<InputField>();
            Assert.Equal("Player", input.text);
            input.text = "Speedy";
            changeName.ChangeName();
            // Unity's bool conversion is false for a destroyed object, so this waits until the
            // popup is gone.
            game.RunUntil(() => !changeName, 5);

            Assert.Equal("{\"name\":\"Speedy\"}", game.Server.LastRequest("metagame.playerHandler.changeName"));
            Assert.Equal("Speedy", game.Caches.PlayerCache.Name);
            Assert.Equal("Speedy", Label(topBar, "playerNameLabel"));
        }

        [Fact]
        public void TasksScreenClaimsAMilestoneRewardAndShowsTheLeaderboard()
        {
            using var game = new StartedGame();
            var menu = (MainMenuViewController)game.Wireframe.CurrentViewController;

            menu.View.OnTasksButton();
            var tasks = (TasksViewController)game.Wireframe.CurrentViewController;
            // The task cells appear on later frames; Cells gives an empty array until the grid has
            // any.
            game.RunUntil(() => Cells<TasksCellView>(tasks.View.CellCollection).Length > 0, 5);
            // The one ongoing task, the win task, has its 10-point milestone's reward waiting in the stash.
            var task = Cells<TasksCellView>(tasks.View.CellCollection).Single();
            Assert.True(Child(task, "claimBtn").activeSelf);

            task.OnMilestoneRewardsInfo();
            var rewards = Top<RewardsPopupViewController>(game).View;
            var milestones = Cells<RewardInfoCell>(rewards.CellCollection);
            // Only the first milestone, whose reward is in the stash, offers a claim.
            Assert.Equal(new[] { true, false }, milestones.Select(cell => Child(cell, "claimBtn").activeSelf));
            milestones[0].OnClaim();
            // The milestone reward adds 100 soft: 10000 becomes 10100.
            game.RunUntil(() => game.Caches.PlayerCache.Soft == 10100, 5);
            Assert.Equal("{\"instanceIds\":[\"reward-1\"]}", game.Server.LastRequest("metagame.itemHandler.claimStashRewardsByID"));
            // No stashed reward is left for any of task_win's sources, and no cell offers a claim
            // any more.
            Assert.Empty(game.Caches.InventoryCache.GetRewardFromSources(game.Caches.TaskCache.GetTaskEvent("task_win").GetAllSources()));
            Assert.DoesNotContain(Cells<RewardInfoCell>(rewards.CellCollection), cell => Child(cell, "claimBtn").activeSelf);
            rewards.OnCloseButton();
            game.RunUntil(() => !rewards, 5);

            task.OnLeaderboard();
            // Waits for both the leaderboard popup and its first cells, which follow the ranking
            // request.
            game.RunUntil(() => game.Wireframe.CurrentViewController.TopMostViewController is LeaderboardViewController top
                && Cells<LeaderboardCell>(top.View.CellCollection).Length > 0, 5);
            var leaderboard = Top<LeaderboardViewController>(game).View;
            var ranking = Cells<LeaderboardCell>(leaderboard.CellCollection).Select(cell => Label(cell, "positionLabel") + " " + Label(cell, "nameLabel"));
            Assert.Equal("{\"taskId\":\"task_win\"}", game.Server.LastRequest("metagame.taskHandler.ranking"));
            Assert.Equal(new[] { "1 Ace", "2 Player", "3 Bee" }, ranking);
            // The highlight cell repeats the player's own position.
            Assert.Equal("2", Label(Child(leaderboard, "playerHighlightCell").transform, "positionLabel"));
        }

        [Fact]
        public void TasksScreenClaimsTheRankRewardOfAFinishedTask()
        {
            using var game = new StartedGame();
            // The stash's reward is task_level_up's rank reward: its source's tier is the task's end in milliseconds.
            var rank = "rank-task_level_up-" + game.Caches.TaskCache.GetTaskEvent("task_level_up").GetEndDate().ToMillis();
            // Renaming the stash reward's source turns the milestone reward into task_level_up's
            // rank reward; Quit and Start make the client load the changed inventory.
            game.Server.SetAnswer("metagame.itemHandler.getInventory", File.ReadAllText(RouteFile("metagame.itemHandler.getInventory")).Replace("milestone-task_win-10", rank));
            game.Quit();
            game.Start();

            ((MainMenuViewController)game.Wireframe.CurrentViewController).View.OnTasksButton();
            var tasks = (TasksViewController)game.Wireframe.CurrentViewController;
            game.RunUntil(() => Cells<TasksCellView>(tasks.View.CellCollection).Length > 0, 5);
            // task_level_up is listed under the Finished tab, where its rank reward can be
            // claimed.
            tasks.View.OnTabSelect((int)TasksViewController.TasksTab.Finished);
            var task = Cells<TasksCellView>(tasks.View.CellCollection).Single();
            Assert.True(Child(task, "claimBtn").activeSelf);
            task.OnClaimRewards();

            game.RunUntil(() => game.Caches.PlayerCache.Soft == 10100, 5);
            Assert.Equal("{\"instanceIds\":[\"reward-1\"]}", game.Server.LastRequest("metagame.itemHandler.claimStashRewardsByID"));
            // The cells are fetched again, since the claim refreshes the list.
            Assert.False(Child(Cells<TasksCellView>(tasks.View.CellCollection).Single(), "claimBtn").activeSelf);
        }

        [Fact]
        public void LostConnectionShowsTheErrorPopupUntilTryAgainReconnectsAndReloads()
        {
            using var game = new StartedGame();
            var topBar = TopBar(game);

            // The returned action restarts the server; until then each Try Again fails.
            var restart = Stop(game.Server);
            Popup(game, "Connection Error").OnSingleButtonClick();
            // Still down: the popup comes again. Then back up, but signing in fails: again.
            var popup = Popup(game, "Connection Error");
            restart();
            // The server is up again, but authenticate answers with an error, so the reconnect
            // still ends in the Connection Error popup.
            game.Server.SetError(Authenticate, "KAR-500", "try later");
            popup.OnSingleButtonClick();
            popup = Popup(game, "Connection Error");
            // Null code and message clear the error; the 12345 soft in the new answer proves the
            // data was reloaded.
            game.Server.SetError(Authenticate, null, null);
            game.Server.SetAnswer(Authenticate, File.ReadAllText(RouteFile(Authenticate)).Replace("10000", "12345"));
            popup.OnSingleButtonClick();

            game.RunUntil(() => game.Caches.PlayerCache.Soft == 12345, 5);
            game.RunUntil(() => Label(topBar, "goldWalletLabel") == "12345", 5);
            // Nothing is left over the main menu once the reload ends.
            Assert.IsType<MainMenuViewController>(game.Wireframe.CurrentViewController.TopMostViewController);
        }

        [Fact]
        public void MaintenanceAndUpdateRequiredAnswersShowTheirPopups()
        {
            using var game = new StartedGame();

            // The server restarts into maintenance: signing in again is refused.
            game.Server.SetError(Authenticate, "KAR-503", "maintenance");
            Stop(game.Server)();
            Popup(game, "Connection Error").OnSingleButtonClick();
            var maintenance = Popup(game, "Maintenance");
            // Still in maintenance: its popup comes again, though at the host's pace the answer comes within the
            // first one's fade-out.
            maintenance.OnSingleButtonClick();
            // Real time passes between frames so the server's answer can arrive while the engine
            // keeps stepping; then Popup waits for the popup that follows.
            for (var frame = 0; frame < 5; frame++)
            {
                Thread.Sleep(100);
                game.Step(1);
            }
            maintenance = Popup(game, "Maintenance");
            game.Server.SetError(Authenticate, null, null);
            game.Server.SetAnswer(Authenticate, File.ReadAllText(RouteFile(Authenticate)).Replace("10000", "12345"));
            maintenance.OnSingleButtonClick();
            game.RunUntil(() => game.Caches.PlayerCache.Soft == 12345, 5);
            Assert.IsType<MainMenuViewController>(game.Wireframe.CurrentViewController.TopMostViewController);

            // Later it restarts with a new version out.
            game.Server.SetError(Authenticate, "KAR-426", "update");
            Stop(game.Server)();
            Popup(game, "Connection Error").OnSingleButtonClick();
            // Its OK quits: the host's loop stops.
            Popup(game, "Update required").OnSingleButtonClick();
            // The host's loop reads QuitRequested to stop.
            Assert.True(EngineLoop.QuitRequested);
        }

        [Fact]
        public void SettingsVolumeIsSavedAndReadAtTheNextStart()
        {
            using var game = new StartedGame();

            TopBar(game).OnSettingsClick();
            var settings = Top<SettingsPopupViewController>(game).View;
            // Setting the value does not call the handler here, so OnAudioSliderMove is called by
            // hand to apply it.
            Child(settings, "audioSlider").GetComponent<Slider>().value = 0.25f;
            settings.OnAudioSliderMove();
            Assert.Equal(0.25f, AudioListener.volume);
            settings.OnCloseClick();
            game.RunUntil(() => !settings, 5);

            // The next run starts at the engine's full volume until the saved one is read.
            game.Quit();
            // The volume is reset first, so the check after Start only passes if the saved 0.25 is
            // read.
            AudioListener.volume = 1f;
            game.Start();
            Assert.Equal(0.25f, AudioListener.volume);
        }

        [Fact]
        public void FacebookLinksThisPlayerAndRecoversAnotherAfterARestart()
        {
            using var game = new StartedGame();
            // The common bundle is kept to check that the restart reuses the same instance.
            var bundles = AssetBundleLibrary.GetInstance().BundleCommon;
            TopBar(game).OnSettingsClick();
            var facebook = Top<SettingsPopupViewController>(game).View.FacebookProvider;
            // Nobody is signed in.
            Assert.True(Child(facebook, "panelConnect").activeSelf);

            // A Facebook account the server knows no player for: this player is linked to it.
            FB.SetTestAccount("fb-1", "Pat", "fb-token-1");
            // A KAR-400 from getPlayerWithFacebookID means no player has this account, so the
            // client links the current one.
            game.Server.SetError(FacebookPlayer, "KAR-400", "no player");
            facebook.OnConnectPress();
            game.RunUntil(() => game.Caches.PlayerCache.GetSyncProviderId(SyncProviderType.Facebook) == "fb-1", 5);
            Assert.True(Child(facebook, "panelDisconnect").activeSelf);
            Assert.True(Child(facebook, "labelInUse").activeSelf);
            Assert.Equal("{\"providerId\":\"fb-1\",\"token\":\"fb-token-1\"}", game.Server.LastRequest("metagame.accountHandler.linkFacebookAccount"));

            // Another account, linked to another player: loading it restarts the game as that player.
            facebook.OnDisconnectPress();
            Assert.True(Child(facebook, "panelConnect").activeSelf);
            Assert.False(Child(facebook, "labelInUse").activeSelf);
            FB.SetTestAccount("fb-2", "Sam", "fb-token-2");
            game.Server.SetError(FacebookPlayer, null, null);
            // A known account: the client loads player-2, and the next authenticate answers as
            // Sam.
            game.Server.SetAnswer(FacebookPlayer, "{\"playerId\": \"player-2\", \"accessToken\": \"token-player-2\", \"name\": \"Sam\", \"level\": 7}");
            game.Server.SetAnswer(Authenticate, File.ReadAllText(RouteFile(Authenticate)).Replace("player-1", "player-2").Replace("\"Player\"", "\"Sam\""));
            facebook.OnConnectPress();
            // The right button accepts loading the other account's player.
            Popup(game, "Account Conflict").OnRightButtonClick();

            // After the restart the new wireframe and caches are reached through private fields of
            // the client factory's app delegate and its game initializer.
            var restarted = Field(Field(game.ClientFactory, "appDelegate"), "gameInitializer");
            var wireframe = (SceneWireframe)Field(restarted, "wireframe");
            // As at the first start, until the menu's deferred kart preview stands in the new garage.
            game.RunUntil(() => wireframe.CurrentViewController is MainMenuViewController
                && Object.FindObjectsOfType<GarageFeaturedKartSpawnPoint>().Any(point => point.transform.childCount > 0), 10);
            var player = ((CacheCollection)Field(restarted, "cacheCollection")).PlayerCache;
            Assert.Equal("player-2", player.Id);
            Assert.Equal("Sam", player.Name);
            // The authenticate request carries the access token from the getPlayerWithFacebookID
            // answer.
            Assert.Contains("\"accessToken\":\"token-player-2\"", game.Server.LastRequest(Authenticate));
            Assert.Same(bundles, AssetBundleLibrary.GetInstance().BundleCommon);
            // Signs the test account out of FB once the test is done.
            FB.LogOut();
        }

        const string FacebookPlayer = "metagame.accountHandler.getPlayerWithFacebookID";
        const string Authenticate = "metagame.playerHandler.authenticate";

        static string RouteFile(string route)
        {
            // Route files sit under data/routes in the build output; data itself is the root
            // passed to Server.Start.
            return Path.Combine(AppContext.BaseDirectory, "data", "routes", route + ".json");
        }

        // Stops the server (the client's connection drops); the action starts it again on the same ports.
        static Action Stop(Server server)
        {
            // The ports are read before Stop so the restart reuses them.
            int tcp = server.TcpPort, https = server.HttpsPort;
            server.Stop();
            return () => server.Start(Path.Combine(AppContext.BaseDirectory, "data"), tcp, https);
        }

        static TopBarView TopBar(StartedGame game)
        {
            // The top bar lives in the garage controller's view; Single fails unless there is
            // exactly one.
            return game.Wireframe.GarageController.View.GetComponentsInChildren<TopBarView>().Single();
        }

        // The controller on top of the current screen: the popup the player sees.
        static T Top<T>(StartedGame game) where T : ViewController
        {
            // Assert.IsType fails the test on another type and otherwise returns the cast
            // controller.
            return Assert.IsType<T>(game.Wireframe.CurrentViewController.TopMostViewController);
        }

        // Waits for a popup to open and be seen; its title is checked.
        static GenericPopupView Popup(StartedGame game, string title)
        {
            // The limit is 15 rather than 5, leaving time for the failed connection to surface;
            // ten more steps let the popup show before its title is read.
            game.RunUntil(() => game.Wireframe.CurrentViewController.TopMostViewController is GenericPopupViewController, 15);
            game.Step(10);
            var popup = Top<GenericPopupViewController>(game).View;
            Assert.Equal(title, Label(popup, "textTitle"));
            return popup;
        }

        static GameObject Child(Component view, string name)
        {
            // Inactive children are included, so hidden buttons can be checked with activeSelf;
            // First throws when no child has the name.
            return view.GetComponentsInChildren<Transform>(true).First(t => t.name == name).gameObject;
        }

        static T[] Cells<T>(CellCollectionView grid)
        {
            // A grid with no cell views yet gives an empty array instead of null.
            return ((ScrollableCellGrid)grid).CellViews?.Cast<T>().ToArray() ?? new T[0];
        }

        static object Field(object target, string name)
        {
            // Only non-public instance fields are searched; an unknown name makes GetField return
            // null and the call throw.
            return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
        }

        static string Label(Component view, string name)
        {
            return Child(view, name).GetComponent<Text>().text;
        }
    }
}
