/*
 * Lists sales bills in a grid with document, status, amount, optional branch and relative
 * last-update columns, plus a currency total summary. OnNavigatedTo records whether the "today" or
 * "yesterday" navigation parameter is present, and processQuery uses those flags to limit bills to
 * that day's creation window. When branch separation is on and this install is not the server, the
 * query is further limited to the current branch.
 */
using Grassland.Declarative;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Grassland.Infrastructure;
using Grassland.MRP.Common;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using System;
using System.Linq;
using System.Windows;

namespace ObsaLin.Applications
{
    [AutoCommands]
    public class RetailSalesListVM : Grassland.Applications.ListVM<Grassland.Enterprise.Domain.SalesBill>
    {
        private bool? today;
        private bool? yesterday;

        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }
        [Dependency]
        public ILocalSettingsManager LocalSettingsManager { get; set; }

        #region Constructor
        public RetailSalesListVM(IConfigurationManager configurationManager) : base(null, null, typeof(RetailSalesActionV))
        {
            this.SetColumn<string>(x => x.Document.DocumentId, "Sales", true, 200)
                .SetColumn<SalesBillStatus>(x => x.Status, "Status", true, 200)
                .SetColumn<decimal>(x => x.Currency.Total, "Amount", false, 200);

            // The Branch column depends on Branch.EnableList, while branch filtering in
            // processQuery depends on Branch.Enable, so each is set separately.
            if (configurationManager.Set<EnterpriseConfiguration>().Get<bool>(x => x.Branch.EnableList))
            {
                this.SetColumn<string>(x => x.Branch.Name, "Branch", true, 200);
            }

            // The summary sums Currency.Total over the listed items and formats it as currency in
            // the current culture.
            this.SetColumn<DateTime>(x => x.Audit.UpdatedDate, "Last Update", true, 0, columnTemplate: DataGridColumnHelper.GenerateRelativeTime("Last Update", "Audit.UpdatedDate", 200))
                .SetSummary("Total Sales", items => items.Sum(y => y.Currency.Total).ToString("c"));
        }
        #endregion
        #region Override Method

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            if (navigationContext != null)
            {
                // Only the presence of each parameter matters, not its value. A null context
                // leaves both flags null, which processQuery treats as false.
                this.today = navigationContext.Parameters["today"] == null ? false : true;
                this.yesterday = navigationContext.Parameters["yesterday"] == null ? false : true;
            }
            base.OnNavigatedTo(navigationContext);
        }

        protected override QueryModel processQuery(QueryModel model)
        {
            var output = base.processQuery(model);

            // Requests the Branch navigation so the Branch.Name column can be filled.
            output.Includes = new string[] { "Branch" };

            if (this.today != null && this.today == true)
            {
                // "today" wins when both are present. The window runs from midnight to the next
                // midnight at minute precision, and because BETWEEN is inclusive, a bill stamped
                // exactly at the next midnight also matches the following day.
                output.AdditionalPredicate = string.Format("(it.Audit.CreatedDate BETWEEN DATETIME'{0:yyyy-MM-dd HH:mm}' AND DATETIME'{1:yyyy-MM-dd HH:mm}')", DateTime.Today, DateTime.Today.AddDays(1));
            }
            else if (this.yesterday != null && this.yesterday == true)
            {
                output.AdditionalPredicate = string.Format("(it.Audit.CreatedDate BETWEEN DATETIME'{0:yyyy-MM-dd HH:mm}' AND DATETIME'{1:yyyy-MM-dd HH:mm}')", DateTime.Today.AddDays(-1), DateTime.Today);
            }

            if (this.ConfigurationManager.Set<EnterpriseConfiguration>().Get<bool>(x => x.Branch.Enable))
            {
                if (this.ConfigurationManager.Set<EnterpriseConfiguration>().Get<bool>(x => x.Branch.SeparateSalesBill))
                {
                    var currentBranchId = this.ConfigurationManager.Set<EnterpriseConfiguration>().Get<int>(x => x.Branch.CurrentBranchId);
                    // Server installs see every branch. On other installs the branch clause is
                    // joined to any date clause with AND, for example "(…) AND it.BranchId = 3".
                    if (!this.LocalSettingsManager.IsServer)
                    {
                        if (!string.IsNullOrEmpty(output.AdditionalPredicate))
                        {
                            output.AdditionalPredicate += " AND ";
                        }
                        output.AdditionalPredicate += string.Format("it.BranchId = {0}", currentBranchId);
                    }
                }
            }

            return output;
        }
        #endregion
    }
}
