/*
 * Builds filter text on it.Status from enum-style values, each written as its full type name plus
 * its value name. Generate joins equalities with OR and GenerateNot joins inequalities with AND,
 * so Generate(Ns.State.Open, Ns.State.Closed) gives "it.Status = Ns.State.Open OR it.Status =
 * Ns.State.Closed", and no arguments give an empty string.
 */
using System.Linq;

namespace ObsaLin.Common
{
    public class DocumentStatusQuery
    {
        public static string Generate(params object[] statuses)
        {
            var unitQueryFormat = "it.Status = {0}";
            var queryItems = statuses.Select(x => string.Format(unitQueryFormat, getFullName(x))).ToArray();
            return string.Join(string.Format(" {0} ", "OR"), queryItems);

        }
        public static string GenerateNot(params object[] statuses)
        {
            var unitQueryFormat = "it.Status != {0}";
            var queryItems = statuses.Select(x => string.Format(unitQueryFormat, getFullName(x))).ToArray();
            return string.Join(string.Format(" {0} ", "AND"), queryItems);

        }
        private static string getFullName(object status)
        {
            var fullname = status.GetType().FullName;
            return string.Format("{0}.{1}", fullname, status.ToString());
        }

    }
}
