/*
 * Holds one Enable switch per manufacturing feature under a single MRPConfiguration root marked
 * with GrasslandConfigurations. Each feature class has a single boolean Enable property, which
 * stays false unless it is set.
 */
using Grassland.Declarative;

namespace Grassland.MRP.Common
{
    [GrasslandConfigurations]
    public class MRPConfiguration
    {
        /// <summary>
        /// Raw material has a rules class in MRPAuthorizationRules but no entry here, so it cannot
        /// be switched on or off through this configuration.
        /// </summary>
        public BillOfMaterialConfiguration BillOfMaterial { get; set; }

        public MaterialConfiguration Material { get; set; }

        public WorkOrderConfiguration WorkOrder { get; set; }

        public WorkOrderRequestConfiguration WorkOrderRequest { get; set; }

        public MaterialIssueNoteConfiguration MaterialIssueNote { get; set; }

        public MaterialReturnNoteConfiguration MaterialReturnNote { get; set; }

        public IndirectMaterialIssueNoteConfiguration IndirectMaterialIssueNote { get; set; }

        public WorkSheetConfiguration WorkSheet { get; set; }
    }

    public class BillOfMaterialConfiguration
    {
        public bool Enable { get; set; }
    }

    public class MaterialConfiguration
    {
        public bool Enable { get; set; }
    }

    public class WorkOrderConfiguration
    {
        public bool Enable { get; set; }
    }

    public class WorkOrderRequestConfiguration
    {
        public bool Enable { get; set; }
    }

    /// <summary>
    /// The order of these class declarations does not follow the order of the properties above.
    /// </summary>
    public class IndirectMaterialIssueNoteConfiguration
    {
        public bool Enable { get; set; }
    }

    public class MaterialIssueNoteConfiguration
    {
        public bool Enable { get; set; }
    }

    public class MaterialReturnNoteConfiguration
    {
        public bool Enable { get; set; }
    }

    public class WorkSheetConfiguration
    {
        public bool Enable { get; set; }
    }
}
