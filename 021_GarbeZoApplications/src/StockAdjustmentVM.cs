/*
 * View model for adjusting one product's stock quantity or unit cost. A product is located through
 * ProductLink, either by typed item code or by confirm and refresh events that look it up by id. A
 * successful lookup reloads Model from the Products service and records the quantity and cost as
 * they were before editing; a failed lookup resets everything. On save, those recorded values and
 * the edited Model are submitted as a ProductProcessDTO whose type follows AdjustmentType.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Grassland.Infrastructure.Event;
using Microsoft.Practices.Unity;
using Grassland.Declarative;
using Grassland.Applications;
using Grassland.Enterprise.Domain;
using Grassland.Infrastructure;
using Grassland.Foundation.DTO;
using Grassland.Foundation;
using Grassland.Enterprise.Domain.DTO;
using System.Windows;
using System.Windows.Input;

namespace GarbeZo.Applications
{
    [QuickPropertyChanged]
    public class StockAdjustmentVM : GrasslandEditVM<Product>
    {
        public StockAdjustmentVM(
            IEventAggregator eventService)
        {
            // Confirmations from elsewhere are routed into a ProductLink lookup, so every path
            // that selects a product ends in productLink_Found or productLink_NotFound.
            eventService.GetEvent<ItemConfirmEvent<Product>>().Subscribe(productConfirmed);
            eventService.GetEvent<RefreshEvent<Product>>().Subscribe(productRefreshed);
        }

        [RaiseChanged]
        public StockAdjustmentType AdjustmentType { get; set; }

        [Dependency]
        public IServiceBase<ProductProcessDTO> ProductProcessDTOs { get; set; }

        ProductLinkSearchVM productLink;
        [Dependency]
        public ProductLinkSearchVM ProductLink
        {
            get { return productLink; }
            set
            {
                // Handlers are attached each time a link is assigned, and lookups by code match
                // the item code exactly.
                productLink = value;
                RaisePropertyChanged(() => this.ProductLink);

                // 连接事件处理的绑定
                productLink.Found += productLink_Found;
                productLink.NotFound += productLink_NotFound;

                //产品编号的代码连接，通过代码直接查询获得
                productLink.QueryFormat = "it.ItemCode = '{0}'";
            }
        }
        void productLink_NotFound()
        {
            resetProduct();
        }
        /// <summary>
        /// confirmProduct runs first and replaces Model with a fresh service copy, while the
        /// baseline values come from obj; a null unit cost is recorded as 0.
        /// </summary>
        void productLink_Found(Product obj)
        {
            confirmProduct(obj);

            // 设置VM的初始数量和成本
            this.CurrentQuantity = obj.Quantity;
            this.CurrentUnitCost = obj.UnitCost.HasValue ? obj.UnitCost.Value : 0;
        }
        [RaiseChanged]
        public decimal CurrentUnitCost { get; set; }

        [RaiseChanged]
        public double CurrentQuantity { get; set; }

        [RaiseChanged]
        public string CurrentSerial { get; set; }

        [RaiseChanged]
        [DataType(DataType.MultilineText)]
        public string Remark { get; set; }

        [Dependency]
        public IServiceBase<Product> Products { get; set; }

        void productRefreshed(Product item)
        {
            // A refresh only matters when it concerns the product being edited; it reruns the
            // lookup so the baseline values are captured again.
            if (Model.Id == item.Id)
                this.ProductLink.FindById(item.Id.ToString());
        }

        void productConfirmed(Product item)
        {
            // Confirmations are ignored while HandleEvent is false.
            if (!HandleEvent)
                return;
            this.ProductLink.FindById(item.Id.ToString());
        }
        void confirmProduct(Product item)
        {
            // Setting QueryText clears the cached suggestions, so the code box shows the found
            // product's code.
            QueryText = item.ItemCode;
            Model = Products.GetItem(item.Id.ToString()); //重新实例化一个对象
        }
        void resetProduct()
        {
            // Clearing the baseline means a later save without a found product reports a previous
            // quantity and cost of 0.
            Model = new Product();
            CurrentQuantity = 0;
            CurrentUnitCost = 0;
        }

        [Required]
        public string QueryText
        {
            get { return queryText; }
            set
            {
                queryText = value;
                RaisePropertyChanged(() => this.QueryText);
                // Clearing the cache before raising the change makes the next read of
                // QueryCollection run a fresh query.
                _QueryCollection = null;
                RaisePropertyChanged(() => this.QueryCollection);
            }
        }

        string queryText;
        public IEnumerable _QueryCollection;
        public IEnumerable QueryCollection
        {
            get
            {
                // 此处从服务器获取数据
                Query(QueryText);
                return _QueryCollection;
            }
        }
        void Query(string text)
        {

            IResultSet<Product> resultSet = this.ProductLink.Service.Query(new QueryModel
            {
                PageSize = 5,
                Type = "ItemCode",
                SearchText = text
            });
            _QueryCollection = resultSet.List;
        }

        protected override Product saving(Product model)
        {
            // Example: the baseline quantity is 10 and the user edits Model.Quantity to 8, giving
            // a StockTake with PreviousQuantity 10 and StockUnit.Quantity 8. In Cost mode,
            // UnitCost must have a value or .Value throws.
            if (AdjustmentType == StockAdjustmentType.Quantity)
            {
                ProductProcessDTOs.Submit(new ProductProcessDTO
                {
                    Product = model,
                    Type = ProductProcessType.StockTake,
                    PreviousQuantity = this.CurrentQuantity,
                    StockUnit = new StockUnit { Quantity = model.Quantity },
                    Remark = Remark
                });
            }
            else if (AdjustmentType == StockAdjustmentType.Cost)
            {
                ProductProcessDTOs.Submit(new ProductProcessDTO
                {
                    Product = model,
                    Type = ProductProcessType.AdjustCost,
                    PreviousCost = this.CurrentUnitCost,
                    StockUnit = new StockUnit { UnitValue = model.UnitCost.Value },
                    Remark = Remark
                });
            }

            // Null is returned whichever type was chosen; for a type other than Quantity or Cost,
            // nothing is submitted.
            return null;
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            // A new item is created only when no model exists yet, so a later navigation keeps the
            // current product.
            if (navigationContext != null && Model == null)
                NewItem();
        }

        public override bool IsModified
        {
            get { return false; }
        }


        /// <summary>
        /// 自定义下拉菜单绑定的字段
        /// </summary>
        public Dictionary<object, string> AdjustmentList
        {
            get
            {
                // The dictionary is rebuilt on every read from StockAdjustmentType, and its keys
                // are the enum values that the drop-down binds to AdjustmentType.
                return EnumExtensionEx.GetValueDescription(typeof(StockAdjustmentType));
            }
        }


        #region 跳转页面命令
        DelegateCommand<string> navigateCommand;
        /// <summary>
        /// Navigates to another view.
        /// </summary>
        public ICommand NavigateCommand
        {
            get
            {
                // The command is created on first access and then reused.
                return navigateCommand
                    ?? (navigateCommand = new DelegateCommand<string>(Navigate, CanNavigate));
            }
        }

        /// <summary>
        /// 调用命令 产品数据Item中的 跳转事件函数
        /// </summary>
        /// <param name="item"></param>
        void Navigate(string item)
        {
            // The item argument is ignored; the target is always ProductsV in view mode.
            NavigationService.RequestNavigateData("ProductsV", DisplayMode.View);
        }

        bool CanNavigate(string item)
        {
            return true;
        }
        #endregion
        /// <summary>
        /// Lets outside callers raise a change notification by property name.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            this.RaisePropertyChanged(propertyName);
        }
    }
}
