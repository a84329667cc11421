using Grassland.Applications;
using System.Windows.Controls;

namespace ObsaLin.Applications
{
    /// <summary>
    /// PaymentMethodsV 是用户控件，显示付款方式列表。
    /// </summary>
    public class PaymentMethodsV : ListV
	{
		
	}
}
