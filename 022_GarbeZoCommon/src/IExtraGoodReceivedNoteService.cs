/*
 * WCF contract whose two operations return a goods received note, keyed by purchase order id or by
 * note id.
 */
using System.ServiceModel;
using Grassland.Enterprise.Domain;

namespace GarbeZo.Common
{
    [ServiceContract]
    public interface IExtraGoodReceivedNoteService
    {
        [OperationContract]
        GoodsReceivedNote PrepareGoodsReceivedNote(int purchaseOrderId);

        [OperationContract]
        GoodsReceivedNote Received(int goodsReceivedNoteId);
    }
}
