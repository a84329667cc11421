/*
 * Prism event with no members of its own; its payload pairs a list of cart items with an integer.
 */
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using System;
using System.Collections.Generic;

namespace ObsaLin.Applications
{
	public class POSConfirmEvent : Microsoft.Practices.Prism.Events.CompositePresentationEvent<Tuple<List<CartListItem>, int>>
	{

	}
}
