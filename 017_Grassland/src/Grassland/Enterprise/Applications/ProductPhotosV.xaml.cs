using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Grassland.Enterprise.Applications
{
	/// <summary>
	/// ProductPhotosV.xaml 的交互逻辑
	/// </summary>
	public partial class ProductPhotosV : UserControl
	{
		public ProductPhotosV()
		{
			this.InitializeComponent();
		}

		private void dgAttachments_Drop(object sender, DragEventArgs e)
		{
			// Both hints are hidden once the drop ends.
			hint.Visibility = Visibility.Hidden;
			errorHint.Visibility = Visibility.Hidden;
		}

		private void dgAttachments_DragEnter(object sender, DragEventArgs e)
		{
			string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);

			string error = files == null ? "Only file accepted" : string.Empty;

			// This is the first dropped path that fails the check. It is null when every path
			// passes, including an empty drop, and when the drag carries no file list.
			string invalidFile = files == null ? null : files.FirstOrDefault(x => !string.IsNullOrEmpty(this.checkError(x)));

			if (invalidFile != null)
			{
				// The check runs again on that path to get its message for the error hint.
				error = this.checkError(invalidFile);
			}

			// The copy effect is allowed only when no file failed.
			if (string.IsNullOrEmpty(error))
			{
				hint.Visibility = Visibility.Visible;
				errorHint.Visibility = Visibility.Hidden;

				e.Effects = DragDropEffects.Copy;
			}
			else
			{
				hint.Visibility = Visibility.Hidden;
				errorHint.Visibility = Visibility.Visible;

				e.Effects = DragDropEffects.None;

				errorText.Text = error;
			}
		}

		private string checkError(string filePath)
		{
			if (!File.Exists(filePath))
			{
				return "Only file accepted";
			}

			FileInfo ft = new FileInfo(filePath);

			// The limit is 2,000,000 bytes, a little under 2 MiB (2,097,152); a file of exactly
			// 2,000,000 bytes passes.
			if (ft.Length > 2000000)
			{
				return "File can not greater than 2 MB";
			}

			return null;
		}
	}
}
