using BRIBEVEL.Kart.Client.Metagame;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.Gameplay
{
    /// <summary>
    /// A kart's physics attributes and endurance during a race. The original attributes start as
    /// those given to Setup; callers change a GetOriginal copy and save it back, and
    /// ResetOriginalAttributes returns to the ones given to Setup. Get gives what the kart drives
    /// with: the original attributes with the top speed scaled down to the endurance left, unless
    /// star power is on.
    /// </summary>
    public class KartPhysicsAttributesWrapper
    {
        private KartPhysicsAttributes setupAttributes;
        private KartPhysicsAttributes originalAttributes;
        private bool starPower;
        private int startEndurance;

        /// <summary>
        /// The endurance the kart has left, in the cup's units (its full endurance is the Endurance
        /// attribute).
        /// </summary>
        public int Endurance { get; private set; }

        /// <summary>
        /// The endurance left against the full endurance, 0 to 100.
        /// </summary>
        public float EndurancePercentage => Percentage(Endurance);

        /// <summary>
        /// The percentage the kart started the race with; hits take EndurancePercentage below it.
        /// </summary>
        public float FullEndurancePercentage => Percentage(startEndurance);

        public void Setup(KartPhysicsAttributes attributes)
        {
            setupAttributes = attributes.Clone();
            originalAttributes = attributes.Clone();
            SetupEndurance((int)attributes.Endurance);
        }

        public KartPhysicsAttributes Get()
        {
            var attributes = originalAttributes.Clone();
            if (!starPower)
            {
                attributes.TopSpeed *= EndurancePercentage / 100f;
            }

            return attributes;
        }

        /// <summary>
        /// A copy, so changing it does nothing until it is saved.
        /// </summary>
        public KartPhysicsAttributes GetOriginal()
        {
            return originalAttributes.Clone();
        }

        public void SaveOriginalAttributes(KartPhysicsAttributes attributes)
        {
            originalAttributes = attributes.Clone();
        }

        public void ResetOriginalAttributes()
        {
            originalAttributes = setupAttributes.Clone();
        }

        public void SetStarPower(bool active)
        {
            starPower = active;
        }

        public void SetupEndurance(int endurance)
        {
            Endurance = endurance;
            startEndurance = endurance;
        }

        public void SetEndurancePercentage(float percentage)
        {
            Endurance = Mathf.RoundToInt(setupAttributes.Endurance * Mathf.Clamp(percentage, 0f, 100f) / 100f);
        }

        /// <summary>
        /// More than the full endurance (a quick race gives 1000) counts as 100.
        /// </summary>
        private float Percentage(int endurance)
        {
            return endurance <= 0 ? 0f : Mathf.Min(100f, endurance * 100f / setupAttributes.Endurance);
        }
    }
}
