using Grassland.Applications;
using Grassland.Dynamics.Controls;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using System.Windows;

namespace GarbeZo.Applications
{
    public class StoreVM : WorkVM<Store>
    {
        public StoreVM()
        {
            // Name is shown, not edited. Description uses the default field
            // settings.
            AddField(() => Model.Name, GenerationType.Display)
                .AddField(() => Model.Description);
        }
    }
}
