/*
 * String extensions for Persian text and URLs, where StripMadahiTitle runs both the title and the
 * name through ApplyPersianYeKe so they compare in the same letter forms.
 */
using Torrorex.Shared.Models.Account;
using System;
using System.Linq;
using System.Text;

namespace Torrorex.Shared.Helpers
{
    /// <summary>
    /// String Extensions
    /// </summary>
    public static class StringExts
    {
        /// <summary>
        /// Replaces Arabic variations of Yeh and Kaf with their Persian forms.
        /// </summary>
        /// <param name="input">Input string</param>
        /// <returns>String</returns>
        public static string ApplyPersianYeKe(this string input)
        {
            return input.Replace("ى", "ی").Replace("ي", "ی").Replace("ك", "ک").Replace("\u200C", "\u200C");
        }
        public static string StripMadahiTitle(this string title, string madahName)
        {
            // Titles without a dash, or a blank name, come back unchanged.
            if (string.IsNullOrEmpty(title) || title.Split('-').Length <= 1 || string.IsNullOrWhiteSpace(madahName)) return title;
            var strippedTitle = new StringBuilder();
            var segments = title.Split('-');
            // Only the name's last word is sought in the first segment, so "A B - C - D" with name
            // "X B" yields "C-D", trimmed and rejoined.
            if (segments[0].ApplyPersianYeKe().Contains(madahName.Split(' ').Last().ApplyPersianYeKe()))
            {
                for (int i = 1; i < segments.Length; i++)
                {
                    strippedTitle.Append(segments[i].Trim());
                    if (i < segments.Length - 1)
                    {
                            strippedTitle.Append("-");
                    }
                }
                return strippedTitle.ToString();
            }
            return title;
        }
        public static string FillUrlSpaces(this string value)
        {
            // Only spaces are escaped, and other characters pass through as is.
            return value.Replace(" ","%20");
        }
    }
}
