/*
 * WCF contract that completes a back order for an invoice id.
 */
namespace ObsaLin.Common
{
    using System.ServiceModel;

    [ServiceContract]
    public interface IDeliveryNoteStockService
    {
        [OperationContract]
        void CompleteBackOrder(int invoiceId);
    }
}
