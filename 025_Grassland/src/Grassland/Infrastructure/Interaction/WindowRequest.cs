/*
 * A Prism Notification that carries any object as user control content.
 */
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;

namespace Grassland.Infrastructure.Interaction
{
	public class WindowRequest : Notification
	{
		public object UserControlContent { get; set; }
	}
}
