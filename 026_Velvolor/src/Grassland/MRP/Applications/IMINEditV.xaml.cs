/*
 * Edit screen for one indirect material issue note. The view receives its view model through its
 * constructor. IMINEditVM hands each newly loaded note to the injected line list and checks stock
 * before saving. If any line asks for more than its looked-up stock, the save stops and a
 * notification is shown. Otherwise each line's RawMaterial reference is cleared and the base save
 * runs.
 */
using System.Linq;
using Microsoft.Practices.Unity;
using Grassland.Applications;
using System.Windows.Controls;
using Grassland.Infrastructure;
using Grassland.Enterprise.Domain;
using Grassland.MRP.Common;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Grassland.MRP.Applications.IMIN;
using Grassland.Declarative;
using Microsoft.Practices.Prism.Events;

namespace Grassland.MRP.Applications
{
    /// <summary>
    /// IMINEditV.xaml 的交互逻辑
    /// </summary>
    public partial class IMINEditV : UserControl
    {
        public IMINEditV(IMINEditVM vm)
        {
            InitializeComponent();

            DataContext = vm;
        }
    }

    [QuickPropertyChanged]
    public class IMINEditVM : GrasslandEditVM<IndirectMaterialIssueNote>, INotifyPropertyChangedAmendment
    {
        [Dependency]
        public IMINLinesVM IMINLines { get; set; }

        protected override void onModelChanged(IndirectMaterialIssueNote model)
        {
            // Assigning the note rebuilds the whole line list from the note's own line collection.
            IMINLines.Model = model;
        }

        protected override bool preSave(out bool isNew)
        {
            // The out value must be set even on the blocked path, where the base method is never
            // reached.
            isNew = false;
            // For example, a line with StockQuantity 5 and Quantity 8 blocks the save. A line
            // whose StockQuantity is still null compares false and does not block it.
            if(IMINLines.Lines.Any(x => x.StockQuantity < x.Model.Quantity))
            {
                InteractionService.Raise(new Notification() { Title = "Stock Error", Content = "Not enough stock to issue" });
                return false;
            }
            // Only the navigation object is cleared. The RawMaterialId copied in by the line view
            // model stays, so the line keeps its link to the product by id.
            Model.IndirectMaterialIssueNoteLines.ToList().ForEach(x => { x.RawMaterial = null; });
            return base.preSave(out isNew);
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            RaisePropertyChanged(propertyName);
        }
        void INotifyPropertyChangedAmendment.NotifyPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args) { NotifyHelper.RaiseArgEvent(this, args); }

    }
}
