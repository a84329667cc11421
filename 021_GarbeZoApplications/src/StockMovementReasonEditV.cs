/*
 * Builds the edit form for a stock movement reason. The view asks AutoField for generated edit
 * fields. The view-model adds Reason, Description and Type, each with 3 as its second argument.
 */
using Grassland.Applications;
using Grassland.Domain;
using Grassland.Dynamics.Controls;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Microsoft.Practices.Unity;
using System;
using System.Threading.Tasks;

namespace GarbeZo.Applications
{
    public class StockMovementReasonEditV : WorkV
    {
        public StockMovementReasonEditV()
            : base()
        {
            AutoField.SetFieldType(this, GenerationType.Edit);
        }
    }

    public class StockMovementReasonEditVM : WorkVM<StockMovementReason>
    {
        public StockMovementReasonEditVM()
            : base()
        {
            AddField(() => Model.Reason, 3, false, 5, 100)
                .AddField(() => Model.Description, 3, true, 5, 100)
                .AddField(() => Model.Type, 3, true);
        }        

        /// <summary>
        /// Passes the task and isNew flag straight to the base and returns its result, so saving
        /// behaves as the base class defines.
        /// </summary>
        protected override bool postSave(Task<StockMovementReason> task, bool isNew)
        {
            return base.postSave(task, isNew);
        }
    }
}
