/*
 * Builds a sales bill from the cart and the entered payments, then settles it through a payment
 * machine resolved by tag. HandlePaymentCommit adds one bill line per cart item, and one receipt
 * plus one summary entry per nonzero payment. HandlePaymentMachines checks the amount the machine
 * already reports. If it is positive, a background task polls the machine until payment is done,
 * keeping Tender updated, and then submits and prints. Otherwise it submits and prints at once.
 * Both paths share Tender, Change, PendingPayment, PaymentDone and cancelToken with the rest of
 * the class.
 */
using AutoMapper;
using ObsaLin.Common;
using Grassland.Declarative;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.ServiceLocation;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using WindowsInput;

namespace ObsaLin.Applications
{
    /// <summary>
    /// 销售页面
    /// </summary>
    public partial class SalesRegisterVM : NotificationObject, INavigationAware, IDisposable
    {
        /// <summary>
        /// Appends to the bill's existing collections rather than replacing them, so calling it
        /// twice on one bill duplicates lines and receipts.
        /// </summary>
        private void HandlePaymentCommit(SalesBill salesBill)
        {
            CartItems.ForEach(x =>
            {
                var item = new SalesBillLine
                {
                    ProductId = x.ProductId,
                    Quantity = (double)x.Quantity,
                    UnitPrice = x.UnitPrice,
                    PriceAdjust = x.PriceAdjust == 0 ? (decimal?)null : x.PriceAdjust,
                    DescriptionExtra = x.ItemExtra,
                    TaxChargeCode = x.TaxChargeCode,
                    SalesPersonId = x.SalesPersonId
                };
                // ContinuousQuantity goes into the dynamic extension only when positive, and the
                // dynamic data is serialized after it is set.
                if (x.ContinuousQuantity > 0)
                {
                    dynamic d = item.Extension;
                    d.ContinuousQuantity = x.ContinuousQuantity;
                    item.Dynamic.Serialize();
                }

                salesBill.SalesBillLines.Add(item);
            });

            this.PaymentAdds.ForEach(x =>
            {
                // Payments of zero are skipped, so a method with no amount leaves no empty
                // receipt.
                if (x.Amount != 0)
                    salesBill.SalesBillReceipts.Add(new RetailReceipt
                    {
                        PaymentMethodId = x.PaymentMethodId,
                        UnitValue = x.Amount,
                        PaymentDetail = x.Reference
                    });
            });

            // Uses the same zero filter as the receipts, so each summary entry matches a receipt.
            this.PaymentAdds.ForEach(x =>
            {
                if (x.Amount != 0)
                    salesBill.Summary.Add(new TaxChargeItem()
                    {
                        Name = x.PaymentMethodName,
                        Total = x.Amount
                    });
            });
        }

        private void HandlePaymentMachines(SalesBill salesBill)
        {
            var paymentMachine = this.vmLocator.Resolve<IPaymentMachine>(this.paymentMachineTag);
            var machinePayment = paymentMachine.TenderAmount();
            // A positive amount means the machine already holds money, so the wait for completion
            // runs off the calling thread.
            if (machinePayment > 0)
            {
                PendingPayment = true;

                // Tender is captured here and read again when the task starts. Each poll sets
                // Tender to that base plus the machine's running amount, e.g. a base of 10 with
                // the machine reporting 5 gives 15.
                var amount = Tender;
                var task = new Task(() =>
                {
                    amount = Tender;
                    paymentMachine.CollectAmount(-Change);
                    var status = paymentMachine.StatusRequest();

                    while (status != PaymentMachineStatus.PaymentDone)
                    {
                        // Cancellation throws OperationCanceledException, which the continuation
                        // treats as a quiet abort.
                        cancelToken.ThrowIfCancellationRequested();
                        // An Error status faults the task, and the continuation cancels the
                        // machine.
                        if (status == PaymentMachineStatus.Error)
                            throw new ApplicationException("Machine Error");

                        Thread.Sleep(500);
                        status = paymentMachine.StatusRequest();
                        Tender = amount + paymentMachine.TenderAmount();
                    }
                });

                task.ContinueWith(y =>
                {
                    // On any fault the machine is cancelled and both flags are cleared.
                    // Cancellation, seen as the inner exception of the AggregateException, ends
                    // quietly, while other faults are rethrown.
                    if (y.Exception != null)
                    {
                        paymentMachine.Cancel();
                        PendingPayment = false;
                        PaymentDone = false;
                        if (y.Exception != null
                        && y.Exception.InnerException is OperationCanceledException)
                        {
                            return;
                        }

                        throw y.Exception;
                    }

                    PendingPayment = false;
                    PaymentDone = true;

                    var tenderAmount = paymentMachine.TenderAmount();
                    Tender = amount + tenderAmount;
                    // The cart is copied before submitPayment runs, and the slip is printed from
                    // this copy rather than from the live CartItems.
                    List<CartListItem> cartItemsSnapshot = CartItems.ToList();
                    var bill = submitPayment();
                    if (bill != null)
                    {
                        // Printing happens only when POS devices are enabled in the retail
                        // configuration.
                        if (ConfigurationManager.Set<CRMConfiguration>().Get<bool>(x => x.Retail.EnablePOSDevices))
                        {
                            ReceiptTextPrinter.Print(bill, true, null, null);
                            printSlip(cartItemsSnapshot, bill.Document.DocumentId);
                        }
                    }
                    Machine.SmartMov.clearKeys();
                });

                // The task is created unstarted so that the continuation is attached before it
                // runs.
                task.Start();
            }
            else
            {
                var tenderAmount = paymentMachine.TenderAmount();
                // In this branch submission happens synchronously, and keys are cleared before
                // printing rather than after.
                var bill = submitPayment();
                Machine.SmartMov.clearKeys();
                if (bill != null)
                {
                    if (ConfigurationManager.Set<CRMConfiguration>().Get<bool>(x => x.Retail.EnablePOSDevices))
                    {
                        ReceiptTextPrinter.Print(bill);
                        printSlip(CartItems, bill.Document.DocumentId);
                    }
                }
            }
        }
    }
}
