// Stand-in for I2 Localization (namespace I2.Loc): the game only imports the namespace, so it holds just its manager's name.
namespace I2.Loc
{
    public static class LocalizationManager
    {
    }
}
