/*
 * Runs the startup exchange with the metagame server: it signs in or creates a player while
 * loading configs, and only after both finish does it build or refresh the local caches.
 * MakeRequest joins the two requests with a TaskBarrier, and any failure swaps the success
 * completion for the caller's failure callback. The player data from the login response is kept in
 * a field so that RespondLoad or RespondReload can write it into the PlayerCache afterwards. Load
 * builds every cache from the loaded configs, while Reload only refreshes the player cache and so
 * needs a collection that Load has already filled.
 */
using UnityEngine;

namespace BRIBEVEL.Kart.Client.Metagame
{
  using Utils;

  public class LoaderClient
  {
    /// <summary>
    /// Task name for account creation, used for both AddTask and TaskDone so the two must match.
    /// </summary>
    private const string kCreatePlayer = "create_player";

    private readonly Player player;
    private readonly ClientFactory clientFactory;
    private readonly CacheCollection cacheCollection;
    private readonly ConfigCollection configCollection;
    private readonly MetagameUtils metagameUtils;

    /// <summary>
    /// Written by the create or authenticate success callback and read later by UpdateCaches.
    /// </summary>
    private Protos.Player playerData;

    public LoaderClient(Player player, ClientFactory clientFactory, CacheCollection cacheCollection,
      ConfigCollection configCollection, MetagameUtils metagameUtils)
    {
      this.player = player;
      this.clientFactory = clientFactory;
      this.cacheCollection = cacheCollection;
      this.configCollection = configCollection;
      this.metagameUtils = metagameUtils;
    }

    public void Load(System.Action success, System.Action<string, string> failure)
    {
      MakeRequest(
        () => { RespondLoad(success); },
        failure
      );
    }

    public void Reload(System.Action success, System.Action<string, string> failure)
    {
      MakeRequest(
        () => { RespondReload(success); },
        failure
      );
    }

    void MakeRequest(System.Action success, System.Action<string, string> failure)
    {
      var taskBarrier = new TaskBarrier();
      taskBarrier.AddCompletion(success);
      // load_configs is registered before any request is sent, so the barrier is already waiting
      // on it when a login callback reports its own task done.
      taskBarrier.AddTask("load_configs");

      if (!player.HasServerAccount())
      {
        taskBarrier.AddTask(kCreatePlayer);
        clientFactory.LoginClient.CreatePlayer((Protos.AuthenticatePlayerResponse data) =>
        {
          // The new token and player id are saved on the player before the create task is
          // released.
          player.Save(data.AccessToken, data.Player.Player.Id);
          playerData = data.Player.Player;
          taskBarrier.TaskDone(kCreatePlayer);
        },
          (code, error) =>
          {
            // The success completion is cleared and replaced with the failure callback before the
            // task is marked done, so the barrier ends in failure instead of success; the task is
            // still marked done so the barrier is not left waiting on it.
            taskBarrier.ClearCompletionCallbacks();
            taskBarrier.AddCompletion(() =>
            {
              failure(code, error);
            });
            taskBarrier.TaskDone(kCreatePlayer);
          });
      }
      else
      {
        taskBarrier.AddTask("authenticate");
        clientFactory.LoginClient.AuthenticatePlayer(player.AccessToken, (Protos.AuthenticatePlayerResponse data) =>
        {
          playerData = data.Player.Player;
          taskBarrier.TaskDone("authenticate");
        },
          (code, error) =>
          {
            taskBarrier.ClearCompletionCallbacks();
            taskBarrier.AddCompletion(() =>
            {
              failure(code, error);
            });
            taskBarrier.TaskDone("authenticate");
          });
      }

      // Configs are fetched into configCollection while the login request is outstanding; the
      // config failure path swaps completions the same way as the login paths.
      clientFactory.ConfigClient.GetMetagameConfigs(configCollection, () =>
      {
        taskBarrier.TaskDone("load_configs");
      }, (code, error) =>
      {
        taskBarrier.ClearCompletionCallbacks();
        taskBarrier.AddCompletion(() =>
        {
          failure(code, error);
        });
        taskBarrier.TaskDone("load_configs");
      });
    }

    void RespondLoad(System.Action success)
    {
      // Caches are built in dependency order: PlayerCache and CupCache exist before
      // InventoryCache, which takes both, and CupCache exists before TutorialCache.
      cacheCollection.PlayerCache = new PlayerCache(player, configCollection.PlayerConfig);
      cacheCollection.KartCache = new KartCache(new KartFactory(configCollection.AssetsConfig, configCollection.UpgradeConfig, configCollection.KartConfig));
      // KartCache and the CupCache profile factory each get their own KartFactory built from the
      // same three configs.
      cacheCollection.CupCache = new CupCache(configCollection.GameModesConfig,
        new Gameplay.GameplayPlayerProfileFactory(configCollection.AssetsConfig, configCollection.UpgradeConfig,
        new KartFactory(configCollection.AssetsConfig, configCollection.UpgradeConfig, configCollection.KartConfig)));
      cacheCollection.InventoryCache = new InventoryCache(configCollection.ItemConfig, cacheCollection.PlayerCache,
        cacheCollection.CupCache, new ItemFactory(configCollection.AssetsConfig, configCollection.ItemConfig, cacheCollection.PlayerCache), clientFactory);
      cacheCollection.TutorialCache = new TutorialCache(cacheCollection.CupCache, configCollection.GameModesConfig);
      cacheCollection.GachaCache = new GachaCache(configCollection.GachaConfig);
      cacheCollection.IapCache = new IapCache(configCollection.IapConfig);
      cacheCollection.StoreCache = new StoreCache();
      cacheCollection.TaskCache = new TaskCache(configCollection.TaskConfig);

      // IAP utilities and the badge system are set up only after the caches they are handed have
      // been created.
      Utils.IapUtils.Initialize(cacheCollection.IapCache, cacheCollection.PlayerCache);

      BadgeSystem.Initialize(cacheCollection, configCollection, metagameUtils);
      UpdateCaches(success);
    }

    void RespondReload(System.Action success)
    {
      UpdateCaches(success);
    }

    void UpdateCaches(System.Action success)
    {
      // Writes the player data saved by the login callback into the player cache; the success
      // callback is optional here.
      cacheCollection.PlayerCache.UpdateCache(playerData);

      if (success != null)
      {
        success();
      }
    }
  }
}
