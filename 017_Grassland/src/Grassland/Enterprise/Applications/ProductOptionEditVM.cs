/*
 * Edits one product option and its ordered list of values. Each value sits in a
 * ProductOptionValueEditVM inside Options, and Options is kept sorted by SortOrder. Reading Model
 * rebuilds the option's OptionValues from those wrappers, so edits reach the data only when Model
 * is read. The add, delete and move commands keep SortOrder and the displayed No running 1..n. A
 * move changes two neighbours and then replaces Options with a newly sorted collection, which
 * raises a change notice so bound views show the new order. The three dictionaries map enum values
 * to text for pickers.
 */
using Microsoft.Practices.Prism.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using Grassland.Enterprise.Domain;
using Grassland.Infrastructure;
using System.ComponentModel.DataAnnotations;
using System.Collections.ObjectModel;
using Grassland.Declarative;

namespace Grassland.Enterprise.Applications
{
    /// <summary>
    /// 产品选项编辑模型
    /// </summary>
    public class ProductOptionEditVM : NotificationObject
    {
        /// <summary>
        /// 模型
        /// </summary>
        ProductOptionData model;

        /// <summary>
        /// Starts with empty data and no values. Options must exist before Model is read, because
        /// the Model getter walks Options.
        /// </summary>
        public ProductOptionEditVM()
        {
            // Model is assigned while Options is still null. This is harmless because the setter
            // only stores the value and notifies; it doesn't read Options.
            Model = new ProductOptionData();
            Options = new ObservableCollection<ProductOptionValueEditVM>();
        }

        public ProductOptionEditVM(ProductOptionData data)
        {
            Model = data;
            // Wraps each stored value, and each wrapper takes both No and SortOrder from the
            // value's SortOrder. Sorting here makes list position match SortOrder, which delete
            // and the moves rely on.
            Options = new ObservableCollection<ProductOptionValueEditVM>(data.OptionValues.Select(x => new ProductOptionValueEditVM(x)).OrderBy(x => x.SortOrder));
        }

        /// <summary>
        /// 模型
        /// </summary>
        public ProductOptionData Model
        {
            get
            {
                // Every read replaces OptionValues with a new ProductOptionValues built from the
                // wrappers' Model getters, which copy name and sort order back. Reading Model is
                // therefore what commits edits, and the stored order follows Options.
                model.OptionValues = new ProductOptionValues(this.Options.Select(x => x.Model));
                return model;
            }
            set
            {
                model = value;
                RaisePropertyChanged(() => Model);
            }
        }

        /// <summary>
        /// 价格变化方向
        /// </summary>
        public ValueChange PriceChangeDirection { get; set; }

        /// <summary>
        /// 重量变化方向
        /// </summary>
        public ValueChange WeightChangeDirection { get; set; }

        /// <summary>
        /// 积分变化方向
        /// </summary>
        public ValueChange PointChangeDirection { get; set; }

        /// <summary>
        /// 库存计算方式
        /// </summary>
        public ProductOptionStockCounting StockCounting { get; set; }

        /// <summary>
        /// 类型列表
        /// </summary>
        public Dictionary<object, string> OptionTypeList
        {
            get
            {
                // Calls GetValueDescription on the enum type at each read; nothing is cached here.
                return typeof(ProductOptionType).GetValueDescription();
            }
        }

        /// <summary>
        /// 值变化列表
        /// </summary>
        public Dictionary<object, string> ValueChangeList
        {
            get
            {
                return typeof(ValueChange).GetValueDescription();
            }
        }

        /// <summary>
        /// 添加选项值命令
        /// </summary>
        DelegateCommand addOptionValueCommand;
        public System.Windows.Input.ICommand AddOptionValueCommand
        {
            get
            {
                // The command is created on first read and reused after that, so every binding
                // gets the same instance. The other command properties follow the same pattern.
                return this.addOptionValueCommand ?? (this.addOptionValueCommand = new DelegateCommand(AddOptionValue, CanAddOptionValue));
            }
        }

        /// <summary>
        /// 添加选项值
        /// </summary>
        void AddOptionValue()
        {
            // Both numbers come from the count before the add. With two values the new one gets No
            // 3 and SortOrder 3, which fits only while the existing numbers run 1..n.
            Options.Add(new ProductOptionValueEditVM() { No = Options.Count + 1, SortOrder = Options.Count + 1 });
        }

        /// <summary>
        /// 是否可以添加选项值
        /// </summary>
        bool CanAddOptionValue()
        {
            return true;
        }

        /// <summary>
        /// 删除选项值命令
        /// </summary>
        DelegateCommand<ProductOptionValueEditVM> deleteOptionValueCommand;
        public System.Windows.Input.ICommand DeleteOptionValueCommand
        {
            get
            {
                return this.deleteOptionValueCommand ?? (this.deleteOptionValueCommand = new DelegateCommand<ProductOptionValueEditVM>(deleteOptionValue));
            }
        }

        /// <summary>
        /// 删除选项值
        /// </summary>
        void deleteOptionValue(ProductOptionValueEditVM item)
        {
            Options.Remove(item);
            // 重新编号列表
            Options.OrderBy(x => x.SortOrder).ToList().ForEach(x =>
            {
                // Renumbers each survivor from its position in Options, not in the sorted copy.
                // The two agree because Options is kept in SortOrder order. Example: values
                // numbered 1, 2, 3; deleting the second makes the former 3 become 2.
                x.No = Options.IndexOf(x) + 1;
                x.SortOrder = Options.IndexOf(x) + 1;
            });
        }

        /// <summary>
        /// 上移选项值命令
        /// </summary>
        DelegateCommand<ProductOptionValueEditVM> upOptionValueCommand;
        public System.Windows.Input.ICommand UpOptionValueCommand
        {
            get
            {
                return this.upOptionValueCommand ?? (this.upOptionValueCommand = new DelegateCommand<ProductOptionValueEditVM>(upOptionValue, canUpOptionValue));
            }
        }

        /// <summary>
        /// 上移选项值
        /// </summary>
        void upOptionValue(ProductOptionValueEditVM item)
        {
            // Works on a sorted copy, so the neighbour taken is the one just above the item by
            // SortOrder.
            var temp = Options.OrderBy(x => x.SortOrder).ToList();
            var index = temp.IndexOf(item);
            // An item at index 0 would fail here; canUpOptionValue keeps the first item out.
            var preItem = temp[index - 1];
            // Shifting each side by one is a swap only when adjacent SortOrders differ by exactly
            // one. Example: an item at 3 with its neighbour at 2 becomes 2, and the neighbour
            // becomes 3.
            item.SortOrder = item.SortOrder - 1;
            item.No = item.No - 1;
            preItem.SortOrder = preItem.SortOrder + 1;
            preItem.No = preItem.No + 1;

            // Replacing the collection, rather than moving an item within it, raises a change for
            // Options so the view rebinds in the new order.
            Options = new ObservableCollection<ProductOptionValueEditVM>(temp.OrderBy(x => x.SortOrder));
        }

        /// <summary>
        /// 是否可以上移
        /// </summary>
        bool canUpOptionValue(ProductOptionValueEditVM item)
        {
            // Tests position in Options, which matches sorted order as long as Options stays
            // sorted.
            return Options.Any() && Options.IndexOf(item) != 0;
        }

        /// <summary>
        /// 下移选项值命令
        /// </summary>
        DelegateCommand<ProductOptionValueEditVM> downOptionValueCommand;
        public System.Windows.Input.ICommand DownOptionValueCommand
        {
            get
            {
                return this.downOptionValueCommand ?? (this.downOptionValueCommand = new DelegateCommand<ProductOptionValueEditVM>(downOptionValue, canDownOptionValue));
            }
        }

        /// <summary>
        /// 下移选项值
        /// </summary>
        void downOptionValue(ProductOptionValueEditVM item)
        {
            var temp = Options.OrderBy(x => x.SortOrder).ToList();
            var index = temp.IndexOf(item);
            // canDownOptionValue keeps the last item out, where index + 1 would be past the end.
            var nextItem = temp[index + 1];
            item.SortOrder = item.SortOrder + 1;
            item.No = item.No + 1;
            nextItem.SortOrder = nextItem.SortOrder - 1;
            nextItem.No = nextItem.No - 1;

            Options = new ObservableCollection<ProductOptionValueEditVM>(temp.OrderBy(x => x.SortOrder));
        }

        /// <summary>
        /// 是否可以下移
        /// </summary>
        bool canDownOptionValue(ProductOptionValueEditVM item)
        {
            // Last() is reached only after Any() confirms the list is not empty, since Last throws
            // on an empty sequence.
            return Options.Any() && Options.Last() != item;
        }

        /// <summary>
        /// 库存计算方式列表
        /// </summary>
        public Dictionary<object, string> ProductOptionStockCountingList
        {
            get
            {
                return typeof(ProductOptionStockCounting).GetValueDescription();
            }
        }

        ObservableCollection<ProductOptionValueEditVM> options;

        public ObservableCollection<ProductOptionValueEditVM> Options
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
    }
}
