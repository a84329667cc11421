/*
 * Holds the state behind the setup wizard: the company profile being built, four address lines, a
 * logo, and the first user's name, email and password. Logo files arrive by drag-and-drop or a
 * file dialog. Each file is size-checked, decoded by its extension for a preview, and its raw
 * bytes are kept on the profile. The Pass properties tell pages whether they may move on, and the
 * IDataErrorInfo indexer reports validator messages for each property. Finish writes the joined
 * address and logo type to the profile, submits it and creates the user. When a different currency
 * symbol was chosen, it also saves the currency format.
 */
namespace ObsaLin.Applications
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media.Imaging;
    using Grassland.Enterprise.Domain;
    using Grassland.Enterprise.Common;
    using Grassland.Foundation;
    using Grassland.Infrastructure;
    using Microsoft.Practices.EnterpriseLibrary.Validation;
    using Microsoft.Practices.Prism.ViewModel;
    using Microsoft.Practices.Unity;
    using Microsoft.Win32;
    using System.Diagnostics;
    public class CompanySetupWizardVM : NotificationObject, IDataErrorInfo
    {
        [Dependency]
        public IServiceBase<CompanyProfile> CompanyProfiles { get; set; }
        [Dependency]
        public IGrasslandSecurityGuard SecurityGuard { get; set; }
        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        /// <summary>
        /// These back Address1 and Address2; PassBusinessDetail reads both of them.
        /// </summary>
        string address1;
        string address2;


        public CompanySetupWizardVM(RegionalCultureVM regionVM)
        {
            this.Regional = regionVM;
            this.Model = new CompanyProfile();
            // This handler is attached to the profile created here. Any property change on it,
            // whatever the property, re-raises PassBusinessName so bindings re-read whether a name
            // is set.
            this.Model.PropertyChanged += new PropertyChangedEventHandler(CompanySetupWizardVM_PropertyChanged);
        }

        public RegionalCultureVM Regional{ get; set; }

        void CompanySetupWizardVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.RaisePropertyChanged(() => PassBusinessName);
        }



        [Required]
        public string Address1
        {
            get { return address1; }
            // Raising PassBusinessDetail here, and in the Address2 setter, keeps anything bound to
            // it current whenever either line changes.
            set { address1 = value; this.RaisePropertyChanged(() => Address1); this.RaisePropertyChanged(() => PassBusinessDetail); }
        }
        [Required]
        public string Address2
        {
            get { return address2; }
            set { address2 = value; this.RaisePropertyChanged(() => Address2); this.RaisePropertyChanged(() => PassBusinessDetail); }
        }

        /// <summary>
        /// Address3 and Address4 raise no notifications and no Pass property depends on them;
        /// Finish still joins them into the address.
        /// </summary>
        public string Address3 { get; set; }
        public string Address4 { get; set; }


        CompanyProfile model;
        public CompanyProfile Model
        {
            get { return model; }
            set { model = value; this.RaisePropertyChanged(() => Model); }
        }

        DelegateCommand<IDataObject> dropCommand;
        public ICommand DropCommand
        {
            get
            {
                // The command is built on first read and cached, so every binding gets the same
                // instance; the other commands follow the same pattern.
                return (dropCommand = dropCommand ?? new DelegateCommand<IDataObject>(Drop, CanDrop));
            }
        }
        private void Drop(IDataObject item)
        {
            // Only the first dropped file is used. A drop without the FileDrop format, such as
            // dragged text, gives no list and is ignored.
            var filelist = (string[])item.GetData(DataFormats.FileDrop);
            if (filelist == null || filelist.Length == 0)
                return;
            loadImage(filelist[0]);

        }
        private bool CanDrop(IDataObject item)
        {
            return true;
        }

        private void loadImage(string path)
        {
            FileStream opened;
            try
            {
                // FileShare.ReadWrite lets the file open even while another program has it open
                // for writing.
                opened = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                // A dropped folder, or a file another program holds or that may not be read.
                MessageBox.Show(ex.Message);
                return;
            }
            // The using disposes the stream on every path, including the size check's early return
            // and the handled exceptions.
            using (FileStream stream = opened)
            {
                // Length is in bytes and is checked before any decoding, so an oversized file is
                // never read.
                if (stream.Length > 5242880)
                {
                    MessageBox.Show("Image size must be less than 5MB.");
                    return;
                }

                // The current type is saved so that a failed decode can restore it; SetDecoder may
                // already have overwritten it.
                var type = logoType;
                try
                {
                    var decoder = SetDecoder(stream, path);
                    var localstream = new MemoryStream();
                    // The decoder has already read from the stream, so it is rewound so that the
                    // copy holds the whole file.
                    stream.Position = 0;
                    stream.CopyTo(localstream);
                    // Model.Logo stores the file's original bytes, not decoded pixels, so together
                    // with logoType it describes the file as it was.
                    Model.Logo = localstream.ToArray();
                    // Only the first frame is shown, for example the first frame of an animated
                    // GIF. BitmapCacheOption.OnLoad keeps that frame usable after the using
                    // disposes the stream.
                    CompanyLogo = decoder.Frames[0];
                }
                catch (ArgumentException ex)
                {
                    // This comes from SetDecoder for an extension it doesn't know. It throws
                    // before assigning anything, so logoType and the shown logo stay as they were.
                    MessageBox.Show(ex.Message);
                }
                catch (Exception ex) when (ex is FileFormatException || ex is NotSupportedException)
                {
                    // A damaged image, one whose content does not match its extension, or a file
                    // no decoder knows, such as a document named logo.png. The logo shown stays,
                    // so the type the decoder took from the file is put back.
                    logoType = type;
                    MessageBox.Show(ex.Message);
                }

            }
        }

        /// <summary>
        /// Clears the preview, the type and Model.Logo's bytes.
        /// </summary>
        private void removeImage()
        {
            // Going through the property raises HasImage and NoImage along with CompanyLogo.
            CompanyLogo = null;
            logoType = null;
            Model.Logo = null;
        }

        BitmapSource companyLogo;
        public BitmapSource CompanyLogo
        {
            get
            { return companyLogo; }
            set { companyLogo = value; this.RaisePropertyChanged(() => CompanyLogo); this.RaisePropertyChanged(() => HasImage); this.RaisePropertyChanged(() => NoImage); }
        }

        /// <summary>
        /// Holds the content type string set by SetDecoder, or null when there is no logo; Finish
        /// copies it to Model.LogoType.
        /// </summary>
        string logoType { get; set; }

        /// <summary>
        /// HasImage and NoImage are always opposites; only the CompanyLogo setter raises change
        /// notifications for them.
        /// </summary>
        public bool HasImage { get { return !(companyLogo == null); } }
        public bool NoImage { get { return (companyLogo == null); } }

        private BitmapDecoder SetDecoder(Stream stream, string path)
        {
            // Lower-casing makes the extension test ignore case, so "Logo.PNG" matches the png
            // branch and sets "image/png".
            path = path.ToLowerInvariant();

            if (path.EndsWith(".jpg") || path.EndsWith(".jpeg"))
            {
                logoType = "image/jpeg";
                return new JpegBitmapDecoder(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
            }
            if (path.EndsWith("png"))
            {
                logoType = "image/png";
                return new PngBitmapDecoder(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
            }
            if (path.EndsWith("gif"))
            {
                logoType = "image/gif";
                return new GifBitmapDecoder(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
            }
            if (path.EndsWith("bmp"))
            {
                logoType = "image/bmp";
                return new BmpBitmapDecoder(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
            }
            // loadImage catches this and shows the message in a box.
            throw new ArgumentException("File format not supported");
        }

        DelegateCommand browseCommand;
        public ICommand BrowseCommand
        {
            get
            {
                return (browseCommand = browseCommand ?? new DelegateCommand(browse, canBrowse));
            }
        }

        private void browse()
        {
            OpenFileDialog ofd = new OpenFileDialog();
            // The first filter shows image files only; choosing a different file under "All files"
            // reaches SetDecoder's exception.
            ofd.Filter = "Images (*.gif, *.png, *.jpg, *.jpeg, *.bmp)|*.gif; *.png; *.jpg; *.jpeg; *.bmp|All files (*.*)|*.*";
            ofd.RestoreDirectory = true;
            // ShowDialog returns true only when the user confirms a file, so a cancelled dialog
            // loads nothing.
            if (ofd.ShowDialog().Value)
            {
                loadImage(ofd.FileName);
            }
        }
        private bool canBrowse()
        {
            return true;
        }


        DelegateCommand removeCommand;
        public ICommand RemoveCommand
        {
            get
            {
                return (removeCommand = removeCommand ?? new DelegateCommand(Remove, CanRemove));
            }
        }
        private void Remove()
        {
            removeImage();
        }
        private bool CanRemove()
        {
            return true;
        }


        #region IDataErrorInfo Members
        /// <summary>
        /// Dependency
        /// </summary>
        [Dependency]
        public ValidatorFactory ValidationService { get; set; }
        /// <summary>
        /// Validator
        /// </summary>
        Microsoft.Practices.EnterpriseLibrary.Validation.Validator validator;
        protected Microsoft.Practices.EnterpriseLibrary.Validation.Validator Validator
        {
            get
            {
                // The validator is built on first use from the object's runtime type and cached
                // afterwards. ValidationService must be injected before the first validation runs.
                return validator = ( validator ?? ValidationService.CreateValidator(this.GetType()) );
            }
            set
            {
                validator = value;
            }
        }
        public string Error
        {
            // An empty Error means the object reports no error as a whole; errors come only from
            // the per-property indexer.
            get { return string.Empty; }
        }

        public string this[ string columnName]
        {
            get
            {
                List<string> result; 
              

                // Each call validates the whole object and keeps only the messages whose key
                // matches the requested property.
                result = Validator.Validate(this).Where(x => x.Key == columnName).Select(x => { return x.Message; }).ToList();

                // The password match isn't checked by the validator, so it is added here, after
                // any validator messages.
                if (columnName == "ConfirmPassword" && ConfirmPassword != NewPassword)
                {
                    result.Add("Password must be same.");
                }

                if (result.Count > 0)
                {
                    string error = string.Empty;
                    // Messages are joined with no separator; for example, "X" and "Y" become "XY".
                    result.ForEach(x => error += x);
                    return error;
                }
                else
                {
                    // WPF treats an empty string from the indexer as "no error" for that property.
                    return string.Empty;
                }
            }
        }

        #endregion

        public bool IsValid
        {
            get
            {
                // The password match added in the indexer isn't part of this check;
                // PassUserAccount covers it.
                return !Validator.Validate(this).Any();
            }
        }

        public bool PassBusinessName
        {
            get
            {
                // This reads the profile's Name. Its value is re-announced through the Model
                // handler, not from this class's own setters.
                return !string.IsNullOrEmpty(Model.Name);
            }
        }

        public bool PassBusinessDetail
        {
            get
            {
                return !(string.IsNullOrEmpty(Address1) || string.IsNullOrEmpty(Address2));
            }
        }



        DelegateCommand finishCommand;
        public ICommand FinishCommand
        {
            get
            {
                return (finishCommand = finishCommand ?? new DelegateCommand(Finish, CanFinish));
            }
        }

        private void Finish()
        {
            // A null line becomes empty, so the result always has three line breaks. For example,
            // "1 Main St", "Town", null, null gives "1 Main St", newline, "Town", then two more
            // newlines.
            Model.Address =
                Address1 + Environment.NewLine +
                Address2 + Environment.NewLine +
                Address3 + Environment.NewLine +
                Address4;
            // This is null when no logo was loaded or the logo was removed.
            Model.LogoType = logoType;
            Model.Dynamic.Serialize();
            CompanyProfiles.Submit(Model);
            // The user is created only after Submit returns; an exception from Submit stops Finish
            // before this line runs.
            SecurityGuard.CreateUser(UserName, NewPassword, Email);

            if (Regional.UseDifferentSymbol)
            {
                // The format is configured first, then applied through Regional, and only then
                // saved by ConfigurationManager.Save. Without a different symbol, nothing is
                // saved.
                ConfigurationManager.Set<FormatConfiguration>().Configure(x => x.Currency.NumberFormatInfo, Regional.CurrencySettings.NumberFormat);
                Regional.UpdateCurrencyFormat();
                ConfigurationManager.Save();
            }
        }
        private bool CanFinish()
        {
            return true;
        }


        public string UserName
        {
            get { return userName; }
            // Each of the four account setters re-raises PassUserAccount, since that property
            // reads all four values.
            set { userName = value; this.RaisePropertyChanged(() => UserName); this.RaisePropertyChanged(() => PassUserAccount); }
        }

        public string Email
        {
            get { return email; }
            set { email = value; this.RaisePropertyChanged(() => Email); this.RaisePropertyChanged(() => PassUserAccount); }
        }

        public string NewPassword
        {
            get { return newPassword; }
            set { newPassword = value; this.RaisePropertyChanged(() => NewPassword); this.RaisePropertyChanged(() => PassUserAccount); }
        }

        public string ConfirmPassword
        {
            get { return confirmPassword; }
            set { confirmPassword = value; this.RaisePropertyChanged(() => ConfirmPassword); this.RaisePropertyChanged(() => PassUserAccount); }
        }

        /// <summary>
        /// The page needs a user name, an email and a password, and the confirmation must match
        /// the password.
        /// </summary>
        public bool PassUserAccount
        {
            get
            {
                // For example, "a", "b", "x" and "y" give false because the confirmation doesn't
                // match. Changing the confirmation to "x" gives true.
                return !(string.IsNullOrEmpty(UserName) || string.IsNullOrEmpty(Email) || string.IsNullOrEmpty(NewPassword) || ConfirmPassword != NewPassword);
            }
        }


        DelegateCommand<string> onlineHelpCommand;
        public ICommand OnlineHelpCommand
        {
            get
            {
                return (onlineHelpCommand = onlineHelpCommand ?? new DelegateCommand<string>(OnlineHelp));
            }
        }

        private void OnlineHelp(string context)
        {
            // A null or empty context opens the general help address.
            if (string.IsNullOrEmpty(context))
            {
                Process.Start("http://forum.vendor.example/");
                return;
            }
            // The context is appended unchanged to the support address, and Process.Start opens
            // the result.
            Process.Start("http://vendor.example/grassland/support/" + context);
            
        }

        private string userName;
        private string email;
        private string newPassword;
        private string confirmPassword;
    }
}
