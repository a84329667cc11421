/*
 * Holds column view models as a plain list, adding no members of its own.
 */
using Grassland.Foundation.ViewModels;
using System.Collections.Generic;

namespace Grassland.Applications
{
	public class ColumnsCollection<T> : List<CollectionColumnViewModel>
	{
	}
}
