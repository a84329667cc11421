/*
 * Defines the company-branch list screen: an empty view deriving from ListV and a view model that
 * tells its ListVM base which view to use, which grid columns to show and which form opens items.
 * Editing an existing branch and creating a new one both open BranchEditV.
 */
using System;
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
    public class BranchesV : ListV
    {
        public BranchesV()
        {
    
        }
    }

    [AutoCommands]
    public class BranchesVM : ListVM<CompanyBranch>
    {
        public BranchesVM(IEventAggregator eventService)
            : base(typeof(BranchesV), null, null)
        {
            // SetColumn returns this view model, which lets the calls chain. The update-date
            // column is given a relative-time template headed "Last Update" that binds the same
            // Audit.UpdatedDate path.
            this
                 .SetColumn(x => x.Id)
                 .SetColumn(x => x.Name)
                 .SetColumn(x => x.Audit.UpdatedDate, columnTemplate: DataGridColumnHelper.GenerateRelativeTime("Last Update", "Audit.UpdatedDate"));

        }

        public override Type ItemEditView
        {
            get
            {
                return typeof(BranchEditV);
            }
        }

        public override Type ItemNewView
        {
            get
            {
                return typeof(BranchEditV);
            }
        }
    }


}
