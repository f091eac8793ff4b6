// Stand-in for UnityEngine.Keyframe (Unity 2018/2019): one key of an AnimationCurve, serialized as m_Time, m_Value and its tangents.
namespace UnityEngine
{
    public struct Keyframe
    {
        /// <summary>
        /// Unity's Keyframe also has inWeight, outWeight and weightedMode, which this stub lacks.
        /// </summary>
        [SerializeField] float m_Time, m_Value, m_InSlope, m_OutSlope;

        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            m_Time = time;
            m_Value = value;
            m_InSlope = inTangent;
            m_OutSlope = outTangent;
        }

        public float time { get { return m_Time; } set { m_Time = value; } }
        public float value { get { return m_Value; } set { m_Value = value; } }
        public float inTangent { get { return m_InSlope; } set { m_InSlope = value; } }
        public float outTangent { get { return m_OutSlope; } set { m_OutSlope = value; } }
    }
}
