/*
 * Base class for building document data from a subject of type T; Unity injects the container, and
 * the helpers resolve services from it on every access. Subclasses supply the template data.
 */
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Microsoft.Practices.Unity;
using System.Linq;

namespace ObsaLin.Common
{
    public abstract class DocumentGenerator<T>
    {
        [Dependency]
        public IUnityContainer Container { get; set; }

        public CompanyProfile Company { get
            {
                // Resolved again on each read; First throws when the profile collection is empty.
                return Container.Resolve<IAsyncServiceBase<CompanyProfile>>().GetCollection().First();
            }
        }
        public string User
        {
            get
            {
                return Container.Resolve<IGrasslandSecurityGuard>().CurrentUser;
            }
        }
        
        public abstract DocumentGenerationData PrepareDataForTemplate(T subject, DocumentTemplate template = null, DocumentViewData viewData = null);

        protected DocumentControl getDocumentControl(string documentName)
        {
            // Loads controls with their Template expanded; gives null when none match, and throws
            // when more than one control shares the name.
            return (from x in Container.Resolve<IServiceBase<DocumentControl>>().GetCollection(expands :new[] { "Template" })
                    where x.DocumentTypeName == documentName
                    select x).SingleOrDefault();
        }
    }
}
