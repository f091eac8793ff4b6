/*
 * Groups one instance of each of the nine metagame config types in public fields, so a single
 * object can carry all the parsed configuration sections together.
 */
namespace BRIBEVEL.Kart.Client.Metagame
{
    public class ConfigCollection
    {
        public AssetsConfig AssetsConfig;
        public MetagameItemConfig ItemConfig;
        public UpgradeConfig UpgradeConfig;
        public KartConfig KartConfig;
        public GameModesConfig GameModesConfig;
        public GachaConfig GachaConfig;
        public PlayerConfig PlayerConfig;
        public IapConfig IapConfig;
        public TaskConfig TaskConfig;
    }
}
