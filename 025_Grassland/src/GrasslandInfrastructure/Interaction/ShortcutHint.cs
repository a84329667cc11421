/*
 * A Prism Notification that carries a key gesture.
 */
using System.Windows.Input;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;

namespace GrasslandInfrastructure.Interaction
{
	public class ShortcutHint : Notification
	{
		public KeyGesture ShortcutKey { get; set; }
	}
}
