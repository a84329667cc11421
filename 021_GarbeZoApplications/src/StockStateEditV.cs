using Grassland.Applications;
using Grassland.Dynamics.Controls;
using Grassland.Enterprise.Domain;

namespace GarbeZo.Applications
{
    /// <summary>
    /// Form of a stock state (new, edit and view from StockStatesV).
    /// </summary>
    public class StockStateEditV : WorkV
    {
        public StockStateEditV()
        {
            AutoField.SetFieldType(this, GenerationType.Edit);
        }
    }

    public class StockStateEditVM : WorkVM<StockState>
    {
        public StockStateEditVM()
        {
            AddField(() => Model.Name, 6)
                .AddField(() => Model.Description, 6, true, 0, 90);
        }
    }
}
