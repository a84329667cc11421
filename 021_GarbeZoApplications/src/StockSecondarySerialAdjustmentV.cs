/*
 * Screen and view model for changing only the secondary serial of a stock serial, built on the
 * stock serial adjustment view model.
 */
using System.Windows.Controls;
using Grassland.Enterprise.Domain;

namespace GarbeZo.Applications
{
    public class StockSecondarySerialAdjustmentV : UserControl
    {
        public StockSecondarySerialAdjustmentV(StockSecondarySerialAdjustmentVM vm)
        {
            DataContext = vm;
        }
    }

    /// <summary>
    /// Changes the secondary serial of a stock serial; the serial itself is kept.
    /// </summary>
    public class StockSecondarySerialAdjustmentVM : StockSerialAdjustmentVM
    {
        public string NewSecondarySerial { get; set; }

        protected override void onModelChanged(StockSerial model)
        {
            // NewSerial is seeded with the current serial, so the serial handed on stays the same;
            // a null model clears both fields.
            NewSerial = model == null ? null : model.Serial;
            NewSecondarySerial = model == null ? null : model.SecondarySerial;
        }

        protected override bool preSave(out bool isNew)
        {
            // Copied onto Model before the base pre-save runs, so that step already sees the new
            // secondary serial.
            Model.SecondarySerial = NewSecondarySerial;
            return base.preSave(out isNew);
        }
    }
}
