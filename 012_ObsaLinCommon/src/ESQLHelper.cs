namespace Grassland.Business
{
    /// <summary>
    /// Helpers that write Entity SQL filter text.
    /// </summary>
    public static class ESQLHelper
    {
        public static class EnumQuery
        {
            /// <summary>
            /// An enum member as Entity SQL names it: the type's full name, a dot and the member,
            /// e.g. Grassland.Enterprise.Domain.StockTransactionType.Sales.
            /// </summary>
            public static string GetFullName(object value)
            {
                return string.Format("{0}.{1}", value.GetType().FullName, value);
            }
        }
    }
}
