/*
 * Store editing view model; all of its behaviour comes from the generic base.
 */
using Grassland.Applications;
using Grassland.Enterprise.Domain;

namespace GarbeZo.Applications
{
	public class StoreEditVM: GrasslandEditVM<Store>
	{
		
	}
}
