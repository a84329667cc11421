namespace Grassland.Foundation
{
    using System.Collections.Specialized;
    /// <summary>
    /// Turns a query string into name and value pairs.
    /// </summary>
    public class QueryStringParser
    {
        public static NameValueCollection Parse(string queryString)
        {
            var collection = new NameValueCollection();

            // Input without a "?" returns an empty collection, so a bare "a=1" gives nothing.
            if (string.IsNullOrEmpty(queryString) || !queryString.Contains("?"))
            {
                return collection;
            }

            string[] queryParameters = queryString.Split('&');
            foreach (var item in queryParameters)
            {
                // Parts without "=" are dropped, and any text after a second "=" is lost.
                var splitedItem = item.Split('=');
                if (splitedItem.Length > 1)
                {
                    // Only the first key keeps the "?", so it and any path before it are cut off here; for example
                    // "x?a=1&b=2" gives a=1 and b=2.
                    var key = splitedItem[0].Substring(splitedItem[0].IndexOf('?') + 1).Trim('?', ' ');
                    var value = splitedItem[1].Trim();
                    // Add keeps repeated keys, so "a=1&a=2" gives the value "1,2" for a.
                    collection.Add(key, value);
                }
            }

            return collection;
        }
    }
}
