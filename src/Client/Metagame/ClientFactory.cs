/*
 * Builds and hands out the metagame clients, wiring each to the shared request queue and to the
 * configs and caches it needs. Each client property creates its client on first access through the
 * a ?? (a = new …) pattern and returns that same instance afterwards, so all callers share one
 * client per kind. The race-client methods instead build a new client on every call. The
 * AsyncRequester is created eagerly and given this factory, and it reaches the cup, inventory,
 * store and task clients through these properties only once its Start runs.
 */
using Protos.Metagame;
using BRIBEVEL.Kart.App;

namespace BRIBEVEL.Kart.Client.Metagame {
  public class ClientFactory {
    private readonly IAppDelegate appDelegate;
    private readonly CacheCollection cacheCollection;
    private readonly ConfigCollection configCollection;
    /// <summary>
    /// Only TaskClient and RankingClient receive this client as well as the queue; the other
    /// clients get the queue alone.
    /// </summary>
    private readonly MetagameClient client;
    private readonly MetagameClientQueue queue;

    /// <summary>
    /// Backing fields stay null until the matching property is first read.
    /// </summary>
    private KartClient kartClient;
    private LoginClient loginClient;
    private ConfigClient configClient;
    private PlayerClient playerClient;
    private InventoryClient inventoryClient;
    private CupClient cupClient;
    private GachaClient gachaClient;
    private StoreClient storeClient;
    private SyncClient syncClient;
    private TaskClient taskClient;
    private RankingClient rankingClient;

    public ClientFactory(
        IAppDelegate appDelegate,
        MetagameClient client,
        MetagameClientQueue queue,
        ConfigCollection configCollection,
        CacheCollection cacheCollection) {
      this.appDelegate = appDelegate;
      this.client = client;
      this.queue = queue;
      this.configCollection = configCollection;
      this.cacheCollection = cacheCollection;
      // Handing out this from the constructor works because AsyncRequester's constructor only
      // stores the reference and resets its set; no client is built at this point.
      this.AsyncRequester = new AsyncRequester(this, cacheCollection);
    }

    public AsyncRequester AsyncRequester { get; }

    public KartClient KartClient {
      get {
        return kartClient ?? (kartClient = new KartClient(
            this.queue,
            configCollection.ItemConfig,
            configCollection.UpgradeConfig,
            configCollection.KartConfig,
            cacheCollection.KartCache,
            cacheCollection.PlayerCache,
            cacheCollection.InventoryCache,
            cacheCollection.StoreCache
        ));
      }
    }

    public LoginClient LoginClient {
      get {
        return loginClient ?? (loginClient = new LoginClient(this.queue));
      }
    }

    public ConfigClient ConfigClient {
      get {
        return configClient ?? (configClient = new ConfigClient(this.queue));
      }
    }

    public PlayerClient PlayerClient {
      get {
        return playerClient ?? (playerClient = new PlayerClient(
        this.queue,
        cacheCollection.PlayerCache,
        configCollection.PlayerConfig
        ));
      }
    }

    public TaskClient TaskClient {
      get {
        return taskClient ?? (taskClient = new TaskClient(this.queue, this.client));
      }
    }

    public RankingClient RankingClient {
      get {
        return rankingClient ?? (rankingClient = new RankingClient(this.queue, this.client));
      }
    }

    public InventoryClient InventoryClient {
      get {
        return inventoryClient ?? (inventoryClient = new InventoryClient(
            this.queue,
            configCollection.ItemConfig,
            cacheCollection.PlayerCache,
            cacheCollection.InventoryCache,
            cacheCollection.KartCache,
            cacheCollection.CupCache
        ));
      }
    }

    public CupClient CupClient {
      get {
        // The profile factory and the kart factory are created inside this initializer, so they
        // are built once and live as long as the cached CupClient.
        return cupClient ?? (cupClient = new CupClient(
            queue, configCollection.GameModesConfig, cacheCollection.CupCache,
            cacheCollection.KartCache, new Gameplay.GameplayPlayerProfileFactory(
              configCollection.AssetsConfig,
              configCollection.UpgradeConfig,
              new KartFactory(
                configCollection.AssetsConfig,
                configCollection.UpgradeConfig,
                configCollection.KartConfig)
            )
        ));
      }
    }

    public GachaClient GachaClient {
      get {
        return gachaClient ?? (gachaClient = new GachaClient(this.queue, cacheCollection.InventoryCache,
            cacheCollection.PlayerCache, cacheCollection.KartCache, cacheCollection.StoreCache,
            cacheCollection.GachaCache));
      }
    }

    public StoreClient StoreClient {
      get {
        return storeClient ?? (storeClient = new StoreClient(this.queue, cacheCollection.StoreCache,
            cacheCollection.PlayerCache, cacheCollection.InventoryCache, cacheCollection.KartCache,
            cacheCollection.GachaCache));
      }
    }

    public SyncClient SyncClient {
      get {
        return syncClient ?? (syncClient = new SyncClient(this.queue, this.appDelegate,
            cacheCollection.PlayerCache));
      }
    }

    /// <summary>
    /// Not cached: every call returns a new local race client.
    /// </summary>
    public IRaceClient CreateRaceClientLocal() {
      return new RaceClientLocal();
    }

    /// <summary>
    /// Also built fresh on each call, unlike the properties above. It is given the queue and eight
    /// caches, including the tutorial cache that no other client here receives.
    /// </summary>
    public IRaceClient CreateRaceClientCup() {
      return new RaceClientCup(this.queue, cacheCollection.CupCache,
          cacheCollection.PlayerCache, cacheCollection.InventoryCache,
          cacheCollection.KartCache, cacheCollection.GachaCache, cacheCollection.StoreCache, cacheCollection.TutorialCache);
    }

    /// <summary>
    /// Looks up the kart by id in the kart cache and combines it with the cached player id and
    /// name. The last argument is the constant 1000 for every profile.
    /// </summary>
    public Gameplay.GameplayPlayerProfile CreatePlayerProfile(string kartId) {
      var kart = cacheCollection.KartCache.GetKart(kartId);
      return new Gameplay.GameplayPlayerProfile(cacheCollection.PlayerCache.Id, cacheCollection.PlayerCache.Name, kart, 1000);
    }
  }
}
