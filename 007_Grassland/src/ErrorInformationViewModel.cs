/*
 * Backs an error dialog: it holds the error text, copies it to the clipboard on request, and on
 * accept sends it to support. Accept builds a subject from the product code and the running
 * version, and a body from the support contact's name, user name, email and the message. It then
 * resolves GrasslandSupportService from the container and submits with a null attachment list. The
 * injected properties must be set by the container before Accept runs.
 */
using Grassland.Foundation;
using Grassland.Infrastructure;
using Grassland.Services;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;
using System;
using System.Windows.Input;

namespace Grassland
{
    public class ErrorInformationViewModel :NotificationObject
    {
        public string Message { get; set; }

        [Dependency]
        public IUnityContainer Container { get; set; }

        [Dependency]
        public ISupportContactService SupportContactService { get; set; }

        [Dependency]
        public ILocalSettingsManager LocalSettingsManager { get; set; }

        private DelegateCommand copyExceptionCommand;
        public ICommand CopyExceptionCommand
        {
            get
            {
                return copyExceptionCommand
                    ?? (copyExceptionCommand = new DelegateCommand(CopyException));
            }
        }

        /// <summary>
        /// Any exception from the first clipboard write leads to one more identical attempt; an
        /// exception from the second write is not caught here.
        /// </summary>
        private void CopyException()
        {
            try
            {
                System.Windows.Clipboard.SetText(Message);
            }
            catch
            {
                System.Windows.Clipboard.SetText(Message);
            }
        }

        private DelegateCommand acceptCommand;
        public ICommand AcceptCommand
        {
            get
            {
                return acceptCommand
                    ?? (acceptCommand = new DelegateCommand(Accept));
            }
        }

        /// <summary>
        /// Returns the assembly version, except under a ClickOnce network deployment, where the
        /// deployment's current version is used instead, so the subject names the version actually
        /// installed.
        /// </summary>
        public string version
        {
            get
            {
                System.Version appversion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                if (System.Deployment.Application.ApplicationDeployment.IsNetworkDeployed)
                {
                    appversion = System.Deployment.Application.ApplicationDeployment.CurrentDeployment.CurrentVersion;
                }

                return appversion.ToString();
            }
        }

        private void Accept()
        {
            string subject = string.Format("ERR: GRSLD {0} {1}", LocalSettingsManager.ProductCode, version);
            string contact = string.Format("{0} {1}\n{2}\n{3}", SupportContactService.Name, SupportContactService.UserName, SupportContactService.Email, Message);
            GrasslandSupportService supportService = Container.Resolve<GrasslandSupportService>();
            supportService.Submit(contact, subject, null);
        }
    }
}
