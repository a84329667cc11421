using System.ServiceModel;
using Velvolor.Enterprise.Domain;

namespace Velvolor.MRP.Common
{
	/// <summary>
	/// WCF exposes only OperationContract members. The call takes the work order id and returns the
	/// approved work order.
	/// </summary>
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
