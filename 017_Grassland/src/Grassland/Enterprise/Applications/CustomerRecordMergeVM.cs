/*
 * Backs the customer merge screen. It loads all customers into the merger's record table, exposes
 * the resulting rows, and offers commands to export them to a spreadsheet, import an edited
 * spreadsheet back, and run the merge. The CustomerRecordMerger given to the constructor holds the
 * table and does the reading, writing and saving. This class only drives file dialogs, the cursor
 * and error display. Rows is reassigned from RecordTable.Rows after each load or import so the
 * view sees the new list.
 */
using Grassland.Applications;
using Grassland.Business;
using Grassland.Declarative;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Foundation.ViewModels;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Forms;
using System.Windows;
namespace Grassland.Enterprise.Applications
{
    [QuickPropertyChanged]
    [AutoCommands]
    public class CustomerRecordMergeVM : NotificationObject, INavigationAware
    {
        public CustomerRecordMerger RecordMerger { get; set; }

        [Dependency]
        public GrasslandInteractionService InteractionService { get; set; }

        public List<CollectionColumnViewModel> Collection { get; set; }

        private List<RecordMergeRow<Customer>> rows;
        [RaiseChanged]
        public List<RecordMergeRow<Customer>> Rows
        {
            get { return rows; }
            set
            {
                var old = this.Rows;
                rows = value;
            }
        }


        public bool EnableTest { get; set; }

        public CustomerRecordMergeVM(CustomerRecordMerger recordMerger)
        {
            this.RecordMerger = recordMerger;
            this.EnableTest = false;
            // Columns are read once here, after the merger's constructor has declared them.
            this.Collection =  recordMerger.RecordTable.GetCollectionColumns();
        }
        #region INavigationAware Methods

        public string ViewName
        {
            get { return "Customer Record Merger"; }
        }

        [AutoCommand]
        private void populateRecords()
        {
            // The wait cursor covers the synchronous fill, which reads the whole customer
            // collection.
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            RecordMerger.RecordTable.FillTable(this.RecordMerger.Customers.GetCollection());
            this.Rows = this.RecordMerger.RecordTable.Rows;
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

        #endregion


        [AutoCommand]
        private void export()
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = "Excel files (*.xlsx)|*.xlsx|All files (*.*)|*.*";
            dialog.FilterIndex = 1;
            dialog.RestoreDirectory = true;
            // The suggested name is the view title followed by a year-month-day-hour-minute stamp.
            dialog.FileName = this.ViewName + " " + DateTime.Now.ToString("yyyyMMddhhmm");

            if (dialog.ShowDialog() == DialogResult.OK)
            {
                // Any existing file at the chosen path is deleted first so Export writes a fresh
                // workbook.
                if (File.Exists(dialog.FileName))
                {
                    File.Delete(dialog.FileName);
                }
                FileInfo file = new FileInfo(dialog.FileName);
                this.RecordMerger.Export(file);
                // Opens the saved file with the program the shell associates with its extension.
                System.Diagnostics.Process.Start(dialog.FileName);
            }
        }

        [AutoCommand]
        private void import()
        {
            try
            {
                OpenFileDialog dialog = new OpenFileDialog();
                dialog.Filter = "Excel files (*.xlsx)|*.xlsx|All files (*.*)|*.*";
                dialog.RestoreDirectory = true;
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    FileInfo file = new FileInfo(dialog.FileName);
                    // Import errors, including ones from a malformed file, are caught below and
                    // shown as an error message instead of ending the command.
                    this.RecordMerger.Import(file);
                    this.Rows = this.RecordMerger.RecordTable.Rows;
                }
            }
            catch (Exception ex)
            {
                this.InteractionService.Error(ex.Message, null);
            }
        }

        [AutoCommand]
        private void select(RecordMergeRow<Customer> item)
        {
        }

        private bool canSelect(RecordMergeRow<Customer> item)
        {
            // Selection is allowed only when a row is given.
            return item != null;
        }

        [AutoCommand]
        private async void save()
        {
            try
            {
            // Merge runs on a thread-pool task so the UI stays responsive. An exception it throws
            // is rethrown by await and reaches the catch below.
            await Task.Factory.StartNew(() => 
            {
                this.RecordMerger.Merge();
            });
            }
            catch (Exception ex)
            {
                this.InteractionService.Error(ex.Message, null);
            }
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            RaisePropertyChanged(propertyName);
        }

        [AutoCommand]
        private void copyError(RecordMergeRow<Customer> item)
        {
            try
            {
                // Setting clipboard text can throw when another process holds the clipboard, so
                // one more attempt is made and a second failure is ignored.
                System.Windows.Clipboard.SetText(item.ErrorMessage);
            }
            catch
            {
                try
                {
                    System.Windows.Clipboard.SetText(item.ErrorMessage);
                }
                catch
                { }
            }
        }
    }
}
