using Grassland.Enterprise.Domain;
using Grassland.Foundation;

namespace Grassland.MRP.Common
{
	/// <summary>
	/// The MaterialIssueNote service the MRP screens use: the standard data operations and the extra
	/// operation of IExtraMaterialIssueNoteService (implemented by the MRP client proxy).
	/// </summary>
	public interface IMaterialIssueNoteService : IServiceBase<MaterialIssueNote>, IExtraMaterialIssueNoteService
	{
	}
}
