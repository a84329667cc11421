/*
 * Drives a screen for bulk editing products through a ProductRecordMerger. Rows are filled either
 * from all stored products or from an imported Excel file, can be exported to a file, and are
 * written back by save, which runs the merge on a worker thread. Collection holds the column
 * descriptions taken from the merger's record table at construction. Rows is reassigned after each
 * fill or import so the grid shows the table's current rows. Errors from import and save are
 * reported through the interaction service.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Input;
using Grassland.Applications;
using Grassland.Business;
using Grassland.Declarative;
using Grassland.Enterprise.Domain;
using Grassland.Foundation.ViewModels;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;

namespace Grassland.Enterprise.Applications
{
    [QuickPropertyChanged]
    [AutoCommands]
    public class ProductRecordMergeVM : NotificationObject, INavigationAware
    {
        /// <summary>
        /// Passed in through the constructor; InteractionService is injected as a property
        /// afterwards, so it is not usable in the constructor.
        /// </summary>
        public ProductRecordMerger RecordMerger { get; set; }
        [Dependency]
        public GrasslandInteractionService InteractionService { get; set; }
        public List<CollectionColumnViewModel> Collection { get; set; }
        [RaiseChanged]
        public List<RecordMergeRow<Product>> Rows { get; set; }
        public bool EnableTest { get; set; }

        public ProductRecordMergeVM(ProductRecordMerger recordMerger)
        {
            RecordMerger = recordMerger;
            EnableTest = false;
            // Columns are taken from the merger's record table at construction, before any rows
            // are loaded.
            Collection = recordMerger.RecordTable.GetCollectionColumns();
        }

        #region ViewName
        public string ViewName
        {
            get
            {
                return "Product Record Merger";
            }
        }
        #endregion

        #region PopulateRecords
        [AutoCommand]
        private void populateRecords()
        {
            // The wait cursor covers loading every product and filling the table, which all run on
            // the UI thread.
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            RecordMerger.RecordTable.FillTable(RecordMerger.Products.GetCollection());
            // Rows is set after filling so the view receives the filled row list.
            Rows = RecordMerger.RecordTable.Rows;
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
        }
        #endregion PopulateRecords

        #region INavigationAware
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
        #endregion INavigationAware

        #region Export
        [AutoCommand]
        private void export()
        {
            System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            saveFileDialog.Filter = "Excel files (*.xlsx)|*.xlsx|All files (*.*)|*.*";
            saveFileDialog.FilterIndex = 1;
            saveFileDialog.RestoreDirectory = true;
            // The default name is the view title plus a minute-resolution timestamp from
            // DateTime.Now.
            saveFileDialog.FileName = ViewName + " " + DateTime.Now.ToString("yyyyMMddhhmm");

            if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Any existing file at the chosen path is removed before exporting, and the
                // written file is then opened with its associated program.
                if (File.Exists(saveFileDialog.FileName))
                    File.Delete(saveFileDialog.FileName);

                FileInfo fileInfo = new FileInfo(saveFileDialog.FileName);
                RecordMerger.Export(fileInfo);
                System.Diagnostics.Process.Start(saveFileDialog.FileName);
            }
        }
        #endregion Export

        #region Import
        [AutoCommand]
        private void import()
        {
            // Failures from the dialog or from Import are shown as an error message instead of
            // escaping the command.
            try
            {
                System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
                openFileDialog.Filter = "Excel files (*.xlsx)|*.xlsx|All files (*.*)|*.*"; ;
                openFileDialog.RestoreDirectory = true;

                if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    FileInfo fileInfo = new FileInfo(openFileDialog.FileName);
                    RecordMerger.Import(fileInfo);
                    // Rows points to the table's rows again after import so the grid reflects the
                    // imported data.
                    Rows = RecordMerger.RecordTable.Rows;
                }
            }
            catch (Exception exc)
            {
                InteractionService.Error(exc.Message);
            }
        }
        #endregion Import

        #region Select
        [AutoCommand]
        private void select(RecordMergeRow<Product> item)
        {
        }

        /// <summary>
        /// Rejects a null row; select itself does nothing with the row it receives.
        /// </summary>
        private bool canSelect(RecordMergeRow<Product> item)
        {
            return item != null;
        }
        #endregion Select

        #region Save
        [AutoCommand]
        private async void save()
        {
            // The merge runs off the UI thread; because this is async void, an exception from
            // Merge is caught here and shown as a message.
            try
            {
                await System.Threading.Tasks.Task.Factory.StartNew(() => Merge());
            }
            catch (Exception exc)
            {
                InteractionService.Error(exc.Message);
            }
        }

        /// <summary>
        /// Runs on the worker thread started by save and calls the merger directly.
        /// </summary>
        void Merge()
        {
            RecordMerger.Merge();
        }
        #endregion Save

        #region PropertyChange
        /// <summary>
        /// Public entry for raising a change notification by property name string.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            RaisePropertyChanged(propertyName);
        }
        #endregion

        #region Copy Error
        [AutoCommand]
        private void copyError(RecordMergeRow<Product> item)
        {
            // A failed clipboard write is tried once more, and a second failure is ignored so
            // copying never throws from this command.
            try
            {
                System.Windows.Forms.Clipboard.SetText(item.ErrorMessage);
            }
            catch
            {
                try
                {
                    System.Windows.Forms.Clipboard.SetText(item.ErrorMessage);
                }
                catch
                {
                }
            }
        }
        #endregion
    }
}
