/*
 * Menu model for the settings section: the constructor fills Items with a tree of entries, each
 * keyed by its first argument, and MenuNavigate turns a key into a plain, data or action
 * navigation, building UriQuery parameters for action targets. CompanyProfiles comes from Unity
 * property injection and is read only by the profile entry, so the container must build this
 * object before that entry is used. The template entries share one target view and differ only in
 * the document value of their query.
 */
using System.Collections.Generic;
using System.Linq;
using Grassland.Foundation;
using Grassland.Enterprise.Domain;
using Microsoft.Practices.Unity;
using Grassland.Applications;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Navigation;

namespace ObsaLin.Applications
{
    public class SettingsBarVM : MenuItemVM
    {
        /// <summary>
        /// Unity sets this after construction because of [Dependency]; an instance created with new
        /// leaves it null, and ViewProfile would then throw.
        /// </summary>
        [Dependency]public IServiceBase<CompanyProfile> CompanyProfiles { get; set; }

        public SettingsBarVM()
        {
            // The Templates entry has an empty key and exists to group its child entries; if that
            // key ever reaches MenuNavigate, no case matches and nothing happens.
            Items = new List<StandardMenu> {
                new StandardMenu("GeneralSettings", "General Settings") { },
                new StandardMenu("ViewProfile", "Update Profile") { },
                new StandardMenu("", "Templates") { ChildMenus = new List<StandardMenu> {                     
                    new StandardMenu("InvoiceTemplate", "Invoice Template"),
                    new StandardMenu("QuotationTemplate", "Quotation Template"),
                    new StandardMenu("CreditNoteTemplate", "Credit Note Template"),
                    new StandardMenu("ReceiptTemplate", "Receipt Template"),
                    new StandardMenu("EmailTemplates", "Email Templates"),
                } },                
                new StandardMenu("PaymentTerms", "Other Payment Terms"),
                new StandardMenu("PaymentMethods", "Payment Methods"),
                new StandardMenu("MultiCurrencies", "Multi Currencies"),
            };
        }

        protected override void MenuNavigate(string menu)
        {
            // This default "new" query is used only by NewSettings and by ViewProfile when no profile
            // exists; every other branch replaces it or ignores it.
            var queries = new UriQuery() { { "new", "new" } }; // Add new parameter just for action navigation

            // There is no default branch, so a key without a case leaves navigation untouched.
            switch (menu)
            {
                // Edits the last company profile in the collection, or opens create mode when no
                // profile exists. CompanyProfiles must already be injected.
                case "ViewProfile":
                    // LastOrDefault takes the last profile in the collection's order: with
                    // profiles of Id 3 then 7 the query becomes id=7, and with no profiles queries
                    // keeps new=new so the editor opens in create mode.
                    var lastProfile = CompanyProfiles.GetCollection().LastOrDefault();
                    if (lastProfile != null)
                        queries = new UriQuery() { { "id", lastProfile.Id.ToString() } };
                    NavigationService.RequestNavigateAction(typeof(CompanyProfileEditV), queries);
                    break;

                case "InvoiceTemplate":
                    // The document value tells the selector which template kind to show, and view
                    // carries the ToString text of PaneView.MaxDown.
                    queries = new UriQuery() { { "document", "Invoice" }, { "view", PaneView.MaxDown.ToString() } };
                    NavigationService.RequestNavigateAction(typeof(DocumentTemplateSelectorV), queries);
                    break;
                case "QuotationTemplate":
                    queries = new UriQuery() { { "document", "Quotation" }, { "view", PaneView.MaxDown.ToString() } };
                    NavigationService.RequestNavigateAction(typeof(DocumentTemplateSelectorV), queries);
                    break;
                case "CreditNoteTemplate":
                    queries = new UriQuery() { { "document", "CreditNote" }, { "view", PaneView.MaxDown.ToString() } };
                    NavigationService.RequestNavigateAction(typeof(DocumentTemplateSelectorV), queries);
                    break;
                case "ReceiptTemplate":
                    queries = new UriQuery() { { "document", "Receipt" }, { "view", PaneView.MaxDown.ToString() } };
                    NavigationService.RequestNavigateAction(typeof(DocumentTemplateSelectorV), queries);
                    break;
                case "DeliveryNoteTemplate":
                    queries = new UriQuery() { { "document", "DeliveryNote" }, { "view", PaneView.MaxDown.ToString() } };
                    NavigationService.RequestNavigateAction(typeof(DocumentTemplateSelectorV), queries);
                    break;
                case "NewSettings":
                    NavigationService.RequestNavigateAction(typeof(CompanyProfileEditV), queries);
                    break;
                case "EmailTemplates":
                    // Data navigations pass no query, so these list views open without parameters.
                    NavigationService.RequestNavigateData(typeof(EmailTemplatesV));
                    break;
                case "PaymentTerms":
                    NavigationService.RequestNavigateData(typeof(PaymentTermsV));
                    break;
                case "ImportCustomerData":
                    NavigationService.RequestNavigateAction(typeof(CustomerDataImportV));
                    break;
                case "PaymentMethods":
                    NavigationService.RequestNavigateData(typeof(PaymentMethodsV));
                    break;
                case "GeneralSettings":
                    // Unlike the other entries, GeneralSettings uses plain RequestNavigate,
                    // neither the data nor the action variant.
                    NavigationService.RequestNavigate(typeof(GeneralSettingsV));
                    break;
                case "MultiCurrencies":
                    NavigationService.RequestNavigateData(typeof(CurrenciesV));
                    break;
            }
        }
    }
}
