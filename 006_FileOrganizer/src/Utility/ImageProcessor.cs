/*
 * Defines an empty class that has only a default constructor.
 */
namespace FileOrganizer.Utility
{
	public class ImageProcessor
	{
		public ImageProcessor()
		{
		}
	}
}
