/*
 * Contract for one wizard page: a title, a description and a Finish action.
 */
namespace ObsaLin.Common
{
    public interface IWizardPage
    {
        string Title { get; }
        string Description { get; }

        void Finish();
    }
}
