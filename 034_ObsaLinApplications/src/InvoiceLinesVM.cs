/*
 * Maintains the editable list of invoice line view models for one invoice, alongside the Invoice
 * model's own line list. Configuration read in the constructor decides which line extensions are
 * attached: serial tracking always, and price history and quantity only when their options are on.
 * addLine builds a view and view model pair from each extension and binds it to every new line.
 * Assigning Model rebuilds the rows in Order sequence and loads products for lines that have a
 * product id, and ShowWindow and CloseWindow handlers are passed on to each extension. Remove, up
 * and down keep line numbers consecutive, and UpdateTotal feeds the model's lines into the
 * summary, also when the tax table changes.
 */
using System;
using Grassland.Enterprise.Applications;
using ObsaLin.Common;
using Grassland.Enterprise.Common;
using Grassland.Foundation;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Grassland.Declarative;
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism.ViewModel;
using Grassland.Infrastructure.Navigation;
using Grassland.Applications;

namespace ObsaLin.Applications
{
    /// <summary>
    /// 发票选中行集合视图模型
    /// </summary>
    [AutoCommands]
    [QuickPropertyChanged]
    public class InvoiceLinesVM:NotificationObject
    {
        /// <summary>
        /// Format string read from the CRM invoicing configuration at construction and exposed
        /// read-only through UnitValueFormat.
        /// </summary>
        private string unitValueFormat;
        /// <summary>
        /// Extension controllers chosen in the constructor; addLine creates one view and view model
        /// per entry for each new line, so a change to this list only affects lines added
        /// afterwards.
        /// </summary>
        private List<LineExtension> extensions;
        private Invoice model;
        /// <summary>
        /// Copied from pricing configuration and used only to decide whether the price history
        /// extension is registered.
        /// </summary>
        private bool autoPriceProtection;

        /// <summary>
        /// Kept so the property getters can return them; the setters also copy non-null handlers
        /// onto every extension.
        /// </summary>
        private Action<object> showWindow;
        private Action closeWindow;
        private DelegateCommand addCommand;
        private DelegateCommand<InvoiceLineVM> removeCommand;
        private DelegateCommand<InvoiceLineVM> upCommand;
        private DelegateCommand<InvoiceLineVM> downCommand;

        /// <summary>
        /// 输出属性改变通知
        /// </summary>
        /// <param name="propertyName"></param>
        public virtual void OnPropertyChanged(string propertyName)
        {
            // Forwards to the base notification so callers can raise a change by property name
            // string.
            RaisePropertyChanged(propertyName);
        }

        
        /// <summary>
        /// 产品查询服务
        /// </summary>
        [Dependency]
        public ProductSearchVM ProductSearch { get; set; }

        /// <summary>
        /// 导航服务
        /// </summary>
        [Dependency]
        public GrasslandNavigationService NavigationService { get; set; }

        /// <summary>
        /// 配置管理器
        /// </summary>
        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        /// <summary>
        /// 交互服务
        /// </summary>
        [Dependency]
        public GrasslandInteractionService InteractionService { get; set; }

        /// <summary>
        /// DI容器
        /// </summary>
        [Dependency]
        public IUnityContainer Container { get; set; }

        /// <summary>
        /// 发票明细列表
        /// </summary>
        [RaiseChanged]
        public ObservableCollection<InvoiceLineVM> InvoiceLines { get; set; }

        /// <summary>
        /// 展示数值格式
        /// </summary>
        public string UnitValueFormat => unitValueFormat;

        /// <summary>
        /// 是否处理库存
        /// </summary>
        public bool ProcessInventory { get; set; }
        /// <summary>
        /// 是否启用税率
        /// </summary>
        public bool EnableTaxCode { get; set; }

        /// <summary>
        /// 发票数据模型
        /// </summary>
        public Invoice Model
        {
            get { return model; }
            set
            {
                model = value;

                // A new collection is created on every assignment, so rows from a previous model
                // are dropped. ToList snapshots the ordered lines before addLine appends to
                // Model.InvoiceLines. For example, lines with Order 3, 1, 2 become rows in the
                // order 1, 2, 3.
                InvoiceLines = new ObservableCollection<InvoiceLineVM>();
                model.InvoiceLines.OrderBy(x => x.Order).ToList().ForEach(x => { addLine(x); });

                // Only lines that carry a product id are looked up; the product is stored in the
                // selectedProduct field directly rather than through SelectedProduct as CreateLine
                // does.
                InvoiceLines.Where(x=>x.Model.ProductId.HasValue)
                    .ToList()
                    .ForEach(x =>
                    {
                        var product = ProductSearch.Service.GetItemById(x.Model.ProductId.Value);
                        x.selectedProduct = product;

                        // Needs both the invoice option and the SerialTracking flag on the product
                        // type; then the line's serial tracking extension view model, if it has
                        // one, is switched on and its serial requirement refreshed.
                        if (SerialTrackingInInvoice && product.Type.HasFlag(ProductType.SerialTracking))
                        {
                            if (x.Extensions.Any(y => y.ViewModel is SerialTrackingLineExtensionVM))
                            {
                                x.Extensions.Select(y => y.ViewModel).OfType<SerialTrackingLineExtensionVM>().First().SerialTracking = true;
                                x.Extensions.Select(y => y.ViewModel).OfType<SerialTrackingLineExtensionVM>().First().RefreshSerialRequirement();
                            }
                        }
                    });

                // Summary is assigned in the constructor, so it is available here for the
                // currency.
                Summary.Currency = model.Currency;
                RaisePropertyChanged(() => Model);
            }
        }

        /// <summary>
        /// 汇总VM
        /// </summary>
        public SummaryVM Summary { get; set; }

        /// <summary>
        /// 当前选中行
        /// </summary>
        public InvoiceLineVM SelectedLine { get; set; }
        /// <summary>
        /// Read from enterprise product configuration in the constructor; decides whether serial
        /// tracking extensions are switched on when a model is loaded.
        /// </summary>
        public bool SerialTrackingInInvoice { get; set; }

        /// <summary>
        /// 构造发票明细列表视图模型
        /// </summary>
        /// <param name="eventService"></param>
        /// <param name="summaryVM"></param>
        /// <param name="configurationManager"></param>
        /// <param name="serialEx"></param>
        /// <param name="priceHistoryEx"></param>
        /// <param name="quantityEx"></param>
        public InvoiceLinesVM(IEventAggregator eventService, SummaryVM summaryVM, IConfigurationManager configurationManager,
            SerialTrackingExtension serialEx,PriceHistoryExtension priceHistoryEx, QuantityExtension quantityEx)
        {
            // Created before any registration below, because the extension Add calls and the
            // window setters rely on it.
            extensions = new List<LineExtension>();

            //获取序列号追踪选项
            SerialTrackingInInvoice = configurationManager.Set<EnterpriseConfiguration>().Get(x => x.Product.SerialTrackingInInvoice);
            //获取处理库存选项
            ProcessInventory = configurationManager.Set<CRMConfiguration>().Get(x => x.Invoicing.ProcessInventory);
            //获取启用税率选项
            EnableTaxCode = configurationManager.Set<EnterpriseConfiguration>().Get(x => x.Product.EnableTaxCode);
            //获取自动价格保护选项
            autoPriceProtection = configurationManager.Set<CRMConfiguration>().Get(x => x.Pricing.AutoPriceProtection);
            //赋值汇总
            Summary = summaryVM;
            //设置汇总的税表选择默认表
            if (Summary.TaxTableSelection != null)
            {
                // Later tax table changes recompute totals through UpdateTotal, which returns
                // without work until Model is assigned.
                Summary.TaxTableSelection.TaxTableChanged += TaxTableSelection_TaxTableChanged;
                var defaultTable = configurationManager.Set<TaxChargeDiscountConfiguration>().Get(x => x.DefaultTables.InvoiceSummaryTable);
                if (!string.IsNullOrEmpty(defaultTable))
                {
                    // SingleOrDefault gives null when no table has the configured name, which
                    // leaves the selection as it was; two tables with the same name would make it
                    // throw.
                    var table = Summary.TaxTableSelection.TaxTableList.SingleOrDefault(x => x.Name == defaultTable);
                    if (table != null)
                    {
                        Summary.TaxTableSelection.SelectedTaxTable = table;
                    }
                }
            }

            //添加明细扩展
            extensions.Add(serialEx);

            //是否添加价格保护扩展
            if (autoPriceProtection)
            {
                extensions.Add(priceHistoryEx);
            }

            //是否添加库存扩展
            if (ProcessInventory)
            {
                extensions.Add(quantityEx);
            }
            //赋值单位展示格式
            unitValueFormat = configurationManager.Set<CRMConfiguration>().Get(x => x.Invoicing.UnitValueFormat);
        }


        /// <summary>
        /// 税表变更处理
        /// </summary>
        /// <param name="obj"></param>
        private void TaxTableSelection_TaxTableChanged(Grassland.Enterprise.Domain.TaxTable obj)
        {
            UpdateTotal();
        }

        /// <summary>
        /// 弹出窗口处理器
        /// </summary>
        public Action<object> ShowWindow
        {
            get => showWindow;
            set
            {
                showWindow = value;
                if (showWindow != null)
                {
                    // Every registered extension receives the same handler; assigning null stores
                    // it here but leaves the extensions with their earlier handler.
                    extensions.ToList().ForEach(x => { x.ShowActionWindow = showWindow; });
                }
            }
        }

        /// <summary>
        /// 关闭弹出窗口处理器
        /// </summary>
        public Action CloseWindow
        {
            get => closeWindow;
            set
            {
                closeWindow = value;
                if (closeWindow != null)
                {
                    // Same rule as ShowWindow: only a non-null handler is pushed to the
                    // extensions.
                    extensions.ToList().ForEach(x => { x.CloseActionWindow = closeWindow; });
                }
            }
        }


        /// <summary>
        /// 发票明细添加命令
        /// </summary>
        public ICommand AddCommand => addCommand ?? (addCommand = new DelegateCommand(Add));


        /// <summary>
        /// 发票明细添加
        /// </summary>
        public void Add()
        {
            // The command path appends a blank numbered line and discards the returned row.
            addLine();
        }

        /// <summary>
        /// 添加发票明细
        /// </summary>
        /// <param name="line"></param>
        /// <returns></returns>
        private InvoiceLineVM addLine(InvoiceLine line)
        {
            // The line goes into the model's list before it is wrapped, and its wrapper into
            // InvoiceLines, so new lines sit at the end of both lists.
            Model.InvoiceLines.Add(line);
            var lineVM = new InvoiceLineVM(line);
            InvoiceLines.Add(lineVM);

            //检查所有扩展，添加对应的视图扩展
            extensions.ToList().ForEach(x =>
            {
                // Payload pairs a view type with a view model type: the view is built with its
                // parameterless constructor and the view model is resolved from the container, so
                // each line gets its own instances.
                var extension = new LineExtensionPack()
                {
                    //解析扩展所对应的行视图模型 为 行视图模型扩展
                    ViewModel = Container.Resolve(x.Payload.Item2) as ILineExtension,
                    //解析扩展所对应的行视图
                    View = Activator.CreateInstance(x.Payload.Item1) as FrameworkElement
                };
                //绑定时上下文
                extension.View.DataContext = extension.ViewModel;
                // Controller links the view model back to the extension that made it, and SetModel
                // gives it both the invoice and the new line before the pack is added to the line.
                extension.ViewModel.Controller=x;
                extension.ViewModel.SetModel(Model, lineVM);
                //行内添加扩展
                lineVM.Extensions.Add(extension);
            });
            return lineVM;
        }

        /// <summary>
        /// 发票明细添加
        /// </summary>
        private InvoiceLineVM addLine()
        {
            // Counts only lines that already have a number; with three numbered lines and one
            // unnumbered line, the new line gets No 4.
            var number = Model.InvoiceLines.Count(x => x.No.HasValue);
            var line = new InvoiceLine()
            {
                No = number+1,
            };
            return addLine(line);
        }

        /// <summary>
        /// 创建发票明细
        /// </summary>
        /// <returns></returns>
        public InvoiceLineVM CreateLine(Product product)
        {
            // A null product still yields a numbered line, only without product or product id.
            var row = addLine();
            if (product != null)
            {
                row.SelectedProduct = product;
                row.Model.ProductId = product.Id;
            }
            //默认数量为1
            row.Model.Quantity = 1;
            return row;
        }

        /// <summary>
        /// 从库存创建发票明细
        /// </summary>
        /// <param name="stockWithProduct"></param>
        /// <returns></returns>
        public InvoiceLineVM CreateLine(Stock stockWithProduct)
        {
            var row = addLine();
            row.SelectedProduct = stockWithProduct.Product;
            row.Model.ProductId = stockWithProduct.Product.Id;

            if (stockWithProduct.Serials != null && stockWithProduct.Serials.Any())
            {
                // A null quantity becomes 1, otherwise it rises by one for the serial being added.
                if (row.Model.Quantity == null)
                {
                    row.Model.Quantity = 1;
                }
                else
                {
                    row.Model.Quantity++;
                }

                //提取已位置序列号
                var serials = row.Model.Dynamic.GetProperty<List<string>>("Serials");
                if (serials == null)
                {
                    serials = new List<string>();
                }

                //添加
                serials.Add(stockWithProduct.Serials.First().Serial);
                // A fresh list copy is stored, and the change is then raised by name so bindings
                // on Serials refresh.
                row.Model.Dynamic.SetProperty("Serials", serials.ToList());
                row.Model.OnPropertyChanged("Serials");
            }

            return row;
        }

        /// <summary>
        /// 发票明细移除
        /// </summary>
        public ICommand RemoveCommand => removeCommand ?? (removeCommand = new DelegateCommand<InvoiceLineVM>(Remove,CanRemove));

        /// <summary>
        /// 发票明细移除
        /// </summary>
        /// <param name="item"></param>
        internal void Remove(InvoiceLineVM item)
        {
            // The row leaves both the displayed collection and the model's list before
            // renumbering.
            InvoiceLines.Remove(item);
            Model.InvoiceLines.Remove(item.Model);
            //重新编号未删除的行
            var numberedLines = InvoiceLines.Select(x => x.Model).Where(x => x.No.HasValue).ToList();
            numberedLines.ForEach(x=>x.No=numberedLines.IndexOf(x)+1);
        }

        /// <summary>
        /// 多选移除
        /// </summary>
        /// <param name="item"></param>
        [AutoCommand]
        private void removeMultiple(System.Collections.IList item)
        {
            //对象为空
            if (item == null)
            {
                return;
            }

            // OfType skips entries that are not line view models, and the copy keeps the loop
            // independent of the changes Remove makes.
            var source = item.OfType<InvoiceLineVM>().ToList();
            source.ForEach(x=>Remove(x));
        }

        /// <summary>
        /// 是否能够移除
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private bool CanRemove(InvoiceLineVM item)
        {
            // A null parameter means no line is chosen, which disables the command.
            if (item == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 发票明细向上调整
        /// </summary>
        public ICommand UpCommand => upCommand ?? (upCommand = new DelegateCommand<InvoiceLineVM>(up,canUp));

        /// <summary>
        /// 发票明细向上调整
        /// </summary>
        /// <param name="item"></param>
        private void up(InvoiceLineVM item)
        {
            var index = InvoiceLines.IndexOf(item);
            // canUp rejects the first row, so the target index is never below zero.
            InvoiceLines.Move(index,index-1);
            //重新编号未删除的行
            InvoiceLines.ToList().ForEach(x => x.Model.No = InvoiceLines.IndexOf(x) + 1);
        }

        /// <summary>
        /// 能否向上调整
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private bool canUp(InvoiceLineVM item)
        {
            //空引用或者当前项为首项 则不得上移
            if (item == null || InvoiceLines.IndexOf(item) == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 发票明细向下调整
        /// </summary>
        public ICommand DownCommand => downCommand ?? (downCommand = new DelegateCommand<InvoiceLineVM>(down, canDown));

        /// <summary>
        /// 发票明细向下调整
        /// </summary>
        /// <param name="item"></param>
        private void down(InvoiceLineVM item)
        {
            var index = InvoiceLines.IndexOf(item);
            // canDown rejects the last row, so the target index stays inside the collection.
            InvoiceLines.Move(index, index + 1);
            //重新编号未删除的行
            InvoiceLines.ToList().ForEach(x => x.Model.No = InvoiceLines.IndexOf(x) + 1);
        }

        /// <summary>
        /// 能否向下调整
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private bool canDown(InvoiceLineVM item)
        {
            //空引用或者当前项为尾项 则不得下移
            if (item == null || InvoiceLines.IndexOf(item)==InvoiceLines.Count-1)
            {
                // With a single row that row is both first and last, so neither move is allowed.
                return false;
            }
            return true;
        }




        /// <summary>
        /// 更新汇总数据
        /// </summary>
        public void UpdateTotal()
        {
            //基础的数据不存在，不进行处理
            if (Model == null)
            {
                return;
            }
            // The summary receives a copy of the model's lines, so it works on the model data
            // rather than on the view models.
            Summary.UpdateSummary(Model.InvoiceLines.ToList());
        }

        /// <summary>
        ///  移除多选命令
        /// </summary>
        public ICommand RemoveMultipleCommand { get; set; }
    }
}
