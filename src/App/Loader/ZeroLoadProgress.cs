namespace BRIBEVEL.Kart.App.Loader
{
    /// <summary>
    /// Holds a name's place in a progress map at 0 until the real load replaces it.
    /// </summary>
    public class ZeroLoadProgress : ILoadProgress
    {
        public string LoadName { get; }
        public float LoadProgress => 0f;

        public ZeroLoadProgress(string name)
        {
            LoadName = name;
        }
    }
}
