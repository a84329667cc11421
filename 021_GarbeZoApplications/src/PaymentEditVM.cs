/*
 * Edit view model for a Payment that is always tied to one purchase order. When a new model is
 * created with a purchaseorderid query value, modelCreated loads that order. It resolves any
 * foreign currency, gets the balance from GrasslandCurrencyProcessor, prefills Amount with that
 * balance and copies the vendor fields. Amount drives ClosePurchaseOrder. On save, preSave appends
 * one PaymentLine built from these fields, and saving then closes the order if the flag is set.
 * validate blocks saving until both an order and a payment method are present.
 */
using System.Collections.Generic;
using Grassland.Declarative;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Grassland.Applications;
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Microsoft.Practices.Prism;
using Grassland.Enterprise.Common;
using Grassland.Foundation;

namespace GarbeZo.Applications
{
    [QuickPropertyChanged]
    public class PaymentEditVM : GrasslandEditVM<Payment>
    {
        private string _PurchaseOrder; 
        /// <summary>
        /// Balance and Total hold text already formatted as currency for display; the numeric
        /// balance lives in BalanceAmount.
        /// </summary>
        private string _Balance; 
        private string _Total;
        private decimal _Amount;
        private bool _ClosePurchaseOrder;
        private CurrencyProcessResult _CurrencyInformation;

        public override void OnNavigatedTo(Microsoft.Practices.Prism.Regions.NavigationContext navigationContext)
        {
 	        base.OnNavigatedTo(navigationContext);
        }

        [RaiseChanged]
        public string PurchaseOrder
        {
            get { return _PurchaseOrder; }
            set { _PurchaseOrder = value; }
        }

        /// <summary>
        /// Stays 0 when no order was loaded, and validate treats 0 as invalid.
        /// </summary>
        public int PurchaseOrderId
        {
            get;
            set;
        }
       

        [RaiseChanged]
        public string Balance
        {
            get { return _Balance; }
            set { _Balance = value; }
        }      
        
        [RaiseChanged]
        public string Total
        {
            get { return _Total; }
            set { _Total = value; }
        }

        /// <summary>
        /// Holds the balance in the order's own currency: foreign when the order has a foreign
        /// currency, otherwise local.
        /// </summary>
        public decimal BalanceAmount
        {
            get;
            set;
        }

        [UIHint("StringFormat", null, "Format", "F2")]
        public decimal Amount
        {
            get
            {
                return _Amount;
            }
            set
            {
                _Amount = value;
                // Uses exact equality, so the order is flagged for closing only on full payment;
                // with a balance of 250.00, an amount of 250.00 gives true and 100.00 gives false.
                // BalanceAmount must already be set when Amount is assigned.
                ClosePurchaseOrder = _Amount == BalanceAmount;
                RaisePropertyChanged(() => Amount);
            }
        }

        [RaiseChanged]
        public bool ClosePurchaseOrder
        {
            get { return _ClosePurchaseOrder; }
            set { _ClosePurchaseOrder = value; }
        }

        /// <summary>
        /// Stays null when the order's ForeignCurrencyId is 0, and is then passed to the currency
        /// processor as null.
        /// </summary>
        public Currency currencyUsed
        {
            get;
            set;
        }

        [RaiseChanged]
        public CurrencyProcessResult CurrencyInformation
        {
            get { return _CurrencyInformation; }
            set { _CurrencyInformation = value; }
        }

        [Dependency]
        public global::Grassland.Foundation.IServiceBase<global::Grassland.Enterprise.Domain.PurchaseOrder> PurchaseOrders { get; set; }

        [Dependency]
        public global::Grassland.Foundation.IServiceBase<global::Grassland.Enterprise.Domain.Currency> Currencies { get; set; }

        protected override void modelCreated(UriQuery query)
        {
            // Without a purchaseorderid value nothing is prefilled, so PurchaseOrderId remains 0
            // and validation fails.
            if (query["purchaseorderid"] != null)
            {
                var order = PurchaseOrders.GetItem(query["purchaseorderid"].ToString(), "PaymentLines.Payment");
                if (order != null)
                {
                    PurchaseOrderId = order.Id;
                    PurchaseOrder = order.DocumentId;
                    // A nonzero ForeignCurrencyId marks the order as foreign-currency.
                    if (order.Currency.ForeignCurrencyId != 0)
                    {
                        currencyUsed = Currencies.GetItemById(order.Currency.ForeignCurrencyId);
                    }
                    var currencyProcessor = new GrasslandCurrencyProcessor();
                    var result = currencyProcessor.RetrieveBalance(order, currencyUsed);
                    // A null balance from the processor becomes 0 through GetValueOrDefault.
                    if (order.Currency.ForeignCurrencyId != 0)
                    {
                        // The result's ForeignCurrencyFormat is the format provider, so the symbol
                        // matches the foreign currency.
                        Balance = result.ForeignBalance.GetValueOrDefault().ToString("c", result.ForeignCurrencyFormat);
                        BalanceAmount = result.ForeignBalance.GetValueOrDefault();
                        // Assigned after BalanceAmount, so ClosePurchaseOrder starts out true.
                        Amount = BalanceAmount;
                        Total = order.Currency.ForeignTotal.ToString("c", result.ForeignCurrencyFormat);
                    }
                    else
                    {
                        Balance = result.LocalBalance.GetValueOrDefault().ToString("c");
                        BalanceAmount = result.LocalBalance.GetValueOrDefault();
                        Amount = BalanceAmount;
                        Total = order.Currency.Total.ToString("c");
                    }
                    // The Rate setter later recomputes this value with the same inputs.
                    CurrencyInformation = currencyProcessor.ProcessCurrency(Amount, Model.Currency, currencyUsed);
                    Model.VendorId = order.VendorId;
                    Model.VendorName = order.VendorName;
                    Model.VendorContact = order.VendorContact;
                    Model.VendorFax = order.VendorFax;
                    Model.VendorEmail = order.VendorEmail;
                }
            }
        }

        /// <summary>
        /// Lets callers raise a change notification by property name.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyChanged)
        {
            RaisePropertyChanged(propertyChanged);
        }

        protected override bool preSave(out bool isNew)
        {
            // The line carries the order id, the document id in its description, the entered
            // Amount as PaymentValue and the balance at load time.
            Model.PaymentLines.Add(new PaymentLine()
            {
                PurchaseOrderId = PurchaseOrderId,
                No = 1,
                Order = 1,                
                Description = "Payment for " + PurchaseOrder,
                PaymentValue = Amount,
                Balance = BalanceAmount
            });
            return base.preSave(out isNew);
        }

        protected override Payment saving(Payment model)
        {
            // The base save runs first; the order is closed only after that call returns.
            var payment = base.saving(model);
            if (ClosePurchaseOrder)
            {
                // Reloads the order by id instead of reusing the one from modelCreated, then
                // submits it with Closed status.
                var order = PurchaseOrders.GetItemById(PurchaseOrderId);
                order.Status = PurchaseOrderStatus.Closed;
                PurchaseOrders.Submit(order);
            }
            return payment;
        }


        protected override bool validate()
        {
            // Both checks return false before base validation runs.
            if (PurchaseOrderId == 0)
            {
                return false;
            }
            if (!Model.PaymentMethodId.HasValue)
            {
                return false;
            }
            return base.validate();
        }

        public decimal Rate
        {
            get
            {
                // Returns 0 when the order has no foreign currency.
                if (currencyUsed != null)
                {
                    return currencyUsed.Rate;
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                // Writes the rate to the foreign currency when there is one and always to the
                // payment's currency, then recomputes CurrencyInformation from the current Amount.
                if (currencyUsed != null)
                {
                    currencyUsed.Rate = value;
                }
                Model.Currency.Rate = value;
                var currencyProcessor = new GrasslandCurrencyProcessor();
                CurrencyInformation = currencyProcessor.ProcessCurrency(Amount, Model.Currency, currencyUsed);
                RaisePropertyChanged(() => Rate);
            }
        }
    }
}
