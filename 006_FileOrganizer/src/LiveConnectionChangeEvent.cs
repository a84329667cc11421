/*
 * Event type with a string payload, published and subscribed through the event aggregator.
 */
using Microsoft.Practices.Prism.Events;
using System.Runtime.CompilerServices;

namespace FileOrganizer
{
	public class LiveConnectionChangeEvent : CompositePresentationEvent<string>
	{
		public LiveConnectionChangeEvent()
		{
		}
	}
}
