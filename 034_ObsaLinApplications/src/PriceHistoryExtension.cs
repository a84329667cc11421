/*
 * Fills in and checks the unit price of invoice lines, using price-protection records fetched
 * through PriceProtectionItems. Two configuration flags, read once in the constructor, control
 * what it does. AutoPriceProtect copies the newest protected price for the line's product,
 * customer and serials onto the line. CheckPrice compares an entered price with a cost record,
 * then either shows an alert, reverts the price, or asks for an override code.
 * PriceHistoryExtensionVM calls both methods from its line change hooks, reaching this class
 * through its Controller property, and ViewHistoryCommand opens the price history view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Unity;
using Grassland.Applications;
using Microsoft.Practices.Prism;
using System.Windows.Forms;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Grassland.Foundation;
using Grassland.Enterprise.Applications;
using System.Windows;
using Grassland.Infrastructure.Navigation;
using Grassland.Infrastructure;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using ObsaLin.Common;

namespace ObsaLin.Applications
{
    public class PriceHistoryExtension : LineExtension<PriceHistoryExtensionV, PriceHistoryExtensionVM>
    {
        [Dependency]
        public IServiceBase<PriceProtectionItem> PriceProtectionItems { get; set; }

        /// <summary>
        /// Set from Pricing.WarningAgainstStandardCost in the CRM configuration; when false,
        /// CheckPrice does nothing at all.
        /// </summary>
        bool warningAgainstStandardCost;
        /// <summary>
        /// Set from Pricing.AutoPriceProtection; it gates AutoPriceProtect and decides whether
        /// CheckPrice prompts for an override or only raises an alert.
        /// </summary>
        bool enableAutoPriceProtection;
        [Dependency]
        public GrasslandNavigationService NavigationService { get; set; }

        [Dependency]
        public GrasslandInteractionService InteractionService { get; set; }

        [Dependency]
        public IUnityContainer Container { get; set; }

        public void AutoPriceProtect(PriceHistoryExtensionVM ext, Invoice invoiceVM, InvoiceLineVM line)
        {
            if (enableAutoPriceProtection)
            {
                // Lines without a product are left untouched.
                if (line.Model.ProductId != null)
                {
                    UriQuery query = new UriQuery();
                    query.Add("id", line.Model.ProductId.ToString());
                    // customerId is added only when the invoice has a customer; otherwise the
                    // query carries just the product id and any serials.
                    if (invoiceVM.CustomerId != null)
                        query.Add("customerId", invoiceVM.CustomerId.Value.ToString());
                    if (line.Model.Dynamic.ContainsProperty("Serials"))
                    {

                        var serials = line.Model.Dynamic.GetProperty<List<string>>("Serials");
                        // Serials are joined with commas into a single value, so A1 and B2 become
                        // "A1,B2".
                        query.Add("serials", string.Join(",", serials));

                    }

                    var items = PriceProtectionItems.GetCollection(query.ToString());
                    // The price is overwritten only when at least one record comes back and the
                    // invoice Id is 0; in every other case the line keeps its entered value.
                    if (items.Any()&&invoiceVM.Id==0)
                    {
                        // The record with the latest CreatedOn wins, so records of 10 and, created
                        // later, 12 give the line a UnitValue of 12; HasPriceHistory then tells
                        // the view model that a protected price was applied.
                        line.Model.UnitValue = items.OrderByDescending(x => x.CreatedOn).First().UnitValue;
                        ext.HasPriceHistory = true;
                    }
                }
            }
        }

        public void CheckPrice(InvoiceLineVM lineVM)
        {
            if (warningAgainstStandardCost)
            {
                if (lineVM.Model.ProductId != null)
                {
                    UriQuery query = new UriQuery();
                    query.Add("id", lineVM.Model.ProductId.ToString());
                    // The extra cost key, and the absence of customerId, set this query apart from
                    // the one in AutoPriceProtect; the UnitValue of the returned item serves as
                    // the floor.
                    query.Add("cost", "cost");
                    if (lineVM.Model.Dynamic.ContainsProperty("Serials"))
                    {

                        var serials = lineVM.Model.Dynamic.GetProperty<List<string>>("Serials");
                        query.Add("serials", string.Join(",", serials));

                    }

                    var priceHistoryItem = PriceProtectionItems.GetItem(query.ToString());
                    // For example, entering 8 against a floor of 10 enters the warning branch,
                    // while 10 or more does nothing.
                    if (lineVM.Model.UnitValue < priceHistoryItem.UnitValue && lineVM.Model.UnitValue!=null)
                    {

                        if (enableAutoPriceProtection)
                        {
                            // With auto protection on, the user chooses between overriding with an
                            // access code (Yes) and accepting the floor price (No).
                            var userRequest = System.Windows.Forms.MessageBox.Show(lineVM.Model.Item+"'s Price entered is lower than allowed." + Environment.NewLine + "To proceed please enter access code", "Price Warning", MessageBoxButtons.YesNo);
                            if (userRequest == DialogResult.Yes)
                            {
                                UserOverrideW UOforPriceOverride = Container.Resolve<UserOverrideW>();
                                var userClosed = UOforPriceOverride.ShowDialog();
                                // If the override dialog closes without a true result, the price
                                // is reset to the floor and the method stops here; only a true
                                // result keeps the entered price.
                                if (userClosed == null || (userClosed != null && userClosed.Value == false))
                                {
                                    lineVM.Model.UnitValue = priceHistoryItem.UnitValue;
                                    
                                    return;
                                }
                                else
                                {
                                    InteractionService.Info("Unit price adjusted");
                                }
                            }
                            else
                            {
                                // Declining the prompt also resets the line to the floor price.
                                lineVM.Model.UnitValue = priceHistoryItem.UnitValue;
                            }

                        }
                        else
                        {
                            // Without auto protection, the low price stays on the line and the
                            // user only sees an alert.
                            InteractionService.Raise(new Grassland.Infrastructure.Interaction.Alert() { Title = "Price Alert", Content = lineVM.Model.Item + "'s Price entered is lowered than Cost!" });

                        }
                    }
                }
            }

        }
        /// <summary>
        /// Created on the first read of ViewHistoryCommand and reused after that.
        /// </summary>
        DelegateCommand<PriceHistoryExtensionVM> viewHistoryCommand;

        public System.Windows.Input.ICommand ViewHistoryCommand
        {
            get { return this.viewHistoryCommand ?? (this.viewHistoryCommand = new DelegateCommand<PriceHistoryExtensionVM>(viewHistory)); }
        }

        /// <summary>
        /// Does nothing when the line has no product; the customer id is added only if the invoice
        /// has one.
        /// </summary>
        private void viewHistory(PriceHistoryExtensionVM priceHistoryExtensionVM)
        {
            if (priceHistoryExtensionVM.invoiceLineVM.Model.ProductId != null)
            {
                UriQuery query = new UriQuery();
                query.Add("id", priceHistoryExtensionVM.invoiceLineVM.Model.ProductId.ToString());
                if (priceHistoryExtensionVM.invoiceModel.CustomerId != null)
                    query.Add("customerId", priceHistoryExtensionVM.invoiceModel.CustomerId.Value.ToString());
                NavigationService.RequestNavigateAction(typeof(PriceHistoryV), query);
            }
        }

        /// <summary>
        /// Both flags are read once here, so later configuration changes do not reach an instance
        /// that already exists.
        /// </summary>
        public PriceHistoryExtension(IConfigurationManager configurationManager)
        {
            warningAgainstStandardCost = configurationManager.Set<CRMConfiguration>().Get(x => x.Pricing.WarningAgainstStandardCost);
            enableAutoPriceProtection = configurationManager.Set<CRMConfiguration>().Get(x => x.Pricing.AutoPriceProtection);
        }
    }
}
