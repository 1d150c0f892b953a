/*
 * Prepares text for right-to-left display with RTLSupport.FixRTL and converts digits between ASCII
 * and Persian forms.
 */
using System;
using UnityEngine;

namespace Main.Managers.AppcheManager
{
    public class PersianManager
    {
        public static RTLSupport rtlSupport = new RTLSupport();

        public static string toPersian(string input, bool doNumber = true)
        {
            // Digits are converted after FixRTL, so FixRTL still works on ASCII digits.
            string result = rtlSupport.FixRTL(input);
            if (doNumber == true)
                result = toPersianNum(result);
            return result;
        }

        public static string toPersianNum(string text)
        {
            // Each ASCII digit is replaced by its Persian digit one at a time, e.g. "105" becomes
            // "۱۰۵"; all other characters pass through unchanged.
            return text
                .Replace("0", "۰")
                .Replace("1", "۱")
                .Replace("2", "۲")
                .Replace("3", "۳")
                .Replace("4", "۴")
                .Replace("5", "۵")
                .Replace("6", "۶")
                .Replace("7", "۷")
                .Replace("8", "۸")
                .Replace("9", "۹");
        }
        /// <summary>
        /// Inverse of toPersianNum, so "۱۰۵" comes back as "105"; a null input throws
        /// NullReferenceException.
        /// </summary>
        public static string toEnglishNum(string persian)
        {
            return persian
                .Replace("۰", "0")
                .Replace("۱", "1")
                .Replace("۲", "2")
                .Replace("۳", "3")
                .Replace("۴", "4")
                .Replace("۵", "5")
                .Replace("۶", "6")
                .Replace("۷", "7")
                .Replace("۸", "8")
                .Replace("۹", "9");
        }
    }
}
