/*
 * Relaunches the application elevated when the current Windows identity is not in the
 * Administrators role, and otherwise lets startup continue. It checks the role first, then starts
 * the same executable through the shell with the "runas" verb and the original arguments
 * re-quoted. This instance then shuts down. If starting the elevated copy throws, a message box is
 * shown before the shutdown.
 */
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
                var processInfo = new System.Diagnostics.ProcessStartInfo(System.Reflection.Assembly.GetExecutingAssembly().CodeBase);
                processInfo.UseShellExecute = true;
                processInfo.Verb = "runas";
                // Each argument is re-quoted so the elevated process receives the same argument
                // list after Windows splits its command line again.
                processInfo.Arguments = string.Join(" ", Array.ConvertAll(e.Args, QuoteArgument));
                try
                {
                    System.Diagnostics.Process.Start(processInfo);
                }
                catch (Exception)
                {
                    MessageBox.Show("Sorry, this application must be run as Administrator.");
                }
                // Shutdown runs whether or not the relaunch succeeded, so only the elevated copy
                // carries on.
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

        /// <summary>
        /// Wraps the argument in quotes. Backslashes before a quote are doubled plus one, to escape
        /// that quote. Trailing backslashes are doubled so they don't escape the closing quote, and
        /// other backslashes stay literal. Examples: a\"b becomes "a\\\"b", and c:\dir\ becomes
        /// "c:\dir\\".
        /// </summary>
        private static string QuoteArgument(string arg)
        {
            var sb = new System.Text.StringBuilder("\"");
            int backslashes = 0;
            foreach (char c in arg)
            {
                if (c == '\\') { backslashes++; continue; }
                sb.Append('\\', c == '"' ? backslashes * 2 + 1 : backslashes);
                backslashes = 0;
                sb.Append(c);
            }
            sb.Append('\\', backslashes * 2);
            sb.Append('"');
            return sb.ToString();
        }
    }
}
