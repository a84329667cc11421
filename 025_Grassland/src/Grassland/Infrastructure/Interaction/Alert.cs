/*
 * A Prism Notification subtype that adds no members, so handlers can tell alerts apart by type
 * alone.
 */
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;

namespace Grassland.Infrastructure.Interaction
{
	public class Alert : Notification
	{
	}
}
