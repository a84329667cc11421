/*
 * Joins items into one string, one line per item, with each line's text produced by the caller's
 * itemString.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace BradaFen.Grassland.Infrastructure.Utility
{
    public class ListBuilder
    {
        public static string BuildList<T>(Func<T, string> itemString, IList<T> items)
        {
            StringBuilder result = new StringBuilder();
            // An empty list gives an empty string; every line, last included, ends with a newline.
            items.ToList().ForEach(x => result.AppendLine(itemString(x)));
            return result.ToString();
        }
    }
}
