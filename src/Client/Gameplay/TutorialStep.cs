namespace BRIBEVEL.Kart.Client.Gameplay
{
    /// <summary>
    /// The in-race tutorial's steps in the order TutorialController goes through them; code compares
    /// them with &lt; and &gt;=, and LeftButtonControllerView takes step 2 as ControlIntroduction2.
    /// </summary>
    public enum TutorialStep
    {
        Introduction,
        ControlIntroduction1,
        ControlIntroduction2,
        WaitItem,
        UseItem,
        FinishRace,
        Done,

        // The controller views' gates, named after an earlier tutorial: each opens at the step
        // where the player needs that control (steering from ControlIntroduction2, the item display
        // while waiting for an item, item use at UseItem, drift and brake once it is done).
        Steer = ControlIntroduction2,
        BasicItemsHint = ControlIntroduction2,
        FinishLapTutorial = WaitItem,
        FinishRaceTutorial = UseItem,
        End = Done
    }
}
