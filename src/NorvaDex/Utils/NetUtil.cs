using System;
using System.Net.NetworkInformation;
using UnityEngine;

namespace NorvaDex.Utils {
    public static class NetUtil {
        /// <summary>
        /// Tells onResult, when given, whether a network is up; the answer is logged. timeout is the
        /// seconds a caller allows and is not needed by this local check.
        /// </summary>
        public static void checkConnection(Action<bool> onResult, int timeout) {
            bool up = NetworkInterface.GetIsNetworkAvailable();
            Debug.Log("network " + (up ? "available" : "not available"));
            if (onResult != null) {
                onResult(up);
            }
        }
    }
}
