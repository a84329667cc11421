/*
 * Edit form view model for a single Expense: the constructor registers the form's fields, and when
 * a new model is created its spend date defaults to today.
 */
using Grassland.Applications;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;
using System;
using System.Linq.Expressions;

namespace GarbeZo.Applications
{
    public class ExpenseWorkVM : WorkVM<Expense>
    {
        public ExpenseWorkVM()
            : base()
        {
            // All four expense fields are registered as edit fields.
            this.AddField(() => this.Model.SpendOn, Grassland.Dynamics.Controls.GenerationType.Edit, false)
                .AddField(() => this.Model.Description, Grassland.Dynamics.Controls.GenerationType.Edit, true, 5, 90)
                .AddField(() => this.Model.Remark, Grassland.Dynamics.Controls.GenerationType.Edit, true, 5, 90)
                .AddField(() => this.Model.Amount, Grassland.Dynamics.Controls.GenerationType.Edit, true);
        }
        protected override void modelCreated(Microsoft.Practices.Prism.UriQuery query)
        {
            // The default is assigned before the base handler runs, so the base already sees
            // SpendOn filled and every newly created expense starts dated today.
            this.Model.SpendOn = DateTime.Today;
            base.modelCreated(query);
        }
    }
}
