using UnityEngine;

namespace NorvaDex.Utils {
    public static class CommonUtil {
        /// <summary>
        /// True when the object is active in the hierarchy, i.e. it and all its parents are active.
        /// </summary>
        public static bool GetActive(GameObject go) {
            return go != null && go.activeInHierarchy;
        }

        public static void SetActiveSelf(this GameObject go, bool state) {
            go.SetActive(state);
        }

        /// <summary>
        /// Sets the object and every child under it, so children hidden one by one show again.
        /// </summary>
        public static void SetActiveRecursively(GameObject go, bool state) {
            go.SetActiveRecursively(state);
        }
    }
}
