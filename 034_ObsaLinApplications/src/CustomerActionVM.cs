/*
 * Supplies the commands behind the Customer contextual actions for the single Customer held in
 * Model. StatementOfAccount asks the navigation service for a customer statement document. View
 * and Edit navigate to CustomerV and CustomerEditV, and both pass the customer's Id as the "id"
 * argument. EnableEdit is worked out once, in the constructor, from the security guard's
 * Customer.Update rule, and canEdit returns that stored value.
 */
using Grassland.Foundation;
using Grassland.Applications;
using ObsaLin.Common;
using Grassland.Declarative;
using Grassland.Enterprise.Domain;
using System;

namespace ObsaLin.Applications
{
    [AutoCommands()]
    public class CustomerActionVM : ActionVM<Customer>
    {
        public bool EnableEdit { get; set; }

        public CustomerActionVM(Grassland.Foundation.IGrasslandSecurityGuard secGuard)
        {
            // This is the only place the rule is checked, so a later change in the user's rights
            // reaches EnableEdit only if something assigns the property again.
            EnableEdit = secGuard.Authorized(RuleSet<CRMAuthorizationRules>.Rule(x => x.Customer.Update));
        }

        [GrasslandActionTab("StatementOfAccount", GroupName = "View", Icon = "Print", Color = "DarkGray")]
        [AutoCommand]
        private void StatementOfAccount()
        {
            // Without a Model there is no customer to report on, so the command does nothing.
            if (Model != null)
            {
                var model = new Grassland.Foundation.DocumentViewData();
                model.Data.Id = this.Model.Id;
                // The title ends with the local time at the moment of the request, in the short
                // "g" date-and-time format, so each request gets its own name.
                model.DocumentName = "Statement of Account: " + Model.Name + " on " + DateTime.Now.ToString("g");
                NavigationService.RequestDocument(typeof(ObsaLin.Common.DocumentGeneration.CustomerStatementofAccountReportGenerator), model);
            }
        }

        [AutoCommand, GrasslandActionTab("View", GroupName = "Operation", Icon = "FileTextOutline", Color = "CornFlowerBlue")]
        private void View()
        {
            Microsoft.Practices.Prism.UriQuery arguments = new Microsoft.Practices.Prism.UriQuery();
            // The target view learns which customer to show only from this Id, sent as the "id"
            // query argument.
            arguments.Add("id", this.Model.Id.ToString());
            NavigationService.RequestNavigateAction(typeof(CustomerV), arguments);
        }

        [AutoCommand, GrasslandActionTab("Edit", GroupName = "Operation", Icon = "Edit", Color = "#fa981c")]
        private void Edit()
        {
            Microsoft.Practices.Prism.UriQuery arguments = new Microsoft.Practices.Prism.UriQuery();
            arguments.Add("id", this.Model.Id.ToString());
            NavigationService.RequestNavigateAction(typeof(CustomerEditV), arguments);
        }
        
        public bool canEdit()
        {
            return this.EnableEdit;
        }
    }
}
