/*
 * View model for one gateway tile: Model holds the gateway configuration, and files or folders
 * dropped on the tile are copied or moved into its destination folder. Each drop handler reads the
 * dropped paths and handles them item by item. It then shows a short notification that closes
 * itself after two seconds. Property setters pass old and new values to the notification helper,
 * and the explicit interface members at the bottom raise PropertyChanged to subscribers.
 */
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
				// The old value is read before the field changes so that both values can go to the
				// notification helper; the other setters keep the same order.
				bool old = this.DragOver;
				this.dragOver = value;
				NotificationAmender<GatewayVM>.OnPropertyChanged<bool>(this, "DragOver", old, value, this.DragOver);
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
				bool old = this.DragLeave;
				this.dragLeave = value;
				NotificationAmender<GatewayVM>.OnPropertyChanged<bool>(this, "DragLeave", old, value, this.DragLeave);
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
				FileOrganizer.Domains.FileOrganizerConfiguration old = this.Model;
				this.model = value;
				NotificationAmender<GatewayVM>.OnPropertyChanged<FileOrganizer.Domains.FileOrganizerConfiguration>(this, "Model", old, value, this.Model);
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
				bool old = this.EnableAccess;
				this.enableAccess = value;
				NotificationAmender<GatewayVM>.OnPropertyChanged<bool>(this, "EnableAccess", old, value, this.EnableAccess);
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
				GrasslandInteractionService old = this.InteractionService;
				this.interactionService = value;
				NotificationAmender<GatewayVM>.OnPropertyChanged<GrasslandInteractionService>(this, "InteractionService", old, value, this.InteractionService);
			}
		}

		public ICommand DropGatewayCopyCommand
		{
			get
			{
				// The command is created by name on first read and cached; the setter lets it be
				// replaced.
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
			// Clearing DragOver first ends the drag highlight even when the drop carries no file
			// paths.
			this.DragOver = false;
			string[] droppedPaths = (string[])item.GetData(DataFormats.FileDrop);
			// A drop that is not a file drop gives null and is ignored.
			if (droppedPaths == null)
				return;
			for (int i = 0; i < droppedPaths.Length; i++)
			{
				string fileName = Path.GetFileName(droppedPaths[i]);
				string source = droppedPaths[i];
				// Each item keeps its own name under DestinationPath, so C:\in\a.txt dropped on a
				// destination of D:\out becomes D:\out\a.txt.
				string destination = Path.Combine(this.Model.DestinationPath, fileName);
				if (!Directory.Exists(source))
				{
					// An existing file at the destination is overwritten; a folder is copied with
					// all its subfolders.
					File.Copy(source, destination, true);
				}
				else
				{
					GatewayVM.DirectoryCopy(source, Path.Combine(this.Model.DestinationPath, Path.GetFileName(source)), true);
				}
			}
			// Reached only when every item was handled without an exception; items handled before
			// a failure stay copied.
			this.showNotification("Copied successfully.");
		}

		[AutoCommand]
		private void dropGatewayMove(IDataObject item)
		{
			this.DragOver = false;
			string[] droppedPaths = (string[])item.GetData(DataFormats.FileDrop);
			if (droppedPaths == null)
				return;
			for (int i = 0; i < droppedPaths.Length; i++)
			{
				string fileName = Path.GetFileName(droppedPaths[i]);
				string source = droppedPaths[i];
				string destination = Path.Combine(this.Model.DestinationPath, fileName);
				// Files and folders are moved rather than copied, so the originals leave their
				// source location.
				if (!Directory.Exists(source))
				{
					File.Move(source, destination);
				}
				else
				{
					Directory.Move(source, destination);
				}
			}
			// Like the copy handler, this is shown only after every item was moved.
			this.showNotification("Moved successfully.");
		}

		private static void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
		{
			DirectoryInfo directoryInfo = new DirectoryInfo(sourceDirName);
			if (!directoryInfo.Exists)
			{
				throw new DirectoryNotFoundException(string.Concat("Source directory does not exist or could not be found: ", sourceDirName));
			}
			// The subfolder list is taken before the destination is created, so a destination
			// created inside the source is not copied into itself.
			DirectoryInfo[] directories = directoryInfo.GetDirectories();
			if (!Directory.Exists(destDirName))
			{
				Directory.CreateDirectory(destDirName);
			}
			FileInfo[] files = directoryInfo.GetFiles();
			foreach (FileInfo fileInfo in files)
			{
				string destinationFile = Path.Combine(destDirName, fileInfo.Name);
				// Files already present in the destination are overwritten.
				fileInfo.CopyTo(destinationFile, true);
			}
			if (copySubDirs)
			{
				// Recursion passes copySubDirs on, so false copies only the top-level files of the
				// source.
				for (int j = 0; j < directories.Length; j++)
				{
					DirectoryInfo subdirectory = directories[j];
					string destinationSubdirectory = Path.Combine(destDirName, subdirectory.Name);
					GatewayVM.DirectoryCopy(subdirectory.FullName, destinationSubdirectory, copySubDirs);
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
				// The two-second wait runs on a worker thread. The close runs on the
				// synchronization context captured when the dialog opened, so the session closes
				// on the UI thread.
				Task.Factory.StartNew(() => Thread.Sleep(2000)).ContinueWith((Task x) => arg.Session.Close(), TaskScheduler.FromCurrentSynchronizationContext());
			});
		}

		void INotifyPropertyChangedAmendment.OnPropertyChanged(string propertyName)
		{
			NotifyHelper.RaiseEvent(this, propertyName);
		}

		void INotifyPropertyChangedAmendment.NotifyPropertyChanged(PropertyChangedEventArgs args)
		{
			// The handler is copied to a local so that an unsubscribe between the null check and
			// the call cannot leave the call with null.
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
