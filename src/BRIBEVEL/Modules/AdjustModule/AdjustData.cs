/*
 * Lazily loads the AdjustData asset through ModuleData.Load, caches it in a static field and
 * exposes its Android token as Token.
 */
using UnityEngine;

namespace BRIBEVEL.Modules.AdjustModule
{
    public class AdjustData : ModuleData
    {
        [SerializeField]
        private string iOSToken;

        [SerializeField]
        private string AndroidToken;

        private static AdjustData m_data;

        private static AdjustData Data
        {
            get
            {
                // A null result is not cached, so each later access tries the load again.
                if (m_data == null)
                    m_data = Load<AdjustData>();

                return m_data;
            }
        }

        public static string Token
        {
            get
            {
                return Data.AndroidToken;
            }
        }
    }
}
