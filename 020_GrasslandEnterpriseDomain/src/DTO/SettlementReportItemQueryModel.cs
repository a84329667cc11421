/*
 * Query filter for settlement report items: an optional branch, a non-nullable payment method id
 * (0 when unset) and a detail flag.
 */
using Grassland.Declarative;
using Grassland.Foundation;
using Grassland.Foundation.DTO;

namespace Grassland.Enterprise.Domain.DTO
{
    public class SettlementReportItemQueryModel : QueryModel
    {
        public int? BranchId { get; set; }

        public int PaymentMethodId { get; set; }

        public bool PaymentMethodDetail { get; set; }
    }
}
