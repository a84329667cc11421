/*
 * Main window view model: exposes version, license and step state for binding, a command that
 * opens a web page, and a self-update flow. The constructor starts a background task that waits,
 * reads the auto-update setting and runs Update. Update asks the server for a newer build and lets
 * the user save it. It can then launch the saved file and end this process.
 */
using FileOrganizer.Common;
using Grassland.Declarative;
using Grassland.Foundation;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;
using Microsoft.Win32;
using System;
using System.Linq;
using System.Diagnostics;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace FileOrganizer
{
	[AutoCommands]
	public class MainVM : NotificationObject
	{
		private int step;

		private IEventAggregator eventService;

		private string version;

		private string licenseMessage;

		private bool licenseTrial;

		private bool licenseFailed;

		private ICommand goMyNorrilorCommand;

		public bool Downloading
		{
			get
			{
				// Always false; Uploading below is the same.
				return false;
			}
		}

		public int Step
		{
			get
			{
				return this.step;
			}
			set
			{
				this.step = value;
				// The expression form names the property for RaisePropertyChanged; the other
				// setters pass the name as a string.
				this.RaisePropertyChanged(() => this.Step);
			}
		}

		[Dependency]
		public IEventAggregator EventService
		{
			get
			{
				return this.eventService;
			}
			set
			{
				this.eventService = value;
			}
		}

		[Dependency]
		public ILocalSettingsManager LocalSettingsManager
		{
			get;
			set;
		}

		public bool Uploading
		{
			get
			{
				return false;
			}
		}

		[AutoCommand]
		private void GoMyNorrilor()
		{
			Process.Start("http://vendor.example");
		}

		[Dependency]
		public IUnityContainer Container
		{
			get;
			set;
		}

		public MainVM()
		{
			// Container is set by property injection only after the constructor returns, so it is
			// read inside the task after the eight-second wait rather than here.
			Task.Factory.StartNew(() => {
				Thread.Sleep(8000);
				// Any failure while resolving settings or running Update is swallowed, so the
				// automatic check never surfaces an error.
				try
				{
					IConfigurationManager configurationManager = this.Container.Resolve<IConfigurationManager>();
					bool autoUpdate = configurationManager.Set<FileOrganizer.Common.NorrilorConfiguration>().Get<bool>((FileOrganizer.Common.NorrilorConfiguration x) => x.AutoUpdate);
					if (autoUpdate)
					{
						Update();
					}
				}
				catch
				{
				}
			});
		}

		public string Version
		{
			get
			{
				return this.version;
			}
			set
			{
				this.version = value;
				this.RaisePropertyChanged("Version");
			}
		}

		public string LicenseMessage
		{
			get
			{
				return this.licenseMessage;
			}
			set
			{
				this.licenseMessage = value;
				this.RaisePropertyChanged("LicenseMessage");
			}
		}

		public bool LicenseTrial
		{
			get
			{
				return this.licenseTrial;
			}
			set
			{
				this.licenseTrial = value;
				this.RaisePropertyChanged("LicenseTrial");
			}
		}

		public bool LicenseFailed
		{
			get
			{
				return this.licenseFailed;
			}
			set
			{
				this.licenseFailed = value;
				this.RaisePropertyChanged("LicenseFailed");
			}
		}

		[Dependency]
		public ILicenseManager LicenseManager
		{
			get;
			set;
		}

		public void Update()
		{
			string currentVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
			WebClient webClient = new WebClient();
			// The server answers with the literal text false when no update exists; otherwise it
			// sends a quoted file name, and the quotes are removed below.
			string updateFileName = webClient.DownloadString(string.Concat("http://vendor.example/api/main/update?version=", currentVersion));
			if (updateFileName != "false")
			{
				updateFileName = updateFileName.Replace("\"", "");
				MessageBoxResult messageBoxResult = MessageBox.Show(string.Concat("An update is available. Do you wish to download and install now?", Environment.NewLine, "(Automatic update can be turned off in About)"), "Update Available", MessageBoxButton.YesNoCancel);
				if (messageBoxResult == MessageBoxResult.Yes)
				{
					SaveFileDialog saveFileDialog = new SaveFileDialog();
					saveFileDialog.Filter = "executables (*.exe)|*.exe|All files (*.*)|*.*";
					saveFileDialog.FilterIndex = 1;
					saveFileDialog.RestoreDirectory = true;
					string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
					saveFileDialog.InitialDirectory = folderPath;
					saveFileDialog.FileName = updateFileName;
					// The save dialog is shown through the application dispatcher because Update
					// runs on the background task when the constructor calls it.
					bool? nullable = Application.Current.Dispatcher.Invoke(() => saveFileDialog.ShowDialog());
					if (nullable.HasValue && nullable.Value)
					{
						string downloadUrl = "http://vendor.example/api/main/download/";
						System.IO.Path.GetFileNameWithoutExtension(updateFileName);
						webClient.DownloadFileTaskAsync(string.Concat(downloadUrl, currentVersion.Replace(".", "-")), saveFileDialog.FileName).ContinueWith((Task x) => {
							// Only a download that finished without an exception leads to the
							// install prompt.
							if (x.IsCompleted && x.Exception == null)
							{
								MessageBoxResult messageBoxResult = MessageBox.Show("Update is ready to install. Do you want to install now?", "Download Completed", MessageBoxButton.YesNoCancel);
								if (messageBoxResult == MessageBoxResult.Yes)
								{
									// Starting the saved file and then killing this process hands
									// control to the new build without the normal shutdown.
									Process.Start(saveFileDialog.FileName);
									Process process = Process.GetCurrentProcess();
									process.Kill();
								}
							}
						});
					}
				}
			}
		}

		public ICommand GoMyNorrilorCommand
		{
			get
			{
				if (this.goMyNorrilorCommand == null)
				{
					// Created by name on first read and cached; the setter can replace it.
					this.goMyNorrilorCommand = CommandAmender<MainVM>.Initialize(this, "GoMyNorrilorCommand");
				}
				return this.goMyNorrilorCommand;
			}
			set
			{
				this.goMyNorrilorCommand = value;
			}
		}
	}
}
