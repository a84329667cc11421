/*
 * Declares the list-level Customer actions on ActionsVM<Customer>, using the same tab names,
 * groups, icons and colours as CustomerActionVM, so both ribbons present the same commands in the
 * same places.
 */
using Grassland.Applications;
using Grassland.Declarative;
using Grassland.Enterprise.Domain;

namespace ObsaLin.Applications
{
    [AutoCommands()]
    public class CustomersActionVM : ActionsVM<Customer>
    {
        public bool EnableEdit { get; set; }

        public CustomersActionVM(Grassland.Foundation.IGrasslandSecurityGuard secGuard)
        {
        }

        [GrasslandActionTab("StatementOfAccount", GroupName = "View", Icon = "Print", Color = "DarkGray")]
        [AutoCommand]
        private void StatementOfAccount()
        {
        }

        [AutoCommand, GrasslandActionTab("View", GroupName = "Operation", Icon = "FileTextOutline", Color = "CornFlowerBlue")]
        private void View()
        {
        }

        [AutoCommand, GrasslandActionTab("Edit", GroupName = "Operation", Icon = "Edit", Color = "#fa981c")]
        private void Edit()
        {
        }

        /// <summary>
        /// Returns true whatever EnableEdit holds, so Edit availability here does not follow the
        /// security guard's Customer.Update rule.
        /// </summary>
        public bool canEdit()
        {
            return true;
        }   
    }
}
