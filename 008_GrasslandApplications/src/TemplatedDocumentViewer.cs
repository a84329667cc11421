using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Grassland.Utilties;
using Microsoft.Win32;

namespace Grassland.Applications
{
    /// <summary>
    /// Fills a Word (.docx) template with the named data sets and saves the document where the
    /// user chooses, as DocumentFileViewer saves a file.
    /// </summary>
    public class TemplatedDocumentViewer
    {
        /// <summary>
        /// Returns the saved file's path, or an empty string when the user cancels.
        /// </summary>
        public string Run(Byte[] template, Dictionary<string, object> data, String documentName)
        {
            var engine = new TemplateEngine(template);
            engine.ProcessTemplate(data);

            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = "Word documents (*.docx)|*.docx";
            dialog.RestoreDirectory = true;
            var desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            var fileName = documentName + ".docx";
            var i = 0;
            while (File.Exists(Path.Combine(desktopPath, fileName)))
            {
                i++;
                fileName = $"Copy{i:D2}-{documentName}.docx";
            }
            dialog.InitialDirectory = desktopPath;
            dialog.FileName = fileName;
            var result = dialog.ShowDialog();
            if (result.HasValue && result.Value)
            {
                engine.SaveAs(dialog.FileName);
                return dialog.FileName;
            }
            return String.Empty;
        }
    }
}
