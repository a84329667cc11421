/*
 * A Prism event-aggregator event whose payload is any Notification.
 */
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;

namespace GrasslandInfrastructure.Interaction
{
	public class ShowNotificationEvent : CompositePresentationEvent<Notification>
	{
	}
}
