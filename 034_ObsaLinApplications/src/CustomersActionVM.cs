using Velvolor.Applications;
using Velvolor.Declarative;
using Velvolor.Enterprise.Domain;

namespace ObsaLin.Applications
{
    [AutoCommands()]
    public class CustomersActionVM : ActionsVM<Customer>
    {
        public bool EnableEdit { get; set; }

        /// <summary>
        /// The security guard is accepted but not consulted, so EnableEdit stays false.
        /// </summary>
        public CustomersActionVM(Foundation.IVelvolorSecurityGuard secGuard)
        {
        }

        [VelvolorActionTab("StatementOfAccount", GroupName = "View", Icon = "Print", Color = "DarkGray")]
        [AutoCommand]
        private void StatementOfAccount()
        {
        }

        [AutoCommand, VelvolorActionTab("View", GroupName = "Operation", Icon = "FileTextOutline", Color = "CornFlowerBlue")]
        private void View()
        {
        }

        [AutoCommand, VelvolorActionTab("Edit", GroupName = "Operation", Icon = "Edit", Color = "#fa981c")]
        private void Edit()
        {
        }

        /// <summary>
        /// Always true, independent of EnableEdit.
        /// </summary>
        public bool canEdit()
        {
            return true;
        }   
    }
}
