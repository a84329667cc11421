using Grassland.Applications;
using Grassland.Declarative;
using MaterialDesignThemes.Wpf;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace FileOrganizer
{
	[AutoCommands]
	[AutoNotifyPropertyChanged]
	public class GatewayVM : INotifyPropertyChanged, INotifyPropertyChangedAmendment
	{
		private bool dragOver;

		private bool dragLeave;

		private FileOrganizer.Domains.FileOrganizerConfiguration model;

		private bool enableAccess;

		private GrasslandInteractionService interactionService;

		private ICommand dropGatewayCopyCommand;

		private ICommand dropGatewayMoveCommand;

		private PropertyChangedEventHandler propertyChanged;

		public bool DragOver
		{
			get
			{
				return this.dragOver;
			}
			set
			{
				bool flag = this.DragOver;
				this.dragOver = value;
				NotificationAmender<GatewayVM>.OnPropertyChanged<bool>(this, "DragOver", flag, value, this.DragOver);
			}
		}

		public bool DragLeave
		{
			get
			{
				return this.dragLeave;
			}
			set
			{
				bool flag = this.DragLeave;
				this.dragLeave = value;
				NotificationAmender<GatewayVM>.OnPropertyChanged<bool>(this, "DragLeave", flag, value, this.DragLeave);
			}
		}

		public FileOrganizer.Domains.FileOrganizerConfiguration Model
		{
			get
			{
				return this.model;
			}
			set
			{
				FileOrganizer.Domains.FileOrganizerConfiguration configuration = this.Model;
				this.model = value;
				NotificationAmender<GatewayVM>.OnPropertyChanged<FileOrganizer.Domains.FileOrganizerConfiguration>(this, "Model", configuration, value, this.Model);
			}
		}

		public bool EnableAccess
		{
			get
			{
				return this.enableAccess;
			}
			set
			{
				bool flag = this.EnableAccess;
				this.enableAccess = value;
				NotificationAmender<GatewayVM>.OnPropertyChanged<bool>(this, "EnableAccess", flag, value, this.EnableAccess);
			}
		}

		public GrasslandInteractionService InteractionService
		{
			get
			{
				return this.interactionService;
			}
			set
			{
				GrasslandInteractionService interactionService = this.InteractionService;
				this.interactionService = value;
				NotificationAmender<GatewayVM>.OnPropertyChanged<GrasslandInteractionService>(this, "InteractionService", interactionService, value, this.InteractionService);
			}
		}

		public ICommand DropGatewayCopyCommand
		{
			get
			{
				if (this.dropGatewayCopyCommand == null)
				{
					this.dropGatewayCopyCommand = CommandAmender<GatewayVM>.Initialize(this, "DropGatewayCopyCommand");
				}
				return this.dropGatewayCopyCommand;
			}
			set
			{
				this.dropGatewayCopyCommand = value;
			}
		}

		public ICommand DropGatewayMoveCommand
		{
			get
			{
				if (this.dropGatewayMoveCommand == null)
				{
					this.dropGatewayMoveCommand = CommandAmender<GatewayVM>.Initialize(this, "DropGatewayMoveCommand");
				}
				return this.dropGatewayMoveCommand;
			}
			set
			{
				this.dropGatewayMoveCommand = value;
			}
		}

		public GatewayVM()
		{
		}

		[AutoCommand]
		private void dropGatewayCopy(IDataObject item)
		{
			this.DragOver = false;
			string[] dataPresent = (string[])item.GetData(DataFormats.FileDrop);
			if (dataPresent == null)
				return;
			for (int i = 0; i < dataPresent.Length; i++)
			{
				string fileName = Path.GetFileName(dataPresent[i].ToString());
				string str = dataPresent[i].ToString();
				string str1 = Path.Combine(this.Model.DestinationPath, fileName);
				if (!Directory.Exists(str))
				{
					File.Copy(str, str1, true);
				}
				else
				{
					GatewayVM.DirectoryCopy(str, Path.Combine(this.Model.DestinationPath, Path.GetFileName(str)), true);
				}
			}
			this.showNotification("Copied successfully.");
		}

		[AutoCommand]
		private void dropGatewayMove(IDataObject item)
		{
			this.DragOver = false;
			string[] dataPresent = (string[])item.GetData(DataFormats.FileDrop);
			if (dataPresent == null)
				return;
			for (int i = 0; i < dataPresent.Length; i++)
			{
				string fileName = Path.GetFileName(dataPresent[i].ToString());
				string str = dataPresent[i].ToString();
				string str1 = Path.Combine(this.Model.DestinationPath, fileName);
				if (!Directory.Exists(str))
				{
					File.Move(str, str1);
				}
				else
				{
					Directory.Move(str, str1);
				}
			}
			this.showNotification("Moved successfully.");
		}

		private static void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
		{
			DirectoryInfo directoryInfo = new DirectoryInfo(sourceDirName);
			if (!directoryInfo.Exists)
			{
				throw new DirectoryNotFoundException(string.Concat("Source directory does not exist or could not be found: ", sourceDirName));
			}
			DirectoryInfo[] directories = directoryInfo.GetDirectories();
			if (!Directory.Exists(destDirName))
			{
				Directory.CreateDirectory(destDirName);
			}
			FileInfo[] files = directoryInfo.GetFiles();
			foreach (FileInfo fileInfo in files)
			{
				string str = Path.Combine(destDirName, fileInfo.Name);
				fileInfo.CopyTo(str, true);
			}
			if (copySubDirs)
			{
				DirectoryInfo[] directoryInfoArray = directories;
				for (int j = 0; j < (int)directoryInfoArray.Length; j++)
				{
					DirectoryInfo directoryInfo1 = directoryInfoArray[j];
					string str1 = Path.Combine(destDirName, directoryInfo1.Name);
					GatewayVM.DirectoryCopy(directoryInfo1.FullName, str1, copySubDirs);
				}
			}
		}

		private void showNotification(string message)
		{
			Notification notification = new Notification()
			{
				DataContext = new { Message = message }
			};
			DialogHost.Show(notification, "RootDialog", (object obj, DialogOpenedEventArgs arg) => {
				Task.Factory.StartNew(() => Thread.Sleep(2000)).ContinueWith((Task x) => arg.Session.Close(), TaskScheduler.FromCurrentSynchronizationContext());
			});
		}

		void INotifyPropertyChangedAmendment.OnPropertyChanged(string propertyName)
		{
			NotifyHelper.RaiseEvent(this, propertyName);
		}

		void INotifyPropertyChangedAmendment.NotifyPropertyChanged(PropertyChangedEventArgs args)
		{
			PropertyChangedEventHandler handler = this.propertyChanged;
			if (handler != null)
			{
				handler(this, args);
			}
		}

		event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
		{
			add
			{
				this.propertyChanged += value;
			}
			remove
			{
				this.propertyChanged -= value;
			}
		}
	}
}
