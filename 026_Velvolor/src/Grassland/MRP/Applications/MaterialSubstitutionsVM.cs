/*
 * Holds a material's substitution lines for editing. MaterialSubstitutionsVM keeps its Lines
 * collection of MaterialSubstitutionVM wrappers in step with Model.Substitutions: setting Model
 * rebuilds Lines, and adding or removing a line changes both collections. Each
 * MaterialSubstitutionVM shows the item code and description of its product and writes the chosen
 * product's Id back to its MaterialSubstitution.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using Grassland.Applications;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Grassland.Declarative;

namespace Grassland.MRP.Applications
{
    [QuickPropertyChanged]
    public class MaterialSubstitutionsVM : ChildLinesVM<MaterialSubstitutionVM>
    {
        private Material model;

        [Dependency]
        public ItemSearchVM ItemSearch { get; set; }

        public Material Model
        {
            get { return model; }
            // The value must be non-null because its Substitutions are read at once, and the old
            // Lines are replaced rather than merged.
            set
            {
                model = value;
                Lines = new ObservableCollection<MaterialSubstitutionVM>(model.Substitutions.Select<MaterialSubstitution, MaterialSubstitutionVM>(x => new MaterialSubstitutionVM(x)));

                RaisePropertyChanged(() => Model);
            }
        }

        protected override void add()
        {
            addLine();
        }
        protected override void Remove(MaterialSubstitutionVM item)
        {
            // Both removals are needed to keep view and material consistent; removing only from
            // Lines would leave the substitution on the material.
            Lines.Remove(item);
            Model.Substitutions.Remove(item.Model);
        }

        private MaterialSubstitutionVM addLine()
        {
            var newLine = new MaterialSubstitution();
            Model.Substitutions.Add(newLine);
            var newVM = new MaterialSubstitutionVM(newLine);
            Lines.Add(newVM);
            return newVM;
        }

        /// <summary>
        /// Only ProductId is written here, so ItemCode and Description are not refreshed from
        /// rawMaterial.
        /// </summary>
        public MaterialSubstitutionVM CreateLine(Product rawMaterial)
        {
            var line = addLine();
            line.Model.ProductId = rawMaterial.Id;
            return line;
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            RaisePropertyChanged(propertyName);
        }
    }

    [QuickPropertyChanged]
    public class MaterialSubstitutionVM : ChildLineVM<MaterialSubstitution>
    {
        public MaterialSubstitutionVM(MaterialSubstitution line)
            : base(line)
        {
            // Display fields are filled only when the Product navigation is loaded; otherwise they
            // stay null.
            if (line.Product != null)
            {
                this.ItemCode = line.Product.ItemCode;
                this.Description = line.Product.Description;
            }
        }

        Product selectedItem;
        [RaiseChanged]
        public string ItemCode { get; set; }
        [RaiseChanged]
        public string Description { get; set; }
        public Product SelectedItem
        {
            get { return selectedItem; }
            set
            {
                // Assigning the same product again returns early, so no change event fires and
                // ProductId is not rewritten.
                if (selectedItem == value) return;
                selectedItem = value;
                RaisePropertyChanged(() => SelectedItem);
                if (selectedItem != null)
                {
                    confirmRawMaterial(selectedItem);
                }
                else
                {
                    // Clearing the selection blanks the displayed text but leaves Model.ProductId
                    // at its previous value.
                    resetRawMaterial();
                }
            }
        }

        void resetRawMaterial()
        {
            ItemCode = string.Empty;
            Description = string.Empty;
        }

        void confirmRawMaterial(Product selectedItem)
        {
            Model.ProductId = selectedItem.Id;
            ItemCode = selectedItem.ItemCode;
            Description = selectedItem.Description;
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            RaisePropertyChanged(propertyName);
        }
    }
}
