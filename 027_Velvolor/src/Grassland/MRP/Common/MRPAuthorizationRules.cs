/*
 * Groups permission flag classes for manufacturing records under one MRPAuthorizationRules root
 * marked with the AuthorizationRules attribute, with one property per record type. Each rules
 * class inherits StandardVCUD and may add boolean flags for extra actions such as Cancel, Close,
 * Process, Approve, Discontinue or Packing.
 */
using Grassland.Declarative;
using Grassland.Enterprise.Common;

namespace Grassland.MRP.Common
{
    [AuthorizationRules]
    public class MRPAuthorizationRules
    {
        /// <summary>
        /// RawMaterial and Material use classes that add nothing of their own, so their flags come
        /// only from StandardVCUD.
        /// </summary>
        public RawMaterialRules RawMaterial { get; set; }

        public MaterialRules Material { get; set; }

        public BillOfMaterialRules BillOfMaterial { get; set; }

        public WorkOrderRules WorkOrder { get; set; }

        public WorkOrderRequestRules WorkOrderRequest { get; set; }

        public MaterialIssueNoteRules MaterialIssueNote { get; set; }

        public MaterialReturnNoteRules MaterialReturnNote { get; set; }

        public IndirectMaterialIssueNoteRules IndirectMaterialIssueNote { get; set; }

        public WorkSheetRules WorkSheet { get; set; }


    }

    /// <summary>
    /// Declares no members, so its flags are exactly what StandardVCUD provides.
    /// </summary>
    public class RawMaterialRules : StandardVCUD { }

    public class MaterialRules : StandardVCUD { }

    public class BillOfMaterialRules : StandardVCUD
    {
        public bool Discontinue { get; set; }
    }

    public class WorkOrderRules : StandardVCUD
    {
        public bool Cancel { get; set; }

        public bool Close { get; set; }
    }

    public class WorkOrderRequestRules : StandardVCUD
    {
        public bool Packing { get; set; }

    }

    /// <summary>
    /// MaterialIssueNoteRules, MaterialReturnNoteRules and IndirectMaterialIssueNoteRules each
    /// declare their own Cancel and Process flags, so a change to one class leaves the other two
    /// unchanged.
    /// </summary>
    public class MaterialIssueNoteRules : StandardVCUD
    {
        public bool Cancel { get; set; }

        public bool Process { get; set; }
    }

    public class MaterialReturnNoteRules : StandardVCUD
    {
        public bool Cancel { get; set; }

        public bool Process { get; set; }
    }

    public class IndirectMaterialIssueNoteRules : StandardVCUD
    {
        public bool Cancel { get; set; }

        public bool Process { get; set; }
    }

    /// <summary>
    /// WorkSheet pairs Cancel with Approve rather than Process.
    /// </summary>
    public class WorkSheetRules : StandardVCUD
    {
        public bool Cancel { get; set; }

        public bool Approve { get; set; }
    }
}
