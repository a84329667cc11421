/*
 * Expense menu with two actions: one navigates to the expense list view, the other to the expense
 * work view for a new record.
 */
using Grassland.Applications;
using GarbeZo.Common;
using Grassland.Foundation;

namespace GarbeZo.Applications
{
    public class ExpenseMenuVM : MenuItemVM
    {
        public ExpenseMenuVM(IConfigurationManager configurationManager)
        {
            this.SetMenuAction("View Expense", () => { this.NavigationService.RequestList(typeof(ExpenseListV)); })
                .SetMenuAction("New Expense", () => { this.NavigationService.RequestWork(typeof(ExpenseWorkV)); });
            // The whole menu is enabled or disabled by the Expense.Enable setting, which is read
            // once at construction.
            this.Enabled = configurationManager.Set<ERPConfiguration>().Get<bool>(x => x.Expense.Enable);
        }
    }
}
