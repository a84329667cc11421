using System;
using System.Linq;
using System.Windows;
using Microsoft.Win32;
using System.IO;

namespace Grassland.Applications
{
    public class DocumentFileViewer
    {
        public string Run(Byte[] fileStream,String defaultFileName)
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = "All files (*.*)|*.*";
            dialog.FilterIndex = 1;
            dialog.RestoreDirectory = true;
            var desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            var files = Directory.GetFiles(desktopPath);
            int i = 0;
            string fileName = defaultFileName;
            // Name comparison is ordinal and case-sensitive, so a desktop file differing only in
            // case does not count as a clash. Example: "a.pdf" taken gives "Copy01-a.pdf", then
            // "Copy02-a.pdf".
            while (files.Any(x => Path.GetFileName(x) == fileName))
            {
                i++;
                fileName = $"Copy{i:D2}-{defaultFileName}";
            }
            dialog.InitialDirectory = desktopPath;
            dialog.FileName = fileName;
            var result = dialog.ShowDialog();
            // ShowDialog returns null or false on cancel; then nothing is written and an empty
            // string is returned.
            if (result.HasValue && result.Value)
            {
                File.WriteAllBytes(dialog.FileName, fileStream);
                return dialog.FileName;
            }
            return String.Empty;
        }
    }
}
