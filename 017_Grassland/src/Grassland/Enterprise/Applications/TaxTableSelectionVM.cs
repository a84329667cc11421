/*
 * Loads all tax tables from the service and preselects the one whose Name matches the configured
 * default table name. Every later SelectedTaxTable assignment is reported through TaxTableChanged.
 * The constructor's preselection runs before any outside handler can subscribe, so subscribers
 * never see that first choice as a change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Prism.ViewModel;
using Grassland.Foundation;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Common;

namespace Grassland.Enterprise.Applications
{
    public class TaxTableSelectionVM: NotificationObject
    {
        List<TaxTable> taxTableList;
        public List<TaxTable> TaxTableList
        {
            get { return taxTableList; }
            set { taxTableList = value; RaisePropertyChanged(() => TaxTableList); }
        }

        public event Action<TaxTable> TaxTableChanged;

        /// <summary>
        /// Passes the table to subscribers; it can be null when nothing was matched or null was
        /// assigned.
        /// </summary>
        public void OnTaxTableChanged(TaxTable taxTable)
        {
            if (TaxTableChanged != null)
                TaxTableChanged.Invoke(taxTable);
        }

        public TaxTableSelectionVM(IConfigurationManager configurationManager, IServiceBase<TaxTable> taxTables)
        {
            TaxTableList = taxTables.GetCollection().ToList();
            string taxTableName = configurationManager.Set<EnterpriseConfiguration>().Get(x => x.TaxCharge.DefaultTaxTableName);
            // No match leaves SelectedTaxTable null.
            SelectedTaxTable = TaxTableList.FirstOrDefault(x => x.Name == taxTableName);
        }

        TaxTable selectedTaxTable;
        public TaxTable SelectedTaxTable
        {
            get { return selectedTaxTable; }
            set
            {
                selectedTaxTable = value;
                RaisePropertyChanged(() => SelectedTaxTable);
                OnTaxTableChanged(selectedTaxTable);
            }
        }

    }
}
