using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;

namespace Grassland.Applications
{
    /// <summary>
    /// A composite event of InteractionDocument
    /// </summary>
    public class DocumentGenerationEvent : CompositePresentationEvent<InteractionDocument>
    {
        /// <summary>
        /// Published through Prism's event aggregator with an InteractionDocument as payload.
        /// </summary>
        public DocumentGenerationEvent() { }
    }
}
