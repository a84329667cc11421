// Stand-in for Prism 4: UriQuery, the name/value pairs of a navigation query, and UriParsingHelper,
// which splits a navigation Uri (relative or absolute) into its path and its query.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Microsoft.Practices.Prism
{
    public class UriQuery : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly List<KeyValuePair<string, string>> entries = new List<KeyValuePair<string, string>>();

        public UriQuery() { }

        /// <summary>Parses "a=1&amp;b=2", with or without a leading "?".</summary>
        public UriQuery(string query)
        {
            if (string.IsNullOrEmpty(query)) return;
            foreach (var part in query.TrimStart('?').Split('&'))
            {
                if (part.Length == 0) continue;
                int equals = part.IndexOf('=');
                string name = equals < 0 ? part : part.Substring(0, equals);
                string value = equals < 0 ? string.Empty : part.Substring(equals + 1);
                Add(Uri.UnescapeDataString(name), Uri.UnescapeDataString(value));
            }
        }

        /// <summary>The value of the first entry named <paramref name="key"/>, or null.</summary>
        public string this[string key]
        {
            get
            {
                foreach (var entry in entries)
                    if (string.Equals(entry.Key, key, StringComparison.Ordinal)) return entry.Value;
                return null;
            }
        }

        public void Add(string name, string value)
        {
            if (name == null) throw new ArgumentNullException(nameof(name));
            entries.Add(new KeyValuePair<string, string>(name, value));
        }

        /// <summary>
        /// "?a=1&amp;b=2", or an empty string when there are no entries. Only the characters that
        /// would break the pairs apart ('%', '&amp;', '=') are escaped.
        /// </summary>
        public override string ToString()
        {
            if (entries.Count == 0) return string.Empty;
            var builder = new StringBuilder();
            foreach (var entry in entries)
            {
                builder.Append(builder.Length == 0 ? '?' : '&');
                builder.Append(Escape(entry.Key)).Append('=').Append(Escape(entry.Value));
            }
            return builder.ToString();
        }

        private static string Escape(string text)
        {
            return (text ?? string.Empty).Replace("%", "%25").Replace("&", "%26").Replace("=", "%3D");
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() => entries.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public static class UriParsingHelper
    {
        /// <summary>
        /// The part of the Uri before its query: "OrderV" for the relative "OrderV?id=1", the
        /// absolute path ("/OrderV") for an absolute Uri.
        /// </summary>
        public static string GetAbsolutePath(Uri uri)
        {
            if (uri == null) throw new ArgumentNullException(nameof(uri));
            if (uri.IsAbsoluteUri) return uri.AbsolutePath;
            string text = uri.OriginalString;
            int question = text.IndexOf('?');
            return question < 0 ? text : text.Substring(0, question);
        }

        /// <summary>The query of the Uri without its "?", or an empty string.</summary>
        public static string GetQuery(Uri uri)
        {
            if (uri == null) throw new ArgumentNullException(nameof(uri));
            string text = uri.OriginalString;
            int question = text.IndexOf('?');
            return question < 0 ? string.Empty : text.Substring(question + 1);
        }

        public static UriQuery ParseQuery(Uri uri) => new UriQuery(GetQuery(uri));
    }
}
