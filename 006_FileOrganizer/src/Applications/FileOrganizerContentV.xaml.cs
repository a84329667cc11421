using System.Windows;
using System.Windows.Controls;

namespace FileOrganizer.Applications
{
	/// <summary>
	/// Interaction logic for FileOrganizerContentV.xaml
	/// </summary>
	public partial class FileOrganizerContentV
	{
		public FileOrganizerContentV()
		{
			// InitializeComponent loads the paired XAML and must run before anything else touches
			// this control.
			InitializeComponent();
		}
	}
}
