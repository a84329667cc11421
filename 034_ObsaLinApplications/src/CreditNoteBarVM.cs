/*
 * Supplies the credit note menu with two entries, and whenever it is navigated to it also opens
 * the credit note list in view mode.
 */
using Grassland.Applications;
using Grassland.Enterprise.Applications;
using System.Collections.Generic;

namespace ObsaLin.Applications
{
    public class CreditNoteBarVM : MenuItemVM
    {
        public CreditNoteBarVM()
        {
            this.Items = new List<StandardMenu>()
            {
                new StandardMenu("ViewCreditNote", "View Draft Credit Notes"),
                new StandardMenu("CreditNoteArchive", "Archive"),
            };
        }

        public override void OnNavigatedTo(Microsoft.Practices.Prism.Regions.NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            // This runs after the base navigation handling, so reaching the bar always brings up
            // the list as well.
            NavigationService.RequestNavigateData(typeof(CreditNoteListV), Grassland.Infrastructure.DisplayMode.View);
        }
    }
}
