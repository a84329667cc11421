/*
 * WCF contract exposing one operation that takes a work sheet id and returns a WorkSheet.
 */
using System.ServiceModel;
using Grassland.Enterprise.Domain;

namespace Grassland.MRP.Common
{
	[ServiceContract]
	public interface IExtraWorkSheetService
	{
		/// <summary>
		/// (扩展)工单审核
		/// </summary>
		[OperationContract]
		WorkSheet WorkSheetApproved(int workSheetId);
	}
}
