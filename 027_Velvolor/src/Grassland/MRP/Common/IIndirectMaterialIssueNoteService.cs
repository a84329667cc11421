using Grassland.Enterprise.Domain;
using Grassland.Foundation;

namespace Grassland.MRP.Common
{
	/// <summary>
	/// The IndirectMaterialIssueNote service the MRP screens use: the standard data operations and the extra
	/// operation of IExtraIndirectMaterialIssueNoteService (implemented by the MRP client proxy).
	/// </summary>
	public interface IIndirectMaterialIssueNoteService : IServiceBase<IndirectMaterialIssueNote>, IExtraIndirectMaterialIssueNoteService
	{
	}
}
