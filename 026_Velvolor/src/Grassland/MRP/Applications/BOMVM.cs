/*
 * Detail view model for one bill of materials that hands the model to form extensions after
 * navigation. Its only extension is the attachments view model, added in the constructor with
 * saving shown.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Grassland.Enterprise.Domain;
using System.Linq.Expressions;
using Grassland.Declarative;
using Grassland.Applications;
using Grassland.Domain;
using Grassland.Foundation.DTO;
using Grassland.Enterprise.Applications;
using Microsoft.Practices.Prism.Regions;

namespace Grassland.MRP.Applications
{
    public class BOMVM : GrasslandDetailVM<BillOfMaterial>
    {
        List<IFormExtension> formExtensions = new List<IFormExtension>();

        public BOMVM(AttachmentsVM attachmentsVM)
        {
            // Names the lines and product relations in the inherited includes array.
            includes = new string[2] { "BillOfMaterialLines", "Product" };

            attachmentsVM.ShowSave = true;

            this.formExtensions.Add(attachmentsVM);
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            // Extensions get the model only after base handling and only when one exists, so
            // otherwise they are left untouched.
            if (navigationContext != null && Model != null)
            {
                this.formExtensions.ForEach(x => x.SetModel<BillOfMaterial>(Model));
            }
        }

        public List<IFormExtension> FormExtensions
        {
            get
            {
                return formExtensions;
            }
        }

        public bool HasExtension
        {
            get
            {
                // True unless a caller empties the list returned by FormExtensions.
                return this.formExtensions != null && this.formExtensions.Any();
            }
        }
    }
}
