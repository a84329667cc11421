/*
 * A view model for a vendor merge screen. It loads vendor records into a merge table, exports that
 * table to an Excel file, re-imports an edited file and then runs the merge. The injected
 * VendorRecordMerger owns the table and the vendor collection, and every command works through it.
 * After populating or importing, Rows is reassigned from RecordTable.Rows so the change
 * notification fires with the new list. Import and save catch their exceptions and show the
 * message through InteractionService. Populate and export let their exceptions propagate.
 */
using System;
using System.Collections.Generic;
using Grassland.Declarative;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using Grassland.Business;
using Grassland.Enterprise.Domain;
using System.Windows.Input;
using System.IO;
using Grassland.Foundation.ViewModels;
using Grassland.Foundation;
using Grassland.Applications;

namespace Grassland.Enterprise.Applications
{
    [AutoCommands]
    [QuickPropertyChanged]
    public class VendorRecordMergeVM : NotificationObject, INavigationAware
    {
        [Dependency]
        public GrasslandInteractionService InteractionService { get; set; }

        public VendorRecordMerger RecordMerger { get; set; }

        public VendorRecordMergeVM(VendorRecordMerger recordMerger)
        {
            RecordMerger = recordMerger;
            EnableTest = false;
            // The column view models are taken once from the merger's table when the object is
            // built, so Collection does not follow later changes to the table.
            Collection = recordMerger.RecordTable.GetCollectionColumns();
        }

        List<RecordMergeRow<Vendor>> _rows;
        [RaiseChanged]
        public List<RecordMergeRow<Vendor>> Rows
        {
            get
            {
                return _rows;
            }
            set
            {
                // The previous list is read before it is replaced, so the notification can pass
                // both the old and the new value.
                var oldValue = Rows;
                _rows = value;
                this.OnQuickPropertyChanged(x => x.Rows, oldValue);
            }
        }

        public string ViewName
        {
            get
            {
                return "Vendor Record Merger";
            }
        }
        #region BasicMethods
        [AutoCommand]
        void populateRecords()
        {

            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

            // Fills the table from the vendors' full collection. This is the step that gives Rows
            // its content; until populate or import runs, Rows stays null.
            RecordMerger.RecordTable.FillTable(RecordMerger.Vendors.GetCollection());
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

        public List<CollectionColumnViewModel> Collection { get; set; }
        [AutoCommand]
        void export()
        {
            System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog();
            sfd.Filter = "Excel files (*.xlsx)|*.xlsx|All files (*.*)|*.*";
            sfd.FilterIndex = 1;
            sfd.RestoreDirectory = true;

            // The suggested file name is the view name followed by a timestamp, so each export
            // offers a new name.
            sfd.FileName = this.ViewName + " " + DateTime.Now.ToString("yyyyMMddhhmm");


            if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // An existing file at the chosen path is deleted first, so Export writes into a
                // fresh file instead of an old workbook.
                if (File.Exists(sfd.FileName))
                    File.Delete(sfd.FileName);
                var file = new FileInfo(sfd.FileName);

                RecordMerger.Export(file);

                // Opens the exported file with whatever application the shell has associated with
                // it.
                System.Diagnostics.Process.Start(sfd.FileName);
            }
        }

        [AutoCommand]
        void import()
        {
            try
            {
                System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
                openFileDialog.Filter = "Excel files (*.xlsx)|*.xlsx|All files (*.*)|*.*";
                openFileDialog.RestoreDirectory = true;
                if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    var file = new FileInfo(openFileDialog.FileName);
                    RecordMerger.Import(file);
                    // Rows is re-read after the import, so the grid shows the imported rows along
                    // with any error messages they carry.
                    Rows = RecordMerger.RecordTable.Rows;
                }
            }
            catch (Exception ex)
            {
                this.InteractionService.Error(ex.Message);
            }
        }

        [AutoCommand]
        void select(RecordMergeRow<Vendor> item)
        {

        }

        bool canSelect(RecordMergeRow<Vendor> item)
        {
            // The select command is enabled only when a row is given.
            return item != null;
        }

        public bool EnableTest { get; set; }

        [AutoCommand]
        async void save()
        {
            try
            {
                // The merge runs on a thread-pool task. Awaiting it brings any exception back into
                // this catch, where it is shown as an error message.
                await System.Threading.Tasks.Task.Factory.StartNew(() => RecordMerger.Merge());
            }
            catch (Exception ex)
            {
                this.InteractionService.Error(ex.Message);
            }
        }
        #endregion

        public virtual void OnPropertyChanged(string propertyName)
        {
            this.RaisePropertyChanged(propertyName);
        }

        [AutoCommand]
        void copyError(RecordMergeRow<Vendor> item)
        {
            try
            {
                System.Windows.Clipboard.SetText(item.ErrorMessage);
            }
            catch
            {
                // Clipboard.SetText can throw when another process holds the clipboard, so the
                // copy is tried once more and a second failure is ignored.
                try
                {
                    System.Windows.Clipboard.SetText(item.ErrorMessage);
                }
                catch { }
            }
        }
    }
}
