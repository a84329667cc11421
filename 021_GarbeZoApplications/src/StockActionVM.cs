/*
 * Action panel for one Stock record, loaded with its Product and Serials. Permissions are read
 * once in the constructor. Each canX method checks its flag, and the serial and unpack guards also
 * check the product's type or base product. The Show properties read configuration on every
 * access. Actions either navigate with a UriQuery naming the stock or serial, or, for unpack,
 * submit a process and close the contextual menu.
 */
using Grassland.Applications;
using Grassland.Declarative;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using GarbeZo.Common;
using Grassland.Foundation;
using Grassland.Infrastructure.Navigation;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using System;
using System.Linq;
using System.Windows;

namespace GarbeZo.Applications
{
    [AutoCommands]
    public class StockActionVM : ActionVM<Stock>
    {
        public StockActionVM(IConfigurationManager configurationManager, IGrasslandSecurityGuard secGuard)
        {
            // Product and Serials are the related data that the guards, OnNavigatedTo and the
            // serial actions read.
            includes = new[] { "Product", "Serials" };
            // These flags are evaluated only at construction, so permission changes take effect
            // only on a new instance; the three adjust flags share the Stock.Update rule.
            EnableAdjust = secGuard.Authorized(RuleSet<ERPAuthorizationRules>.Rule(x => x.Stock.Update));
            EnableAdjustSerial = secGuard.Authorized(RuleSet<ERPAuthorizationRules>.Rule(x => x.Stock.Update));
            EnableAdjustSecondarySerial = secGuard.Authorized(RuleSet<ERPAuthorizationRules>.Rule(x => x.Stock.Update));
            EnableUnpack = secGuard.Authorized(RuleSet<ERPAuthorizationRules>.Rule(x => x.Stock.Process.Unpack));
            EnableChangeStatus = secGuard.Authorized(RuleSet<ERPAuthorizationRules>.Rule(x => x.Stock.Process.ChangeStatus));
        }
        [Dependency]
        public IServiceBase<ProductProcessDTO> ProductProcessDTOs { get; set; }
        [Dependency]
        public IUnityContainer Container { get; set; }
        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }
        public bool EnableAdjust { get; set; } 
        public bool EnableAdjustSerial { get; set; }
        public bool EnableAdjustSecondarySerial { get; set; }
        public bool EnableUnpack { get; set; }
        public bool EnableChangeStatus { get; set; }
        public override string ItemIdentifier(Stock item)
        {
            return item.Id.ToString();
        }
        /// <summary>
        /// For Id 42 this gives "Stock 42"; Model must already be set.
        /// </summary>
        public override string Name => "Stock " + Model.Id.ToString();
        [AutoCommand]
        [GrasslandActionTab("Adjust", GroupName = "Operation", Icon = "Pencil", Color = "#fa981c")]
        private void Adjust()
        {
            UriQuery query;
            query = new UriQuery();
            query.Add("id", Model.Id.ToString());
            NavigationService.RequestNavigateAction(typeof(StockAdjustmentEditV), query);
        }
        public bool canAdjust()
        {
            return EnableAdjust;
        }
        [AutoCommand]
        [GrasslandActionTab("adjustSerial", GroupName = "Operation", Icon = "Pencil", Color = "#fa981c")]
        private void adjustSerial()
        {
            UriQuery query;
            query = new UriQuery();
            // With serials present, only the first one's id is sent, so a stock with three serials
            // opens the first. Otherwise the view gets new=new and the stockId so it can create
            // one.
            if (Model.Serials != null && Model.Serials.Any())
            {
                query.Add("id", Model.Serials.First().Id.ToString());
            }
            else
            {
                query.Add("new", "new");
                query.Add("stockId", Model.Id.ToString());
            }
            NavigationService.RequestNavigateAction(typeof(StockSerialAdjustmentV), query);
        }
        bool canAdjustSerial()
        {
            if (!EnableAdjustSerial)
                return false;
            // HasFlag is true whenever the SerialTracking bit is set, even alongside other type
            // bits; Model.Product must be loaded here.
            return Model.Product.Type.HasFlag(ProductType.SerialTracking);
        }
        /// <summary>
        /// The value is read from configuration at each access, and nothing raises a change when
        /// the setting changes.
        /// </summary>
        public bool ShowAdjustSerial => ConfigurationManager.Set<EnterpriseConfiguration>().Get<bool>(x => x.Product.SerialTracking);
        [AutoCommand]
        [GrasslandActionTab("adjustSecondarySerial", GroupName = "Operation", Icon = "Pencil", Color = "#fa981c")]
        private void adjustSecondarySerial()
        {
            UriQuery query;
            query = new UriQuery();
            // Serials are chosen the same way as in adjustSerial, but the request goes to the
            // secondary-serial view.
            if (Model.Serials != null && Model.Serials.Any())
            {
                query.Add("id", Model.Serials.First().Id.ToString());
            }
            else
            {
                query.Add("new", "new");
                query.Add("stockId", Model.Id.ToString());
            }
            NavigationService.RequestNavigateAction(typeof(StockSecondarySerialAdjustmentV), query);
        }
        bool canAdjustSecondarySerial()
        {
            if (!EnableAdjustSecondarySerial)
                return false;
            return Model.Product.Type.HasFlag(ProductType.SerialTracking);
        }
        public bool ShowAdjustSecondarySerial => ConfigurationManager.Set<ERPConfiguration>().Get<bool>(x => x.Stock.EnableSecondarySerial);
        [AutoCommand]
        [GrasslandActionTab("unpack", GroupName = "Operation", Icon = "Cube", Color = "Brown")]
        private void unpack()
        {
            ProductProcessDTOs.Submit(new ProductProcessDTO()
            {
                Type = ProductProcessType.Unpack,
                Stock = Model,
                DocLink = null
            });
            // These lines run only after Submit returns; if Submit throws, no success message
            // appears and the menu stays open.
            InteractionService.Success("Stock has been unpacked.");
            NavigationService.RemoveContextualMenu(typeof(StockActionV));
        }
        public bool ShowUnpack => ConfigurationManager.Set<ERPConfiguration>().Get<bool>(x => x.Inventory.EnableBaseProduct);
        bool canUnpack()
        {
            if (!EnableUnpack)
                return false;
            // Unlike the serial checks, this guards against a missing model or product and then
            // reports false.
            if(Model!=null && Model.Product!=null)
            {
                return Model.Product.BaseProductId != null;
            }
            return false;
        }
        [AutoCommand]
        [GrasslandActionTab("Merging", GroupName = "Operation", Icon = "StarHalfFull", Color = "SteelBlue")]
        void Merging()
        {
            UriQuery query;
            query = new UriQuery();
            // Each call requests a new merge work item seeded with this stock's id under the key
            // StockId.
            query.Add("new", "new");
            query.Add("StockId", Model.Id.ToString());
            NavigationService.RequestWork(typeof(StockMergingWorkV), query);
        }
        public override void OnNavigatedTo(Microsoft.Practices.Prism.Regions.NavigationContext navigationContext)
        {
            // The base call runs first so Model is in place. The two flags repeat the product
            // tests of canAdjustSerial and canUnpack without the permission checks, and they need
            // Model.Product loaded.
            base.OnNavigatedTo(navigationContext);
            if (navigationContext != null && Model != null)
            {
                SerialTracking = Model.Product.Type.HasFlag(ProductType.SerialTracking);
                Unpack = Model.Product.BaseProductId != null;
            }
        }
        [RaiseChanged]
        public bool SerialTracking { get; set; }
        [RaiseChanged]
        public bool Unpack { get; set; }
        /// <summary>
        /// Lets callers raise a change notification by passing the property name as a string.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            RaisePropertyChanged(propertyName);
        }
        [AutoCommand]
        [GrasslandActionTab("ChangeStatus", GroupName = "Operation", Icon = "Flag", Color = "LimeGreen")]
        void ChangeStatus()
        {
            UriQuery query;
            query = new UriQuery();
            // The assembly-qualified type name and the id together identify the record for the
            // status change view.
            query.Add("type", Model.GetType().AssemblyQualifiedName);
            query.Add("id", Model.Id.ToString());
            NavigationService.RequestNavigateAction(typeof(DocumentStatusChangeV), query);
        }
        bool canChangeStatus()
        {
            return EnableChangeStatus;
        }
        public bool ShowChangeStatus => ConfigurationManager.Set<ERPConfiguration>().Get<bool>(x => x.Stock.EnableChangeStatus); 
    }
}
