/*
 * Lists Product records filtered to raw materials. processQuery replaces the base predicate with
 * the string from Generate. Edit, view and action views are passed as null.
 */
using System;
using System.Linq;
using Grassland.Applications;
using ObsaLin.Common;
using Grassland.Declarative;
using Grassland.Enterprise.Applications;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Foundation.DTO;
using Grassland.Infrastructure;

namespace Grassland.MRP.Applications
{
    public class RawMaterialListV : ListV
    {
        public RawMaterialListV()
        {
        }
    }

    [AutoCommands]
    public class RawMaterialListVM : ListVM<Product>
    {
        public RawMaterialListVM() : base(null, null, null)
        {
            // A width of -1 is given to Name only, while the other columns use fixed widths or the
            // default.
            SetColumn<string>(x => x.ItemCode, "ItemCode", width: 150)
                .SetColumn<string>(x => x.Name, "Name", width: -1)
                .SetColumn<decimal>(x => x.UnitPrice, "Unit Price", false)
                .SetColumn<string>(x => x.TypicalUnit, "Typical Unit", false, width:100)
                .SetColumn<DateTime>(x => x.Audit.UpdatedDate,
                        "Last Update",
                        false,
                        columnTemplate: DataGridColumnHelper.GenerateRelativeTime("Last Update", "Audit.UpdatedDate", 120));
        }

        protected override QueryModel processQuery(QueryModel model)
        {
            var q = base.processQuery(model);
            q.AdditionalPredicate = Generate(ProductType.Material);
            return q;
        }

        public static string Generate(params object[] statuses)
        {
            string unitQueryFormat = "it.Type = {0}";
            var unitQueryList = statuses
                .Select(x => string.Format(unitQueryFormat, getFullName(x)))
                .ToArray();
            return "(CAST(it.Type AS System.Int32)) = 130";
        }

        /// <summary>
        /// Builds a qualified member name from a value's runtime type, e.g. ProductType.Material
        /// becomes the type's full name followed by ".Material".
        /// </summary>
        static string getFullName(object status)
        {
            var fullName = status.GetType().FullName;
            return $"{fullName}.{status.ToString()}";
        }
    }
}
