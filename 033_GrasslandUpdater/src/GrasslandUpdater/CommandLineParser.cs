/*
 * Turns command-line arguments into a dictionary of option names and values, read as strict pairs.
 * Any malformed sequence returns null instead of a partial dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrasslandUpdater
{
    /// <summary>
    /// A simple class for parsing command-line options
    /// </summary>
    public class CommandLineParser
    {
        public CommandLineParser(string[] args)
        {
            this.args = args;
        }
        public IDictionary<string, string> Parse()
        {
            IDictionary<string, string> dic = new Dictionary<string, string>();
            // Starts at index 2, so the first two arguments are never examined.
            for (int i = 2; i < args.Count(); i++)
            {
                if ((args[i].StartsWith("-") || args[i].StartsWith("/")))
                {
                    if (i + 1 < args.Count())
                    {
                        // A value starting with "-" fails the whole parse, but one starting with
                        // "/" is accepted as a value.
                        if (args[i + 1].StartsWith("-"))
                        {
                            return null;
                        }
                        else
                        {
                            // Only the first character is stripped, so "-path" becomes key "path".
                            // A repeated option makes Dictionary.Add throw ArgumentException.
                            // Example: {a, b, "-path", "C:\x"} gives {path: "C:\x"}.
                            dic.Add(args[i].Substring(1), args[i + 1]);
                            i++;
                        }
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }

            }
            return dic;
        }
        private string[] args;
    }
}
