/*
 * Debug panel that writes each kart physics attribute into its own text label, using the value's
 * default string form. It shows a snapshot: labels change only when UpdateAttributes is called
 * again.
 */
using BRIBEVEL.Kart.Client.Metagame;
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.Gameplay
{
    public class DebugAttributesView : MonoBehaviour
    {
        [SerializeField] private Text Acceleration;
        [SerializeField] private Text Attack;
        [SerializeField] private Text Defense;
        [SerializeField] private Text Drift;
        [SerializeField] private Text Endurance;
        [SerializeField] private Text Handling;
        [SerializeField] private Text Mass;
        [SerializeField] private Text OffRoad;
        [SerializeField] private Text TopSpeed;
        [SerializeField] private Text Turbo;
        
        /// <summary>
        /// All ten labels are overwritten on every call, so each serialized label must be assigned
        /// in the inspector or this call throws.
        /// </summary>
        public void UpdateAttributes(KartPhysicsAttributes attributes)
        {
            Acceleration.text = $"{attributes.Acceleration}";
            Attack.text = $"{attributes.Attack}";
            Defense.text = $"{attributes.Defense}";
            Drift.text = $"{attributes.Drift}";
            Endurance.text = $"{attributes.Endurance}";
            Handling.text = $"{attributes.Handling}";
            Mass.text = $"{attributes.Mass}";
            OffRoad.text = $"{attributes.OffRoad}";
            TopSpeed.text = $"{attributes.TopSpeed}";
            Turbo.text = $"{attributes.Turbo}";
        }
    }
}
