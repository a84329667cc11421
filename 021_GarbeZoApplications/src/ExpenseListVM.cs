using Velvolor.Applications;
using Velvolor.Enterprise.Common;
using Velvolor.Enterprise.Domain;
using Velvolor.Foundation;
using Velvolor.Infrastructure;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;
using System.Linq.Expressions;

namespace GarbeZo.Applications
{
    /// <summary>
    /// Lists Expense records, one row per expense.
    /// </summary>
    public class ExpenseListVM : ListVM<Expense>
    {
        public ExpenseListVM()
            : base(null, null, null)
        {
            // Columns appear in this order: spend date, description, remark, amount.
            this.SetColumn(x => x.SpendOn, null, true, 120)
                .SetColumn(x => x.Description, null, true, 350)
                .SetColumn(x => x.Remark, null, true, 350)
                .SetColumn(x => x.Amount, null, true, 120);
        }
    }
}
