/*
 * Attribute holding display and grouping settings for an action; ActionName defaults to the
 * decorated member's name, capitalized and passed through DisplayNameHelper.ToSeparatedWords.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Grassland.Declarative
{
    public class GrasslandActionTabAttribute : Attribute
    {
        public GrasslandActionTabAttribute([CallerMemberName]string defaultActionName = null)
        {
            this.ActionName = DisplayNameHelper.ToSeparatedWords(GrasslandActionTabAttribute.FirstCharToUpper(defaultActionName));
        }

        public string GroupName { get; set; }

        public int? GroupOrder { get; set; }

        public string ActionName { get; set; }

        public int? ActionOrder { get; set; }

        public string LargeImage { get; set; }

        public string SmallImage { get; set; }

        public string SplitOptions { get; set; }

        public string Icon { get; set; }
  
        public string Color { get; set; }

        /// <summary>
        /// True only when SplitOptions is non-null and non-empty.
        /// </summary>
        public bool Split => !String.IsNullOrEmpty(SplitOptions);        

        public static string FirstCharToUpper(string input)
        {
            // Null or empty input is returned as is, so Substring(1) never runs on it.
            if (string.IsNullOrEmpty(input)) return input;
            // Only the first character is uppercased, using the current culture, so "saveFile"
            // becomes "SaveFile".
            return input.First().ToString().ToUpper() + input.Substring(1);
        }
    }
}
