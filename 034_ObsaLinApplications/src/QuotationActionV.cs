/*
 * An ActionV adding no members of its own; it carries only the RibbonContextual attribute with
 * "Quotation" and "Crimson".
 */
using Grassland.Declarative;
using Grassland.Enterprise.Common;
using Grassland.Foundation;
using Grassland.Enterprise.Applications;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Grassland.Applications;


namespace ObsaLin.Applications
{
    [RibbonContextual("Quotation", "Crimson")]
    public class QuotationActionV : ActionV
    {
        
    }
}
