/*
 * WCF contract exposing one operation: given a material return note id, it returns a
 * MaterialReturnNote.
 */
using System.ServiceModel;
using Grassland.Enterprise.Domain;

namespace Grassland.MRP.Common
{
	[ServiceContract]
	public interface IExtraMaterialReturnNoteService
	{
		/// <summary>
		/// (扩展)材料退回单加工完成处理
		/// </summary>
		[OperationContract]
		MaterialReturnNote MaterialReturnNoteProcessed(int materialReturnNoteId);
	}
}
