/*
 * Holds a name, short name and rate; none of these properties raises change notification.
 */
using Microsoft.Practices.Prism.ViewModel;

namespace ObsaLin.Applications
{
    public class TaxChargeStandardEditVM : NotificationObject 
    {
        public string Name { get; set; }
        public string ShortName { get; set; }
        public double Rate { get; set; }
    }
}
