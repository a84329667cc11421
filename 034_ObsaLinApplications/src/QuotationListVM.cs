/*
 * List of quotations with an active mode and an archive mode. Navigation sets the mode, and
 * processQuery turns it into a status predicate and joins in each quotation's Branch.
 * Configuration decides whether a Branch column is shown and whether a Service filter that
 * searches the work-in-progress text is offered. When that filter is selected, the search text is
 * escaped and placed into its query template.
 */
using System;
using Grassland.Enterprise.Domain;
using Grassland.Applications;
using Grassland.Declarative;
using Grassland.Foundation.DTO;
using ObsaLin.Common;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Regions;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Navigation;
using Grassland.Foundation;
using Grassland.Enterprise.Common;

namespace ObsaLin.Applications
{
	[AutoCommands]
	public class QuotationListVM : ListVM<Quotation>
	{
		public bool EnableWorkInProgress { get; set; }
		public QuotationListVM(IConfigurationManager configurationManager)
			: base(typeof(QuotationV), null, typeof(QuotationActionV))
		{
			base.EnableManage = false;

			base.SetColumn(x => x.Document.DocumentId, "Document", true, 0, null, null, null, DataGridColumnHelper.GenerateLink("Document", "DocumentId", "ViewCommand", 200))
				.SetColumn(x => x.Document.Date, null, true, 0)
				.SetColumn(x => x.CustomerName, null, true, 0, "EnableWorkInProgress", null, null, DataGridColumnHelper.GenerateLink("Customer", "CustomerName", "ViewCustomerCommand", -1));

			// The Branch column is added only when the enterprise configuration lists branches.
			if (configurationManager.Set<EnterpriseConfiguration>().Get<bool>(x => x.Branch.EnableList))
			{
				base.SetColumn(x => x.Branch.Name, columnName: "Branch", width: 150);
			}

			base.SetColumn(x => x.Status, null, true, 0)
				.SetColumn<string>(null, "Service", false, 0, null, new System.Windows.Data.Binding("Extension.WorkInProgressDocument"))
				.SetColumn(x => x.Audit.UpdatedDate, null, true, 0, null, null, null, DataGridColumnHelper.GenerateRelativeTime("Updated On", "Audit.UpdatedDate", 120));

			this.EnableWorkInProgress = configurationManager.Set<CRMConfiguration>().Get<bool>(x => x.Quotation.WorkInProgressAutoFill);

			if (EnableWorkInProgress)
			{
				// The template matches the search text anywhere inside the WorkInProgressDocument
				// value stored in the Expansion text; {0} is filled in by processQuery.
				base.ListTopBar.Filters.Add(new Tuple<string, string, Type>("Service", "it.Dynamic.Expansion LIKE '%\"WorkInProgressDocument\":\"%{0}%\"%'", typeof(string)));
			}
		}

		[AutoCommand]
		private void ViewCustomer(Quotation item)
		{
			if (item == null) { return; }
			UriQuery query = new UriQuery() { { "id", item.CustomerId.Value.ToString() } };
			NavigationService.RequestNavigateAction(typeof(CustomerV), query);
		}

		public override void OnNavigatedTo(NavigationContext navigationContext)
		{
			base.OnNavigatedTo(navigationContext);
			if (navigationContext != null)
			{
				// Any value of archive, even "false", selects archive mode; a null context leaves
				// the mode unchanged.
				if (navigationContext.Parameters["archive"] != null)
				{
					archive = true;
				}
				else
				{
					archive = false;
				}
			}
		}
		private bool archive = false;
		protected override QueryModel processQuery(QueryModel model)
		{
			QueryModel result = base.processQuery(model);
			// Replaces any includes from the base query with Branch, which the Branch column
			// reads.
			result.Includes = new[] { "Branch" };
			// Archived view shows Canceled, Converted or Rejected quotations. Active view shows
			// Draft, Open or Approved ones.
			if (archive)
			{
				result.AdditionalPredicate = DocumentStatusQuery.Generate(QuotationStatus.Canceled)
						   + " OR " + DocumentStatusQuery.Generate(QuotationStatus.Converted)
						   + " OR " + DocumentStatusQuery.Generate(QuotationStatus.Rejected);
			}
			else
			{
				result.AdditionalPredicate = DocumentStatusQuery.Generate(QuotationStatus.Draft)
						   + " OR " + DocumentStatusQuery.Generate(QuotationStatus.Open)
						   + " OR " + DocumentStatusQuery.Generate(QuotationStatus.Approved);
			}
			if (ListTopBar.SelectedFilter != null && ListTopBar.SelectedFilter.Item1 == "Service")
			{
				// For example, a search for O'Neil becomes O''Neil, so the quote stays inside the
				// single-quoted LIKE literal.
				model.Query = string.Format(ListTopBar.SelectedFilter.Item2, EscapeStringLiteral(model.SearchText));
			}
			return result;
		}

		private static string EscapeStringLiteral(string text)
		{
			// A null search text stays null.
			return text == null ? null : text.Replace("'", "''");
		}
	}
}
