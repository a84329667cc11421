using Grassland.Enterprise.Domain;
using Grassland.Foundation;

namespace Grassland.MRP.Common
{
	/// <summary>
	/// The WorkSheet service the MRP screens use: the standard data operations and the extra
	/// operation of IExtraWorkSheetService (implemented by the MRP client proxy).
	/// </summary>
	public interface IWorkSheetService : IServiceBase<WorkSheet>, IExtraWorkSheetService
	{
	}
}
