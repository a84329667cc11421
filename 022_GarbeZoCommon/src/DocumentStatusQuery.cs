/*
 * Builds text filters on it.Status from status values, writing each value as its type's full name
 * followed by its ToString result.
 */
using System.Linq;

namespace GarbeZo.Common
{
    public class DocumentStatusQuery
    {
        /// <summary>
        /// Conditions are joined by OR, so Generate(S.Open, S.Closed) for a type X.S gives
        /// it.Status = X.S.Open OR it.Status = X.S.Closed; no arguments yield an empty string.
        /// </summary>
        public static string Generate(params object[] statuses)
        {
            string unitQueryFormat = "it.Status = {0}";

            var conditions = statuses.Select(x =>
                 string.Format(unitQueryFormat, getFullName(x))
              ).ToArray();

            return string.Join(string.Format(" {0} ", "OR"), conditions);
        }

        /// <summary>
        /// Conditions are joined by AND, so the result excludes every listed status.
        /// </summary>
        public static string GenerateNot(params object[] statuses)
        {
            string unitQueryFormat = "it.Status != {0}";

            var conditions = statuses.Select(x =>
                 string.Format(unitQueryFormat, getFullName(x))
              ).ToArray();

            return string.Join(string.Format(" {0} ", "AND"), conditions);
        }

        private static string getFullName(object status)
        {
            var fullName = status.GetType().FullName;

            return string.Format("{0}.{1}", fullName, status.ToString());
        }
    }
}
