/*
 * Drives a screen that imports a stock spreadsheet into a shared StockRecordMerger, shows the
 * imported rows, exports the merger's data to a file, and runs the merge. Every command works on
 * the one merger passed to the constructor, so the order of use matters: import fills the merger's
 * record table and then the Rows list, and save merges whatever the merger currently holds.
 * Failures in import and save are reported through InteractionService rather than thrown to the
 * view.
 */
namespace Grassland.Enterprise.Applications
{
    using Grassland.Applications;
    using Grassland.Business;
    using ObsaLin.Common;
    using Grassland.Enterprise.Common;
    using Grassland.Enterprise.Domain;
    using Grassland.Enterprise.Domain.DTO;
    using Grassland.Domain;
    using Grassland.Domain.DTO;
    using Grassland.Foundation.ViewModels;
    using Grassland.Infrastructure;
    using Microsoft.Practices.Prism.PubSubEvents;
    using Microsoft.Practices.Prism.ViewModel;
    using Microsoft.Practices.Unity;
    using Microsoft.Practices.Prism.Regions;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics;
    using System.Windows;
    using System;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using System.IO;
    using Grassland.Declarative;
    [AutoCommands]
    [QuickPropertyChanged]
    public class StockRecordMergeVM : NotificationObject, INavigationAware
    {
     
        public StockRecordMerger RecordMerger { get; set; }

        [Dependency]
        public GrasslandInteractionService InteractionService { get; set; }

        public List<CollectionColumnViewModel> Collection { get; set; }

        /// <summary>
        /// Stays null until the first import succeeds. The setter only stores the value, so any
        /// change notification comes from outside this setter.
        /// </summary>
        private List<RecordMergeRow<StockImportDTO>> rows;
        [RaiseChanged]
        public List<RecordMergeRow<StockImportDTO>> Rows 
        {
            get { return rows; }
            set 
            {
                rows = value; 
            } 
        }
        

        public bool EnableTest { get; set; }

        /// <summary>
        /// The column layout is read from the record table once, here, so a later import does not
        /// refresh Collection.
        /// </summary>
        public StockRecordMergeVM(StockRecordMerger recordMerger)
        {
            this.RecordMerger = recordMerger;
            this.EnableTest = false;
            Collection = recordMerger.RecordTable.GetCollectionColumns();
        }


        #region Navigate
        /// <summary>
        /// Also used as the prefix of the suggested export file name.
        /// </summary>
        public string ViewName
        {
            get { return "Stock Record Merger"; }
        }

        /// <summary>
        /// Returning true for every context makes Prism reuse this instance whenever the view is
        /// navigated to.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
        }
        #endregion


        [AutoCommand]
        void export()
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "Excel files (*.xlsx)|*.xlsx|All files (*.*)|*.*";
            saveFileDialog.FilterIndex = 1;
            saveFileDialog.RestoreDirectory = true;
            // The suggested name is the view name plus a timestamp to the minute; the "hh" part is
            // a 12-hour clock, so morning and afternoon times with the same digits give the same
            // name.
            saveFileDialog.FileName = this.ViewName + " " + DateTime.Now.ToString("yyyyMMddhhmm");
           
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                // The old file is removed before Export, so the merger writes a new file instead
                // of opening the existing one.
                if (File.Exists(saveFileDialog.FileName))
                {
                    File.Delete(saveFileDialog.FileName);
                }
                var file = new FileInfo(saveFileDialog.FileName);

                this.RecordMerger.Export(file);
                // Opens the saved file with the application associated with its extension. This
                // step is not guarded, so a failure here leaves the command without an error
                // message.
                Process.Start(saveFileDialog.FileName);
            }
        }

        [AutoCommand]
        void import()
        {
            // A failure from the dialog or from Import is shown to the user, and Rows then keeps
            // its previous value.
            try
            {
                var saveFileDialog = new OpenFileDialog();
                saveFileDialog.Filter = "Excel files (*.xlsx)|*.xlsx|All files (*.*)|*.*";
                saveFileDialog.RestoreDirectory = true;

                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    var file = new FileInfo(saveFileDialog.FileName);
                    this.RecordMerger.Import(file);

                    // Rows is replaced only after Import returns without error.
                    this.Rows = this.RecordMerger.RecordTable.Rows;
                }
            }
            catch (Exception ex)
            {
                this.InteractionService.Error(ex.Message);
            }
            
        }

        [AutoCommand]
        void select(RecordMergeRow<StockImportDTO> item)
        {
           
        }

        /// <summary>
        /// Keeps the select command disabled when no row is given.
        /// </summary>
        bool canSelect(RecordMergeRow<StockImportDTO> item)
        {
            return item != null;
        }

        [AutoCommand]
         async void save()
        {
            // The merge runs on a worker thread so the screen stays responsive. Nothing is awaited
            // after it, so the user gets no result, and an exception from Merge is shown to the
            // user as an error.
            try
            {
                await Task.Factory.StartNew(() =>
                {
                    this.RecordMerger.Merge();
                });
            }
            catch (Exception ex)
            {
                this.InteractionService.Error(ex.Message);
            }
        }

        /// <summary>
        /// A public, overridable way to raise change notification for any property name through
        /// Prism's RaisePropertyChanged.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            RaisePropertyChanged(propertyName);
        }

        [AutoCommand]
        void copyError(RecordMergeRow<StockImportDTO> item)
        {
            // Clipboard.SetText can fail while another process holds the clipboard, so it is tried
            // a second time and any second failure is ignored; a null ErrorMessage also ends up in
            // these catches.
            try
            {
                System.Windows.Clipboard.SetText(item.ErrorMessage);
            }
            catch
            {
                try
                {
                    System.Windows.Clipboard.SetText(item.ErrorMessage);
                }
                catch
                {
                }
            }
        }
    }
    
}
