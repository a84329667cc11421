/*
 * Holds the list of tax tables and the selected one, and raises TaxTableChanged each time the
 * selection is set. The constructor loads every table from the service. It then preselects the
 * table whose Name matches the configured default tax table name, or null if none matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grassland.Enterprise.Domain;
using Microsoft.Practices.Prism.ViewModel;
using Grassland.Infrastructure.Navigation;
using Microsoft.Practices.Unity;
using Grassland.Applications;
using Grassland.Enterprise.Applications;
using Grassland.Enterprise.Common;
using Grassland.Foundation;

namespace ObsaLin.Applications
{
    public class TaxTableSelectionVM : NotificationObject
    {
        List<TaxTable> taxTableList;
        public List<TaxTable> TaxTableList
        {
            get
            {
                return taxTableList;
            }
            set
            {
                taxTableList = value;
                RaisePropertyChanged(() => TaxTableList);
            }
        }

        public event Action<TaxTable> TaxTableChanged;
        public void OnTaxTableChanged(TaxTable taxTable)
        {
            // The null-conditional call lets the selection be set with no subscribers. This
            // happens in the constructor, before any handler can attach.
            TaxTableChanged?.Invoke(taxTable);
        }

        public TaxTableSelectionVM(IConfigurationManager configurationManager, IServiceBase<TaxTable> taxTables)
        {
            TaxTableList = taxTables.GetCollection().ToList();
            var taxTableName = configurationManager.Set<EnterpriseConfiguration>().Get(x => x.TaxCharge.DefaultTaxTableName);
            // FirstOrDefault yields null when no name equals the configured one. With duplicate
            // names, the first in collection order wins.
            SelectedTaxTable = TaxTableList.FirstOrDefault(x => x.Name == taxTableName);
        }

        TaxTable selectedTaxTable;
        public TaxTable SelectedTaxTable
        {
            get
            {
                return selectedTaxTable;
            }
            set
            {
                // The event fires on every set, even when the same table or null is assigned
                // again.
                selectedTaxTable = value;
                RaisePropertyChanged(() => SelectedTaxTable);
                OnTaxTableChanged(selectedTaxTable);
            }
        }
    }
}
