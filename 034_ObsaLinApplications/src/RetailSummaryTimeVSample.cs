/*
 * Wraps one summary property whose getter builds a fresh default SummaryVSample on every read, so
 * no instance is shared.
 */
using Grassland.Enterprise.Applications;
using System.ComponentModel.DataAnnotations;
namespace ObsaLin.Applications
{
    /// <summary>
    /// 实时计算结果
    /// </summary>
    public class RetailSummaryTimeVSample
    {
        /// <summary>
        /// 实时计算结果
        /// </summary>
        public SummaryVSample Summary
        {
            get { return new SummaryVSample(); }
        }
    }
}
