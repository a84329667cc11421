/*
 * Backs the about window. It reads product, deployment, version and client details from
 * deliver.dxl in the working directory, lets non-empty local settings override the client and
 * email, and reports license status from the license manager. Credits text is read lazily from
 * embedded resources of this assembly and of the entry assembly. Commands either write a new
 * deployment code into a copy of deliver.dxl in the data folder and start the updater, or place a
 * license file in the data folder from a dropped file or pasted text. Both license commands
 * recheck the license so the bound status properties follow.
 */
namespace Grassland
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.IO;
    using System.Xml.Serialization;
    using System.Reflection;
    using System.Windows.Input;
    using Microsoft.Practices.Unity;
    using Microsoft.Practices.Prism.ViewModel;
    using GrasslandUpdate.Business.DXLDomain;
    using Grassland.Infrastructure;
    using Grassland.Foundation;
    using System.Diagnostics;
    using System.Text;
	using Grassland.Declarative;

    [QuickPropertyChanged]
    public class AboutViewModel : NotificationObject, INotifyPropertyChangedAmendment
    {
        private string client;
        private string version;
        private string productCode;
        private string deploymentCode;
        private string fingerPrint;
        private string credits;
        /// <summary>
        /// Each command field starts null and is created on the first read of its property, then
        /// reused.
        /// </summary>
        private DelegateCommand changeDeploymentCodeCommand;
        private DelegateCommand<IDataObject> dropLicenseCommand;
        private DelegateCommand submitLicenseCommand;

        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        [Dependency] 
        public ILocalSettingsManager LocalSettingsManager { get; set; }

        [Dependency] 
        public ILicenseManager LicenseManager { get; set; }

        /// <summary>
        /// Precedence for Client, traced: it starts as "(Standard)", becomes dxl.Client "A" if that
        /// is non-empty, and then becomes CompanyName "B" if that is non-empty. The final value is
        /// "B".
        /// </summary>
        public AboutViewModel(ILicenseManager licenseManager, ILocalSettingsManager localSettingsManager)
        {
			try
			{
				Version = "(Unknown Version)";
				Client = "(Standard)";

				// The relative name resolves against the process's current directory, not the data
				// folder.
				if (File.Exists("deliver.dxl"))
				{
					var serializer = new XmlSerializer(typeof(DXL));
				    using (TextReader reader = new StreamReader("deliver.dxl"))
				    {
				        var dxl = (DXL) serializer.Deserialize(reader);
				        ProductCode = dxl.ProductCode;
				        DeploymentCode = dxl.DeploymentCode;
                        // FingerPrint, ProductCode and DeploymentCode get values only when
                        // deliver.dxl exists; otherwise they stay null.
                        FingerPrint = FingerPrintGenerator.Value();
                        
				        if (!String.IsNullOrEmpty(dxl.Version))
				        {
				            Version = dxl.Version;
				        }

				        if (!String.IsNullOrEmpty(dxl.Client))
				        {
				            Client = dxl.Client;
				        }
				    }
				}

                if (!String.IsNullOrEmpty(localSettingsManager.CompanyName))
                {
                    Client = localSettingsManager.CompanyName;
                }

			    if (!String.IsNullOrEmpty(localSettingsManager.Email))
			    {
			        // Email is a plain auto-property, so this assignment raises no change
			        // notification; it happens before AboutView sets its DataContext.
			        Email = localSettingsManager.Email;
			    }
			}
			catch
			{
				// Any failure while reading the file, deserializing it or querying settings ends
				// here and overwrites these three values, including a Client already taken from
				// the file. DeploymentCode, FingerPrint and Email keep whatever was set before the
				// failure.
				ProductCode = "Error";
				Client = "Error";
				Version = "Error";
			}

			// Unity fills [Dependency] properties only after the constructor returns, and
			// checkLicense reads this property, so it is assigned from the parameter first.
			LicenseManager = licenseManager;
            checkLicense();
        }

        private void checkLicense()
        {
            // Copies the validation result into the bound properties; LicenseFailed is always the
            // negation of Success.
            LicenseValidationResult result = LicenseManager.CheckLicense(true);
            LicensePassed = result.Success;
            LicenseMessage = result.Message;
        }

        
        /// <summary>
        /// Each of these five properties stores its value and raises PropertyChanged for itself on
        /// every set, even when the value is unchanged.
        /// </summary>
        public String Client
        {
            get
            {
                return client;
            }
            set
            {
                client = value;
                RaisePropertyChanged(() => Client);
            }
        }

        public String Version
        {
            get
            {
                return version;
            }
            set
            {
                version = value;
                RaisePropertyChanged(() => Version);
            }
        }
        
        public String ProductCode
        {
            get
            {
                return productCode; 
            }
            set
            {
                productCode = value;
                RaisePropertyChanged(() => ProductCode);
            }
        }

        public String DeploymentCode
        {
            get
            {
                return deploymentCode;
            }
            set
            {
                deploymentCode = value;
                RaisePropertyChanged(() => DeploymentCode);
            }
        }

        public String FingerPrint
        {
            get
            {
                return fingerPrint;
            }
            set
            {
                fingerPrint = value;
                RaisePropertyChanged(() => FingerPrint);
            }
        }

        public string Credits
        {
            get
            {
                // Built on the first read and cached; retrieveCredits never returns null, so later
                // reads reuse the cached text.
                return credits ?? (credits = retrieveCredits());
            }
        }

        public string Email
        {
            get;
            set;
        }

        /// <summary>
        /// Returns this assembly's Grassland.credits.txt resource, then a newline and the entry
        /// assembly's credits resource if that assembly has one. A missing resource here gives a
        /// null stream, and the StreamReader constructor then throws.
        /// </summary>
        private string retrieveCredits()
        {
            // First, retrieve text file from this assembly
            string fileName = "Grassland.credits.txt";
            var currentAssembly = Assembly.GetExecutingAssembly();
            var entryAssembly = Assembly.GetEntryAssembly();
            // SingleOrDefault throws InvalidOperationException if more than one resource name
            // contains "credits.txt".
            var entryResource = entryAssembly.GetManifestResourceNames().SingleOrDefault(x => x.Contains("credits.txt"));

            string retVal = String.Empty;

            using (var stream = currentAssembly.GetManifestResourceStream(fileName))
            using (var sr = new StreamReader(stream))
            {
                retVal = sr.ReadToEnd();
            }

            // Second, retrieve text file from the application
            
            if (!String.IsNullOrEmpty(entryResource))
            {
                using (var stream = entryAssembly.GetManifestResourceStream(entryResource))
                using (var sr = new StreamReader(stream))
                {
                    retVal += Environment.NewLine; retVal += sr.ReadToEnd();
                }
            }

            return retVal;
        }

        public ICommand ChangeDeploymentCodeCommand
        {
            get
            {
                return changeDeploymentCodeCommand ?? (changeDeploymentCodeCommand =
                    new DelegateCommand(changeDeploymentCode, canChangeDeploymentCode));
            }
        }

        /// <summary>
        /// Does nothing if deliver.dxl is missing from the working directory. Otherwise it writes a
        /// copy carrying the edited DeploymentCode to the current data folder, then launches
        /// GrasslandUpdater.exe from the working directory. The license is not rechecked here.
        /// </summary>
        private void changeDeploymentCode()
        {
            if (File.Exists("deliver.dxl"))
            {
                var serializer = new XmlSerializer(typeof (DXL));

                DXL dxl;
                using (TextReader reader = new StreamReader("deliver.dxl"))
                {
                    dxl = (DXL) serializer.Deserialize(reader);
                }

                // Reads the injected property rather than a constructor parameter, so Unity
                // property injection must have completed before the command runs.
                var dataFolder = LocalSettingsManager.CurrentDataFolder;

                String dxlFileName = Path.Combine(dataFolder, "deliver.dxl");

                TextWriter writer = new StreamWriter(dxlFileName);
                dxl.DeploymentCode = DeploymentCode;
                serializer.Serialize(writer, dxl);

                // Closing flushes the writer, so the file is complete on disk before the updater
                // process starts.
                writer.Close();
                writer.Dispose();

                ProcessStartInfo info = new ProcessStartInfo();
                info.FileName = Directory.GetCurrentDirectory() + @"\GrasslandUpdater.exe";
                // Example: with directory C:\App, process Grassland, domain Grassland.exe and data
                // folder D:\Data, this gives "C:\App" Grassland Grassland.exe "D:\Data". Only the
                // two paths are quoted.
                info.Arguments = @"""" + Directory.GetCurrentDirectory() + @""" " + Process.GetCurrentProcess().ProcessName + " " + AppDomain.CurrentDomain.FriendlyName + @" """ + dataFolder + @"""";
                Process.Start(info);
            }
        }

        private bool canChangeDeploymentCode()
        {
            return true;
        }

        #region AUTO
        /// <summary>
        /// Forwards a change notification by name to the Prism base class.
        /// </summary>
        public virtual void OnPropertyChanged(String propertyName) { this.RaisePropertyChanged(propertyName); }

        /// <summary>
        /// LicenseFailed is named here because it is computed from this property and has no setter
        /// of its own.
        /// </summary>
        [RaiseChanged("LicenseFailed")]
    	public bool LicensePassed { get; set; }

    	public bool LicenseFailed
    	{
            get { return !LicensePassed; }
    	}

        [RaiseChanged]
        public String LicenseMessage { get; set; }

        public ICommand DropLicenseCommand
        {
            get
            {
                return dropLicenseCommand ??
                       (dropLicenseCommand = new DelegateCommand<IDataObject>(dropLicense));
            }
        }

        /// <summary>
        /// Copies only the first dropped file to License.lic, overwriting any existing one. A drop
        /// without file data gives null and skips the copy, but the license is still rechecked.
        /// </summary>
        private void dropLicense(IDataObject dataObject)
        {
            string[] files = (string[])dataObject.GetData(System.Windows.DataFormats.FileDrop);
            if (files != null && files.Any())
            {
                var dataFolder = LocalSettingsManager.CurrentDataFolder;

                String licenseFileTarget = Path.Combine(dataFolder, "License.lic");

                File.Copy(files[0], licenseFileTarget, true);
            }

            checkLicense();
        }

        [RaiseChanged]
        public String LicenseText { get; set; }

        public ICommand SubmitLicenseCommand 
        {
            get
            {
                return submitLicenseCommand ??
                       (submitLicenseCommand = new DelegateCommand(submitLicense));
            }
        }

        private void submitLicense()
        {
            var dataFolder = LocalSettingsManager.CurrentDataFolder;

            String licenseFileTarget = Path.Combine(dataFolder, "License.lic");

            // Replaces any existing License.lic with the pasted text, encoded as UTF-8, then
            // clears the input box before the recheck.
            File.WriteAllText(licenseFileTarget, LicenseText, Encoding.UTF8);
            LicenseText = String.Empty;

            checkLicense();
        }

		/// <summary>
		/// Explicit implementation that hands ready-made event args to NotifyHelper to raise on
		/// this object.
		/// </summary>
		void Grassland.Declarative.INotifyPropertyChangedAmendment.NotifyPropertyChanged(System.ComponentModel.PropertyChangedEventArgs arg0)
		{
			Grassland.Declarative.NotifyHelper.RaiseArgEvent(this, arg0);
		}
        #endregion
    }
}
