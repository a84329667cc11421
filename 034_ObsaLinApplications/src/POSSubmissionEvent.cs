/*
 * Prism event carrying cart items paired with an integer, kept as a type apart from
 * POSConfirmEvent.
 */
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using System;
using System.Collections.Generic;

namespace ObsaLin.Applications
{
	public class POSSubmissionEvent : Microsoft.Practices.Prism.Events.CompositePresentationEvent<Tuple<List<CartListItem>, int>>
	{
		public POSSubmissionEvent()
		{
		}
	}
}
