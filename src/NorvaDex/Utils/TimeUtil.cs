/*
 * Formats integer durations as zero-padded clock strings. FormatMilliSecondsToString splits
 * milliseconds into whole seconds and a remainder. It passes the seconds to FormatSecondToString
 * for the mm:ss or h:mm:ss part, then appends the remainder cut to one, two or three digits.
 */
using UnityEngine;

namespace NorvaDex.Utils {
        public sealed class TimeUtil {
        private const string ZERO = "0";
        private const string DOUBLE_ZERO = "00";
            
		private TimeUtil() {

		}

        /// <summary>
        /// Example: 65432 ms with two digits gives 65 seconds and a remainder of 432, cut to 43, so
        /// "01:05:43". One digit gives "01:05:4", and any other digit count pads to three, as 7
        /// becomes "007". isShowHour defaults to false here, so an hour or more yields an empty
        /// time part.
        /// </summary>
        public static string FormatMilliSecondsToString(int time, int milliSecondsDigitNum = 2, bool isShowHour = false) {
            int sec = time / 1000;
            int tmp = time % 1000;
            if (milliSecondsDigitNum == 1) {
                tmp /= 100;
                return string.Format ("{0}:{1}", FormatSecondToString (sec, isShowHour), tmp);
            } else if (milliSecondsDigitNum == 2) {
                tmp /= 10;
                return string.Format ("{0}:{1}", FormatSecondToString (sec, isShowHour), tmp < 10 ? "0" + tmp : tmp.ToString ());
            } else {
                return string.Format ("{0}:{1}", FormatSecondToString (sec, isShowHour), tmp < 10 ? DOUBLE_ZERO + tmp : tmp < 100 ? "0" + tmp : tmp.ToString ());
            }
        }

        /// <summary>
        /// Under 60 minutes, returns mm:ss. At 60 minutes or more it returns h:mm:ss with an
        /// unpadded hour when isShowHour is true, and an empty string otherwise. Example: 3725 s
        /// gives 62 minutes, then hour 1, minutes 2, seconds 5, so "1:02:05".
        /// </summary>
        public static string FormatSecondToString(int seconds, bool isShowHour = true) {
            int minutes = seconds / 60, remainSec = seconds - minutes * 60;
            string tmp = string.Empty;
            if (minutes < 60) {
                tmp = string.Format ("{0}:{1}", minutes < 10 ? "0" + minutes : minutes.ToString (), remainSec < 10 ? "0" + remainSec : remainSec.ToString ());
            } else {
                if (isShowHour) {
                    int hour = seconds / (60 * 60);
                    minutes = minutes - (hour * 60);
                    tmp = string.Format ("{0}:{1}:{2}", hour, minutes < 10 ? "0" + minutes : minutes.ToString (), remainSec < 10 ? "0" + remainSec : remainSec.ToString ());
                }
            }
            
            return tmp;
        }

    }
}
