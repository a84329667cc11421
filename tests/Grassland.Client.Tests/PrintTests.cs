using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Grassland.Foundation;
using Grassland.Infrastructure.Event;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Xunit;

namespace Grassland.Client.Tests
{
    /// <summary>
    /// Printing as the screens print: the action view's or menu's call, through the shell's document view
    /// manager and the generator it resolves, to what the shell's document viewer shows.
    /// </summary>
    [Collection("Hosts")]
    public partial class PrintTests
    {
        /// <summary>The server install after its first run (Installs): its own screens print.</summary>
        private readonly Install server;

        public PrintTests(Installs installs)
        {
            server = installs.Server;
        }
    }

    /// <summary>
    /// What the jobs call in the install's domain (a member of PrintTests would load that class there,
    /// and with it xunit, which the install does not hold).
    /// </summary>
    public static class Print
    {
        /// <summary>
        /// Runs the print in the install and returns the text lines of each document the shell's
        /// viewer (007 GrasslandDocumentViewer, a WPF window, opened by MainWindow on
        /// ShowTemplatedDocumentEvent) is given, as ObsaLin.Services.Tests' Viewer renders it.
        /// </summary>
        public static string[][] Printed(IUnityContainer container, Action print)
        {
            var shown = new List<DocumentGenerationData>();
            var show = container.Resolve<IEventAggregator>().GetEvent<ShowTemplatedDocumentEvent>();
            var token = show.Subscribe(x => shown.Add(x.Item1), ThreadOption.PublisherThread, true);
            try
            {
                print();
            }
            finally
            {
                show.Unsubscribe(token);
            }
            return shown.Select(ObsaLin.Services.Tests.Viewer.Show).ToArray();
        }

        /// <summary>
        /// The action view of a stored document, opened as the screen opens it (its "id"), prints it:
        /// the lines of what the shell's viewer is given.
        /// </summary>
        public static string[] FromActionView(IUnityContainer container, string actionView, int id)
        {
            var action = container.Resolve(Type.GetType(actionView, true));
            ((INavigationAware)action).OnNavigatedTo(new NavigationContext(null, new Uri("ActionV?id=" + id, UriKind.Relative)));
            return Printed(container, () => ((ICommand)action.GetType().GetProperty("PrintCommand").GetValue(action)).Execute(null)).Single();
        }
    }
}
