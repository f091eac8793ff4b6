namespace BRIBEVEL.Kart.Client.UI.Gameplay
{
    /// <summary>
    /// The axis a Joystick keeps; the other is cleared.
    /// </summary>
    public enum JoystickMode
    {
        Horizontal,
        Vertical
    }
}
