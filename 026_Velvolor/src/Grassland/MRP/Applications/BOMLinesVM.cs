/*
 * Keeps a list of BOMLineVM wrappers in step with a BillOfMaterial's line collection. Setting
 * Model rebuilds Lines from the bill's lines, sorted by Order. Adding and removing then change
 * both the view list and the bill's collection, and keep the No values of numbered lines
 * consecutive from 1. Model must be set before lines are added or removed.
 */
namespace Grassland.MRP.Applications
{
    using Declarative;

    using Domain;

    using Grassland.Enterprise.Domain;

    using Microsoft.Practices.Unity;

    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using Grassland.Applications;

    [QuickPropertyChanged]
    public class BOMLinesVM : ChildLinesVM<BOMLineVM>
    {
        private BillOfMaterial model;

        [Dependency]
        public MaterialSearchVM MaterialSearch { get; set; }

        public BillOfMaterial Model
        {
            get
            {
                return this.model;
            }
            set
            {
                this.model = value;
                // Lines is replaced wholesale rather than edited, and the setter dereferences
                // model, so assigning a null bill throws here.
                Lines = new ObservableCollection<BOMLineVM>(model.BillOfMaterialLines.Select(x => new BOMLineVM(x)).OrderBy(x=>x.Model.Order));
                RaisePropertyChanged(()=>Model);
            }
        }


        public BOMLinesVM(IUnityContainer container)
        {
        }

        protected override void add()
        {
            addLine();
        }

        protected override void Remove(BOMLineVM item)
        {
            Lines.Remove(item);
            Model.BillOfMaterialLines.Remove(item.Model);
            // Reorder
            var numberedLines = Lines.Select(x => x.Model).Where(x => x.No.HasValue).ToList();
            // Renumbers only lines that have a No, in list sequence, so three numbered lines after a
            // removal become 1, 2, 3; unnumbered lines stay unnumbered.
            numberedLines.ForEach(x => x.No = numberedLines.IndexOf(x) + 1);
        }

        BOMLineVM addLine()
        {
            // The new No is one past the count of numbered lines; for example, with lines numbered
            // 1 and 2 plus one unnumbered line, the new line gets 3.
            var line = new BillOfMaterialLine() { No = Model.BillOfMaterialLines.Count(x => x.No.HasValue) + 1 };
            Model.BillOfMaterialLines.Add(line);
            var linevm = new BOMLineVM(line);
            Lines.Add(linevm);
            return linevm;
        }

        /// <summary>
        /// SelectedMaterial's setter copies the material's id, item code, name and unit into the
        /// line.
        /// </summary>
        public BOMLineVM CreateLine(Material material)
        {
            var line = addLine();
            line.SelectedMaterial = material;
            return line;
        }
    }
}
