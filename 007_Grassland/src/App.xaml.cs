using System.Windows;

namespace Grassland
{
    /// <summary>
    /// The program: its start runs the bootstrapper, which builds the container, shows the main
    /// window and loads the modules.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            new GrasslandBootstrapper().Run();
        }
    }
}
