/*
 * Its one property, Regional, always returns null.
 */
namespace ObsaLin.Applications
{
    public class CompanySetupWizardSample
    {
        public RegionalCultureVM Regional { get { return null; } }
    }
}
