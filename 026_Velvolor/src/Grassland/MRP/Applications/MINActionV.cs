/*
 * Declares a ribbon action view with no members of its own, bound through the RibbonContextual
 * attribute to MaterialIssueNote; all behaviour comes from ActionV.
 */
using Grassland.Applications;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Applications;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Prism;
using Grassland.Declarative;

namespace Grassland.MRP.Applications
{
    [RibbonContextual(Domain =typeof(MaterialIssueNote))]
    public class MINActionV : Grassland.Applications.ActionV
    {
        public MINActionV()
        {
        }

       
    }
}
