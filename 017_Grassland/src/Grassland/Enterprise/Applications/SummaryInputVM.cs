/*
 * Holds one manual summary input: its description, the variable name it feeds, and its decimal
 * value. InputValue is the one property marked [RaiseChanged].
 */
using System.ComponentModel;
using System.Linq.Expressions;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;
using Grassland.Declarative;

namespace Grassland.Enterprise.Applications
{
    [QuickPropertyChanged]
    public class SummaryInputVM : NotificationObject
    {
        public string Description { get; set; }
        public string InputVariable { get; set; }

        [RaiseChanged]
        public decimal InputValue { get; set; }
    }
}
