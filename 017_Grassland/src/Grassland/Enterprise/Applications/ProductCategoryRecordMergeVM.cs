/*
 * Lets the user load all product categories into a merge table, exchange that table with an Excel
 * file and then merge the rows. populateRecords fills the merger's RecordTable from the category
 * collection, and import reads a .xlsx file into it; both then reassign Rows, which raises a
 * change for the grid. export writes the merger's data to a chosen file and opens it, and save
 * runs Merge on a pool thread. Column definitions are read from the RecordTable once, when the
 * view model is built.
 */
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;
using System;
using Grassland.Dynamics.Controls;
using System.Windows;
using System.Windows.Input;
using Grassland.Business;
using System.IO;
using Grassland.Applications;
using GarbeZo.Common;
using Grassland.Declarative;
using System.Windows.Controls;
using Grassland.Foundation.ViewModels;
using System.Collections.Generic;
using ObsaLin.Common;
using System.Diagnostics;
using Grassland.Domain;
using System.Threading.Tasks;

namespace Grassland.Enterprise.Applications
{
    [AutoCommands]
    [QuickPropertyChanged]
    public class ProductCategoryRecordMergeVM : NotificationObject, INavigationAware
    {
        /// <summary>
        /// Supplied through the constructor; populating, import, export and merging all go through
        /// this object.
        /// </summary>
        public ProductCategoryRecordMerger RecordMerger { set; get; } = null;

        [Dependency]
        public GrasslandInteractionService InteractionService { set; get; }

        public List<CollectionColumnViewModel> Collection { set; get; } = null;

        /// <summary>
        /// Only a new list assigned here raises a change; edits inside the same list instance are
        /// not reported by this property.
        /// </summary>
        [RaiseChanged()]
        public List<RecordMergeRow<ProductCategory>> Rows { set; get; } = null;

        public bool EnableTest { set; get; } = false;

        public ProductCategoryRecordMergeVM(ProductCategoryRecordMerger recordMerger)
        {
            this.RecordMerger = recordMerger;
            this.EnableTest = false;
            // The column definitions come from the record table at construction, before any rows
            // are loaded.
            Collection = recordMerger.RecordTable.GetCollectionColumns();
        }

        public string ViewName
        {
            get
            {
                return "Category Record Merger";
            }
        }

        [AutoCommand]
        private void populateRecords()
        {
            // FillTable runs on the calling thread, so the wait cursor stays until it returns and
            // Rows has been reassigned.
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            RecordMerger.RecordTable.FillTable(RecordMerger.ProductCategories.GetCollection(null, null));
            Rows = RecordMerger.RecordTable.Rows;
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
        }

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

        [AutoCommand]
        private void export()
        {
            System.Windows.Forms.SaveFileDialog saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            saveFileDialog1.Filter = "Excel files (*.xlsx)|*.xlsx|All files (*.*)|*.*";
            saveFileDialog1.FilterIndex = 1;
            saveFileDialog1.RestoreDirectory = true;
            saveFileDialog1.FileName = ViewName + " " + DateTime.Now.ToString("yyyyMMddhhmm");
            if (saveFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // An existing file is deleted first so that Export writes a fresh file;
                // Process.Start then opens the file with the program the shell links to its
                // extension.
                if(File.Exists(saveFileDialog1.FileName)) { File.Delete(saveFileDialog1.FileName); }
                FileInfo file = new FileInfo(saveFileDialog1.FileName);
                RecordMerger.Export(file);
                Process.Start(saveFileDialog1.FileName);
            }
        }

        [AutoCommand]
        private void import()
        {
            try
            {
                System.Windows.Forms.OpenFileDialog openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
                openFileDialog1.Filter = "Excel files (*.xlsx)|*.xlsx|All files (*.*)|*.*";
                openFileDialog1.RestoreDirectory = true;
                if (openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    FileInfo file = new FileInfo(openFileDialog1.FileName);
                    RecordMerger.Import(file);
                    Rows = RecordMerger.RecordTable.Rows;
                }
            }
            catch (Exception ex)
            {
                // A failure in the dialog or in the import is shown by its message, and Rows keeps
                // its previous list.
                InteractionService.Error(ex.Message);
            }
            
        }

        [AutoCommand]
        private void select(RecordMergeRow<ProductCategory> item)
        {

        }


        [AutoCommand]
        private async void save()
        {
            // Merging runs on a pool thread so the UI stays responsive; an exception from Merge
            // is shown as an error message.
            try
            {
                await Task.Factory.StartNew(mergeRecords);
            }
            catch (Exception ex)
            {
                InteractionService.Error(ex.Message);
            }
        }

        /// <summary>
        /// Lets other code raise a change notification by property name through NotificationObject.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            this.RaisePropertyChanged(propertyName);
        }

        [AutoCommand]
        private void copyError(RecordMergeRow<ProductCategory> item)
        {
            // Any failure gets a second attempt, because another process can hold the clipboard
            // briefly; if that fails too, nothing is copied and no message appears.
            try
            {
                Clipboard.SetText(item.ErrorMessage);
            }
            catch
            {
                try
                {
                    Clipboard.SetText(item.ErrorMessage);
                }
                catch { }
            }
        }
        private void mergeRecords()
        {
            RecordMerger.Merge();
        }
    }
}
