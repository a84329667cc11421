/*
 * Merges one stock record into another and writes the matching transaction records. OnNavigatedTo
 * reads a StockId parameter and loads that stock row into stockSelect. Setting SelectingStock runs
 * confirmStock, which looks up a second stock by the typed Id, copies it into Model and computes
 * MergeUnitCost and TotalCost. On save, preSave checks Model, stockSelect and Id, then runs
 * UpdateStockTransaction before UpdateStock, and only then defers to the base save. Because these
 * steps read stockSelect, navigation has to happen before confirming or saving.
 */
using Grassland.Applications;
using Grassland.Declarative;
using Grassland.Dynamics.Controls;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace GarbeZo.Applications
{
    [QuickPropertyChanged]
    [AutoCommands]
    public class StockMergingWorkVM : WorkVM<StockDetailViewItem>
    {
        /// <summary>
        /// Unity injects properties marked [Dependency] when the view model is resolved through the
        /// container; Stock queries view rows, while StockService and StockTransactionService read
        /// and submit entities.
        /// </summary>
        [Dependency]
        public IServiceBase<StockDetailViewItem> Stock { get; set; }
        [Dependency]
        public IServiceBase<Product> ProductService { get; set; }
        [Dependency]
        public IServiceBase<Stock> StockService { get; set; }
        [Dependency]
        public IServiceBase<StockTransaction> StockTransactionService { get; set; }
        /// <summary>
        /// Text of the other stock's id; confirmStock queries with it only when it is non-empty and
        /// all digits.
        /// </summary>
        [RaiseChanged]
        public string Id { get; set; }
        public decimal? MergeUnitCost { get; set; }
        [RaiseChanged]
        public decimal? TotalCost { get; set; }


        /// <summary>
        /// Filled by OnNavigatedTo; null until then, or when no stock matches StockId.
        /// </summary>
        public StockDetailViewItem stockSelect { get; set; }
        public Stock StockMergeFrom { get; set; }
        public Stock StockMergeInto { get; set; }
        public List<FieldGenerationModel> FieldGenerations { get; set; }
        public StockMergingWorkVM()
        {
            FieldGenerations = new List<FieldGenerationModel>();
            // Id is the only field passed false; every other field passes true.
            FieldGenerations.Add(FieldGenerationModel.Add(() => stockSelect.Id, 3, false));
            FieldGenerations.Add(FieldGenerationModel.Add(() => stockSelect.ItemCode, 3, true));
            FieldGenerations.Add(FieldGenerationModel.Add(() => stockSelect.ProductName, 3, true));
            FieldGenerations.Add(FieldGenerationModel.Add(() => stockSelect.Quantity, 3, true));
            FieldGenerations.Add(FieldGenerationModel.Add(() => stockSelect.UnitCost, 3, true));
            FieldGenerations.Add(FieldGenerationModel.Add(() => stockSelect.On, 3, true));
            FieldGenerations.Add(FieldGenerationModel.Add(() => stockSelect.StoreName, 3, true));
            FieldGenerations.Add(FieldGenerationModel.Add(() => stockSelect.Status, 3, true));
            FieldGenerations.Add(FieldGenerationModel.Add(() => stockSelect.LastUpdateDate, 3, true));
        }
        private StockDetailViewItem selectedStock;
        public StockDetailViewItem SelectingStock
        {
            get { return selectedStock; }
            set
            {
                selectedStock = value;
                RaisePropertyChanged(() => SelectingStock);
                // confirmStock looks the stock up by Id rather than by the value passed in, so
                // this setter mainly serves to trigger a re-check.
                confirmStock(selectedStock);

            }
        }

        /// <summary>
        /// 確認要合併的庫存資訊
        /// </summary>
        /// <param name="selectedStock"></param>
        public void confirmStock(StockDetailViewItem selectedStock)
        {
            // The digit check keeps the text spliced into the "it.Id = {0}" query numeric: "12" is
            // queried, while "" or "12a" falls to the reset branch below.
            if (!string.IsNullOrEmpty(Id) && Id.All(x => char.IsDigit(x)))
            {
                var find = string.Format("it.Id = {0}", Id);
                if (Stock.GetCollection(find, "Product,Store,StockTransactions.Store,Serials").Count() > 0)
                {
                    var stock = Stock.GetCollection(find, "Product,Store,StockTransactions.Store,Serials").FirstOrDefault();
                    // ProductId and StoreId are copied along with the displayed fields because
                    // UpdateStock later writes Model's ProductId and StoreId into the target
                    // stock.
                    Model.ItemCode = stock.ItemCode;
                    Model.ProductId = stock.ProductId;
                    Model.ProductName = stock.ProductName;
                    Model.Quantity = stock.Quantity;
                    Model.UnitCost = stock.UnitCost;
                    Model.On = stock.On;
                    Model.StoreId = stock.StoreId;
                    Model.StoreName = stock.StoreName;
                    Model.Status = stock.Status;
                    Model.LastUpdateDate = stock.LastUpdateDate;

                    // Example: stockSelect.UnitCost 12 and Model.Quantity 4 give MergeUnitCost 3;
                    // with Model.UnitCost 5, TotalCost is (3 + 5) * 4 = 32.
                    MergeUnitCost = stockSelect.UnitCost / (decimal)Model.Quantity;
                    TotalCost = (MergeUnitCost + Model.UnitCost) * (decimal)Model.Quantity;
                    ShowResult = true;
                }
                else
                {
                    // No stock matches Id, so Model goes back to defaults; the null ItemCode is
                    // what makes preSave refuse the merge.
                    ShowResult = false;
                    Model.ItemCode = null;
                    Model.ProductId = 0;
                    Model.ProductName = null;
                    Model.Quantity = 0;
                    Model.UnitCost = 0;
                    Model.On = DateTime.Today;
                    Model.StoreId = null;
                    Model.StoreName = null;
                    Model.Status = StockStatus.Normal;
                    Model.LastUpdateDate = DateTime.Today;
                    TotalCost = 0m;
                }
            }
            else
            {
                // Same reset as the no-match branch, for an empty or non-numeric Id.
                ShowResult = false;
                Model.ItemCode = null;
                Model.ProductId = 0;
                Model.ProductName = null;
                Model.Quantity = 0;
                Model.UnitCost = 0;
                Model.On = DateTime.Today;
                Model.StoreId = null;
                Model.StoreName = null;
                Model.Status = StockStatus.Normal;
                Model.LastUpdateDate = DateTime.Today;
                TotalCost = 0m;
            }
        }

        /// <summary>
        /// 更新庫存交易紀錄
        /// </summary>
        public void UpdateStockTransaction()
        {
            // Submits two records: a MergeTo record for the stock named by Id, and a MergeFrom
            // record with negated costs for stockSelect's stock.
            StockTransaction stockTransaction = new StockTransaction();
            // When Id is empty, the MergeTo record is skipped; the object is replaced below either
            // way.
            if (!string.IsNullOrEmpty(Id))
            {
                var findStock = string.Format("it.Id = {0}", Convert.ToInt32(Id));
                var findStockSelect = string.Format("it.Id = {0}", stockSelect.Id);
                var StockFrom = StockService.GetCollection(findStock, "Product,Store,StockTransactions.Store,Serials").FirstOrDefault();
                var StockInto = StockService.GetCollection(findStockSelect, "Product,Store,StockTransactions.Store,Serials").FirstOrDefault();
                #region 轉從原本的交易紀錄
                stockTransaction.ProductId = StockFrom.ProductId;
                stockTransaction.Quantity = StockFrom.Quantity;
                // Quantity and Cost come from the Id stock, while UnitCost comes from
                // stockSelect's stock; for example, UnitCost 5 and Quantity 4 give Cost 20.
                stockTransaction.UnitCost = StockInto.UnitCost;
                stockTransaction.Cost = StockFrom.UnitCost * Convert.ToDecimal(StockFrom.Quantity);
                stockTransaction.Unit = StockFrom.Unit;
                stockTransaction.Remark = stockSelect.ProductName + " Merge into = > " + StockFrom.Product.Name;
                stockTransaction.TransactionType = StockTransactionType.MergeTo;
                stockTransaction.StockId = StockFrom.Id;
                stockTransaction.StoreId = StockFrom.StoreId;
                stockTransaction.StockStateId = StockFrom.StockStateId;
                stockTransaction.Link = StockFrom.Link;
                StockTransactionService.Submit(stockTransaction);
                #endregion
            }

            #region 轉入新的交易紀錄
            stockTransaction = new StockTransaction();
            if (stockSelect != null)
            {
                var findStockSelect = string.Format("it.Id = {0}", stockSelect.Id);
                var StockSelect = StockService.GetCollection(findStockSelect, "Product,Store,StockTransactions.Store,Serials").FirstOrDefault();
                stockTransaction.ProductId = StockSelect.ProductId;
                stockTransaction.Quantity = StockSelect.Quantity;
                // Both values are negated: UnitCost 12 and Quantity 2 give -12 and -24.
                stockTransaction.UnitCost = -StockSelect.UnitCost;
                stockTransaction.Cost = -(StockSelect.UnitCost * Convert.ToDecimal(StockSelect.Quantity));
                stockTransaction.Unit = StockSelect.Unit;
                stockTransaction.Remark = stockSelect.ProductName + " Merge into = > " + StockSelect.Product.Name;
                stockTransaction.TransactionType = StockTransactionType.MergeFrom;
                stockTransaction.StockId = StockSelect.Id;
                stockTransaction.StoreId = StockSelect.StoreId;
                stockTransaction.StockStateId = StockSelect.StockStateId;
                stockTransaction.Link = StockSelect.Link;
                StockTransactionService.Submit(stockTransaction);
            }
            #endregion
        }


        /// <summary>
        /// Loads stockSelect's entity as StockMergeFrom and the Id stock as StockMergeInto, then
        /// writes the target before touching the source.
        /// </summary>
        public void UpdateStock()
        {
            var findStockSelect = string.Format("it.Id = {0}", stockSelect.Id);
            StockMergeFrom = StockService.GetCollection(findStockSelect, "Product,Store,StockState,StockTransactions").FirstOrDefault();
            StockMergeInto = StockService.GetItemById(Int32.Parse(Id), "Product,Store,StockState,StockTransactions");
            #region 將原庫存加入合併的庫存
            // Model holds the Id stock's fields as confirmStock copied them, so the target keeps
            // its product, quantity and store and takes the summed unit cost: 12 + 5 = 17.
            StockMergeInto.ProductId = Model.ProductId;
            StockMergeInto.Quantity = Model.Quantity;
            StockMergeInto.UnitCost = StockMergeFrom.UnitCost + Model.UnitCost;
            StockMergeInto.Unit = Model.Unit;
            StockMergeInto.StoreId = Model.StoreId;
            StockService.Submit(StockMergeInto);
            #endregion

            #region 更新來源庫存的狀態
            // The source is zeroed and submitted only when its unit cost is positive; a zero or
            // negative cost leaves it unsubmitted.
            if (StockMergeFrom.UnitCost>0)
            {
                StockMergeInto.UnitCost =StockMergeFrom.UnitCost + StockMergeInto.UnitCost;
                StockMergeFrom.UnitCost = 0;
                StockService.Submit(StockMergeFrom);
            }
            #endregion
        }

        /// <summary>
        /// The base runs first; a null context stops before any lookup.
        /// </summary>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            if (navigationContext == null)
                return;
            // Without a StockId parameter, StockId keeps its prior value (0 at first); a
            // non-numeric value makes Int32.Parse throw.
            if(!string.IsNullOrEmpty(navigationContext.Parameters["StockId"]))
            {
                StockId = Int32.Parse(navigationContext.Parameters["StockId"]);
            }
            var findStock = string.Format("it.Id = {0}", StockId);
            // Takes the last matching row; with no match, stockSelect becomes null and preSave
            // reports that the stock could not be found.
            stockSelect = Stock.GetCollection(findStock, "Product,Store,StockTransactions.Store,Serials").LastOrDefault();
        }
        public int StockId { get; set; }
        /// <summary>
        /// Raises change notification for a property given by name, unlike the expression form used
        /// by the setters.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            this.RaisePropertyChanged(propertyName);
        }
        public bool EnableShow { get; set; }
        private bool showResult;
        /// <summary>
        /// Set true only when confirmStock finds the Id stock; every other path sets it false.
        /// </summary>
        public bool ShowResult
        {
            get { return showResult; }
            set
            {
                showResult = value;
                RaisePropertyChanged(() => ShowResult);
            }
        }


        /// <summary>
        /// Each refusal sets isNew false, shows an error and returns false before anything is
        /// written. The checks run in order: nothing confirmed, no source loaded, and the same
        /// stock on both sides (for example stockSelect.Id 7 with Id "7").
        /// </summary>
        protected override bool preSave(out bool isNew)
        {

            if (string.IsNullOrEmpty(Model.ItemCode))
            {
                isNew = false;
                InteractionService.Error(string.Format("You haven't choose any stock yet. "), string.Format("Merging unavailable"));
                return false;
            }
            else if (stockSelect == null)
            {
                isNew = false;
                InteractionService.Error(string.Format("The stock to merge could not be found."), string.Format("Merging unavailable"));
                return false;
            }
            else if (stockSelect.Id == Convert.ToInt32(Id))
            {
                isNew = false;
                InteractionService.Error(string.Format("Unable merge with same item"), string.Format("Merging unavailable"));
                return false;
            }
            else
            {
                // Transactions are submitted before the stock records, and base.preSave runs only
                // after both, deciding isNew.
                UpdateStockTransaction();
                UpdateStock();
                return base.preSave(out isNew);
            }

        }

        /// <summary>
        /// Returns the model unchanged; the merge itself is written in preSave through the
        /// services.
        /// </summary>
        protected override StockDetailViewItem saving(StockDetailViewItem model)
        {
            return model;
        }
    }
}
