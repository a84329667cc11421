/*
 * Backs the customer ribbon tab with three commands acting on the customer in Model. View and edit
 * navigate to the customer screen or its edit screen with the id as a query parameter. The
 * statement command raises a document interaction for that customer. Each command is created on
 * first read and cached.
 */
using Grassland.Infrastructure;
using Grassland.Applications;
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Event;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using System;
using System.Windows;
using System.Windows.Input;

namespace ObsaLin.Applications
{
    public class CustomerTabVM : GrasslandMenuVM<Customer>
    {
        /// <summary>
        /// View command
        /// </summary>
        DelegateCommand viewCommand;
        public ICommand ViewCommand
        {
            get
            {
                if (viewCommand == null)
                {
                    // Built without a can-execute delegate, so the view command has no enable
                    // check and reads Model without a null test.
                    viewCommand = new DelegateCommand(View);
                }

                return viewCommand;
            }
        }

        private void View()
        {
            var parameters = new UriQuery();
            parameters.Add("id", this.Model.Id.ToString());
            NavigationService.RequestNavigateAction(typeof(CustomerV), parameters);
        }


        /// <summary>
        /// Edit command
        /// </summary>
        DelegateCommand editCommand;
        public ICommand EditCommand
        {
            get
            {
                if (editCommand == null)
                {
                    editCommand = new DelegateCommand(Edit, CanEdit);
                }

                return editCommand;
            }
        }

        private void Edit()
        {
            var parameters = new UriQuery();
            parameters.Add("id", this.Model.Id.ToString());
            NavigationService.RequestNavigateAction(typeof(CustomerEditV), parameters);
        }

        private bool CanEdit()
        {
            return true;
        }

        // Statement of Account
        DelegateCommand statementofAccountCommand;
        public ICommand StatementofAccountCommand
        {
            get
            {
                if (statementofAccountCommand == null)
                {
                    statementofAccountCommand = new DelegateCommand(StatementofAccount, CanStatementofAccount);
                }

                return statementofAccountCommand;
            }
        }

        private void StatementofAccount()
        {
            // Does nothing when no customer is selected.
            if (this.Model != null)
            {
                var interact = new InteractionDocument();
                // The document type is the enum member's name, and Data.Id carries the customer's
                // Id.
                interact.Parameters.DocumentType = CRMDocumentType.CustomerStatementofAccount.ToString();
                interact.Parameters.Data.Id = this.Model.Id;
                // The name ends with the current local time in the general short pattern, a short
                // date plus a short time with no seconds. Two statements for the same customer
                // within one minute therefore get the same name.
                interact.Parameters.DocumentName = "Statement of Account: " + Model.Name + " on " + DateTime.Now.ToString("g");
                this.InteractionService.Raise(interact);
            }
        }

        private bool CanStatementofAccount()
        {
            return true;
        }
    }
}
