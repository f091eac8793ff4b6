/*
 * Connects Unity to a native Android GDPR consent library. Initialize names the singleton and
 * calls the native Init with the current activity. The static methods query or grant consent
 * directly, and the two instance methods turn string results into static events. In the editor,
 * every static method except Initialize skips native work, and Initialize itself creates no native
 * class there.
 */
using System;
using UnityEngine;

namespace BRIBEVEL.Modules.GDPRHelperModule
{
    public class AndroidGDPRHelperBinding : AutoCreateManager<AndroidGDPRHelperBinding>
    {
        public static event Action<GDPRHelper.GDPRConsentStatus> OnConsentResolvedBindingAction;
        public static event Action<bool> OnShouldAskForConsentUpdatedBindingAction;

        private static AndroidJavaObject GDPRHelperWrapper;

        public static void Initialize()
        {
            // Configure Singleton:
            Instance.name = "AndroidGDPRHelperBinding";

            if (Application.isEditor)
            {
                return;
            }

            // The class handle is created only once, but the native Init runs again on every
            // Initialize call.
            if (GDPRHelperWrapper == null)
            {
                GDPRHelperWrapper = new AndroidJavaClass("com.bribevel.libs.gdpr.unity.GDPRHelperWrapper");
            }

            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            using (AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                GDPRHelperWrapper.CallStatic("Init", currentActivity);
            }
        }

        public void OnConsentResolved(string consentResult)
        {
            // The string must be an integer, so "1" is cast to the enum member with value 1.
            // int.Parse throws on anything else, and an out-of-range number is still cast as it
            // is.
            GDPRHelper.GDPRConsentStatus consentStatus = (GDPRHelper.GDPRConsentStatus)(int.Parse(consentResult));
            OnConsentResolvedBindingAction?.Invoke(consentStatus);
        }

        public void OnShouldAskForConsentUpdated(string shouldAskForConsentString)
        {
            // bool.Parse accepts "true" or "false" in any letter case and throws on anything else.
            bool shouldAskForConsent = bool.Parse(shouldAskForConsentString);
            OnShouldAskForConsentUpdatedBindingAction?.Invoke(shouldAskForConsent);
        }

        public static bool ShouldAskForConsent()
        {
            if (Application.isEditor)
            {
                return false;
            }

            // On device, this needs Initialize to have set GDPRHelperWrapper first.
            return GDPRHelperWrapper.CallStatic<bool>("shouldAskForConsent");
        }

        public static void GrantConsent()
        {
            if (Application.isEditor)
            {
                return;
            }

            GDPRHelperWrapper.CallStatic("grantConsent");
        }

        public static bool UserIsInGDPRCountry()
        {
            if (Application.isEditor)
            {
                return false;
            }

            return GDPRHelperWrapper.CallStatic<bool>("userIsInGDPRCountry");
        }

        public static GDPRHelper.GDPRConsentStatus GetCurrentConsentStatus()
        {
            if (Application.isEditor)
            {
                return GDPRHelper.GDPRConsentStatus.ConsentUnknown;
            }

            return (GDPRHelper.GDPRConsentStatus)GDPRHelperWrapper.CallStatic<int>("getCurrentConsentStatus");
        }
    }
}
