using System;
using UnityEngine;

namespace NorvaDex.Utils {
    public static class FileUtil {
        /// <summary>
        /// The text of a resource such as "raw/conf", or null when there is none. onRead, when
        /// given, also receives the text.
        /// </summary>
        public static string ReadFile(string path, Action<string> onRead) {
            TextAsset asset = Resources.Load(path) as TextAsset;
            string text = asset == null ? null : asset.text;
            if (onRead != null) {
                onRead(text);
            }
            return text;
        }
    }
}
