using Grassland.Enterprise.Domain;
using Grassland.Foundation;

namespace GarbeZo.Common
{
    /// <summary>
    /// The whole goods received note service: the generic data calls with the extra WCF operations, as the
    /// client's proxy (038) offers it.
    /// </summary>
    public interface IGoodsReceivedNoteService : IServiceBase<GoodsReceivedNote>, IExtraGoodReceivedNoteService
    {
    }
}
