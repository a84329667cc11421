using System;
using System.Linq;
using System.Management;
using System.Security.Cryptography;
using System.Text;

namespace Grassland
{
    /// <summary>
    /// The fingerprint of this machine that a licence can be bound to: a hash of the processor,
    /// main board and BIOS identifiers, shown as five groups of four hex digits.
    /// </summary>
    public static class FingerPrintGenerator
    {
        private static string value;

        public static string Value()
        {
            if (value != null) return value;
            var source = identifier("Win32_Processor", "ProcessorId") + "|" +
                         identifier("Win32_BaseBoard", "SerialNumber") + "|" +
                         identifier("Win32_BIOS", "SerialNumber");
            using (var sha = SHA256.Create())
            {
                var hex = string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(source)).Take(10).Select(b => b.ToString("X2")));
                value = string.Join("-", Enumerable.Range(0, 5).Select(i => hex.Substring(i * 4, 4)));
            }
            return value;
        }

        /// <summary>The first non-empty value of the WMI class's property; empty when WMI has none.</summary>
        private static string identifier(string wmiClass, string property)
        {
            try
            {
                using (var searcher = new ManagementObjectSearcher("SELECT " + property + " FROM " + wmiClass))
                {
                    foreach (ManagementObject item in searcher.Get())
                    {
                        var text = Convert.ToString(item[property]);
                        if (!string.IsNullOrWhiteSpace(text)) return text.Trim();
                    }
                }
            }
            catch (Exception ex) when (ex is ManagementException || ex is PlatformNotSupportedException || ex is TypeInitializationException || ex is UnauthorizedAccessException)
            {
            }
            return string.Empty;
        }
    }
}
