/*
 * Builds the Settings menu: the constructor chains menu entries, many shown or enabled by
 * configuration flags or security rules, and each entry's click handler asks NavigationService to
 * open a view with an optional UriQuery. Document-template entries all go through TemplateQ, which
 * packs the document name, target type and pane layout into one query for
 * DocumentTemplateSelectorV. The constructor also reads the stored dynamic reports and adds one
 * entry per report. The injected CompanyProfiles service is only read at click time, by
 * ViewProfile.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Grassland.Foundation;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Applications;
using Grassland.Applications;
using Grassland.Enterprise.Common;
using ObsaLin.Common;
using Microsoft.Practices.Prism;
using Grassland.Enterprise.Business;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Navigation;
using GarbeZo.Common;
using Grassland.Declarative;
using Microsoft.Practices.Unity;
using Grassland.MRP.Common;

namespace ObsaLin.Applications
{
    public class SettingsMenuVM : MenuItemVM
    {
        /// <summary>
        /// Unity fills this property after the constructor returns, so the constructor must not
        /// touch it; only ViewProfile, which runs on a click, reads it.
        /// </summary>
        [Dependency]
        public IServiceBase<CompanyProfile> CompanyProfiles
        {
            get;
            set;
        }

        public SettingsMenuVM(IConfigurationManager configurationManager, IGrasslandSecurityGuard secGuard, IServiceBase<BusinessDynamicReport> busnessDynamicReports)
        {
            // This one query object is built once and shared by every click on "New Sales Person",
            // so it must not be changed after construction.
            var newquery = new UriQuery();
            newquery.Add("new", "new");

            // Each SetMenuAction call returns the menu, so entries are appended in the order they
            // appear here. Every flag passed as the trailing argument is evaluated once, when the
            // constructor runs.
            SetMenuAction("Configuration", () =>
            {
                // The view type is looked up by assembly-qualified name when the entry is clicked,
                // so this assembly needs no compile-time reference to it.
                NavigationService.RequestWork(Type.GetType("Grassland.GrasslandConfigurationsV, Grassland"));
            }, true)
            .SetMenuAction("General Settings", () =>
            {
                NavigationService.RequestWork(typeof(GeneralSettingsV));
            }, true)
            .SetMenuAction("Update Profile", this.ViewProfile)

            .SetMenuAction("View Branches", () =>
                {
                    NavigationService.RequestNavigateData(typeof(BranchesV), DisplayMode.Edit);
                }, configurationManager.Set<EnterpriseConfiguration>().Get(x => x.Branch.Enable))

            .SetMenuAction("Templates", null, true, x => x
                .SetChildMenuActionWithName("Sales Order", y =>
                    {
                        TemplateQ(y, typeof(SalesOrder));
                    }, configurationManager.Set<CRMConfiguration>().Get(y => y.SalesOrder.Enable))
                .SetChildMenuActionWithName("Cash Bill", y =>
                {
                    TemplateQ(y, typeof(CashBill));
                }, configurationManager.Set<CRMConfiguration>().Get(y => y.CashBill.Enable))
                .SetChildMenuActionWithName("Invoice", y =>
                {
                    TemplateQ(y, typeof(Invoice));
                })
                .SetChildMenuActionWithName("Delivery Note", y =>
                {
                    TemplateQ(y, typeof(DeliveryNote));
                }, configurationManager.Set<CRMConfiguration>().Get(y => y.Delivering.Enable))
                .SetChildMenuActionWithName("Quotation", y =>
                {
                    TemplateQ(y, typeof(Quotation));
                }, configurationManager.Set<CRMConfiguration>().Get(y => y.Quotation.Enable))
                .SetChildMenuActionWithName("Credit Note", y =>
                {
                    TemplateQ(y, typeof(CreditNote));
                }, configurationManager.Set<CRMConfiguration>().Get(y => y.CreditNote.Enable))
                .SetChildMenuActionWithName("Sales Protection", y =>
                {
                    TemplateQ(y, typeof(CreditNote));
                }, configurationManager.Set<CRMConfiguration>().Get(y => y.CreditNote.EnableNonReturnCreditNote))
                .SetChildMenuActionWithName("Receipt", y =>
                {
                    TemplateQ(y, typeof(Receipt));
                })

                .SetChildMenuActionWithName("Purchase Order", y =>
                {
                    TemplateQ(y, typeof(PurchaseOrder));
                }, configurationManager.Set<ERPConfiguration>().Get(y => y.Purchasing.Enable))
                .SetChildMenuActionWithName("Goods Received Note", y =>
                {
                    TemplateQ(y, typeof(GoodsReceivedNote));
                }, configurationManager.Set<ERPConfiguration>().Get(y => y.GoodsReceiving.Enable))
                .SetChildMenuActionWithName("Stock Transfer", y =>
                {
                    TemplateQ(y, typeof(StockTransfer));
                }, configurationManager.Set<ERPConfiguration>().Get(y => y.StockTransfering.Enable))
                .SetChildMenuActionWithName("Stock Issue", y =>
                {
                    TemplateQ(y, typeof(StockIssue));
                }, configurationManager.Set<ERPConfiguration>().Get(y => y.StockIssuing.Enable))
                .SetChildMenuActionWithName("Stock Receive", y =>
                {
                    TemplateQ(y, typeof(StockReceive));
                }, configurationManager.Set<ERPConfiguration>().Get(y => y.StockReceiving.Enable))
                .SetChildMenuActionWithName("Barcode Label", y =>
                {
                    // No target type is passed, so TemplateQ leaves the "type" key out of the
                    // query.
                    TemplateQ(y);
                })

                .SetChildMenuActionWithName("Bill Of Material", y =>
                {
                    TemplateQ(y, typeof(BillOfMaterial));
                }, configurationManager.Set<MRPConfiguration>().Get(y => y.BillOfMaterial.Enable))
                .SetChildMenuActionWithName("Material Issue Note", y =>
                {
                    TemplateQ(y, typeof(MaterialIssueNote));
                })
                .SetChildMenuActionWithName("Material Return Note", y =>
                {
                    TemplateQ(y, typeof(MaterialReturnNote));
                })
                .SetChildMenuActionWithName("Indirect Material Issue Note", y =>
                {
                    TemplateQ(y, typeof(IndirectMaterialIssueNote));
                })
                .SetChildMenuAction("Email Templates", () =>
                    {
                        NavigationService.RequestNavigateData(typeof(EmailTemplatesV), DisplayMode.View);
                    })
                )
            .SetMenuAction("Sales Persons", null, configurationManager.Set<CRMConfiguration>().Get(y => y.SalesPerson.Enable), x =>
                        x.SetChildMenuAction("View Sales Persons", () =>
                            {
                                NavigationService.RequestNavigateData(typeof(SalesPersonsV), DisplayMode.View);
                            })
                        .SetChildMenuAction("New Sales Person", () =>
                        {
                            NavigationService.RequestNavigateAction(typeof(SalesPersonEditV), newquery);
                        }))
            .SetMenuAction("Other Payment Terms", () =>
                {
                    NavigationService.RequestNavigateData(typeof(PaymentTermsV), DisplayMode.Edit);
                }, true)
            .SetMenuAction("Payment Methods", () =>
                {
                    NavigationService.RequestNavigateData(typeof(PaymentMethodsV), DisplayMode.Edit);
                }, true)
            .SetMenuAction("Multi Currencies", () =>
                {
                    NavigationService.RequestNavigateData(typeof(CurrenciesV), DisplayMode.View);
                }, configurationManager.Set<EnterpriseConfiguration>().Get(x => x.MultipleCurrency.Enable))
            .SetMenuSeparator()
            .SetMenuAction("Import", null, true, x => x
                .SetChildMenuAction("Customer", () =>
                {
                    NavigationService.RequestNavigateAction(typeof(CustomerRecordMergeV));
                }, secGuard.Authorized(RuleSet<CRMAuthorizationRules>.Rule(y => y.Customer.Create)))
                .SetChildMenuAction("Product", () =>
                    {
                        NavigationService.RequestNavigateAction(typeof(ProductRecordMergeV));
                    })
                .SetChildMenuAction("Category", () =>
                {
                    NavigationService.RequestNavigateAction(typeof(ProductCategoryRecordMergeV));
                }, configurationManager.Set<CRMConfiguration>().Get(y => y.ProductCategory.Enable))
                .SetChildMenuAction("Vendor", () =>
                {
                    NavigationService.RequestNavigateAction(Type.GetType("GarbeZo.Applications.VendorRecordMergeV, GarbeZo.Applications"));
                }, configurationManager.Set<ERPConfiguration>().Get(y => y.Purchasing.Enable))
                .SetChildMenuAction("Stock", () =>
                {
                    NavigationService.RequestNavigateAction(typeof(StockRecordMergeV));
                })
                );

            // These two export entries are added only when their flags are true, so either, both
            // or neither may appear, and they come after the Import submenu.
            if (configurationManager.Set<AccountingConfiguration>().Get(x => x.Enable))
            {
                SetMenuAction("Export QIF", () =>
                    {
                        NavigationService.RequestNavigateAction(typeof(TransactionExportV));
                    });
            }

            if (configurationManager.Set<EnterpriseConfiguration>().Get(x => x.TransactionExport.Enable))
            {
                SetMenuAction("Export Transactions", () =>
                    {
                        NavigationService.RequestNavigateAction(typeof(TransactionExportV));
                    });
            }

            SetMenuAction("Customized Reports", () =>
                {
                    NavigationService.RequestList(typeof(BusinessDynamicReportsV), DisplayMode.View);
                })
            .SetMenuSeparator();

        // Every exception while loading reports is caught and dropped, so the menu still builds,
        // just without the per-report entries.
        try
        {
            var reports = busnessDynamicReports.GetCollection();

            foreach (var r in reports)
            {
                // A new query is created on each pass, so each closure keeps its own id. A report
                // with Id 7 opens BusinessDynamicReportV with id=7.
                var query = new UriQuery();
                query.Add("id", r.Id.ToString());

                SetMenuAction(r.Name, () =>
                    {
                        NavigationService.RequestWork(typeof(BusinessDynamicReportV), query);
                    });
            }
        }
        catch { }

        // This is set last, so the whole menu's enabled state depends on the Settings.Configure
        // rule, whatever the per-entry flags were.
        base.Enabled = secGuard.Authorized(RuleSet<EnterpriseAuthorizationRules>.Rule(x => x.Settings.Configure));
        }

        /// <summary>
        /// Opens the company profile editor either on an existing profile or in new mode, depending
        /// on what CompanyProfiles returns at click time.
        /// </summary>
        private void ViewProfile()
        {
            UriQuery query = new UriQuery();

            if (CompanyProfiles.GetCollection().Any())
            {
                // With stored profiles whose Ids come back as 3 then 5, Last() picks 5, so the
                // query becomes id=5. GetCollection is called a second time here rather than
                // reusing the first result.
                int profile = CompanyProfiles.GetCollection().Last().Id;
                query.Add("id", profile.ToString());
            }
            else
            {
                // Used when there are no profiles, so the editor opens to create the first one.
                query.Add("new", "new");
            }

            NavigationService.RequestNavigateAction(typeof(CompanyProfileEditV), query);
        }

        /// <summary>
        /// Builds the query for DocumentTemplateSelectorV. For "Invoice" it gives document=Invoice,
        /// type=the Invoice type's assembly-qualified name, and view=PaneView.MaxUp's ToString.
        /// When targetType is null, the "type" key is left out.
        /// </summary>
        private void TemplateQ(string menu, Type targetType = null)
        {
            UriQuery query = new UriQuery();
            query.Add("document", menu);

            if (targetType != null)
            {
                query.Add("type", targetType.AssemblyQualifiedName);
            }

            query.Add("view", PaneView.MaxUp.ToString());

            NavigationService.RequestNavigateAction(typeof(DocumentTemplateSelectorV), query);
        }

        /// <summary>
        /// Builds a single-key query, bundle=bundle, and opens ExportQIFV with it.
        /// </summary>
        private void ExportQIFBundle()
        {
            UriQuery query = new UriQuery();
            query.Add("bundle", "bundle");           
            NavigationService.RequestNavigateAction(typeof(ExportQIFV), query);
        }

        /// <summary>
        /// Does the same navigation as the "Multi Currencies" entry: CurrenciesV in View mode.
        /// </summary>
        private void ViewCurrencies()
        {
            NavigationService.RequestNavigateData(typeof(CurrenciesV), DisplayMode.View);
        }

        /// <summary>
        /// Does the same navigation as the "Payment Methods" entry: PaymentMethodsV in Edit mode.
        /// </summary>
        private void ViewPaymentMethods()
        {
            NavigationService.RequestNavigateData(typeof(PaymentMethodsV), DisplayMode.Edit);
        }

        /// <summary>
        /// Does the same navigation as the "Other Payment Terms" entry: PaymentTermsV in Edit mode.
        /// </summary>
        private void ViewPaymentTerms()
        {
            NavigationService.RequestNavigateData(typeof(PaymentTermsV), DisplayMode.Edit);
        }

        /// <summary>
        /// Does the same navigation as the "View Branches" entry, with no check of the Branch flag
        /// here.
        /// </summary>
        private void ViewBranches()
        {
            NavigationService.RequestNavigateData(typeof(BranchesV), DisplayMode.Edit);
        }
        private void ViewGeneralSettings()
        {
            NavigationService.RequestWork(typeof(GeneralSettingsV));
        }
        /// <summary>
        /// The type is looked up by name the same way as the "Configuration" entry.
        /// </summary>
        private void ViewConfiguration()
        {
            NavigationService.RequestWork(Type.GetType("Grassland.GrasslandConfigurationsV, Grassland"));
        }

        /// <summary>
        /// Both this and ExportQIF open TransactionExportV with no query.
        /// </summary>
        private void ExportTransaction()
        {
            NavigationService.RequestNavigateAction(typeof(TransactionExportV));
        }

        private void ExportQIF()
        {
            NavigationService.RequestNavigateAction(typeof(TransactionExportV));
        }

        /// <summary>
        /// Does the same as the "Customized Reports" entry, using RequestList rather than
        /// RequestNavigateData.
        /// </summary>
        private void ViewBusinessDynamicReport()
        {
            NavigationService.RequestList(typeof(BusinessDynamicReportsV), DisplayMode.View);
        }
    }
} 
