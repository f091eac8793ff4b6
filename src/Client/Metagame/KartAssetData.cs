using System;
using System.Reflection;
using BRIBEVEL.Kart.Utils;
using BRIBEVEL.Kart.Utils.TypeId;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.Metagame
{
    
    [Serializable]
    public class KartAssetDataMap : TypeIdMap<string, KartAssetData>
    {
        public KartAssetDataMap(KartAssetData[] types) : base(types) { }
        
        /// <summary>
        /// Drops the last three characters, so "001_common_T1" becomes "001_common". This only
        /// works for single-digit tiers.
        /// </summary>
        public static string KeyToAssetId(string key) => key[..^3]; //Removes Tier "_T#" from the end
        
        /// <summary>
        /// Reads only the last character, so tiers above 9 are parsed wrongly, and a non-digit
        /// throws FormatException.
        /// </summary>
        public static int KeyToTier(string key) => int.Parse(key.Substring(key.Length - 1)); //Get the tier from key "001_common_T1"
        
        public KartAssetData GetById(string kartKey)
        {
           // Keys are the asset id plus a tier suffix, and only the id is looked up.
           var kartAssetData = CloneEntry(base.GetById(KeyToAssetId(kartKey)));
           // Tier is written onto a copy of the entry, so each caller keeps the tier of its own
           // lookup.
           kartAssetData.Tier = KeyToTier(kartKey);
           return kartAssetData;
        }

        private static KartAssetData CloneEntry(KartAssetData source) =>
            (KartAssetData)typeof(object)
                .GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(source, null);
    }

    [Serializable]
    public class KartAssetData : TypeId<string>
    {
        [SerializeField] private string prefabName;
        [SerializeField] private string materialName;
        [SerializeField] private string[] kartTypes;
        [SerializeField] private KartPhysicsAttributes physicsAttributes;
        [SerializeField] private Sprite icon;
        [SerializeField] private string characterPrefabName;

        public string PrefabName => prefabName;
        public string MaterialName => materialName;
        public string[] KartTypes => kartTypes;
        public KartPhysicsAttributes PhysicsAttributes => physicsAttributes;
        public Sprite Icon => icon;
        public string CharacterPrefabName => characterPrefabName;
        public int Tier { get; set; }
        /// <summary>
        /// Rebuilds the key from Id and Tier, the reverse of KeyToAssetId and KeyToTier.
        /// </summary>
        public string Key => $"{Id}_T{Tier.ToString()}"; 

        public KartAssetData(string name, string id) : base(name, id) { }
    }

    [CreateAssetMenu(menuName = "Kart/Kart Asset Data Map")]
    public class KartAssetDataMapAsset : ScriptableObjectWrapper<KartAssetDataMap> { }
    
    [Serializable]
    public class KartPhysicsAttributes
    {
        public float Acceleration;
        public float Attack;
        public float Defense;
        public float Drift;
        public float Endurance;
        public float Handling;
        public float Mass;
        public float OffRoad;
        public float TopSpeed;
        public float Turbo;
     
        public KartPhysicsAttributes Clone()
        {
            return new KartPhysicsAttributes()
            {
                Acceleration = Acceleration,
                Attack = Attack,
                Defense = Defense,
                Drift = Drift,
                Endurance = Endurance,
                Handling = Handling,
                Mass = Mass,
                OffRoad = OffRoad,
                TopSpeed = TopSpeed,
                Turbo = Turbo
            };
        }

        /// <summary>
        /// Upper bound for a tier: the best quality for the tier with a +0.3 modifier on every
        /// attribute.
        /// </summary>
        public static KartPhysicsAttributes MaxAttributesByTier(int tier, UpgradeConfig upgradeConfig, KartPhysicsAttributes baseAttr)
        {
            KartQuality quality = upgradeConfig.MaxQualityByTier(tier);
            KartPhysicsAttributes kartModifiers = new KartPhysicsAttributes()
            {
                Acceleration = 0.3f,
                Attack = 0.3f,
                Defense = 0.3f,
                Drift = 0.3f,
                Endurance = 0.3f,
                Handling = 0.3f,
                Mass = 0.3f,
                OffRoad = 0.3f,
                TopSpeed = 0.3f,
                Turbo = 0.3f
            };
            return Apply(upgradeConfig, baseAttr, kartModifiers, quality);
        }
        
        /// <summary>
        /// Lower bound for a tier: the worst quality with a -0.3 modifier on every attribute.
        /// </summary>
        public static KartPhysicsAttributes MinAttributesByTier(int tier, UpgradeConfig upgradeConfig, KartPhysicsAttributes baseAttr)
        {
            KartQuality quality = upgradeConfig.MinQualityByTier(tier);
            KartPhysicsAttributes kartModifiers = new KartPhysicsAttributes()
            {
                Acceleration = -0.3f,
                Attack = -0.3f,
                Defense = -0.3f,
                Drift = -0.3f,
                Endurance = -0.3f,
                Handling = -0.3f,
                Mass = -0.3f,
                OffRoad = -0.3f,
                TopSpeed = -0.3f,
                Turbo = -0.3f,
            };
            return Apply(upgradeConfig, baseAttr, kartModifiers, quality);
        }
        
        /// This will apply the attribute variations of the kart using a quality configuration as a factor.
        public static KartPhysicsAttributes Apply(
            UpgradeConfig upgradeConfig, KartPhysicsAttributes baseAttr, KartPhysicsAttributes kartModifiers, KartQuality quality)
        {
            // The divisors scale each attribute's gain: a larger value means a smaller relative
            // change, so Drift and Handling at 25 hardly move, while Endurance at 0.666 changes
            // more than the gain itself.
            var maxAttrIncrease = new KartPhysicsAttributes
            {
                Acceleration = 6f,
                Attack = 1f,
                Defense = 1f,
                Drift = 25f,
                Endurance = 0.666f,
                Handling = 25f,
                Mass = 1f,
                OffRoad = 1f,
                TopSpeed = 6f,
                Turbo = 6f
                
            };
            
            // One gain for the quality is shared by all attributes.
            var relativeGain = upgradeConfig.CalculateTotalGain(quality);

            return new KartPhysicsAttributes
            {
                Acceleration = ApplyAttributeLevelGain(baseAttr.Acceleration, kartModifiers.Acceleration, relativeGain, maxAttrIncrease.Acceleration),
                Attack = ApplyAttributeLevelGain(baseAttr.Attack, kartModifiers.Attack, relativeGain, maxAttrIncrease.Attack),
                Defense = ApplyAttributeLevelGain(baseAttr.Defense, kartModifiers.Defense, relativeGain, maxAttrIncrease.Defense),
                Drift = ApplyAttributeLevelGain(baseAttr.Drift, kartModifiers.Drift, relativeGain, maxAttrIncrease.Drift),
                Endurance = ApplyAttributeLevelGain(baseAttr.Endurance, kartModifiers.Endurance, relativeGain, maxAttrIncrease.Endurance),
                Handling = ApplyAttributeLevelGain(baseAttr.Handling, kartModifiers.Handling, relativeGain, maxAttrIncrease.Handling),
                Mass = ApplyAttributeLevelGain(baseAttr.Mass, kartModifiers.Mass, relativeGain, maxAttrIncrease.Mass),
                OffRoad = ApplyAttributeLevelGain(baseAttr.OffRoad, kartModifiers.OffRoad, relativeGain, maxAttrIncrease.OffRoad),
                TopSpeed = ApplyAttributeLevelGain(baseAttr.TopSpeed, kartModifiers.TopSpeed, relativeGain, maxAttrIncrease.TopSpeed),
                Turbo = ApplyAttributeLevelGain(baseAttr.Turbo, kartModifiers.Turbo, relativeGain, maxAttrIncrease.Turbo)
            };
        }
        
        /// <summary>
        /// base * (1 + (gain + modifier - 1) / relevance). With base 10, gain 1, modifier 0.3 and
        /// relevance 6, this gives 10 * 1.05 = 10.5. When gain + modifier = 1 the value is
        /// unchanged.
        /// </summary>
        private static float ApplyAttributeLevelGain(float baseValue, float modifier, float relativeGain, float relevanceValue)
        {
            // Cada grado de mejora aporta un valor acumulativo fracional (Level) de modificadores estadisticos
            // El Total de mejora de todas las escalas de calidad para todos los atributos deveria ser todo el recorrido de la peor calidad a la mejor posible
            // Los modificadores basicos de nuestros attributos alteran el valor base, pero para tener el minimo y el máximo posibles cuando llegamos a la máxima calidad
            // (recorrido de la peor a la mejor calidad) devemos restar/sumar el impacto que tiene esta al multiplicarse por la mejora relativa. 
            
            return baseValue * (1 + (relativeGain + modifier -1) / relevanceValue);
        }
    }

    [Serializable]
    public class KartConstants
    {
        public float AirSteer;
        public float DriftSwingForce;
        public float DriftSwingDuration;
        public float MaxDriftAngle;
        public float MinDriftAngle;
        public float SidewaysFriction;
        public float SpringDampening;
        public float SpringForce;
        public float SuspensionDistance;
        public float IntervalToUseItems;
        public float DelayBeforeSetItem;
        public float RescueDelay;
        public float MinDriftTime;
        public float InvulnerabilityTime;
        
        public AnimationCurve SteerCurve;
        
        public AnimationCurve AISteerSmoother;
        public float AITrickChance;

        [Header("Steering Helper Constants")]
        public float FrontRaycastSizeBase;//Base distance of the raycast. Accelerates with speed.
        public float FrontRaycastSizeSpeedModifier;//Speed that the distance of the raycast is increased. (Speed / this = extra distance)
        public float MaxAngleOfRotation; //Maximum angle that the steering helper can apply
        public float MinAngleOfRotation; //Minimum angle that the steering helper can apply
        public float ExponentialDecay;
    }
}
