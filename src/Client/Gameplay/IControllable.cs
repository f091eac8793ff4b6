namespace BRIBEVEL.Kart.Client.Gameplay
{
    /// <summary>
    /// What a driver (player, AI, ghost or test input handler) asks of the kart it drives.
    /// </summary>
    public interface IControllable
    {
        void SetAccelerating(float value);

        void SetBraking(float value);

        void SetJumping(float value);

        void SetSteering(float value);

        void OnUseItem();
    }
}
