using Grassland.Foundation;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;

namespace Grassland.Applications
{
    /// <summary>
    /// A request, raised through GrasslandInteractionService, to generate and show a document:
    /// Parameters names it (DocumentType, DocumentName, Data); TemplateEnabled lets the user pick
    /// the template.
    /// </summary>
    public class InteractionDocument : Notification
    {
        public InteractionDocument()
        {
            this.Parameters = new DocumentViewData();
        }

        public DocumentViewData Parameters { get; set; }

        public bool TemplateEnabled { get; set; }
    }
}
