/*
 * List view model for Expense records that registers its grid columns in the constructor, in the
 * order SpendOn, Description, Remark and Amount, through one chain of SetColumn calls.
 */
using Grassland.Applications;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;
using System.Linq.Expressions;

namespace GarbeZo.Applications
{
    public class ExpenseListVM : ListVM<Expense>
    {
        public ExpenseListVM()
            : base(null, null, null)
        {
            this.SetColumn(x => x.SpendOn, null, true, 120)
                .SetColumn(x => x.Description, null, true, 350)
                .SetColumn(x => x.Remark, null, true, 350)
                .SetColumn(x => x.Amount, null, true, 120);
        }
    }
}
