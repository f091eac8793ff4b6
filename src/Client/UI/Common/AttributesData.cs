 /*
  * Holds one attribute's value together with the min and max bounds that are used to scale it into
  * a fill fraction.
  */
 namespace BRIBEVEL.Kart.Client.UI.Common
{
    public class AttributesData
    {
        public float MinValue;
        public float MaxValue;
        public float Value;

        public AttributesData(float min, float max, float value)
        {
            MinValue = min;
            MaxValue = max;
            Value = value;
        }
    }
}
