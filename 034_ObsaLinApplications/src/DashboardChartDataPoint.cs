/*
 * Holds one named point of dashboard chart data as four decimal amounts (sales excluding paid,
 * paid, received and credited), all of which stay settable after construction.
 */
using System.Windows.Forms;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Enterprise.Common;

namespace ObsaLin.Applications
{
    public class DashboardChartDataPoint
    {
        /// <summary>
        /// Arguments come in the order name, sales, paid, credited, received, so callers must pass
        /// credited before received even though the properties list Received first.
        /// </summary>
        public DashboardChartDataPoint(string name, decimal salesExcludePaid, decimal paid, decimal credited, decimal received)
        {
            DataPointName = name;
            SalesExcludePaid = salesExcludePaid;
            Paid = paid;
            Received = received;
            Credited = credited;
        }

        public string DataPointName
        {
            get;
            set;
        }
        public decimal SalesExcludePaid
        {
            get;
            set;
        }
        public decimal Paid
        {
            get;
            set;
        }
        public decimal Received
        {
            get;
            set;
        }
        public decimal Credited
        {
            get;
            set;
        }
    }
}
