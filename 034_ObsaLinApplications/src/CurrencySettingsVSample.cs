/*
 * Exposes two constant currency strings for display, a positive amount and its negative
 * counterpart.
 */
using System.ComponentModel.DataAnnotations;
using Grassland.Business;
using Grassland.Declarative;

namespace ObsaLin.Applications
{
    /// <summary>
    /// 货币设置 CurrencySettings
    /// </summary>
    public class CurrencySettingsVSample
    {
        /// <summary>
        /// 取正数样例
        /// </summary>
        public string Positive
        {
            get {  return "SGD123,456,789.00";}
        }

        /// <summary>
        /// 取负数样例
        /// </summary>
        public string Negative
        {
            // Negative amounts are shown in parentheses rather than with a minus sign.
            get { return "(SGD123,456,789.00)"; }
        }
    }
}
