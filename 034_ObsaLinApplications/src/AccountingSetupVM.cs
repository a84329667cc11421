/*
 * Builds the list of ledger accounts that each kind of transaction posts to, and lets the user
 * edit the tax-charge accounts before saving everything to AccountingConfiguration. Default
 * entries come from two builders. One is gated by CRM and ERP feature flags and by the stored
 * payment methods; the other holds the two fixed tax tiers. On navigation, LoadExistingSettings
 * merges the saved list with these defaults and splits it into AccountNames and
 * TaxChargeAccountNames. If nothing is saved, the lazy getters build the defaults on first read.
 * Accept joins the two lists, saves them and closes the view; Reject only closes it.
 */
using ObsaLin.Common;
using GarbeZo.Common;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Navigation;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace ObsaLin.Applications
{
    public class AccountingSetupVM : NotificationObject, INavigationAware
    {
        /// <summary>
        /// Unity sets these properties after construction, so the loaders that read configuration
        /// and payment methods can only run once injection is done, not in a constructor.
        /// </summary>
        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }
        [Dependency]
        public GrasslandNavigationService NavigationService { get; set; }

        [Dependency]
        public IServiceBase<PaymentMethod> PaymentMethods { get; set; }

        /// <summary>
        /// Stays null until the first read or until LoadExistingSettings assigns the merged list.
        /// </summary>
        private List<AccountName> accountNames;
        public List<AccountName> AccountNames
        {
            get
            {
                // Setting the property to null makes the next read rebuild the defaults from the
                // current configuration.
                return accountNames ?? (accountNames = loadAccountNames());
            }
            set
            {
                accountNames = value;
            }
        }

        /// <summary>
        /// Held as an ObservableCollection so that rows added or removed by AddTaxChargeCommand and
        /// RemoveTaxChargeCommand appear in the bound view.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<AccountName> taxChargeAccountNames;

        public System.Collections.ObjectModel.ObservableCollection<AccountName> TaxChargeAccountNames
        {
            get
            {
                return taxChargeAccountNames ??
                        (taxChargeAccountNames = new System.Collections.ObjectModel.ObservableCollection<AccountName>(loadTaxChangeAccountNames()));
            }
            set
            {
                taxChargeAccountNames = value;
            }
        }

        /// <summary>
        /// Invoice and Receipt pairs are always added; every other pair depends on a feature flag
        /// read at call time. For example, with only Retail enabled and two payment methods, the
        /// list holds 2 Invoice, 2 Retail, 2 Receipt and 2 PaymentMethod entries, 8 in all.
        /// </summary>
        private List<AccountName> loadAccountNames()
        {
            var accounts = new List<AccountName>
            {
                new AccountName
                {
                    Type = AccountItemType.Invoice,
                    Entry = DebitCredit.Debit,
                    Name = "Assets:Accounts Receivable"
                },
                new AccountName
                {
                    Type = AccountItemType.Invoice,
                    Entry = DebitCredit.Credit,
                    Name = "Sales and CoGS:Sales"
                }
            };

            // Flags are read again on every call, so a list already built does not follow later
            // configuration changes until it is rebuilt.
            if (ConfigurationManager.Set<CRMConfiguration>().Get<bool>(x => x.Retail.Enable))
            {
                accounts.Add(new AccountName
                {
                    Type = AccountItemType.Retail,
                    Entry = DebitCredit.Debit,
                    Name = "Assets:Cash"
                });
                accounts.Add(new AccountName
                {
                    Type = AccountItemType.Retail,
                    Entry = DebitCredit.Credit,
                    Name = "Sales and CoGS:Sales"
                });
            }

            if (ConfigurationManager.Set<CRMConfiguration>().Get<bool>(x => x.CashBill.Enable))
            {
                accounts.Add(new AccountName
                {
                    Type = AccountItemType.CashBill,
                    Entry = DebitCredit.Debit,
                    Name = "Assets:Cash"
                });
                accounts.Add(new AccountName
                {
                    Type = AccountItemType.CashBill,
                    Entry = DebitCredit.Credit,
                    Name = "Sales and CoGS:Sales"
                });
            }

            if (ConfigurationManager.Set<CRMConfiguration>().Get<bool>(x => x.CreditNote.Enable))
            {
                // Credit note entries use the same account names as the Invoice pair but are
                // flagged Negative.
                accounts.Add(new AccountName
                {
                    Type = AccountItemType.CreditNote,
                    Entry = DebitCredit.Debit,
                    Name = "Assets:Accounts Receivable",
                    Negative = true
                });
                accounts.Add(new AccountName
                {
                    Type = AccountItemType.CreditNote,
                    Entry = DebitCredit.Credit,
                    Name = "Sales and CoGS:Sales",
                    Negative = true
                });
            }

            accounts.Add(new AccountName
            {
                Type = AccountItemType.Receipt,
                Entry = DebitCredit.Credit,
                Name = "Assets:Accounts Receivable"
            });

            accounts.Add(new AccountName
            {
                Type = AccountItemType.Receipt,
                Entry = DebitCredit.Debit,
                Name = "Assets:Checking Account"
            });
            
            // The Purchasing and PurchasePayment flags come from ERPConfiguration, while the other
            // flags come from CRMConfiguration.
            if (ConfigurationManager.Set<ERPConfiguration>().Get<bool>(x => x.Purchasing.Enable))
            {
                accounts.Add(new AccountName
                {
                    Type = AccountItemType.PurchaseOrder,
                    Entry = DebitCredit.Debit,
                    Name = "Liabilities:Accounts Payable",
                    Negative = true
                });
                accounts.Add(new AccountName
                {
                    Type = AccountItemType.PurchaseOrder,
                    Entry = DebitCredit.Credit,
                    Name = "Assets:Inventory",
                    Negative = true
                });
            }
            if (ConfigurationManager.Set<ERPConfiguration>().Get<bool>(x => x.PurchasePayment.Enable))
            {
                accounts.Add(new AccountName
                {
                    Type = AccountItemType.Payment,
                    Entry = DebitCredit.Debit,
                    Name = "Assets:Checking Account",
                    Negative = true
                });
                accounts.Add(new AccountName
                {
                    Type = AccountItemType.Payment,
                    Entry = DebitCredit.Credit,
                    Name = "Liabilities:Accounts Payable",
                    Negative = true
                });
            }
            // Unlike the other blocks, this adds entries of two different Types (Inventory and
            // CostOfGoodsSold), and both of them are debits.
            if (ConfigurationManager.Set<CRMConfiguration>().Get<bool>(x => x.Inventory.Enable))
            {
                accounts.Add(new AccountName
                {
                    Type = AccountItemType.Inventory,
                    Entry = DebitCredit.Debit,
                    Name = "Assets:Inventory"
                });
                accounts.Add(new AccountName
                {
                    Type = AccountItemType.CostOfGoodsSold,
                    Entry = DebitCredit.Debit,
                    Name = "Sales and CoGS:Cost of Goods Sold",
                    Negative = true
                });
            }
            // Adds one debit per stored payment method. All of them share Type and Entry, so
            // TypeName (the method's name) is the only field that tells them apart when
            // LoadExistingSettings matches saved entries.
            PaymentMethods.GetCollection().ToList().ForEach(x =>
            {
                accounts.Add(new AccountName
                {
                    Type = AccountItemType.PaymentMethod,
                    TypeName = x.Name,
                    PayLoadId = x.Id,
                    Entry = DebitCredit.Debit,
                    Name = "Assets:Checking Account",
                });
            });
            return accounts;
        }

        /// <summary>
        /// Both tiers are credits. TypeName values TIER1 and TIER2 are the ones CanRemoveTaxCharge
        /// refuses to remove.
        /// </summary>
        private List<AccountName> loadTaxChangeAccountNames()
        {
            var accounts = new List<AccountName>
            {
                new AccountName
                {
                    Type = AccountItemType.TaxCharge,
                    TypeName = "TIER1",
                    Entry = DebitCredit.Credit,
                    Name = "Liabilities:GST Collected",
                },
                new AccountName
                {
                    Type = AccountItemType.TaxCharge,
                    TypeName = "TIER2",
                    Entry = DebitCredit.Credit,
                    Name = "Liabilities:Tax Collected",
                }
            };
            return accounts;
        }

        public ICommand AcceptCommand
        {
            get
            {
                return acceptCommand ?? (acceptCommand = new DelegateCommand(this.Accept, this.CanAccept));
            }
        }

        /// <summary>
        /// Reading AccountNames may build the defaults first. The saved list holds the non-tax
        /// entries followed by the tax entries, and LoadExistingSettings later splits it back apart
        /// by Type.
        /// </summary>
        void Accept()
        {     
            var accounts = AccountNames;
            // additional
            accounts.AddRange(TaxChargeAccountNames);
            

            // Configuration is written before the view is removed, so closing never happens
            // without the save being attempted.
            ConfigurationManager.Set<AccountingConfiguration>().Configure(x => x.AccountNames, accounts);
            NavigationService.RemoveActionView(this);
        }

        bool CanAccept()
        {
            return true;
        }

        private DelegateCommand acceptCommand;
        private DelegateCommand rejectCommand;
        private string newTaxAccountName;
        private string newTaxAccountVariable;
        private DelegateCommand addTaxChargeCommand;
        private DelegateCommand<AccountName> removeTaxChargeCommand;

        public ICommand RejectCommand
        {
            get
            {
                return rejectCommand ?? (rejectCommand = new DelegateCommand(this.Reject, this.CanReject));
            }
        }

        /// <summary>
        /// Closes the view without writing anything; edits made in this instance are not stored.
        /// </summary>
        void Reject()
        {
            NavigationService.RemoveActionView(this);
        }

        bool CanReject()
        {
            return true;
        }

        /// <summary>
        /// Returning true lets Prism reuse this existing instance for any navigation to the view.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        /// <summary>
        /// Saved settings are reloaded on each navigation here and replace any unsaved edits held
        /// in the lists.
        /// </summary>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            if (navigationContext != null)
            {
                this.LoadExistingSettings();
            }
        }

        /// <summary>
        /// Merges by the key Type + Entry + TypeName; Name is not compared. So a saved
        /// Invoice/Debit entry renamed to another account keeps its saved name, while a payment
        /// method added since the last save (new TypeName) is appended with the default checking
        /// account. Saved entries whose feature is now disabled stay, because nothing removes them.
        /// </summary>
        public void LoadExistingSettings()
        {
            var generalAccountNames = ConfigurationManager.Set<AccountingConfiguration>().Get<List<AccountName>>(x => x.AccountNames);
            // With no saved list, both fields are left as they are, and the lazy getters supply
            // defaults.
            if (generalAccountNames == null)
                return;
            var accountNames = this.loadAccountNames();
            var taxChargeAccountNames = this.loadTaxChangeAccountNames();

            accountNames.ForEach(x =>
            {
                if (!generalAccountNames.Any(y => y.Type == x.Type && y.Entry == x.Entry && y.TypeName == x.TypeName))
                {
                    generalAccountNames.Add(x);
                }
            });
            // Tax defaults go through the same merge, so TIER1 and TIER2 come back if the saved
            // list lacks them.
            taxChargeAccountNames.ForEach(x =>
            {
                if (!generalAccountNames.Any(y => y.Type == x.Type && y.Entry == x.Entry && y.TypeName == x.TypeName))
                {
                    generalAccountNames.Add(x);
                }
            });

            // The merged list is split on Type == TaxCharge, which is the inverse of the
            // concatenation done in Accept.
            this.AccountNames = generalAccountNames.Where(x => x.Type != AccountItemType.TaxCharge).ToList();
            this.TaxChargeAccountNames = new System.Collections.ObjectModel.ObservableCollection<AccountName>(generalAccountNames.Where(x => x.Type == AccountItemType.TaxCharge));
        }

        [Display(Description = "Enter Tax Variable Name")]
        public string NewTaxAccountName
        {
            get { return newTaxAccountName; }
            set
            {
                newTaxAccountName = value;
                RaisePropertyChanged(() => NewTaxAccountName);
            }
        }

        public string NewTaxAccountVariable
        {
            get { return newTaxAccountVariable; }
            set
            {
                newTaxAccountVariable = value;
                RaisePropertyChanged(() => NewTaxAccountVariable);
            }
        }


        public ICommand AddTaxChargeCommand
        {
            get
            {
                return addTaxChargeCommand ??
                    (addTaxChargeCommand = new DelegateCommand(this.AddTaxCharge, this.CanAddTaxCharge));
            }
        }

        /// <summary>
        /// Custom tax entries are always credits. The inputs are cleared afterwards, which leaves
        /// CanAddTaxCharge false until both are typed again.
        /// </summary>
        void AddTaxCharge()
        {
            TaxChargeAccountNames.Add(new AccountName
            {
                Name = NewTaxAccountName,
                Type = AccountItemType.TaxCharge,
                TypeName = NewTaxAccountVariable,
                Entry = DebitCredit.Credit
            });
            NewTaxAccountName = string.Empty;
            NewTaxAccountVariable = string.Empty;
        }

        /// <summary>
        /// Both inputs must be non-empty and unique among the current tax entries, using ordinal
        /// string comparison. For example, the variable "TIER2" or the name "Liabilities:GST
        /// Collected" is refused, because the default tiers already use them.
        /// </summary>
        bool CanAddTaxCharge()
        {
            return !string.IsNullOrEmpty(NewTaxAccountName) &&
                   TaxChargeAccountNames.All(x => x.Name != NewTaxAccountName) &&
                   !string.IsNullOrEmpty(NewTaxAccountVariable) &&
                   TaxChargeAccountNames.All(x => x.TypeName != NewTaxAccountVariable);
        }

        public ICommand RemoveTaxChargeCommand
        {
            get
            {
                return removeTaxChargeCommand ??
                    (removeTaxChargeCommand = new DelegateCommand<AccountName>(this.RemoveTaxCharge, this.CanRemoveTaxCharge));
            }
        }

        void RemoveTaxCharge(AccountName accountName)
        {
            TaxChargeAccountNames.Remove(accountName);
        }

        /// <summary>
        /// A null parameter is refused, and the two default tiers can never be removed; any other
        /// tax entry can be.
        /// </summary>
        bool CanRemoveTaxCharge(AccountName accountName)
        {
            return accountName != null && accountName.TypeName != "TIER1" && accountName.TypeName != "TIER2";
        }
    }
}
