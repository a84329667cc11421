/*
 * Defines the dynamic-report list screen: an empty view deriving from ListV and a view model that
 * passes DynamicReportGeneratorV to its ListVM base. The grid shows two columns, the report name
 * and its last audit update date.
 */
using System.Windows;
using System.Data.Entity;
using System.Windows.Media.Animation;
using Grassland.Foundation;
using Grassland.Domain;
using System.Windows.Controls;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Commands;
using Grassland.Applications;
using Grassland.Enterprise.Domain;
using Grassland.Domain.DTO;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;
using Grassland.Declarative;
using Microsoft.Practices.Prism.Events;

namespace Grassland.Enterprise.Applications
{
    public class BusinessDynamicReportsV : ListV
    {
        public BusinessDynamicReportsV()
        {
    
        }
    }

    public class BusinessDynamicReportsVM : ListVM<BusinessDynamicReport>
    {
        public BusinessDynamicReportsVM()
            : base(null, typeof(DynamicReportGeneratorV), null)
        {
            // The name column gets an explicit width argument, while the date column keeps
            // SetColumn's defaults.
            this
                 .SetColumn(x => x.Name, width: -1)
                 .SetColumn(x => x.Audit.UpdatedDate);
        }
    }
}
