/*
 * A Prism Notification that also carries content, the content's type and a monitor number.
 */
using System;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;

namespace Grassland.Infrastructure.Interaction
{
	public class FullScreenRequest : Notification
	{
		public Type ContentType { get; set; }

        public object Content { get; set; }

        public int MonitorNumber { get; set; }
	}
}
