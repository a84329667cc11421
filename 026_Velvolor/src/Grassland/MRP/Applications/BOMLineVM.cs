/*
 * Wraps one BillOfMaterialLine for editing and keeps a selected material in step with it. The
 * constructor seeds the selection from the line's own Material. Assigning a different material
 * copies its id, item code, name and unit onto the line before raising change notification.
 */
namespace Grassland.MRP.Applications
{
    using Declarative;
    using Domain;
    using Grassland.Enterprise.Domain;
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.ViewModel;
    using Grassland.Applications;

    [QuickPropertyChanged]
    public class BOMLineVM : ChildLineVM<BillOfMaterialLine>
    {
        private Material selectedMaterial;

        public BOMLineVM(BillOfMaterialLine line)
            : base(line)
        {
            selectedMaterial = line.Material;
        }

        public Material SelectedMaterial
        {
            get
            {
                return selectedMaterial;
            }
            set
            {
                // Assigning the same material again returns early, so the line is not rewritten
                // and no change notice is raised.
                if (selectedMaterial == value) return;
                selectedMaterial = value;
                if (selectedMaterial != null)
                {
                    confirmMaterial(selectedMaterial);
                }
                else
                {
                    // Clearing the material blanks the line's material, item code, name and unit
                    // rather than leaving the old material's values.
                    resetMaterial();
                }
                RaisePropertyChanged(()=>SelectedMaterial);
            }
        }

        /// <summary>
        /// Overwrites all four fields each time, so the line keeps no values from a previously
        /// chosen material.
        /// </summary>
        void confirmMaterial(Material selectedMaterial)
        {
            this.Model.MaterialId = selectedMaterial.Id;
            this.Model.ItemCode = selectedMaterial.ItemCode;
            this.Model.Name = selectedMaterial.Name;
            this.Model.Unit = selectedMaterial.Unit;
        }

        void resetMaterial()
        {
            this.Model.MaterialId = null;
            this.Model.ItemCode = string.Empty;
            this.Model.Name = string.Empty;
            this.Model.Unit =string.Empty;
        }
    }
}
