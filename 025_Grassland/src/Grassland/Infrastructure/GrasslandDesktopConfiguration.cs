/*
 * Plain settings objects: a desktop configuration holds a main-tab section with one
 * UserAdministration flag.
 */
namespace Grassland.Infrastructure
{
	public class GrasslandDesktopConfiguration
	{
		public MainTabConfiguration MainTab { get; set; }
	}

	public class MainTabConfiguration
	{
		public bool UserAdministration { get; set; }
	}
}
