/*
 * WCF contract with one operation that takes an indirect material issue note id and returns an
 * IndirectMaterialIssueNote.
 */
using System.ServiceModel;
using Grassland.Enterprise.Domain;

namespace Grassland.MRP.Common
{
	[ServiceContract]
	public interface IExtraIndirectMaterialIssueNoteService
	{
		/// <summary>
		/// (扩展)间接材料领用单加工完成处理
		/// </summary>
		[OperationContract]
		IndirectMaterialIssueNote IndirectMaterialIssueNoteProcessed(int indirectMaterialIssueNoteId);
	}
}
