namespace Grassland.Infrastructure
{
    using System;

    /// <summary>The text filter of the lists' search boxes.</summary>
    public static class FilterHelper
    {
        /// <summary>
        /// True when the search text is empty or the value contains it (ignoring case when asked);
        /// a null value matches only an empty search.
        /// </summary>
        public static bool TextFilter(this string value, string search, bool ignoreCase = false)
        {
            if (string.IsNullOrEmpty(search)) return true;
            if (value == null) return false;
            return value.IndexOf(search, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal) >= 0;
        }
    }
}
