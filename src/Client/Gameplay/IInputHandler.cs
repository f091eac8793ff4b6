namespace BRIBEVEL.Kart.Client.Gameplay
{
    /// <summary>
    /// A component that feeds a kart's controls; RaceController switches them all on and off.
    /// </summary>
    public interface IInputHandler
    {
        void SetActive(bool active);
    }
}
