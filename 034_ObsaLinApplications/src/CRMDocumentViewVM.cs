/*
 * Detail view model for a CRM document type. When Unity injects the attachments and note view
 * models, it turns on their save option. On navigation, it points both of them at the current
 * model, using the type's display name and the model's Id.
 */
using Grassland.Applications;
using Grassland.Foundation;
using Grassland.Declarative;
using Grassland.Enterprise.Applications;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;

namespace ObsaLin.Applications
{
	public class CRMDocumentViewVM<T> : GrasslandDetailVM<T>
		where T : GrasslandEntity, IId, new()
	{
		AttachmentsVM attachments;
		[Dependency]
		public AttachmentsVM Attachments { get { return attachments; } set { attachments = value;
		attachments.ShowSave = true;
		} }

		NoteVM note;
		[Dependency]
		public NoteVM Note
		{
			get { return note; }
			set
			{
				note = value;
				note.ShowSave = true;
			}
		}
		protected string documentType;

		public CRMDocumentViewVM()
        {
            documentType = DisplayNameHelper.GetDisplayName(typeof(T));
        }
		public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            // The base navigation runs first. Attachments and notes are only retargeted when a
            // navigation context and a Model are present afterwards; otherwise they keep their
            // previous interest.
            if (navigationContext != null && Model != null)
            {
                Attachments.SetInterest(documentType, Model.Id);
                Note.SetInterest(documentType, Model.Id);
            }
        }
	}
}
