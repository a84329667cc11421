/*
 * Main window of a desktop updater that checks a server for a new version of an installed
 * application, downloads it as a zip and installs it into an output directory. Each step runs on a
 * background task, and its continuation runs on the UI thread to update the bound properties, the
 * single update item and the action button. The button's caption ("Download", "Install", "Finish")
 * is the only state that decides which step runs next. The local deliver.dxl manifest drives every
 * step: it supplies the server address, is posted to the server and is compared with the files on
 * disk. A hidden advanced panel can rebuild that manifest from the server's copy and from the
 * files actually present.
 */
using GrasslandUpdate.Business;
using GrasslandUpdate.Business.DXLDomain;
using Ionic.Zip;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Xml.Serialization;
using ExtractExistingFileAction = Ionic.Zip.ExtractExistingFileAction;
using MessageBox = System.Windows.MessageBox;

namespace GrasslandUpdater
{
	public partial class MainWindow : Window, INotifyPropertyChanged
	{
        /// <summary>
        /// Holds the update offered by the server; the download and install steps always act on the
        /// first entry.
        /// </summary>
        public ObservableCollection<UpdateItem> Items { get; set; }

		/// <summary>
		/// Raises PropertyChanged on every set, even when the value is unchanged, so bound UI
		/// always refreshes.
		/// </summary>
		private bool loading;
		public bool Loading
		{
			get { return loading; }
			set { loading = value; OnPropertyChanged("Loading"); }
		}

		private string deploymentCode;
		public string DeploymentCode
		{
			get { return deploymentCode; }
			set { deploymentCode = value; OnPropertyChanged("DeploymentCode"); }
		}

		private string serverAddress;
		public string ServerAddress
		{
			get { return serverAddress; }
			set { serverAddress = value; OnPropertyChanged("ServerAddress"); }
		}

		private bool showAdvanced;
		public bool ShowAdvanced
		{
			get { return showAdvanced; }
			set { showAdvanced = value; OnPropertyChanged("ShowAdvanced"); }
		}

		private int progress;
		public int Progress
		{
			get { return progress; }
			set { progress = value; OnPropertyChanged("Progress"); }
		}

		private string outputDirectory;
		public string OutputDirectory
		{
			get { return outputDirectory; }
			set { outputDirectory = value; OnPropertyChanged("OutputDirectory"); }
		}

		/// <summary>
		/// Compared with Process.ProcessName, which has no ".exe" suffix; null or empty makes
		/// killProcess do nothing.
		/// </summary>
		private string processName = null;

		/// <summary>
		/// File name relative to outputDirectoryPath; when null, startApp launches the first
		/// suitable .exe found there.
		/// </summary>
		private string exeFileName = null;

		/// <summary>
		/// Directory that every install, clean and rebuild step works in; the OutputDirectory
		/// property only mirrors it for display after a folder is picked.
		/// </summary>
		private string outputDirectoryPath;

        
		/// <summary>
		/// Optional folder holding deliver.dxl; when set, it replaces outputDirectoryPath as the
		/// place where the manifest is checked and written.
		/// </summary>
		private string dxlPath;

		/// <summary>
		/// Reads the command line before the window loads, so the fields are set by the time
		/// MainWindow_Loaded checks for deliver.dxl.
		/// </summary>
		public MainWindow()
		{
			SimpleLogger.Instance.WriteLog("Start Update");
			InitializeComponent();
			this.Loaded += new RoutedEventHandler(MainWindow_Loaded);
			this.DataContext = this;

			var args = System.Environment.GetCommandLineArgs();
			SimpleLogger.Instance.WriteLog("Commands: " + String.Join(",", args));

			var cmd = new CommandLineParser(args);

			var commandValues = cmd.Parse();

			// args[0] is the executable path, so args[1] is always taken as the output directory,
			// in both the positional and the named form.
			if (args.Length > 1)
			{
				outputDirectoryPath = args[1];
				SimpleLogger.Instance.WriteLog("Output Directory: " + outputDirectoryPath);
				// When the parser returns null the arguments are positional: this branch reads
				// args[2] and args[3] and needs at least four entries, while args[4] (dxl path) is
				// optional.
				if (commandValues == null)
				{
					processName = args[2];
					SimpleLogger.Instance.WriteLog("Parameter 2: " + processName);

					exeFileName = args[3];
					SimpleLogger.Instance.WriteLog("Parameter 3: " + exeFileName);

					if (args.Length > 4)
					{
						dxlPath = args[4];
						SimpleLogger.Instance.WriteLog("DXL Path: " + dxlPath);
					}
				}
				else
				{
					// Named form: keys other than process, exefile and dxlpath are ignored, and a
					// repeated key keeps its last value.
					foreach (var command in commandValues)
					{
						switch (command.Key)
						{
							case "process":
								this.processName = command.Value;
								break;
							case "exefile":
								this.exeFileName = command.Value;
								break;
							case "dxlpath":
								dxlPath = command.Value;
								break;
						}
					}
				}
			}
			else
			{
				// With no arguments the updater works on the folder it was started from.
				outputDirectoryPath = Directory.GetCurrentDirectory();
			}

		    this.Items = new ObservableCollection<UpdateItem>();
		}

		/// <summary>
		/// Starts the check automatically only when a manifest exists; otherwise the window stays
		/// idle until the advanced rebuild creates one.
		/// </summary>
		private void MainWindow_Loaded(object sender, RoutedEventArgs e)
		{
		    bool shouldUpdate = File.Exists(this.outputDirectoryPath + "\\deliver.dxl");

            // A given dxlPath decides alone, even if the output directory has its own deliver.dxl.
            if (this.dxlPath != null)
            {
                shouldUpdate = File.Exists(this.dxlPath + "\\deliver.dxl");
            }

		    if (shouldUpdate)
		    {
		        this.Loading = true;
		        this.actionButton.IsEnabled = false;
		        this.cleanUpdateFiles();
		        this.update();
		    }
		}

		/// <summary>
		/// Runs checkIfAnyUpdate on a pool thread and marshals the result back through the UI
		/// synchronization context, so displayUpdateInfo can touch Items and actionButton safely.
		/// </summary>
		private void update()
		{
			try
			{
				// The catch blocks below see only failures from starting the task; errors thrown
				// inside it surface as result.IsFaulted in the continuation.
				Task.Factory.StartNew(() => this.checkIfAnyUpdate()).ContinueWith(
					(result) =>
					{
					    // Cleared on both success and failure so the busy indicator never stays
					    // on.
					    this.Loading = false;
						if (result.IsCompleted && !result.IsFaulted)
						{
						    this.displayUpdateInfo(result.Result);
						}
						else if (result.IsFaulted)
						{
							MessageBox.Show(result.Exception.ToString());
							MessageBox.Show(result.Exception.Message, "Grassland Update Manager");
						}
					}, TaskScheduler.FromCurrentSynchronizationContext()
					);
			}
			catch (AggregateException ae)
			{
				MessageBox.Show(ae.InnerException.ToString());
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.ToString(), "Grassland Update Manager");
			}
		}

		/// <summary>
		/// Removes leftovers of an earlier run, including the .bak copies that renameFile makes of
		/// the updater's own files.
		/// </summary>
		private void cleanUpdateFiles()
		{
			this.deleteExtensions(new[] { "bak", "tmp", "PendingOverwrite" });

			// Relative path, so it targets the process's current directory, the same place
			// downloadUpdate and installUpdate use; File.Delete does not throw when the file is
			// absent. Deleting first matters because File.OpenWrite in downloadUpdate does not
			// truncate an existing file.
			File.Delete("update-diff.zip");
			SimpleLogger.Instance.WriteLog("update-diff.zip deleted");
		}

        /// <summary>
        /// Posts the local manifest to the server's update endpoint and returns the deserialized
        /// JSON, or null when the request stream cannot be opened; displayUpdateInfo treats null as
        /// "no update".
        /// </summary>
        private object checkIfAnyUpdate()
        {
            WebClient client = new WebClient();
            string deployFileContent = string.Empty;

            //now, we read the deliverable deployment file
            try
            {
                // The text read here is what gets posted; a read failure is logged, shown and
                // rethrown, which faults the task.
                if (this.dxlPath != null)
                {                    
                    using (TextReader reader = File.OpenText(this.dxlPath + "\\deliver.dxl"))
                    {
                        deployFileContent = reader.ReadToEnd();
                    }
                }
                else
                {
                    using (TextReader reader = File.OpenText(this.outputDirectoryPath + "\\deliver.dxl"))
                    {
                        deployFileContent = reader.ReadToEnd();
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleLogger.Instance.WriteLog("Reading DXL Error:" + ex.Message);
                MessageBox.Show(ex.ToString());
                throw new ApplicationException("Error in Reading DXL: " + ex.Message, ex);
            }

            string baseServerAddress = GrasslandUpdater.Properties.Settings.Default.UpdateServer;

            // This parse always reads the manifest from outputDirectoryPath, whatever dxlPath is.
            using (FileStream fs = File.Open(this.outputDirectoryPath + "\\deliver.dxl", FileMode.Open))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(GrasslandUpdate.Business.DXLDomain.DXL));
                GrasslandUpdate.Business.DXLDomain.DXL result = (GrasslandUpdate.Business.DXLDomain.DXL)serializer.Deserialize(fs);

                if (!string.IsNullOrEmpty(result.ServerAddress))
                    baseServerAddress = "http://" + result.ServerAddress;

                // These setters run on the background thread and raise PropertyChanged from there.
                this.DeploymentCode = result.DeploymentCode;
                this.ServerAddress = result.ServerAddress;
            }

            SimpleLogger.Instance.WriteLog("Request from server: " + baseServerAddress + "/api/update");

            HttpWebRequest request = WebRequest.Create(baseServerAddress + "/api/update") as HttpWebRequest;
            request.Method = "POST";
            // The manifest text is placed into the form body as it is, followed by force=true, and
            // the whole string is UTF-8 encoded so ContentLength matches the bytes sent.
            string postdata = "content=" + deployFileContent + "&force=true";
            byte[] postBuffer = System.Text.Encoding.UTF8.GetBytes(postdata);
            request.ContentType = "application/x-www-form-urlencoded";
            request.ContentLength = postBuffer.Length;
            Stream postDataStream = null;
            try
            {
                // Opening the request stream is where an unreachable server fails; that case
                // returns null instead of faulting the task.
                postDataStream = request.GetRequestStream();
                SimpleLogger.Instance.WriteLog("Response from server");
            }
            catch (Exception ex)
            {
                SimpleLogger.Instance.WriteLog("Getting Deployment Server Error:" + ex.Message);
                return null;
            }

            postDataStream.Write(postBuffer, 0, postBuffer.Length);
            postDataStream.Close();

            var finalResponse = request.GetResponse();

            string json = string.Empty;
            using (StreamReader sr = new StreamReader(finalResponse.GetResponseStream()))
            {
                json = sr.ReadToEnd();
            }

            JavaScriptSerializer jss = new JavaScriptSerializer();
            // For a JSON object DeserializeObject yields a Dictionary<string, object>, which
            // displayUpdateInfo relies on.
            var ret = jss.DeserializeObject(json);

            return ret;
        }

        /// <summary>
        /// Expects the keys version, fileSize and link; a missing key throws, and the (int) cast
        /// only unboxes, so fileSize must come back as an int.
        /// </summary>
        private void displayUpdateInfo(object result)
        {
            if (result != null)
            {
                // The button becomes usable only once an update item exists, so "Download" always
                // has an item to act on.
                this.actionButton.IsEnabled = true;

                var updateItem = new UpdateItem
                {
                    Item = "Grassland System",
                    Version = (result as IDictionary<string, object>)["version"].ToString(),
                    FileSize = (int)(result as IDictionary<string, object>)["fileSize"],
                   
                    Link = (result as IDictionary<string, object>)["link"].ToString(),
                    Status = UpdatePackageStatus.Pending
                };

                this.Items.Add(updateItem);
            }
            else
                MessageBox.Show("No Update found.");
        }

        /// <summary>
        /// Streams the package link of the first item into update-diff.zip in the current
        /// directory, updating Progress as it goes; with no items it returns at once.
        /// </summary>
        private void downloadUpdate()
        {
            if (!this.Items.Any())
                return;

            // Uses the configured server only, not the manifest's ServerAddress used by
            // checkIfAnyUpdate.
            string baseServerAddress = GrasslandUpdater.Properties.Settings.Default.UpdateServer;

            string updateLink = baseServerAddress + "/api/update/downloadUpdate/" + this.Items.First().Link;
            HttpWebRequest webRequest = WebRequest.Create(updateLink) as HttpWebRequest;

            System.Net.WebResponse response = webRequest.GetResponse();
            long fileLength = response.ContentLength;

            // Any other content type returns without error and leaves the status Pending, so the
            // button still turns to "Install" but installUpdate then skips its work.
            if (response.ContentType == "application/zip")
            {
                this.Items.First().Status = UpdatePackageStatus.Downloading;

                // Set once and never moved, so the five-minute check below limits the whole
                // download, not the gap between reads.
                var lastDataReadTime = DateTime.UtcNow;

                int downloaded = 0;
                using (Stream remoteStream = response.GetResponseStream())
                {
                    using (Stream localStream = System.IO.File.OpenWrite("update-diff.zip"))
                    {
                        byte[] buffer = new byte[16384];
                        int bytesRead = remoteStream.Read(buffer, 0, buffer.Length);

                        downloaded += bytesRead;

                        while (bytesRead > 0)
                        {
                            localStream.Write(buffer, 0, bytesRead);
                            DateTime now = DateTime.UtcNow;

                            // The check runs only after a chunk arrives, so a read that blocks is
                            // not interrupted by it.
                            if ((now - lastDataReadTime).TotalMinutes > 5)
                            {
                                SimpleLogger.Instance.WriteLog("Download Time Out");
                                throw new ApplicationException("Download timed out");
                            }

                            bytesRead = remoteStream.Read(buffer, 0, buffer.Length);
                            downloaded += bytesRead;

                            // Percentage of the response's ContentLength: with 1,000,000 bytes
                            // expected and 163,840 received, (163840 / 1000000) * 100 gives 16.
                            this.Progress = (int)((double)downloaded / (double)fileLength * 100);
                        }
                    }
                    // Set inside the response-stream block after the file stream is closed, so
                    // installUpdate only sees a complete file.
                    this.Items.First().Status = UpdatePackageStatus.Downloaded;
                }
            }
        }

		/// <summary>
		/// Runs on a background task after the user confirmed and the backup zip was made; replaces
		/// the installed files with the downloaded package.
		/// </summary>
		private void installUpdate()
		{
		    SimpleLogger.Instance.WriteLog("Start installation");

			try
			{
				// Any other status makes the method do nothing, so a download that did not finish
				// never installs.
				if (this.Items.First().Status == UpdatePackageStatus.Downloaded)
				{
					this.Items.First().Status = UpdatePackageStatus.Installing;

                    SimpleLogger.Instance.WriteLog("Killing process: " + processName);

                    // The target application is stopped first so its files can be deleted and
                    // overwritten.
                    killProcess(this.processName);

					DXL deliveryInfo = null;
					// Reads the package's own deliver.dxl into deliveryInfo; a package without one
					// leaves it null and the later use throws into the catch below.
					using (var zip = ZipFile.Read(@"update-diff.zip"))
					{
						foreach (var entry in zip)
						{
							if (entry.FileName == "deliver.dxl")
							{
								using (var stream = new MemoryStream())
								{
									entry.Extract(stream);
									stream.Position = 0;
									XmlSerializer deliverySerializer = new XmlSerializer(typeof(DXL));
									deliveryInfo = (DXL)deliverySerializer.Deserialize(stream);

                                    XmlSerializer currentSerializer = new XmlSerializer(typeof(DXL));
                                    StreamReader currentReader = new StreamReader(this.outputDirectoryPath + "\\deliver.dxl");
                                    var currentDeliveryInfo = (DXL)currentSerializer.Deserialize(currentReader);
                                    currentReader.Close();
								}
							}
						}
					}

				    // Counts path segments of the root so each file's name can be made relative.
				    // Example: root C:\App\Bin gives 3, and C:\App\Bin\sub\a.dll gives 5 segments,
				    // so skipping 3 leaves sub\a.dll.
				    int directoryCount = this.outputDirectoryPath.Split(
				        new[] {Path.DirectorySeparatorChar},
				        StringSplitOptions.RemoveEmptyEntries).Count();

                    // Describes every installed file with its relative name, file version and MD5
                    // hash, in the same shape as manifest entries.
                    var files = this.getAllFiles(this.outputDirectoryPath)
                        .Select(x =>
                            {
                                var split = x.Split(
                                    new[] {Path.DirectorySeparatorChar},
                                    StringSplitOptions.RemoveEmptyEntries).ToList();

                                var name = string.Join(
                                    Path.DirectorySeparatorChar.ToString(),
                                    split.Skip(directoryCount));

                                var version = FileVersionInfo.GetVersionInfo(x).FileVersion;
                                var hash = MD5Computation.ComputeFileHash(x);

                                return new DXLFile()
                                {
                                    Name = name,
                                    Version = version,
                                    Hash = hash
                                };
                            })
                        .ToList();

                    SimpleLogger.Instance.WriteLog("Current file count: " + files.Count);

                    // The new set is the manifest's loose files plus every file of every package.
                    List<DXLFile> newFiles = deliveryInfo.Files.ToList();
				    newFiles.AddRange(deliveryInfo.Packages.SelectMany(x => x.Files));
                    SimpleLogger.Instance.WriteLog("New file count: " + newFiles.Count);
				    // A local file is removed when no new entry has the same relative name; names
				    // starting with unins000 are always kept.
				    var toDeleteFiles = files
				        .Where(x => !x.Name.StartsWith("unins000") 
                            && !newFiles.Any(y => y.Name == x.Name))
				        .ToList();

                    SimpleLogger.Instance.WriteLog("To delete file count: " + toDeleteFiles.Count);
				    foreach (var fileStatus in toDeleteFiles)
				    {
				        // Kept as well: the downloaded package, the manifest and log files, since
				        // the install still needs them or they are not part of the application.
				        if (fileStatus.Name.Contains("update-diff.zip")
				            || fileStatus.Name == "deliver.dxl"
                            || fileStatus.Name.EndsWith(".log"))
				            continue;

				        // A file that cannot be deleted is logged and skipped, so one locked file
				        // does not stop the install.
				        try
				        {
				            SimpleLogger.Instance.WriteLog("Deleting: " + fileStatus.Name);
				            File.Delete(Path.Combine(this.outputDirectoryPath, fileStatus.Name));
				        }
				        catch (Exception e)
				        {
				            SimpleLogger.Instance.WriteLog(string.Format("Unable to delete: {0}", e.Message));
				        }
				    }

					// Runs after the deletions so files the package brings back are written again.
					this.extractFileToDirectory("update-diff.zip", this.outputDirectoryPath);
					this.Items.First().Status = UpdatePackageStatus.Installed;

				    SimpleLogger.Instance.WriteLog("Update completed");
                    MessageBox.Show("Update Completed successfully", "Grassland Update Manager");
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.ToString());
				MessageBox.Show(ex.Message, "Grassland Update Manager");
			}
		}

		/// <summary>
		/// Launches the updated application when the start checkbox is ticked and shuts the updater
		/// down after a launch.
		/// </summary>
		private void startApp()
		{
			try
			{
				// Prefers the exe named on the command line, resolved against the output
				// directory.
				if (this.startAppCheckBox.IsChecked == true && this.exeFileName != null)
				{
					SimpleLogger.Instance.WriteLog("Start " + this.exeFileName);
                    Process.Start(new ProcessStartInfo
                    {
                        FileName = this.outputDirectoryPath + "\\" + this.exeFileName
                    });

                   // Shutdown follows the launch only; if Process.Start throws, the outer catch
                   // shows the error and the window stays open.
                   System.Windows.Application.Current.Shutdown();
				}
				else if (this.startAppCheckBox.IsChecked == true)
				{
                    // The Where filter keeps exact ".exe" matches, since a three-letter pattern
                    // can also match longer extensions.
                    var dirinfo = new DirectoryInfo(this.outputDirectoryPath);
                    var files = dirinfo.GetFiles("*.exe").Where(p => p.Extension == ".exe").ToArray();

				    foreach (var file in files)
				    {
				        try
				        {
				            // Skips the updater itself and uninstallers; the first other exe that
				            // starts ends the updater.
				            if (file.Name != AppDomain.CurrentDomain.FriendlyName 
                                && !file.Name.StartsWith("unin"))
				            {
                                SimpleLogger.Instance.WriteLog("Start " + file.FullName);
                                Process.Start(new ProcessStartInfo
				                {
				                    FileName = file.FullName
				                });

                                System.Windows.Application.Current.Shutdown();
				            }
                        }
				        catch (Exception e)
				        {
				            SimpleLogger.Instance.WriteLog("Error Start: " + e.ToString());
                            MessageBox.Show(e.Message, "Grassland Update Manager");
				        }
				    }

				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.ToString());
				MessageBox.Show(ex.Message, "Grassland Update Manager");
			}
		}

		/// <summary>
		/// Kills every process with the given name, retrying up to five times with a 400 ms pause,
		/// so it waits about two seconds at most.
		/// </summary>
		private static void killProcess(string processName)
		{
			try
			{
				if (!string.IsNullOrEmpty(processName))
				{
				    // A new instance that starts during the pause is caught by the next round.
				    for (var i = 0; i < 5; i++)
				    {
                        SimpleLogger.Instance.WriteLog(string.Format("Kill process: {0}", processName));
                        // Kill is asynchronous, which is why the loop sleeps before checking
                        // whether any process with that name remains.
                        Process.GetProcesses()
				            .Where(pr => pr.ProcessName == processName)
				            .ToList()
				            .ForEach(x => { x.Kill(); });

				        Thread.Sleep(400);

				        var processes = Process.GetProcesses()
				            .Where(pr => pr.ProcessName == processName);

				        if (!processes.Any())
				            break;
				    }

					if (Process.GetProcesses().Any(pr => pr.ProcessName == processName))
					{
					    SimpleLogger.Instance.WriteLog(string.Format("Unable to kill process: {0}", processName));
					}
				}
			}
			catch (Exception ex)
			{
                SimpleLogger.Instance.WriteLog(string.Format("Kill process error: {0}", ex.ToString()));
                MessageBox.Show(ex.Message, "Grassland Update Manager");
			}
		}

		/// <summary>
		/// Deletes the named file only when both its file version and MD5 hash equal the entry's;
		/// returns true also when they differ, false only on an IOException, and lets other
		/// exceptions propagate.
		/// </summary>
		private static bool tryToDelete(string directory, DXLFile fileToDelete)
		{
			try
			{
				var fileStatus = Path.Combine(directory, fileToDelete.Name);

				var versionStatus = FileVersionInfo.GetVersionInfo(fileStatus).FileVersion;
				var hash = MD5Computation.ComputeFileHash(fileStatus);

				if (versionStatus == fileToDelete.Version && hash == fileToDelete.Hash)
				{
					File.Delete(fileStatus);
				}

				return true;
			}
			catch (IOException ex)
			{
				MessageBox.Show(ex.ToString());
				return false;
			}
		}

		/// <summary>
		/// Deletes files in the output directory whose extension is exactly one of the given names;
		/// each failure is logged and skipped.
		/// </summary>
		private void deleteExtensions(string[] extensions)
		{
			var directory = new DirectoryInfo(this.outputDirectoryPath);

			foreach (var extension in extensions)
			{
				// The Where filter repeats the match exactly because the pattern "*.bak" can also
				// return names with longer extensions that begin with "bak".
				var files = directory.GetFiles("*." + extension)
					.Where(p => p.Extension == "." + extension).ToArray();
				foreach (var file in files)
				{
					try
					{
					    // Clearing read-only and other attributes first lets File.Delete succeed
					    // on such files.
					    file.Attributes = FileAttributes.Normal;
						File.Delete(file.FullName);
						SimpleLogger.Instance.WriteLog(string.Format("Deleted extension: {0}", file.FullName));
					}
					catch (Exception ex)
					{
						SimpleLogger.Instance.WriteLog(string.Format("Deleting extension error: {0}", ex.ToString()));
					}
				}
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;
		public void OnPropertyChanged(string propertyName)
		{
			if (this.PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		/// <summary>
		/// Extracts the package over the output directory, overwriting silently; errors are logged
		/// and shown but not rethrown, so installUpdate still reports success.
		/// </summary>
		private void extractFileToDirectory(string zipFileName, string outputDirectory)
		{
			try
			{
				using (ZipFile zip = ZipFile.Read(zipFileName))
				{
					Directory.CreateDirectory(outputDirectory);
					foreach (ZipEntry ze in zip.EntriesSorted)
					{
					    // Every entry except deliver.dxl loses its first eight characters before
					    // extraction, so "package/app.exe" lands as "app.exe"; an entry name
					    // exactly eight characters long would become empty and is skipped.
					    if (ze.FileName != "deliver.dxl" && ze.FileName.Length != 8)
					    {
					        ze.FileName = ze.FileName.Remove(0, 8);
					        // The stripped name is resolved against the current directory, not
					        // outputDirectory, before the matching entry is written.
					        renameFile(ze.FileName.ToString());
					        ze.Extract(outputDirectory, ExtractExistingFileAction.OverwriteSilently);
					    }
					    else if (ze.FileName == "deliver.dxl")
					    {
					        ze.Extract(outputDirectory, ExtractExistingFileAction.OverwriteSilently);
					    }

					    SimpleLogger.Instance.WriteLog(string.Format("Extracted: {0}", ze.FileName));
					}
				}
			}
			catch (Exception ex)
			{
				SimpleLogger.Instance.WriteLog(string.Format("Extracting Update Package: {0}", ex.Message));
				MessageBox.Show(ex.ToString(), "Grassland Update Manager");
			}
		}

		/// <summary>
		/// Files of the updater itself, which are moved aside instead of overwritten.
		/// </summary>
		private string[] filelist = { "GrasslandUpdater.exe", "GrasslandUpdate.Business.dll", "Ionic.Zip.dll" };
		/// <summary>
		/// Moves a listed file to name + ".bak" in the current directory; Windows allows renaming a
		/// file in use where overwriting fails, and cleanUpdateFiles removes the .bak copies on the
		/// next run.
		/// </summary>
		private void renameFile(string filename)
		{
			foreach (var item in filelist)
			{
				if (filename == item)
				{
					try
					{
						// File.Move fails if the .bak already exists; that is logged and the
						// extraction then tries to overwrite the file directly.
						File.Move(filename, item + ".bak");
						SimpleLogger.Instance.WriteLog(string.Format("Renamed {0}", filename));
					}
					catch (Exception ex)
					{
						SimpleLogger.Instance.WriteLog(string.Format("Error rename {0}, {1}", filename, ex.Message));
					}
				}
			}
		}

		/// <summary>
		/// The button caption acts as a state machine: Download moves to Install on success,
		/// Install moves to Finish once confirmed, and Finish starts the app and quits.
		/// </summary>
		private void actionButton_Click(object sender, RoutedEventArgs e)
		{
			// A download that faults keeps the caption "Download", so the user can retry.
			if ((string)this.actionButton.Content == "Download")
			{
				try
				{
					Task.Factory.StartNew(() =>
					{
						this.downloadUpdate();
					}).ContinueWith((result) =>
					{
						if (result.IsCompleted && !result.IsFaulted)
						{
							this.actionButton.Content = "Install";
						}
                        else if (result.IsFaulted)
                        {
                            MessageBox.Show(result.Exception.Message, "Grassland Update Manager");
                        }

					}, TaskScheduler.FromCurrentSynchronizationContext()
					);
				}
				catch (Exception ex)
				{
                    SimpleLogger.Instance.WriteLog(string.Format("Download Error: {0}", ex.ToString()));
					MessageBox.Show(ex.Message, "Grassland Update Manager");
				}
			}
			else if ((string)this.actionButton.Content == "Install")
			{
				try
				{
				    Task.Factory.StartNew(() =>
				    {
				        // Cancel returns false, so the caption stays "Install" and nothing on disk
				        // changes.
				        var answer = MessageBox.Show("Warning: Install update will close application, " +
				                           "any unsaved data will be lost. \nPlease save your work and close " +
				                           "the application. ",
				                           "Grassland Update Manager", MessageBoxButton.OKCancel);

				        if (answer == MessageBoxResult.OK)
				        {
				            System.IO.DirectoryInfo dirinfo = new DirectoryInfo(this.outputDirectoryPath);

				            // The backup goes next to the output directory: C:\Apps\Bin is zipped
				            // to C:\Apps\Bin.zip, replacing any earlier backup.
				            var zipFile = Path.Combine(dirinfo.Parent.FullName, dirinfo.Name + ".zip");
				            if (File.Exists(zipFile))
				            {
				                File.Delete(zipFile);
				                SimpleLogger.Instance.WriteLog(string.Format("Deleted zip: {0}", zipFile));
				            }

				            // Written before installUpdate so the whole previous installation can
				            // be restored from it.
				            using (ZipFile z = new ZipFile(zipFile))
				            {
				                z.AddDirectory(outputDirectoryPath, string.Empty);
				                z.Save();
				            }

				            // Returns true even when installUpdate caught an error, since that
				            // method handles its own exceptions.
				            this.installUpdate();
				            return true;
				        }

				        return false;
				    }).ContinueWith((result) =>
				    {
				        if (result.IsCompleted && !result.IsFaulted)
				        {

				            // False means the user cancelled, so neither the caption nor the app
				            // launch changes.
				            if (result.Result)
				            {
				                this.actionButton.Content = "Finish";
				                this.startApp();
				            }

				        }
				        else if (result.IsFaulted)
				        {
				            SimpleLogger.Instance.WriteLog(string.Format("Install Error: {0}", result.Exception.ToString()));
				            MessageBox.Show(result.Exception.Message, "Grassland Update Manager");
				        }

				    }, TaskScheduler.FromCurrentSynchronizationContext()
				        );
				}
				catch (Exception ex)
				{
				    SimpleLogger.Instance.WriteLog(string.Format("Install Error: {0}", ex.ToString()));
					MessageBox.Show(ex.Message, "Grassland Update Manager");
				}
			}
			else if ((string)this.actionButton.Content == "Finish")
			{
				// startApp may already shut down; the call after it covers the case where no app
				// was launched.
				this.startApp();
                System.Windows.Application.Current.Shutdown();
			}
		}

		private void closeButton_Click(object sender, RoutedEventArgs e)
		{
            System.Windows.Application.Current.Shutdown();
		}

		private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
		{
			// Opens a fixed web page with the system's default handler; the link that raised the
			// event is not used.
			System.Diagnostics.Process.Start("http://blog.example/personalized-grassland-update");
		}

		/// <summary>
		/// Rebuilds deliver.dxl so it describes the files actually on disk, keeping the server's
		/// package grouping, then runs the update check with it.
		/// </summary>
		private void rebuildClick(object sender, RoutedEventArgs e)
		{
            SimpleLogger.Instance.WriteLog("Start rebuilding dxl");

            this.cleanUpdateFiles();

			XmlSerializer deliverInfoSerializer = new XmlSerializer(typeof(DXL));
            string baseServerAddress = GrasslandUpdater.Properties.Settings.Default.UpdateServer;

			DXL deliveryInfo = new DXL();
			// Without a manifest, an empty DXL is used and the configured server address stays in
			// effect.
			if (File.Exists(this.outputDirectoryPath + "\\" + "deliver.dxl"))
			{
                using (FileStream fs = File.Open(this.outputDirectoryPath + "\\deliver.dxl", FileMode.Open))
                {
                    deliveryInfo = (GrasslandUpdate.Business.DXLDomain.DXL)deliverInfoSerializer.Deserialize(fs);

                    if (!String.IsNullOrEmpty(deliveryInfo.ServerAddress))
                        baseServerAddress = "http://" + deliveryInfo.ServerAddress;
                }
			}

		    // The advanced-panel values overwrite the file's, but baseServerAddress was already
		    // taken from the file, so an edited ServerAddress only affects the written manifest.
		    deliveryInfo.DeploymentCode = this.DeploymentCode;
            deliveryInfo.ServerAddress = this.ServerAddress;

            SimpleLogger.Instance.WriteLog("Deployment server base address: " + baseServerAddress);
            SimpleLogger.Instance.WriteLog("Deployment Code: " + deliveryInfo.DeploymentCode);

            WebClient client = new WebClient();
            client.QueryString.Add("deploymentCode", deliveryInfo.DeploymentCode);
            // The server returns the full manifest for the deployment code, which serves as the
            // template.
            var webstring = client.DownloadString(baseServerAddress + "/api/update/retrievedxl");

            GrasslandUpdate.Business.DXLDomain.DXL result;
            using (var sr = new StringReader(webstring))
            {
                result = (GrasslandUpdate.Business.DXLDomain.DXL)deliverInfoSerializer.Deserialize(sr);
            }

		    // All server-listed files, loose and packaged; this list is not used further below.
		    List<DXLFile> dxlFiles = result.Packages.SelectMany(x => x.Files).ToList();
            dxlFiles.AddRange(result.Files);

		    // Same relative-name method as installUpdate: segments of the root are skipped from
		    // each file path.
		    int directoryCount = this.outputDirectoryPath.Split(
		        new[] {Path.DirectorySeparatorChar},
		        StringSplitOptions.RemoveEmptyEntries).Count();

            List<DXLFile> currentFiles = this.getAllFiles(this.outputDirectoryPath)
                .Select(x =>
                    {
                        var split = x.Split(
                            new[] {Path.DirectorySeparatorChar},
                            StringSplitOptions.RemoveEmptyEntries).ToList();

                        var name = string.Join(
                            Path.DirectorySeparatorChar.ToString(),
                            split.Skip(directoryCount));

                        var version = FileVersionInfo.GetVersionInfo(x).FileVersion;
                        var hash = MD5Computation.ComputeFileHash(x);

                        return new DXLFile()
                            {
                                Name = name,
                                Version = version,
                                Hash = hash
                            };
                    }).ToList();

            SimpleLogger.Instance.WriteLog("Current file count: " + currentFiles.Count);

            // Each package keeps only the files that DXLFileComparer finds locally; local entries
            // equal in hash, name, version and path are then dropped from currentFiles so they are
            // not listed twice.
            result.Packages.ForEach(package =>
                {
                    var inBoth = package.Files.Intersect(currentFiles, new DXLFileComparer()).ToList();
                    var onlyOnPackage = package.Files.Except(inBoth, new DXLFileComparer()).ToList();

                    onlyOnPackage.ForEach(x => package.Files.Remove(x));
                    inBoth.ForEach(x => currentFiles.RemoveAll(y => 
                        y.Hash == x.Hash && y.Name == x.Name && y.Version == x.Version && y.Path == x.Path));
                });

            // Packages with no file present locally are dropped altogether.
            result.Packages.RemoveAll(x => x.Files.Count == 0);

            var inAll = result.Files.Intersect(currentFiles, new DXLFileComparer()).ToList();
            var onlyInAll = result.Files.Except(inAll, new DXLFileComparer()).ToList();

            onlyInAll.ForEach(x => result.Files.Remove(x));
            inAll.ForEach(x => currentFiles.RemoveAll(y => 
                y.Hash == x.Hash && y.Name == x.Name && y.Version == x.Version && y.Path == x.Path));

            // Local files that no server entry claimed are added as loose files, so the manifest
            // covers everything on disk.
            currentFiles.ForEach(x => result.Files.Add(x));

			// Cleared before saving, so the rebuilt manifest carries no version.
			result.Version = string.Empty;    

		    // Written to dxlPath when given, matching where MainWindow_Loaded and checkIfAnyUpdate
		    // look for it.
		    string outputPath = this.outputDirectoryPath;
		    if (!string.IsNullOrEmpty(dxlPath))
		    {
		        outputPath = dxlPath;
		    }

            var streamWriter = new StreamWriter(
            Path.Combine(outputPath, "deliver.dxl"));
			deliverInfoSerializer.Serialize(streamWriter, result);
			streamWriter.Close();
			streamWriter.Dispose();

            SimpleLogger.Instance.WriteLog("Start updating");

            this.Loading = true;
            this.actionButton.IsEnabled = false;
            this.cleanUpdateFiles();
            // The same start sequence as MainWindow_Loaded, now using the rebuilt manifest.
            this.update();
		}

		/// <summary>
		/// Returns full paths of all files under the directory, recursing depth-first; files of a
		/// folder come before those of its subfolders.
		/// </summary>
		private List<string> getAllFiles(string directory)
		{
			List<string> files = Directory.GetFiles(directory).ToList();
			var subdirectories = Directory.GetDirectories(directory);
			subdirectories.ToList().ForEach(x => files.AddRange(getAllFiles(x)));

			return files;
		}

		/// <summary>
		/// First half of a hidden gesture: each double-click flips this flag and hides the advanced
		/// panel, so after an odd number of double-clicks a click in sequenceTwoClick shows the
		/// panel.
		/// </summary>
		private bool sequenceOneComplete;
		private void sequenceOneDoubleClick(object sender, MouseButtonEventArgs e)
		{
            this.ShowAdvanced = false;
			this.sequenceOneComplete = !this.sequenceOneComplete;
		}

		/// <summary>
		/// Shows the advanced panel only if the double-click gesture came first, then resets the
		/// flag so the gesture must be repeated.
		/// </summary>
		private void sequenceTwoClick(object sender, MouseButtonEventArgs e)
		{
			if (this.sequenceOneComplete)
			{
			    this.ShowAdvanced = true;
				this.sequenceOneComplete = false;
			}
		}

		/// <summary>
		/// Lets the user choose a different install folder; cancelling leaves the current one.
		/// </summary>
		private void selectDirectoryClick(object sender, RoutedEventArgs e)
		{
			FolderBrowserDialog dialog = new FolderBrowserDialog();
			dialog.RootFolder = System.Environment.SpecialFolder.DesktopDirectory;
			var folderResult = dialog.ShowDialog();
			if (folderResult == System.Windows.Forms.DialogResult.OK)
			{
				this.OutputDirectory = dialog.SelectedPath;
				// The field is what all file operations use; the property only updates the bound
				// display.
				this.outputDirectoryPath = this.OutputDirectory;
			}
		}
	}
}
