using FileOrganizer.Domains;
using Grassland.Declarative;
using Grassland.Foundation;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.ViewModel;
using System.Collections.Generic;
using System.Linq;

namespace FileOrganizer
{
    /// <summary>
    /// The dashboard: its drop targets' highlight, one tile per gateway and the recent web clients.
    /// </summary>
    [AutoNotifyPropertyChanged]
    public class DashBoardVM : NotificationObject
    {
        private readonly WebAccessMonitor webAccessMonitor;

        public DashBoardVM(IServiceBase<FileOrganizerConfiguration> gateways, WebAccessMonitor webAccessMonitor, IEventAggregator eventService)
        {
            this.webAccessMonitor = webAccessMonitor;
            Gateways = gateways.GetCollection().Select(x => new GatewayVM { Model = x }).ToList();
            lock (webAccessMonitor.requestsLock) WebRequests = webAccessMonitor.WebRequests.ToList();
            eventService.GetEvent<WebRequestUpdateEvent>().Subscribe(x => { lock (this.webAccessMonitor.requestsLock) WebRequests = this.webAccessMonitor.WebRequests.ToList(); }, ThreadOption.UIThread);
        }

        public bool DragOver { get; set; }

        public bool ShareDragOver { get; set; }

        public List<GatewayVM> Gateways { get; set; }

        public List<WebRequestDashboard> WebRequests { get; set; }
    }
}
