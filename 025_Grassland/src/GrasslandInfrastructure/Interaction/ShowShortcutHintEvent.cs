/*
 * A Prism event-aggregator event whose payload is a ShortcutHint.
 */
using Microsoft.Practices.Prism.Events;

namespace GrasslandInfrastructure.Interaction
{
	public class ShowShortcutHintEvent : CompositePresentationEvent<ShortcutHint>
	{
	}
}
