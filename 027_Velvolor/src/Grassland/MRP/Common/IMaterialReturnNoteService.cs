using Grassland.Enterprise.Domain;
using Grassland.Foundation;

namespace Grassland.MRP.Common
{
	/// <summary>
	/// The MaterialReturnNote service the MRP screens use: the standard data operations and the extra
	/// operation of IExtraMaterialReturnNoteService (implemented by the MRP client proxy).
	/// </summary>
	public interface IMaterialReturnNoteService : IServiceBase<MaterialReturnNote>, IExtraMaterialReturnNoteService
	{
	}
}
