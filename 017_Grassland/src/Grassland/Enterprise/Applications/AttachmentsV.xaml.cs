/*
 * Checks files dragged onto the attachment grid or its hint overlays and shows either an accept
 * hint or an error message. On drag enter, each dropped path is tested: it must be an existing
 * file no larger than 2,000,000 bytes. The message for the first failing file is displayed, and
 * the drop effect is set to None. Dropping, or leaving the grid, hides both hints.
 */
namespace Grassland.Enterprise.Applications
{
	using System.IO;
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;

	/// <summary>
	/// AttachmentsV.xaml 的交互逻辑
	/// </summary>
	public partial class AttachmentsV : UserControl
	{
		public AttachmentsV()
		{
			InitializeComponent();
			this.dgAttachments.PreviewDrop += new DragEventHandler(this.dgAttachments_Drop);
			this.hint.PreviewDrop += new DragEventHandler(this.dgAttachments_Drop);
			this.errorHint.PreviewDrop += new DragEventHandler(this.dgAttachments_Drop);
			this.dgAttachments.PreviewDragLeave += new DragEventHandler(this.dgAttachments_DragLeave);
			this.dgAttachments.PreviewDragEnter += new DragEventHandler(this.dgAttachments_DragEnter);
			this.hint.PreviewDragEnter += new DragEventHandler(this.dgAttachments_DragEnter);
			this.errorHint.PreviewDragEnter += new DragEventHandler(this.dgAttachments_DragEnter);
		}

		private void dgAttachments_Drop(object sender, DragEventArgs e)
		{
			this.hint.Visibility = Visibility.Collapsed;
			this.errorHint.Visibility = Visibility.Collapsed;
		}

		private void dgAttachments_DragEnter(object sender, DragEventArgs e)
		{
			// Anything that is not a file list, such as dragged text, gives null here and is
			// rejected.
			string[] strArrays = e.Data.GetData(DataFormats.FileDrop) as string[];

			string errorInfo = string.Empty;
			if (strArrays == null)
			{
				errorInfo = "Only file accepted";
			}
			else
			{
				// checkError runs again below on the failing path to get its message.
				var errorInFiles = strArrays.FirstOrDefault(x => !string.IsNullOrEmpty(this.checkError(x)));
				if (errorInFiles != null)
				{
					errorInfo = checkError(errorInFiles);
				}
			}
			if (string.IsNullOrEmpty(errorInfo))
			{
				this.hint.Visibility = Visibility.Visible;
				this.errorHint.Visibility = Visibility.Collapsed;
				e.Effects = DragDropEffects.Copy;
			}
			else
			{

				this.hint.Visibility = Visibility.Collapsed;
				this.errorHint.Visibility = Visibility.Visible;
				e.Effects = DragDropEffects.None;
				this.errorText.Text = errorInfo;
			}
		}

		/// <summary>
		/// Returns null when the file is acceptable, otherwise a message to show.
		/// </summary>
		private string checkError(string filePath)
		{
			if (!File.Exists(filePath))
			{
				return "Only file accepted";
			}
			var file = new FileInfo(filePath);
			// A decimal limit, so a file of 2,000,001 bytes is rejected even though it is under 2
			// MiB.
			if (file.Length > 2000000)
			{
				return "File can not greater than 2 MB";
			}
			return null;
		}

		private void dgAttachments_DragLeave(object sender, DragEventArgs e)
		{
			this.hint.Visibility = Visibility.Collapsed;
			this.errorHint.Visibility = Visibility.Collapsed;
		}
	}
}
