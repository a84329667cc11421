// Stand-in for AutoMapper's namespace AutoMapper.QueryableExtensions: 013 CloseSalesReportService and
// PriceProtectionService import it but call none of its members, so it holds only this marker type,
// which lets their using lines compile.
namespace AutoMapper.QueryableExtensions
{
    internal static class NamespaceMarker
    {
    }
}
