/*
 * Collects a date range and a payment method for an account transaction report and turns them into
 * a document request. The user picks a payment method, and the accept command stays disabled until
 * one is chosen. Accept copies the date filter values, the chosen method's id and its name (looked
 * up through the payment method service) into a DocumentViewData. It then hands that data to the
 * navigation service. Unity fills the two dependency properties after construction, so they cannot
 * be used inside the constructor.
 */
namespace Grassland.Enterprise.Applications
{
	using System;
	using System.ComponentModel.DataAnnotations;
	using Microsoft.Practices.Unity;
	using Grassland.Foundation;
	using ObsaLin.Common;
	using ObsaLin.Common.DocumentGeneration;
	using Grassland.Enterprise.Domain;
    using Grassland.Infrastructure;
	using Microsoft.Practices.Prism.Regions;
	using System.Windows.Input;
	using Grassland.Infrastructure.Navigation;

	public class AccountTransactionReportGeneratorVM : Microsoft.Practices.Prism.ViewModel.NotificationObject, INavigationAware
	{
		/// <summary>
		/// Property injection by Unity; the value is null until the container has built the object.
		/// </summary>
		[Dependency]
		public IServiceBase<PaymentMethod> PaymentMethods { get; set; }

		[Dependency]
		public GrasslandNavigationService NavigationService { get; set; }

		public string ViewName => "Account Transaction Report";

		public AccountTransactionReportGeneratorVM()
		{
			this.DateTimeFilter = new DateTimeFilterVM();
		}

		public DateTimeFilterVM DateTimeFilter { get; set; }

		[Display(Name = "Payment Method")]
		[UIHint("Selection", "Name", "Type", typeof(PaymentMethod), "Key", "Id", "Value", "Name", "Header", "Select PaymentMethod")]
		public int PaymentMethodId { get; set; }

		public bool IsBusy => false;

		private DelegateCommand acceptCommand;
		public ICommand AcceptCommand
		{
			// Created on first access and then reused, so every binding shares one command
			// instance.
			get { return acceptCommand ?? (acceptCommand = new DelegateCommand(Accept, CanAccept)); }
		}
		private void Accept()
		{
			var data = new DocumentViewData();
			data.Data.Start = DateTimeFilter.FromDate;
			data.Data.End = DateTimeFilter.ToDate;
			data.DocumentName = "Account Transactions";
			data.DocumentType = "AccountTransactionReport";

			data.Data.DateRange = DateTimeFilter.TextDisplay;
			// Looks up the display name by id, so the id must refer to an existing payment method.
			data.Data.PaymentMethod = PaymentMethods.GetItemById(PaymentMethodId).Name;
			data.Data.PaymentMethodId = PaymentMethodId;

			NavigationService.RequestDocument(typeof(AccountTransactionSettlementReportGenerator), data);
		}

		private bool CanAccept()
		{
			// Zero is the default int value and counts as no method chosen.
			return PaymentMethodId != 0;
		}


		public bool IsNavigationTarget(NavigationContext navigationContext)
		{
			// Returning false makes Prism create a new view rather than reuse this one when
			// navigating.
			return false;
		}

		public void OnNavigatedFrom(NavigationContext navigationContext)
		{
		}

		public void OnNavigatedTo(NavigationContext navigationContext)
		{
		}


	}
}
