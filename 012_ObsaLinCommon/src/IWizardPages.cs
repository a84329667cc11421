/*
 * Exposes a settable list of wizard pages, kept in list order.
 */
using System.Collections.Generic;

namespace ObsaLin.Common
{
    public interface IWizardPages
    {
        List<IWizardPage> Pages { get; set; }
    }
}
