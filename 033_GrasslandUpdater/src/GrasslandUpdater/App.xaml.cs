using System;
using System.Security.Principal;
using System.Windows;

namespace GrasslandUpdater
{
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            if (!IsRunAsAdministrator())
            {
                // The verb "runas" asks Windows for elevation, and it only works with shell
                // execute.
                var processInfo = new System.Diagnostics.ProcessStartInfo(System.Reflection.Assembly.GetExecutingAssembly().CodeBase);
                processInfo.UseShellExecute = true;
                processInfo.Verb = "runas";
                try
                {
                    // Throws if the elevation prompt is declined.
                    System.Diagnostics.Process.Start(processInfo);
                }
                catch (Exception)
                {
                    MessageBox.Show("Sorry, this application must be run as Administrator.");
                }
                // The unelevated instance always exits, whether or not the relaunch started.
                Application.Current.Shutdown();
                return;
            }
        }

        private bool IsRunAsAdministrator()
        {
            var wi = WindowsIdentity.GetCurrent();
            var wp = new WindowsPrincipal(wi);

            return wp.IsInRole(WindowsBuiltInRole.Administrator);
        }
    }
}
