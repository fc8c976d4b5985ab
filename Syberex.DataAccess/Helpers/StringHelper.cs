/*
 * String helpers for titles and URLs: one drops the leading hyphen-separated segment of a title
 * when that segment names the given madah, the other percent-encodes spaces.
 */
using System.Linq;
using System.Text;
using Torrorex.Shared.Helpers;

namespace Syberex.DataAccess.Helpers
{
    public static class StringHelper
    {
        public static string StripMadahiTitle(string title, string madahName)
        {
            if (string.IsNullOrEmpty(title) || title.Split('-').Length <= 1)
            {
                return title;
            }

            var result = new StringBuilder();

            var parts = title.Split('-');
            var actualMadah = parts[0].ApplyPersianYeKe();
            // Only the last space-separated word of madahName is matched, after ApplyPersianYeKe
            // on both sides; e.g. title "Haj Ali - Song - Live" with madahName "Haj Ali" gives
            // "Song-Live", trimmed and rejoined without spaces.
            var actualMadahName = madahName.Split(' ').Last().ApplyPersianYeKe();

            if (actualMadah.Contains(actualMadahName))
            {
                for (var i = 1; i < parts.Length; i++)
                {
                    result.Append(parts[i].Trim());

                    if (i < parts.Length - 1)
                    {
                        result.Append("-");
                    }
                }

                return result.ToString();
            }

            return title;
        }

        public static string FillUrlSpaces(string value)
        {
            return value.Replace(" ", "%20");
        }
    }
}
