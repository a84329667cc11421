/*
 * Backs the general settings screen: it reads currency, tax-charge and accounting options from the
 * configuration manager, exposes them for binding, and writes them back. Some properties write
 * into the configuration sets on every change. The number format, default tax table and account
 * names are written only in Accept, which then calls Save and closes the view. OnNavigatedTo must
 * run before a default tax table can be selected, because it fills TaxTableList from the tax table
 * service and matches the configured name against it.
 */
using Grassland.Applications;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.BusinessDomain;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Navigation;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;

namespace ObsaLin.Applications
{
	public class GeneralSettingsVM : NotificationObject, INavigationAware
	{
		/// <summary>
		/// Read from configuration at construction and used as the starting value of
		/// UseDifferentSymbol.
		/// </summary>
		bool defaultUseDifferentSymbol;
		bool useDifferentSymbol;
		string selectedTaxSettings;

		[Dependency]
		public IConfigurationManager ConfigurationManager { get; set; }

		[Dependency]
		public GrasslandNavigationService NavigationService { get; set; }

		[Dependency]
		public GrasslandInteractionService InteractionService { get; set; }

		[Dependency]
		public IServiceBase<TaxTable> TaxTables { get; set; }

		public CurrencySettingsVM CurrencySettings { get; set; }

		public AccountingSetupVM AccountSetupVM { get; set; }

		public string ViewName
		{
			get
			{
				return "General Settings";
			}
		}

		/// <summary>
		/// Uses the configuration manager parameter because Unity sets the [Dependency] properties
		/// only after the constructor returns. The currency number format is applied only when
		/// configuration holds one; otherwise CurrencySettings keeps its own defaults.
		/// </summary>
		public GeneralSettingsVM(IConfigurationManager configurationManager,
			AccountingSetupVM accountSetupVM)
		{
			this.defaultUseDifferentSymbol = configurationManager.Set<FormatConfiguration>()
				.Get<bool>(x => x.Currency.UseDifferenctSymbol);
			// The ConfigurationManager property is still null here, so the setter only stores the
			// value and raises the notification, without writing to configuration.
			UseDifferentSymbol = defaultUseDifferentSymbol;
			var numberFormatInfo = configurationManager.Set<FormatConfiguration>()
				.Get<NumberFormatInfo>(x => x.Currency.NumberFormatInfo);

			CurrencySettings = new CurrencySettingsVM();

			this.AccountSetupVM = accountSetupVM;
			AccountSetupVM.LoadExistingSettings();

			if (numberFormatInfo != null)
			{
				CurrencySettings.SetCultureNumberInfo(numberFormatInfo);
			}
		}

		public bool UseDifferentSymbol
		{
			get
			{
				return useDifferentSymbol;
			}
			set
			{
				useDifferentSymbol = value;

				// Null only during construction, before property injection. After that, every
				// change is written into the format configuration set at once.
				if (ConfigurationManager != null)
				{
					ConfigurationManager.Set<FormatConfiguration>()
						.Configure(x => x.Currency.UseDifferenctSymbol, useDifferentSymbol);
				}

				this.RaisePropertyChanged(() => UseDifferentSymbol);
			}
		}

		public string SelectedTaxSettings
		{
			get
			{
				return selectedTaxSettings;
			}

			set
			{
				this.selectedTaxSettings = value;
					this.RaisePropertyChanged(() => SelectedTaxSettings);
			}
		}

		DelegateCommand acceptCommand;
		public ICommand AcceptCommand
		{
			get
			{
				if (acceptCommand == null)
				{
					acceptCommand = new DelegateCommand(Accept, CanAccept);
				}
				return acceptCommand;
			}
		}

		/// <summary>
		/// All three configuration sets are updated before Save so they are stored together, and
		/// the view is removed only after the success message. If OnNavigatedTo found no matching
		/// table, SelectedTaxSettings may be null, and that null is written as the default table
		/// name.
		/// </summary>
		void Accept()
		{
			ConfigurationManager.Set<FormatConfiguration>()
				.Configure(x => x.Currency.NumberFormatInfo, CurrencySettings.NumberFormat);
			ConfigurationManager.Set<EnterpriseConfiguration>()
				.Configure(x => x.TaxCharge.DefaultTaxTableName, SelectedTaxSettings);
			// Tax-charge account names are appended to AccountSetupVM's account names, and the
			// combined list is stored as one AccountNames value. For example, two account names
			// plus one tax-charge name give a list of three.
			var accountNames = AccountSetupVM.AccountNames;
			accountNames.AddRange(AccountSetupVM.TaxChargeAccountNames);
			ConfigurationManager.Set<AccountingConfiguration>()
				.Configure(x => x.AccountNames, accountNames);

			ConfigurationManager.Save();
			InteractionService.Success(string.Format("Please restart. \nSome settings are only effective after restart the application."),
				string.Format("Settings Updated"));
			NavigationService.RemoveView(typeof(GeneralSettingsV));
		}

		/// <summary>
		/// Always enabled, like the other Can methods in this class.
		/// </summary>
		bool CanAccept()
		{
			return true;
		}

		DelegateCommand rejectCommand;
		public ICommand RejectCommand
		{
			get
			{
				if (rejectCommand == null)
				{
					rejectCommand = new DelegateCommand(Reject, CanReject);
				}


				return rejectCommand;
			}
		}

		/// <summary>
		/// Only closes the view; it writes nothing and does not call Save.
		/// </summary>
		void Reject()
		{
			NavigationService.RemoveView(typeof(GeneralSettingsV));
		}

		bool CanReject()
		{
			return true;
		}

		/// <summary>
		/// Each entry pairs a tax table name with its structure and settings; SelectedTaxSettings
		/// is matched against the name.
		/// </summary>
		List<Tuple<string, Tuple<TaxStructure, TaxChargeSettings>>> taxTableList;
		public List<Tuple<string, Tuple<TaxStructure, TaxChargeSettings>>> TaxTableList
		{
			get
			{
				return taxTableList;
			}
			set
			{
				taxTableList = value;
				this.RaisePropertyChanged(() => TaxTableList);
			}
		}

		DelegateCommand configureTaxChargeCommand;
		public ICommand ConfigureTaxChargeCommand
		{
			get
			{
				if (configureTaxChargeCommand == null)
				{
					configureTaxChargeCommand = new DelegateCommand(ConfigureTaxCharge, CanConfigureTaxCharge);
				}
				return configureTaxChargeCommand;
			}
		}

		/// <summary>
		/// Opens the tax tables view with no navigation data.
		/// </summary>
		void ConfigureTaxCharge()
		{
			NavigationService.RequestNavigateData(typeof(TaxTablesV), DisplayMode.View, null);
		}

		bool CanConfigureTaxCharge()
		{
			return true;
		}

		/// <summary>
		/// Unlike UseDifferentSymbol, this property and the tax-charge properties below keep no
		/// field. Each get reads the configuration set again, and each set writes to it before
		/// raising the change notification.
		/// </summary>
		public bool EnableAccountingIntegration
		{
			get
			{
				return ConfigurationManager.Set<AccountingConfiguration>()
					.Get<bool>(x => x.Enable);
			}
			set
			{
				ConfigurationManager.Set<AccountingConfiguration>()
					.Configure(x => x.Enable, value);
				this.RaisePropertyChanged(() => EnableAccountingIntegration);
			}
		}

		public string Tier1Name
		{
			get
			{
				return ConfigurationManager.Set<EnterpriseConfiguration>()
					.Get<string>(x => x.TaxCharge.Tier1Name);
			}
			set
			{
				ConfigurationManager.Set<EnterpriseConfiguration>()
					.Configure(x => x.TaxCharge.Tier1Name, value);
				this.RaisePropertyChanged(() => Tier1Name);
			}
		}

		public string Tier2Name
		{
			get
			{
				return ConfigurationManager.Set<EnterpriseConfiguration>()
					.Get<string>(x => x.TaxCharge.Tier2Name);
			}
			set
			{
				ConfigurationManager.Set<EnterpriseConfiguration>()
							.Configure(x => x.TaxCharge.Tier2Name, value);
				this.RaisePropertyChanged(() => Tier2Name);
			}
		}

		public bool RemoveTotalsInReport
		{
			get
			{
				return ConfigurationManager.Set<EnterpriseConfiguration>()
					.Get<bool>(x => x.TaxCharge.RemoveTotalsInReport);
			}
			set
			{
				ConfigurationManager.Set<EnterpriseConfiguration>()
					.Configure(x => x.TaxCharge.RemoveTotalsInReport, value);
				this.RaisePropertyChanged(() => RemoveTotalsInReport);
			}
		}

		public bool IsNavigationTarget(NavigationContext navigationContext)
		{
			return true;
		}

		public void OnNavigatedFrom(NavigationContext navigationContext)
		{

		}

		public void OnNavigatedTo(NavigationContext navigationContext)
		{
			// A null context loads nothing and leaves TaxTableList as it was.
			if (navigationContext != null)
			{
				// Passes null for both GetCollection arguments and turns each table into its name
				// plus a nested structure/settings pair.
				TaxTableList = TaxTables.GetCollection(null, null)
					.Select(x => new Tuple<string, Tuple<TaxStructure, TaxChargeSettings>>(x.Name,
					new Tuple<TaxStructure, TaxChargeSettings>(x.TaxStructure, x.Settings))).ToList();
				var taxTable = ConfigurationManager.Set<EnterpriseConfiguration>()
					.Get<string>(x => x.TaxCharge.DefaultTaxTableName);

				// Matching uses exact, case-sensitive string equality. If the configured name is
				// "Standard" and no table has that name, SelectedTaxSettings keeps its previous
				// value.
				if (taxTable != null)
				{
					var match = TaxTableList.FirstOrDefault(x => x.Item1 == taxTable);
					if (match != null)
					{
						SelectedTaxSettings = match.Item1;
					}
				}
			}
		}
	}
}
