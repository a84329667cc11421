/*
 * Manages the attachment list for one entity, identified by a type name and an id. SetModel or
 * SetInterest loads the entity and wraps its attachments in AttachmentVM rows. The commands add
 * files from a dialog or a drop, remove rows, and open or download files. Nothing is written until
 * SaveAttachments runs, either from SaveCommand or from ModelSaved after the host form stores the
 * entity; it uploads local files, deletes removed records and submits the entity. The list and
 * Model are the shared state, so SetInterest (directly or through SetModel) must run before any
 * command or save touches them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grassland.Enterprise.Domain;
using System.Windows;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Grassland.Applications;
using Grassland.Infrastructure;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Microsoft.Win32;
using Grassland.Foundation;
using System.IO;
using Grassland.Infrastructure.Interaction;
using Grassland.Declarative;
using System.Drawing.Imaging;
using ObsaLin.Common;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Grassland.Enterprise.Applications
{
    public class AttachmentsVM : NotificationObject, IFormExtension
    {
        private ObservableCollection<AttachmentVM> attachmentList;
        private DelegateCommand<AttachmentVM> attachmentCommand;
        private DelegateCommand<AttachmentVM> deleteCommand;
        private DelegateCommand<IDataObject> dropCommand;
        private DelegateCommand<AttachmentVM> downloadCommand;
        private DelegateCommand viewDocumentsCommand;
        private DelegateCommand attachmentHelpCommand;
        private DelegateCommand<AttachmentVM> viewDocumentCommand;
        private bool showSave;
        private DelegateCommand saveCommand;

        /// <summary>
        /// Unity fills these by property injection when the container builds the object; they stay
        /// null if it is created with new.
        /// </summary>
        [Dependency]
        public GrasslandInteractionService InteractionService { get; set; }
        [Dependency]
        public IAttachmentStreamService AttachmentStreamService { get; set; }

        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        [Dependency]
        public IServiceBase<Attachment> Attachments { get; set; }
        
        public ObservableCollection<AttachmentVM> AttachmentList
        {
            get { return attachmentList; }
            set
            {
                attachmentList = value;
                this.RaisePropertyChanged(() => AttachmentList);
            }
        }

        public ICommand AttachmentCommand
        {
            // Created on first read and reused, so every binding shares one command instance.
            get { return attachmentCommand ?? (attachmentCommand = new DelegateCommand<AttachmentVM>(Attachment, CanAttachment)); }
        }

        private void Attachment(AttachmentVM item)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "All files (*.*)|*.*";
            openFileDialog.RestoreDirectory = true;
            // ShowDialog returns a nullable bool; cancelling gives false and nothing is added.
            if (openFileDialog.ShowDialog().Value)
            {
                string errorMessage = string.Empty;
                    // A single pick is checked by the same rules as a drop, including the
                    // duplicate-name check against the current list.
                    errorMessage = checkError(openFileDialog.FileName);
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    InteractionService.Raise(new Grassland.Infrastructure.Interaction.Alert() { Title = "Attachment not valid", Content = errorMessage });
                    return;
                }
                addAttachment( new string[] { openFileDialog.FileName });
                
            }
        }

        /// <summary>
        /// Each new row starts with ToSave set and its file known only by AddedPath;
        /// SaveAttachments later assigns the stored path and uploads it.
        /// </summary>
        private void addAttachment( string[] fileNames)
        {
            
            foreach (var filePath in fileNames)
            {
                var attachment = new AttachmentVM() { Model = new Attachment() { Name = System.IO.Path.GetFileName(filePath)}, AddedPath = filePath, ToSave = true };
                attachment.Model.AddedOn = DateTime.Now;
                // Needed again because the object initializer sets AddedPath after the
                // constructor's own status check.
                attachment.UpdateFileStatus();
                AttachmentList.Add(attachment);
            }
        }

        private bool CanAttachment(AttachmentVM item)
        {
            return true;
        }

        public ICommand DeleteCommand
        {
            get { return deleteCommand ?? (deleteCommand = new DelegateCommand<AttachmentVM>(Delete, CanDelete)); }
        }

        private void Delete(AttachmentVM item)
        {
            // Only the row is removed. The stored record is deleted on the next SaveAttachments,
            // which finds entity attachments no longer in the list.
            AttachmentList.Remove(item);
        }

        private bool CanDelete(AttachmentVM item)
        {
            return item != null;
        }
        
        public ICommand DropCommand
        {
            get { return dropCommand ?? (dropCommand = new DelegateCommand<IDataObject>(Drop, CanDrop)); }
        }

        /// <summary>
        /// One bad file rejects the whole drop, and only the first error found is shown. A non-file
        /// drop gives null here and is ignored.
        /// </summary>
        private void Drop(IDataObject item)
        {
                string[] fileNames = (string[])item.GetData(DataFormats.FileDrop);
                if (fileNames == null) { return; }
                string errorMessage = string.Empty;
                var wrongFile = fileNames.FirstOrDefault(x => { return !string.IsNullOrEmpty(checkError(x)); });
                // checkError runs again on the first failing file to get its message; files after
                // it are not checked.
                if (wrongFile != null){errorMessage = checkError(wrongFile);}
                
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    InteractionService.Raise(new Grassland.Infrastructure.Interaction.Alert() { Title = "Attachment not valid", Content = errorMessage });
                    return;
                }
                    addAttachment(fileNames);
        }

        private bool CanDrop(IDataObject item)
        {
            return true;
        }

        /// <summary>
        /// Returns null when the file passes; otherwise returns the message for the first rule it
        /// breaks, checked in the order existence, duplicate name, size. A folder path fails
        /// File.Exists and gets the first message. The limit is 2,000,000 bytes: a file of exactly
        /// 2,000,000 bytes passes, and one byte more is rejected.
        /// </summary>
        private string checkError(string filePath)
        {
            if (!File.Exists(filePath))
            {
                return "Only file accepted";
            }
            var fileName = Path.GetFileName(filePath);
            // Names compare with ordinal, case-sensitive equality, so a.pdf and A.pdf can both be
            // added. Unique names matter because SaveAttachments matches submitted records back to
            // rows by name with SingleOrDefault.
            if (AttachmentList.Any(x => { return x.Model.Name == fileName; })){ return "File name are duplicated. Please change the file name."; }
            FileInfo fileInfo = new FileInfo(filePath);
            if (fileInfo.Length > 2000000)
            {
                return "File can not larger than 2 MB";
            }
            return null;
        }

        public ICommand DownloadCommand
        {
            get { return downloadCommand ?? (downloadCommand = new DelegateCommand<AttachmentVM>(Download, CanDownload)); }
        }

        private void Download(AttachmentVM item)
        {
            // Unsaved rows are opened in place with the shell's default program instead of being
            // downloaded.
            if (!string.IsNullOrEmpty(item.AddedPath))
            {
                Process.Start(item.AddedPath);
                return;
            }
            else
            {
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.FileName = item.Model.Name;
                saveFileDialog.AddExtension = true;
                saveFileDialog.Filter = "All files (*.*)|*.*";
                saveFileDialog.FilterIndex = 2;
                saveFileDialog.RestoreDirectory = true;
                if (saveFileDialog.ShowDialog().Value)
                {
                    // The service is asked by entity name and stored file name; for a Path of
                    // \Customer\42_a.pdf, GetFileName gives 42_a.pdf.
                    using (Stream stream = AttachmentStreamService.DownloadAttachment(Model.EntityName, Path.GetFileName(item.Model.Path)))
                    {
                        using (FileStream outputFile = new FileStream(saveFileDialog.FileName, FileMode.Create))
                        {
                            // Copies in 64 KB chunks until Read returns 0, so the whole attachment
                            // is never held in memory at once.
                            byte[] buffer = new byte[65536];
                            int bytesRead = stream.Read(buffer, 0, buffer.Length);
                            while (bytesRead > 0)
                            {
                                outputFile.Write(buffer, 0, bytesRead);
                                bytesRead = stream.Read(buffer, 0, buffer.Length);
                            }
                        }
                    }
                }
            }
        }
        private bool CanDownload(AttachmentVM item)
        {
            // Rows whose file was missing at the last UpdateFileStatus are disabled.
            if (item == null) { return false; }
            return !item.FileNotFound;
        }

        /// <summary>
        /// Order matters here. New items get their paths and are queued before submit, uploads
        /// run on background tasks that are awaited, removals are deleted, and then the
        /// submitted model's ids are copied back by name.
        /// </summary>
        public void SaveAttachments(string directoryPath, int modelId)
        {
            Model.EntityId = modelId;
            // Id 0 marks rows that have no stored record yet.
            AttachmentList.Where(x => { return x.Model.Id == 0; }).ToList().ForEach(x =>
            {
                // Stored paths start with a backslash and prefix the file name with the entity id:
                // directory Customer, id 42 and name a.pdf give \Customer\42_a.pdf.
                x.Model.Path = string.Format("\\{0}\\{1}",directoryPath,modelId.ToString()+"_"+x.Model.Name);
                x.Model.EntityHandler.MarkAsAdded();
                Model.Attachments.Add(x.Model);
            });
            string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            string attachmentDirectory = path + Path.DirectorySeparatorChar + AttachmentPath + Path.DirectorySeparatorChar +directoryPath;
            // Makes sure the local folder that stored Model.Path values resolve to exists under
            // the Personal folder.
            if (!Directory.Exists(attachmentDirectory)){ Directory.CreateDirectory(attachmentDirectory);}
            AttachmentList.Where(x => { return !string.IsNullOrEmpty(x.AddedPath); }).ToList().ForEach(x =>
            {
                // Each upload runs on its own task and is waited for, so the files are stored
                // before Submit below. The flag changes happen on the calling thread.
                x.Saving = true;
                // The task opens this copied path; AddedPath itself is cleared only after the
                // wait.
                var uploadPath = x.AddedPath;
                Task.Factory.StartNew(() =>
                {
                    using (FileStream fileStream = File.OpenRead(uploadPath))
                    {
                        // The upload is named from the path assigned above, so the stored file
                        // name matches Model.Path.
                        AttachmentStreamService.SaveAttachment(directoryPath, Path.GetFileName(x.Model.Path), fileStream);
                    }                    
                }).Wait();
                // Clearing AddedPath switches the row to its stored path for file status, icon and
                // the view commands.
                x.AddedPath = null;
                x.ToSave = false;
                x.Saving = false;
            });

            // New rows were added to Model.Attachments above and are also in the list, so only
            // records whose rows were deleted remain here.
            var removedAttachments = Model.Attachments.Except(AttachmentList.Select(x => x.Model)).ToList();
            removedAttachments.ForEach(x =>
                {
                    Attachments.Delete(x);
                });
            // Submit returns the entity, which replaces Model; the loop below reads record ids
            // from it.
            Model = Service.Submit(Model);
            Model.Attachments.ToList().ForEach(x =>
            {
                // Rows are matched by name; the duplicate-name check on add keeps this to at most
                // one match.
                var attachment = AttachmentList.SingleOrDefault(y => y.Model.Name == x.Name);
                if (attachment != null)
                {
                    attachment.Model.Id = x.Id;
                    attachment.UpdateFileStatus();
                }
            });
           
        }

        public ICommand ViewDocumentsCommand
        {
            get
            {
                return viewDocumentsCommand ?? (viewDocumentsCommand = new DelegateCommand(ViewDocuments, CanViewDocuments));
            }
        }

        private void ViewDocuments()
        {
            string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) ;
            // Opens the Personal folder itself, not the attachment root, in the shell.
            Process.Start(path);
        }

        private bool CanViewDocuments()
        {
            return true;
        }

        public ICommand AttachmentHelpCommand
        {
            get
            {
                return attachmentHelpCommand ?? (attachmentHelpCommand = new DelegateCommand(AttachmentHelp, CanAttachmentHelp));
            }
        }

        private void AttachmentHelp()
        {
            // Opens the attachment help page with the shell's default handler.
            Process.Start("http://vendor.example/grassland/support/attachmentmanagement");
        }

        private bool CanAttachmentHelp()
        {
            return true;
        }

        public ICommand ViewDocumentCommand
        {
            get
            {
                return viewDocumentCommand ?? (viewDocumentCommand = new DelegateCommand<AttachmentVM>(ViewDocument, CanViewDocument));
            }
        }

        private string AttachmentPath = "Grassland" + Path.DirectorySeparatorChar + "Attachments";

        private void ViewDocument(AttachmentVM item)
        {
            try
            {
                // Any failure to start the file, such as a missing file or no associated program,
                // ends in one generic alert.
                if (!string.IsNullOrEmpty(item.AddedPath))
                {
                    Process.Start(item.AddedPath);
                }
                else
                {
                    string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                    Process.Start(path + Path.DirectorySeparatorChar+ AttachmentPath + item.Model.Path);
                }
            }
            catch { InteractionService.Raise(new Grassland.Infrastructure.Interaction.Alert() { Title = "Error", Content = "Error in opening the file. Please make sure the file is accessible." }); }
        }

        private bool CanViewDocument(AttachmentVM item)
        {
            if (item == null) { return false; }
            // Local rows are always enabled. Stored rows also need the file to exist, which is
            // checked on disk each time CanExecute is queried.
            if (!string.IsNullOrEmpty(item.AddedPath)) { return true; }
            if (item.FileNotFound) { return false;}
            string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            if (!File.Exists(path + Path.DirectorySeparatorChar + AttachmentPath + item.Model.Path)) { return false; }
            return true;
            
        }

        public bool ShowSave
        {
            get { return showSave; }
            set
            {
                showSave = value;
                this.RaisePropertyChanged(() => ShowSave);
            }
        }

        public ICommand SaveCommand
        {
            get
            {
                return saveCommand ?? (saveCommand = new DelegateCommand(Save, CanSave));
            }
        }


        private void Save()
        {
            try
            {
                // Any exception during save is reported generically. Background upload failures
                // are caught here as well.
                SaveAttachments(Model.EntityName, Model.EntityId);
                // Refreshes every row, including rows whose id was not copied back in
                // SaveAttachments.
                AttachmentList.ToList().ForEach(x =>
                {
                    x.UpdateFileStatus();
                });
                InteractionService.Raise(new Microsoft.Practices.Prism.Interactivity.InteractionRequest.Notification() { Title = string.Format("Attachments"), Content = string.Format("Attachments updated.") });
                
            }
            catch
            {
                InteractionService.Raise(new Microsoft.Practices.Prism.Interactivity.InteractionRequest.Notification() { Title = string.Format("Attachments"), Content = string.Format("Attachments updated failed. Please try again later.") });
            }
        }

        private bool CanSave()
        {
            return true;
        }

        /// <summary>
        /// The entity whose attachments are shown; null until SetInterest runs.
        /// </summary>
        public InterestEntity Model { get; set; }

        public void SetInterest(string name, int id)
        {
            // The entity reloads only when name or id changes. The comparison uses EntityId
            // against the given id, which new models also set.
            if (Model == null || Model.EntityName != name || Model.EntityId != id)
            {
                Model = Service.GetInterestWithAttachments(name, id);
                // A lookup miss gives a fresh entity with the requested name and id, so from here
                // on Model is never null.
                if (Model == null){ Model = new InterestEntity() { EntityName = name, EntityId = id }; }
                // A new collection replaces the old one, which drops any unsaved rows from the
                // previous entity.
                AttachmentList = new ObservableCollection<AttachmentVM>(Model.Attachments.Select(x => { return new AttachmentVM(x); }));
                AttachmentList.ToList().ForEach(x => 
                {
                    x.UpdateFileStatus();
                });
            }
        }
        [Dependency]
        public IInterestEntityService Service { get; set; }

        /// <summary>
        /// As a form extension, the attachments are those of the edited entity: its type name and
        /// id; they are saved once the entity is (a new one has its id only then).
        /// </summary>
        public string ViewName
        {
            get { return "Attachments"; }
        }

        public void SetModel<T>(T model)
        {
            // The entity name is the runtime type name; a model that does not implement IId gets
            // id 0.
            SetInterest(model.GetType().Name, (model as IId)?.Id ?? 0);
        }

        /// <summary>
        /// Left empty: attachments are not touched while the entity itself is being saved.
        /// </summary>
        public void SavingModel<T>(T model)
        {
        }

        public void ModelSaved<T>(T model)
        {
            // Runs the full save with the saved entity's type name and id.
            SaveAttachments(model.GetType().Name, (model as IId)?.Id ?? 0);
        }

    }
}
