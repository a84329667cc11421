/*
 * Code-behind that starts a file drag out of the incoming-mode view. A left mouse press discards
 * any earlier drag's temp file and watcher state, then creates a new empty temp file. It marks the
 * drag on the shared ExplorerDropManager and hands the file's path to DoDragDrop as a move. The
 * view model arrives through the constructor and becomes the DataContext.
 */
using Microsoft.Practices.Unity;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FileOrganizer.Applications
{
    /// <summary>
    /// Interaction logic for IncomingModeV.xaml
    /// </summary>
    public partial class IncomingModeV : UserControl
    {
        [Dependency]
        public ExplorerDropManager ExplorerManager { get; set; }

        private string dragItemTempFileName = string.Empty;
        public IncomingModeV(IncomingModeVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }

        private void Grid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var fe = sender as FrameworkElement;
            if (fe != null)
            {
                clearDragData();

                // Path.GetTempPath ends with a separator, so the name comes out as <temp
                // dir><prefix><guid>.tmp; the GUID keeps each drag's file name distinct.
                dragItemTempFileName = string.Format("{0}{1}{2}.tmp", Path.GetTempPath(), ExplorerManager.DRAG_SOURCE_PREFIX, Guid.NewGuid());
                CreateDragItemTempFile(dragItemTempFileName);

                ExplorerManager.objDragItem = "Testing";

                string[] dragDataCopy = { dragItemTempFileName };

                DataObject dobj = new DataObject(DataFormats.FileDrop, dragDataCopy);

                // DoDragDrop blocks until the drop completes or is cancelled.
                DragDrop.DoDragDrop(fe, dobj, DragDropEffects.Move);
            }
        }
        internal void CreateDragItemTempFile(string dragItemTempFileName)
        {
            FileStream fs = null;
            try
            {
                fs = new FileStream(dragItemTempFileName, FileMode.Create);
            }
            catch (IOException)
            {
                // An IOException leaves no file and is swallowed here; other exceptions propagate
                // to the caller.
                return;
            }
            fs.Flush();
            fs.Close();
            fs.Dispose();
        }
        private void clearDragData()
        {
            try
            {
                // If the delete throws, the resets below are skipped and the error is shown in a
                // message box instead.
                if (File.Exists(this.dragItemTempFileName))
                {
                    File.Delete(this.dragItemTempFileName);
                }

                ExplorerManager.objDragItem = null;
                dragItemTempFileName = string.Empty;
                ExplorerManager.ClearFileWatchers();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "DragNDrop Error");
            }
        }
    }
}
