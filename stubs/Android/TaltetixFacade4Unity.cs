// Stand-in for the native SDK class com.hlsdk.TaltetixFacade4Unity (billing, alerts, toasts). It
// is no billing service: every payment answers unpaid, and what it would show is printed.
using UnityEngine;

namespace com.hlsdk
{
    public static class TaltetixFacade4Unity
    {
        public static void Init(object activity) { Engine.Output("[native] Init"); }

        /// <summary>The activity's lifecycle, which the SDK follows; nothing to do off a device.</summary>
        public static void OnStart() { }
        public static void OnStop() { }
        public static void OnDestroy() { }

        public static bool IsMusicOn() { return true; }

        public static bool IsBillingSupported() { return true; }

        /// <summary>Answers unpaid, as the SDK does when the payment does not go through.</summary>
        public static void DoBilling(int billingId)
        {
            Engine.Output("[native] DoBilling " + billingId);
            com.unity3d.player.UnityPlayer.UnitySendMessage("TaltetixListener", "TaltetixPaymentOnFailure", billingId + ":not paid");
        }

        public static void Toast(string msg, bool isLong) { Engine.Output("[toast] " + msg); }

        public static void ShowAlertDialog(string title, string msg, string centerBtn, string leftBtn, string rightBtn, bool cancelable)
        {
            Engine.Output("[alert] " + title + " | " + msg + " | " + string.Join(" ", new[] { leftBtn, centerBtn, rightBtn }).Trim());
        }

        public static void ShowMoreGame(bool useWebView) { Engine.Output("[native] more games"); }
    }
}
