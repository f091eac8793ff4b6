using BRIBEVEL.Modules.GDPRHelperModule;

namespace BRIBEVEL.Modules
{
    /// <summary>
    /// Consent handling, over the native consent helper.
    /// </summary>
    public static class GDPRHelper
    {
        /// <summary>
        /// The native consent status, by its integer value.
        /// </summary>
        public enum GDPRConsentStatus
        {
            ConsentUnknown,
            ConsentNonPersonalized,
            ConsentPersonalized
        }

        public static void Initialize()
        {
            AndroidGDPRHelperBinding.Initialize();
        }
    }
}
