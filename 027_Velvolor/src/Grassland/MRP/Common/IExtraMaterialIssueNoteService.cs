/*
 * WCF contract exposing one operation: given a material issue note id, it returns a
 * MaterialIssueNote.
 */
using System.ServiceModel;
using Grassland.Enterprise.Domain;

namespace Grassland.MRP.Common
{
	[ServiceContract]
	public interface IExtraMaterialIssueNoteService
	{
		/// <summary>
		/// (扩展)材料领用单加工完成处理
		/// </summary>
		[OperationContract]
		MaterialIssueNote MaterialIssueNoteProcessed(int materialIssueNoteId);
	}
}
