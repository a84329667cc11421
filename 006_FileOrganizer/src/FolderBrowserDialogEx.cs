using System;
using System.Windows.Forms;

namespace FileOrganizer
{
    /// <summary>
    /// The folder picker of the incoming screen, over Windows Forms' FolderBrowserDialog (which
    /// always shows its own path box, so ShowEditBox and ShowFullPathInEditBox change nothing).
    /// </summary>
    public class FolderBrowserDialogEx
    {
        public string Description { get; set; }
        public bool ShowNewFolderButton { get; set; }
        public bool ShowEditBox { get; set; }
        public bool ShowFullPathInEditBox { get; set; }
        public string SelectedPath { get; set; }
        public Environment.SpecialFolder RootFolder { get; set; }

        public DialogResult ShowDialog()
        {
            using (var dialog = new FolderBrowserDialog { Description = Description, ShowNewFolderButton = ShowNewFolderButton, RootFolder = RootFolder, SelectedPath = SelectedPath })
            {
                var result = dialog.ShowDialog();
                SelectedPath = dialog.SelectedPath;
                return result;
            }
        }
    }
}
