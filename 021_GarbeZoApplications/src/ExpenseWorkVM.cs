using Velvolor.Applications;
using Velvolor.Enterprise.Common;
using Velvolor.Enterprise.Domain;
using Velvolor.Infrastructure;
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
            // All four expense fields are registered as required.
            this.AddField(() => this.Model.SpendOn, Dynamics.Controls.GenerationType.RequiredField, false)
                .AddField(() => this.Model.Description, Dynamics.Controls.GenerationType.RequiredField, true, 5, 90)
                .AddField(() => this.Model.Remark, Dynamics.Controls.GenerationType.RequiredField, true, 5, 90)
                .AddField(() => this.Model.Amount, Dynamics.Controls.GenerationType.RequiredField, true);
        }
        /// <summary>
        /// A new expense starts dated today.
        /// </summary>
        protected override void modelCreated(Microsoft.Practices.Prism.UriQuery query)
        {
            // Set before calling base, so whatever the base does with the new model sees the date
            // already filled in.
            this.Model.SpendOn = DateTime.Today;
            base.modelCreated(query);
        }
    }
}
