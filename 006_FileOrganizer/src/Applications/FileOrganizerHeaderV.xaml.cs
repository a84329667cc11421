/*
 * Builds the partial view class from its markup-defined content when constructed; it adds no other
 * behavior.
 */
using System.Windows;
using System.Windows.Controls;

namespace FileOrganizer.Applications
{
	/// <summary>
	/// Interaction logic for FileOrganizerHeaderV.xaml
	/// </summary>
	public partial class FileOrganizerHeaderV
	{

		#region	Init

		public FileOrganizerHeaderV()
		{
			// Loads the XAML-defined elements; named elements stay null until this call runs.
			InitializeComponent();
		}

		#endregion // Init

	}
}
