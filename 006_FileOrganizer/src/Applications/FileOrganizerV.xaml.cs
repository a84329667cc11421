using System.Windows;
using System.Windows.Controls;

namespace FileOrganizer.Applications
{
	/// <summary>
	/// Interaction logic for FileOrganizerV.xaml
	/// </summary>
	public partial class FileOrganizerV
	{
		public FileOrganizerV()
		{
			// InitializeComponent loads the XAML markup for this main view, so it must run first.
			InitializeComponent();
		}
	}
}
