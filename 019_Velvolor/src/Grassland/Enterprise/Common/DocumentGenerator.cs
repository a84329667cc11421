using Microsoft.Practices.Unity;
using System.Linq;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Domain;

namespace Grassland.Enterprise.Common
{
    /// <summary>
    /// This is a base class which provide general and basic function
    /// to support document generation service
    /// All document generation service should derive from this class
    /// </summary>
    public abstract class DocumentGenerator<T> : IDocumentGenerator<T>
    {
        /// <summary>
        /// Unity dependency injection container of the entire Grassland framework
        /// </summary>
        [Dependency]
        public IUnityContainer Container { get; set; }

        /// <summary>
        /// Process cumulative totals of specified fields found in lines
        /// </summary>
        [Dependency]
        public ReportSummaryProcessor SummaryProcessor { get; set; }

        /// <summary>
        /// Configuration manager which provide support to query configuration
        /// values from the server in current scope (global, branch, station)
        /// </summary>
        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        /// <summary>
        /// Falls back to a placeholder profile named "(Company not set)" when no profile exists, so
        /// callers never get null; only the first profile returned is used.
        /// </summary>
        public virtual CompanyProfile Company
        {
            get
            {
                // This resolved configuration manager is not used by the getter.
                var cm = Container.Resolve<IConfigurationManager>();
                var result = Container.Resolve<IServiceBase<CompanyProfile>>().GetCollection(null, null).FirstOrDefault();
                if (result == null)
                {
                    result = new CompanyProfile() { Name = "(Company not set)" };
                }

                return result;
            }
        }

        /// <summary>
        /// Read through the security guard on every access, so it reflects the user of the current
        /// call.
        /// </summary>
        public string User
        {
            get
            {
                var sg = Container.Resolve<IGrasslandSecurityGuard>();
                return sg.CurrentUser;
            }
        }

        /// <summary>
        /// Returns null when no control matches the name; SingleOrDefault throws if more than one
        /// control has the same document type name.
        /// </summary>
        protected DocumentControl getDocumentControl(string documentName)
        {
            var docControlQuery = Container.Resolve<IServiceBase<DocumentControl>>();
            return docControlQuery.GetCollection(null, "Template").Where(x => x.DocumentTypeName == documentName).SingleOrDefault();
        }

        /// <summary>
        /// Prepares data with no subject, passing default(T), which is null for reference types, so
        /// implementations must handle a missing subject.
        /// </summary>
        public virtual DocumentGenerationData PrepareData(DocumentTemplate template = null, DocumentViewData viewData = null)
        {
            return PrepareDataForTemplate(default(T), template, viewData);
        }

        /// <summary>
        /// Implemented by each generator to build the data for one subject; the template and view
        /// data may be null.
        /// </summary>
        public abstract DocumentGenerationData PrepareDataForTemplate(T subject, DocumentTemplate template = null, DocumentViewData viewData = null);
    }
}
