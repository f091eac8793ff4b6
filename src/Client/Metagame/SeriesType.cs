/*
 * The kinds of race series: tutorial, event or story.
 */
namespace BRIBEVEL.Kart.Client.Metagame
{
    public enum SeriesType
    {
        Tutorial,
        Event,
        Story
    }
}
