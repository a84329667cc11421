/*
 * Code-behind for the attachment grid that gives drag feedback before the view model sees a drop.
 * On drag enter over the grid or either hint, it checks the dragged files, shows the hint or the
 * error hint with its message, and sets the drag effect to Copy or None. Drop and drag leave hide
 * both hints. This check covers existence and size but not duplicate names, so a drag can look
 * valid and still be rejected by the view model's drop command.
 */
using System.Linq;
using System.Windows.Controls;
using System.IO;
using System.Windows.Interop;
using System.Drawing.Imaging;
using Microsoft.Practices.Unity;
using System.Windows;
using Grassland.Enterprise.Domain;

namespace ObsaLin.Applications
{
    public partial class AttachmentsV : UserControl
    {
        public AttachmentsV()
        {
            InitializeComponent();
            
            // Preview events tunnel down from this control, so the hints are reset before inner
            // elements handle the drop.
            this.dgAttachments.PreviewDrop += dgAttachments_Drop;
            this.hint.PreviewDrop += dgAttachments_Drop;
            this.errorHint.PreviewDrop += dgAttachments_Drop;
            this.dgAttachments.PreviewDragLeave += dgAttachments_DragLeave;
            this.dgAttachments.PreviewDragEnter += dgAttachments_DragEnter;
            this.hint.PreviewDragEnter += dgAttachments_DragEnter;
            this.errorHint.PreviewDragEnter += dgAttachments_DragEnter;
        }

        private void dgAttachments_Drop(object sender, System.Windows.DragEventArgs e)
        {
            hint.Visibility = System.Windows.Visibility.Collapsed;
            errorHint.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void dgAttachments_DragEnter(object sender, System.Windows.DragEventArgs e)
        {
            string[] fileNames = (string[])e.Data.GetData(System.Windows.DataFormats.FileDrop);
            string errorMessage = string.Empty;
            // With no file list, wrongFile becomes an empty string, and checkError of an empty
            // path fails File.Exists, so a non-file drag shows the first error message.
            var wrongFile = fileNames == null ? string.Empty : fileNames.FirstOrDefault(x => { return !string.IsNullOrEmpty(checkError(x)); });
            
            if (wrongFile != null) { errorMessage = checkError(wrongFile); }
            if (string.IsNullOrEmpty(errorMessage))
            {
                hint.Visibility = System.Windows.Visibility.Visible;
                errorHint.Visibility = System.Windows.Visibility.Collapsed;
                // Effects tell the drag source and the cursor whether a drop is allowed here.
                e.Effects = System.Windows.DragDropEffects.Copy;
            }
            else
            {
                hint.Visibility = System.Windows.Visibility.Collapsed;
                errorHint.Visibility = System.Windows.Visibility.Visible;
                e.Effects = System.Windows.DragDropEffects.None;

                errorText.Text = errorMessage;
            }
        }

        /// <summary>
        /// Same size limit as the view model: anything over 2,000,000 bytes is rejected.
        /// </summary>
        private string checkError(string filePath)
        {
            if (!File.Exists(filePath))
            {
                return "Only file accepted";
            }
            FileInfo fileInfo = new FileInfo(filePath);
            if (fileInfo.Length > 2000000)
            {
                return "File can not greater than 2 MB";
            }
            return null;
        }

        private void dgAttachments_DragLeave(object sender, System.Windows.DragEventArgs e)
        {
            hint.Visibility = System.Windows.Visibility.Collapsed;
            errorHint.Visibility = System.Windows.Visibility.Collapsed;
        }
    }
}
