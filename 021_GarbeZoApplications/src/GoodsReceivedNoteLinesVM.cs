/*
 * Holds the lines of one goods received note as GoodsReceivedNoteLineVM wrappers and opens serial
 * entry for a chosen line. Assigning Model rebuilds the whole wrapper collection, then uses the
 * injected Products service to mark lines whose product is serial tracked and refresh their serial
 * state, so Products must be injected before Model is set. The constructor reads three settings
 * from configuration, and EnterSerialCommand hands a line to the injected SerialEnterVM.
 */
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Applications;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.ViewModel;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.Practices.Unity;
using Grassland.Declarative;
using System.Windows.Input;
using GarbeZo.Common;
using Grassland.Dynamics.Controls;
using GarbeZo.Applications;

namespace GarbeZo.Applications
{
    public class GoodsReceivedNoteLinesVM : NotificationObject
    {

        private ObservableCollection<GoodsReceivedNoteLineVM> goodsReceivedNoteLines;
        public ObservableCollection<GoodsReceivedNoteLineVM> GoodsReceivedNoteLines
        {
            get { return goodsReceivedNoteLines; }
            set
            {
                goodsReceivedNoteLines = value;
                this.RaisePropertyChanged(() => GoodsReceivedNoteLines);
            }
        }
        private GoodsReceivedNote model;

        public GoodsReceivedNote Model
        {
            get { return model; }
            set
            {
                model = value;
                // Wrappers are sorted by each line's Order rather than kept in the note's
                // collection order, and assigning through the property raises the
                // GoodsReceivedNoteLines change.
                GoodsReceivedNoteLines = new ObservableCollection<GoodsReceivedNoteLineVM>(
                     model.GoodsReceivedNoteLines
                     .Select(x => { return new GoodsReceivedNoteLineVM(x); })
                     .OrderBy(x => x.Model.Order));
                // Lines without a product id, or whose product lacks the SerialTracking flag, keep
                // SerialTracking false and are not refreshed here, so their SerialEntered stays
                // false until their Quantity changes.
                GoodsReceivedNoteLines.Where(x => x.Model.ProductId.HasValue)
                    .ToList()
                    .ForEach(x =>
                    {
                        var product = Products.GetItemById(x.Model.ProductId.Value);
                        if (product.Type.HasFlag(ProductType.SerialTracking))
                        {
                            x.SerialTracking = true;
                            x.RefreshSerialRequirement();
                        }
                    });
                // Raised last, so listeners reacting to Model already see the rebuilt lines.
                this.RaisePropertyChanged(() => Model);
            }
        }
        private string balanceQuantityValueFormat;

        public string BalanceQuantityValueFormat
        {
            get { return balanceQuantityValueFormat; }
        }

        [Dependency]
        public IServiceBase<Product> Products { get;set;}
        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        public bool SerialInDescription { get; set; }
        public bool QualityControlNumber { get; set; }

        public GoodsReceivedNoteLinesVM(IConfigurationManager configurationManager)
        {
            // Settings are read once here, so later configuration changes are not seen by this
            // instance.
            this.SerialInDescription = configurationManager.Set<EnterpriseConfiguration>().Get<bool>(x => x.Product.RecordSerialInDescription);
            this.balanceQuantityValueFormat = configurationManager.Set<ERPConfiguration>().Get<string>(x => x.GoodsReceiving.BalanceQuantityValueFormat);
            this.QualityControlNumber = configurationManager.Set<ERPConfiguration>().Get<bool>(x => x.GoodsReceiving.EnableQualityControlNumber);
        }

        [Dependency]
        public SerialEnterVM SerialEnter { get; set; }

        private DelegateCommand<GoodsReceivedNoteLineVM> enterSerialCommand;

        public ICommand EnterSerialCommand
        {
            // The command is created on first access, and the same instance is returned
            // afterwards.
            get { return enterSerialCommand ?? (enterSerialCommand = new DelegateCommand<GoodsReceivedNoteLineVM>(enterSerial)); }
        }

        private void enterSerial(GoodsReceivedNoteLineVM item)
        {
            // Does nothing when no SerialEnterVM was injected; otherwise ShowSerialEnter is set
            // before the line is passed to SetModel.
            if (SerialEnter != null)
            {
                SerialEnter.ShowSerialEnter = true;
                SerialEnter.SetModel(item);
            }
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            RaisePropertyChanged(propertyName);
        }
    }
}
