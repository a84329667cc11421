/*
 * Manages a product's list of options and a single editing slot. SetModel loads the product's
 * options sorted by SortOrder, and GetModel wraps the current list back into ProductOptions. Add
 * opens WorkingModel on new data and EditOption opens it on an existing option's own data object.
 * OK merges the working option into Options, and Cancel discards it; a null WorkingModel means no
 * editor is open. Delete and the move commands keep SortOrder running 1..n, and a move replaces
 * Options with a sorted collection.
 */
using Microsoft.Practices.Prism.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Grassland.Enterprise.Domain;
using Grassland.Infrastructure;

namespace Grassland.Enterprise.Applications
{
    /// <summary>
    /// 产品选项编辑器模型
    /// </summary>
    public class ProductOptionsEditVM : NotificationObject
    {
        public ProductOptionsEditVM()
        {
            Options = new ObservableCollection<ProductOptionVM>();
        }

        /// <summary>
        /// 设置模型
        /// </summary>
        public void SetModel(Product model)
        {
            // After this sort, list position matches SortOrder, which delete and the move steps
            // rely on.
            Options = new ObservableCollection<ProductOptionVM>(model.Options.ToList().OrderBy(x => x.SortOrder).Select(x => new ProductOptionVM(x)));
        }

        /// <summary>
        /// 获取模型
        /// </summary>
        public ProductOptions GetModel()
        {
            // Passes the models on in their current list order.
            return new ProductOptions(Options.Select(x => x.Model));
        }

        ObservableCollection<ProductOptionVM> options;

        public ObservableCollection<ProductOptionVM> Options
        {
            get
            {
                return this.options;
            }
            set
            {
                this.options = value;
                RaisePropertyChanged(() => Options);
            }
        }

        ProductOptionEditVM workingModel;

        public ProductOptionEditVM WorkingModel
        {
            get
            {
                return this.workingModel;
            }
            set
            {
                this.workingModel = value;
                RaisePropertyChanged(() => WorkingModel);
            }
        }

        DelegateCommand okCommand;
        public System.Windows.Input.ICommand OKCommand
        {
            get
            {
                return this.okCommand ?? (this.okCommand = new DelegateCommand(ok, canOK));
            }
        }

        void ok()
        {
            // Each read of WorkingModel.Model rebuilds its OptionValues from the value editors.
            // The wrapper, the match test and the removal all work with that same data object.
            var item = new ProductOptionVM(WorkingModel.Model);
            // An edited option's editor holds the very data object taken from the list, so a match
            // means an edit rather than an add. Single then requires exactly one wrapper to hold
            // that object.
            if (Options.Select(x => x.Model).Any(x => x == WorkingModel.Model))
            {
                Options.Remove(Options.Single(x => x.Model == WorkingModel.Model));
            }
            else
            {
                // A new option goes to the end: with three options it gets SortOrder 4.
                item.Model.SortOrder = Options.Count + 1;
            }

            Options.Add(item);
            // Sorting by SortOrder puts an edited option back in its old slot, even though it was
            // just appended last.
            Options = new ObservableCollection<ProductOptionVM>(Options.OrderBy(x => x.Model.SortOrder));

            // Clearing WorkingModel closes the editor; Cancel does the same without merging.
            WorkingModel = null;
        }

        bool canOK()
        {
            return true;
        }

        DelegateCommand addCommand;
        public System.Windows.Input.ICommand AddCommand
        {
            get
            {
                return this.addCommand ?? (this.addCommand = new DelegateCommand(add));
            }
        }

        void add()
        {
            WorkingModel = new ProductOptionEditVM();
        }

        DelegateCommand cancelCommand;
        public System.Windows.Input.ICommand CancelCommand
        {
            get
            {
                return this.cancelCommand ?? (this.cancelCommand = new DelegateCommand(cancel));
            }
        }

        void cancel()
        {
            WorkingModel = null;
        }

        DelegateCommand<ProductOptionVM> editOptionCommand;
        public System.Windows.Input.ICommand EditOptionCommand
        {
            get
            {
                return this.editOptionCommand ?? (this.editOptionCommand = new DelegateCommand<ProductOptionVM>(editOption));
            }
        }

        void editOption(ProductOptionVM item)
        {
            WorkingModel = new ProductOptionEditVM(item.Model);
        }

        DelegateCommand<ProductOptionVM> deleteOptionCommand;
        public System.Windows.Input.ICommand DeleteOptionCommand
        {
            get
            {
                return this.deleteOptionCommand ?? (this.deleteOptionCommand = new DelegateCommand<ProductOptionVM>(deleteOption));
            }
        }

        void deleteOption(ProductOptionVM item)
        {
            if (Options.Contains(item))
            {
                Options.Remove(item);
                // Renumbers the rest from their positions in Options. Example: with SortOrders 1,
                // 2, 3 and the first deleted, the remaining two become 1 and 2.
                Options.OrderBy(x => x.Model.SortOrder).ToList().ForEach(x => x.Model.SortOrder = Options.IndexOf(x) + 1);
            }
        }

        DelegateCommand<ProductOptionVM> upOptionCommand;
        public System.Windows.Input.ICommand UpOptionCommand
        {
            get
            {
                return this.upOptionCommand ?? (this.upOptionCommand = new DelegateCommand<ProductOptionVM>(upOption, canUpOption));
            }
        }

        void upOption(ProductOptionVM item)
        {
            var temp = Options.OrderBy(x => x.Model.SortOrder).ToList();
            var index = temp.IndexOf(item);
            // canUpOption keeps the first item out, where index - 1 would fail.
            var preItem = temp[index - 1];
            // This is a swap only when neighbours differ by one. Example: an item at 2 with its
            // neighbour at 1 becomes 1, and the neighbour becomes 2.
            item.Model.SortOrder = item.Model.SortOrder - 1;
            preItem.Model.SortOrder = preItem.Model.SortOrder + 1;

            // Assigning a new collection raises a change for Options, so the list rebinds in the
            // new order.
            Options = new ObservableCollection<ProductOptionVM>(temp.OrderBy(x => x.Model.SortOrder));
        }

        bool canUpOption(ProductOptionVM item)
        {
            return Options.Any() && Options.IndexOf(item) != 0;
        }

        DelegateCommand<ProductOptionVM> downOptionCommand;
        public System.Windows.Input.ICommand DownOptionCommand
        {
            get
            {
                return this.downOptionCommand ?? (this.downOptionCommand = new DelegateCommand<ProductOptionVM>(downOption, canDownOption));
            }
        }

        void downOption(ProductOptionVM item)
        {
            var temp = Options.OrderBy(x => x.Model.SortOrder).ToList();
            var index = temp.IndexOf(item);
            // canDownOption keeps the last item out, where index + 1 would be past the end.
            var nextItem = temp[index + 1];
            item.Model.SortOrder = item.Model.SortOrder + 1;
            nextItem.Model.SortOrder = nextItem.Model.SortOrder - 1;

            Options = new ObservableCollection<ProductOptionVM>(temp.OrderBy(x => x.Model.SortOrder));
        }

        bool canDownOption(ProductOptionVM item)
        {
            // Any() is checked first because Last() throws on an empty list.
            return Options.Any() && Options.Last() != item;
        }
    }
}
