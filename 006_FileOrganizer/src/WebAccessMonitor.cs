/*
 * Keeps a list of remote clients seen by the web server, one entry per IP address, for a
 * dashboard. NewRequest adds a client or refreshes its timestamp, and a one-minute timer drops
 * clients idle for over five minutes. Both publish WebRequestUpdateEvent with an empty payload
 * after adding or removing entries. requestsLock guards the list because the timer fires on a
 * thread-pool thread while requests arrive on other threads.
 */
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Timers;

namespace FileOrganizer
{
	public class WebAccessMonitor
	{
		[Dependency]
		public IEventAggregator EventService
		{
			get;
			set;
		}

		[Dependency]
		public IUnityContainer Container
		{
			get;
			set;
		}

		internal readonly object requestsLock = new object();

		public List<WebRequestDashboard> WebRequests
		{
			get;
			set;
		}

		public WebAccessMonitor()
		{
			this.WebRequests = new List<WebRequestDashboard>();
			System.Timers.Timer expiredRequestsTimer = new System.Timers.Timer()
			{
				Interval = 60 * 1000
			};
			expiredRequestsTimer.Elapsed += new ElapsedEventHandler(this.timer_Elapsed);
			expiredRequestsTimer.Start();
			this.Process = true;
		}

		private void timer_Elapsed(object sender, ElapsedEventArgs e)
		{
			lock (this.requestsLock)
			{
				// An entry added at 10:00 is removed by the first tick after 10:05. The event is
				// published only when something was removed.
				if (this.WebRequests.Any(x => x.Added.AddMinutes(5) < DateTime.Now))
				{
					this.WebRequests.RemoveAll(x => x.Added.AddMinutes(5) < DateTime.Now);
					this.EventService.GetEvent<WebRequestUpdateEvent>().Publish("");
				}
			}
		}

		public void NewRequest(HttpRequestMessage request)
		{
			string remoteIpAddress = string.Empty;
			Microsoft.Owin.OwinContext owinContext = request.Properties["MS_OwinContext"] as Microsoft.Owin.OwinContext;
			if (owinContext != null)
			{
				try
				{
					remoteIpAddress = owinContext.Request.RemoteIpAddress;
				}
				catch
				{
				}
			}
			lock (this.requestsLock)
			{
				// A new address is listed at once with Type Desktop. A host name lookup then runs
				// on a worker thread and marks the entry Mobile if the lookup fails. A known
				// address only gets its Added time reset, which restarts its five-minute window
				// and publishes nothing.
				if (!this.WebRequests.Any(x => x.IPAddress == remoteIpAddress))
				{
					WebRequestDashboard webRequestDashboard = new WebRequestDashboard()
					{
						Name = "",
						DeviceName = "",
						IPAddress = remoteIpAddress,
						Type = "Desktop",
						Added = DateTime.Now
					};
					this.WebRequests.Add(webRequestDashboard);
					this.EventService.GetEvent<WebRequestUpdateEvent>().Publish("");
					Task.Factory.StartNew(() => {
						try
						{
							webRequestDashboard.DeviceName = System.Net.Dns.GetHostEntry(remoteIpAddress).HostName;
						}
						catch (Exception)
						{
							webRequestDashboard.Type = "Mobile";
						}
					}).ContinueWith(x => {
					});
					return;
				}
				(
					from x in this.WebRequests
					where x.IPAddress == remoteIpAddress
					select x).ToList().ForEach(x => x.Added = DateTime.Now);
			}
		}

		public bool Process
		{
			get;
			set;
		}
	}
}
