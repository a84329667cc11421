/*
 * Holds currency format settings: a separate-symbol flag and a NumberFormatInfo from
 * System.Globalization.
 */
using Grassland.Declarative;
using System.Globalization;

namespace Grassland.Enterprise.Common
{
    [GrasslandConfigurations]
    public class FormatConfiguration
    {
        public CurrencyConfiguration Currency { get; set; }
    }

    public class CurrencyConfiguration
    {
        public bool UseDifferenctSymbol { get; set; }

        public NumberFormatInfo NumberFormatInfo { get; set; }
    }
}
