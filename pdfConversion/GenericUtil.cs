/*
 * String extension helpers. One shows list titles only on UWP and Android. The other accepts text
 * only when it is not blank and holds none of the characters quote, slash, pipe, asterisk or angle
 * brackets.
 */
using System;
using Xamarin.Forms;

namespace pdfConversion
{
    static class GenericUtil
    {
        /// <summary>
        /// Every platform other than UWP and Android gets an empty title.
        /// </summary>
        public static string FormatListTitle(this string value)
        {
            var runtime = Device.RuntimePlatform;
            if (runtime == Device.UWP || runtime == Device.Android)
            {
                return value;
            }

            return string.Empty;
        }

        public static bool IsValidText(this string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }

            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }
            if (value.Contains("\"") || value.Contains("/") || value.Contains("|") || value.Contains("*") || value.Contains("<") || value.Contains(">"))
            {

                return false;
            }

            return true;
        }
    }
}
