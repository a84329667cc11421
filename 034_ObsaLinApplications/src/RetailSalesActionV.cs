/*
 * Supplies the Retail ribbon actions for a selected sales bill: Void and Print. The view model
 * checks once, at construction, whether the user may void retail sales, and canVoid combines that
 * answer with the bill's current status. Void saves through the base class's SaveOperation and
 * publishes a sales-bill refresh on success. Print reloads the bill with its lines before
 * printing.
 */
using Grassland.Declarative;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Grassland.Infrastructure;
using Grassland.Applications;
using Grassland.Enterprise.Domain;
using ObsaLin.Common;

namespace ObsaLin.Applications
{
    [RibbonContextual("Retail", "CornflowerBlue")]
    public class RetailSalesActionV : ActionV
    {
        public RetailSalesActionV()
            : base()
        {
        }
    }

    [AutoCommands]
    public class RetailSalesActionVM : ActionVM<SalesBill>
    {
        public RetailSalesActionVM(Grassland.Foundation.IGrasslandSecurityGuard secGuard)
        {
            // Authorization is read only here, so a later change in the user's rights does not
            // reach this instance.
            EnableVoidRetail = secGuard.Authorized(Grassland.Foundation.RuleSet<Common.CRMAuthorizationRules>.Rule(x => x.Retail.VoidRetail));
        }

        [Dependency]
        public ReceiptTextPrinter ReceiptTextPrinter { get; set; }

        [Dependency]
        public Grassland.Foundation.IConfigurationManager ConfigurationManager { get; set; }

        public bool EnableVoidRetail { get; set; }

        [AutoCommand]
        [GrasslandActionTab("Void", Color="#ea5238", Icon = "Times", GroupName = "Operation")]
        private void Void()
        {
            // The status is set before saving. If SaveOperation fails, the model stays Void
            // in memory and no refresh is published.
            this.Model.Status = SalesBillStatus.Void;

            if (this.SaveOperation())
            {
                // The refresh event carries null, so listeners receive no specific bill.
                this.EventService.GetEvent<Grassland.Infrastructure.Event.RefreshEvent<SalesBill>>().Publish(null);
            }
        }

        /// <summary>
        /// Returns false when voiding is not authorized or the bill is already Void, so a bill
        /// cannot be voided twice.
        /// </summary>
        private bool canVoid()
        {
            if (!this.EnableVoidRetail)
            {
                return false;
            }

            return this.Model.Status != SalesBillStatus.Void;
        }

        [AutoCommand]
        [GrasslandActionTab("Print", Color = "DarkGray", Icon = "Print", GroupName = "View")]
        private void Print()
        {
            // The bill is fetched again by Id with SalesBillLines included, because the receipt
            // needs its lines. It is printed only when POS devices are enabled in configuration.
            SalesBill newModel = this.Service.GetItem(this.Model.Id.ToString(), new string[] { "SalesBillLines" });

            if (ConfigurationManager.Set<CRMConfiguration>().Get(x => x.Retail.EnablePOSDevices))
            {
                this.ReceiptTextPrinter.Print(newModel);
            }
        }
    }
}
