/*
 * Drives the online resource panel. It keeps a cache of resource lists, one per context, fetched
 * in the background from the online service, and shows one list together with its current item.
 * Commands open the current item, cycle through the list, or open the channel and support views.
 * Requests for a context arrive through the event aggregator, plus one for "default" at
 * construction. The background continuation and later requests share the cache under
 * tutorialsLock. A failed load clears HasTutorial, after which requests do nothing but log.
 */
using FontAwesome.WPF;
using Grassland.Foundation;
using Grassland.Foundation.OnlineResourceServices;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Event;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Deployment.Application;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;

namespace Grassland
{
	public class OnlineResourceVM : NotificationObject
	{
		private OnlineResource currentTutorial;
		private DelegateCommand startTutorialCommand;
		private DelegateCommand previousTutorialCommand;
		private DelegateCommand nextTutorialCommand;
		private DelegateCommand grasslandChannelCommand;
		private DelegateCommand supportCommand;
		/// <summary>
		/// Guards contextualTutorials, which the load continuation may write on another thread
		/// while event handlers read it.
		/// </summary>
		private readonly object tutorialsLock = new object();

		public IGrasslandOnlineResoucesService OnlineTutorialService
		{
			get;
			set;
		}
		/// <summary>
		/// Cache of loaded lists keyed by context. Any entry, even an empty list, means that
		/// context is not fetched again.
		/// </summary>
		private Dictionary<string, List<OnlineResource>> contextualTutorials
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

		/// <summary>
		/// Starts true and turns false once a load fails. While false, requestOnlineResources only
		/// logs.
		/// </summary>
		private bool hasTutorial = true;
		public bool HasTutorial
		{
			get
			{
				return hasTutorial;
			}
			set
			{
				hasTutorial = value;
				RaisePropertyChanged(() => HasTutorial);
			}
		}
		/// <summary>
		/// A network-deployed (ClickOnce) install reports its deployment version instead of the
		/// assembly version. This string is what loadTutorial sends to the service.
		/// </summary>
		public string version
		{
			get
			{
				Version result = Assembly.GetExecutingAssembly().GetName().Version;

				if (ApplicationDeployment.IsNetworkDeployed)
				{
					result = ApplicationDeployment.CurrentDeployment.CurrentVersion;
				}
				return result.ToString();
			}
		}

		/// <summary>
		/// The cache and Tutorials are created before the first request, which reads the cache at
		/// once. Loading "default" here also supplies the fallback list for contexts that return
		/// nothing.
		/// </summary>
		public OnlineResourceVM(IGrasslandOnlineResoucesService onlineTutorialService, IEventAggregator eventService)
		{
			OnlineTutorialService = onlineTutorialService;
			eventService.GetEvent<ContextualOnlineResourcesRequest>().Subscribe(requestOnlineResources);
			contextualTutorials = new Dictionary<string, List<OnlineResource>>();
			Tutorials = new List<OnlineResource>();
			requestOnlineResources("default");
			YoutubeIcon = ImageAwesome.CreateImageSource(FontAwesomeIcon.YoutubeSquare, new SolidColorBrush((Color)ColorConverter.ConvertFromString("#e52d27")));
		}

		private void requestOnlineResources(string context)
		{
			Logger.Write("Requesting online resources", "Info");
			if (hasTutorial)
			{
				bool cached;
				lock (tutorialsLock) cached = contextualTutorials.ContainsKey(context);
				if (!cached)
				{
					try
					{
						// The service call runs off the calling thread, so its exceptions surface
						// only in the continuation as a faulted task, not in the catch blocks
						// below.
						Task<List<OnlineResource>> task = Task.Factory.StartNew(() => loadTutorial(context));
						task.ContinueWith(result =>
						{
							if (!result.IsFaulted)
							{
								lock (tutorialsLock)
								{
									contextualTutorials[context] = result.Result;
									List<OnlineResource> fallback;
									// Example: context "Orders" returns an empty list while
									// "default" holds three items. The empty list is cached for
									// "Orders", but the three default items are shown. A non-empty
									// result, or no cached "default" yet, shows the context's own
									// list.
									if (result.Result.Any() || !contextualTutorials.TryGetValue("default", out fallback))
									{
										Tutorials = contextualTutorials[context];
									}
									else
									{
										Tutorials = fallback;
									}
								}
								// Read after the lock is released. An empty list leaves
								// CurrentTutorial null.
								CurrentTutorial = Tutorials.FirstOrDefault();
							}
							else
							{
								if (result.Exception != null)
								{
									Container.Resolve<ExceptionManager>().HandleException(result.Exception, "GrasslandPolicy");
								}
								// Blocks every later request, including requests for contexts that
								// are already cached.
								HasTutorial = false;
							}
						});
					}
					catch (AggregateException ex)
					{
						System.Windows.Forms.MessageBox.Show(ex.ToString());
					}
					catch (ArgumentException)
					{

					}
					catch (Exception exception)
					{
						Container.Resolve<ExceptionManager>().HandleException(exception, "GrasslandPolicy");
					}
				}
				else
				{
					// Cached path: the same fallback rule as the continuation, applied
					// synchronously on the caller's thread.
					List<OnlineResource> fallback;
					lock (tutorialsLock)
					{
						Tutorials = contextualTutorials[context];
						if (!Tutorials.Any() && contextualTutorials.TryGetValue("default", out fallback)) Tutorials = fallback;
					}
					CurrentTutorial = Tutorials.FirstOrDefault();
				}
			}
			Logger.Write("Finished request online resources", "Info");
		}

		private List<OnlineResource> loadTutorial(string context)
		{
			Logger.Write("Retrieving online Resources", "Info");
			return OnlineTutorialService.RetrieveOnlineResources("CRM", version, context);
		}
		public OnlineResource CurrentTutorial
		{
			get
			{
				return currentTutorial;
			}
			set
			{
				currentTutorial = value;
				RaisePropertyChanged(() => CurrentTutorial);
			}
		}

		public List<OnlineResource> Tutorials
		{
			get;
			set;
		}

		public ICommand StartTutorialCommand
		{
			get
			{
				return startTutorialCommand ?? (startTutorialCommand = new DelegateCommand(StartTutorial, CanStartTutorial));
			}
		}

		private void StartTutorial()
		{
			Uri link;
			// Only an absolute http or https link is opened. A null current item, an unparsable
			// link or any other scheme does nothing.
			if (CurrentTutorial == null || !Uri.TryCreate(CurrentTutorial.Link, UriKind.Absolute, out link)
				|| (link.Scheme != Uri.UriSchemeHttp && link.Scheme != Uri.UriSchemeHttps))
			{
				return;
			}
			System.Diagnostics.Process.Start(new ProcessStartInfo(link.AbsoluteUri));
		}
		private bool CanStartTutorial()
		{
			return true;
		}

		public ICommand PreviousTutorialCommand
		{
			get
			{
				return previousTutorialCommand ?? (previousTutorialCommand = new DelegateCommand(PreviousTutorial, CanPreviousTutorial));
			}
		}

		private void PreviousTutorial()
		{
			if (Tutorials.Any())
			{
				// Wraps backwards: with three items, index 0 moves to the last item and index 2
				// moves to index 1.
				int index = Tutorials.IndexOf(CurrentTutorial);
				if (index == 0)
				{
					CurrentTutorial = Tutorials.Last();
				}
				else
				{
					CurrentTutorial = Tutorials[index - 1];
				}
			}
		}
		private bool CanPreviousTutorial()
		{
			return true;
		}

		public ICommand NextTutorialCommand
		{
			get
			{
				return nextTutorialCommand ?? (nextTutorialCommand = new DelegateCommand(NextTutorial, CanNextTutorial));
			}
		}

		private void NextTutorial()
		{
			if (Tutorials.Any())
			{
				// Wraps forwards: index Count - 1 goes to the first item. A current item that is
				// not in the list gives -1, so the next item shown is index 0.
				int index = Tutorials.IndexOf(CurrentTutorial);
				if (index == Tutorials.Count - 1)
				{
					CurrentTutorial = Tutorials.First();
				}
				else
				{
					CurrentTutorial = Tutorials[index + 1];
				}
			}
		}
		private bool CanNextTutorial()
		{
			return true;
		}

		public ICommand GrasslandChannelCommand
		{
			get
			{
				return grasslandChannelCommand ?? (grasslandChannelCommand = new DelegateCommand(GrasslandChannel, CanGrasslandChannel));
			}
		}

		private void GrasslandChannel()
		{
			System.Diagnostics.Process.Start(new ProcessStartInfo("http://www.youtube.com/user/ExampleChannel"));
		}
		private bool CanGrasslandChannel()
		{
			return true;
		}

		public ICommand SupportCommand
		{
			get
			{
				return supportCommand ?? (supportCommand = new DelegateCommand(Support, CanSupport));
			}
		}

		private void Support()
		{
			// Resolved from the container each time the command runs, then shown.
			var supportView = Container.Resolve<SupportView>();
			supportView.Show();
		}
		private bool CanSupport()
		{
			return true;
		}

		public ImageSource YoutubeIcon
		{
			get;
			set;
		}
	}
}
