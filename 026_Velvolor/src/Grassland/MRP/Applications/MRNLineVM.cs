using Microsoft.Practices.Unity;
using Grassland.Applications;
using Grassland.Foundation;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;

namespace Grassland.MRP.Applications
{
    /// <summary>
    /// One line of a material return note, holding the services the note's lines read, as MINLineVM does.
    /// </summary>
    public class MRNLineVM : ChildLineVM<MaterialReturnNoteLine>
    {
        [Dependency]
        public IServiceBase<WorkOrderLine> WorkOrderLines { get; set; }
        [Dependency]
        public ICollectionService<StockUnit> StockUnits { get; set; }

        public MRNLineVM(MaterialReturnNoteLine line, IServiceBase<WorkOrderLine> workOrderLines, ICollectionService<StockUnit> stockUnits)
            : base(line)
        {
            this.WorkOrderLines = workOrderLines;
            this.StockUnits = stockUnits;
        }
    }
}
