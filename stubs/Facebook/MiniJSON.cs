// Stands in for Facebook.MiniJSON (the Facebook SDK's JSON reader); objects come out as Dictionary<string, object>.
namespace Facebook.MiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json)
        {
            return global::SimpleJson.SimpleJson.DeserializeObject(json);
        }
    }
}
