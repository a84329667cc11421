/*
 * Gives the setup wizard a list holding one page, the Malaysia form that Unity injects through the
 * constructor.
 */
using ObsaLin.Common;
using System.Collections.Generic;

namespace Grassland.Business.MY
{
    public class WizardPages : IWizardPages
    {
        public WizardPages(MalaysiaFormV form)
        {
            Pages = new List<IWizardPage>();
            Pages.Add(form); 
        }
        public List<IWizardPage> Pages
        {
            get;
            set;
        }
    }
}
