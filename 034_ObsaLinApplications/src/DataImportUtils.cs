/*
 * Holds the two data shapes the generic spreadsheet import uses: the link from a display name to a
 * worksheet column and a property, and the per-row wrapper that pairs an imported model with its
 * import status.
 */
using Grassland.Applications;
using Grassland.Declarative;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Grassland.Enterprise.Domain;
using Grassland.POSDevice;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;
using OfficeOpenXml;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using System.Windows.Forms;
using Grassland.Enterprise.Common;

namespace ObsaLin.Applications
{
    public class ImportProperty
    {
        public string PropertyName { get; set; }
        /// <summary>
        /// Null until a header cell in row 1 matches PropertyName; properties left null are never
        /// read from the sheet.
        /// </summary>
        public int? ColumnNumber { get; set; }
        public PropertyInfo Property { get; set; }
    }

    public class ImportViewModel<T> : NotificationObject
    {
        public T Model { get; set; }
        private ImportModelStatus status;
        public ImportModelStatus Status
        {
            get
            {
                return status;
            }
            set
            {
                status = value;
                // Raising the change lets a bound row show the new status when import or parsing
                // updates it.
                RaisePropertyChanged(() => Status);
            }
        }
    }
}
