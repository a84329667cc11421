/*
 * A form extension for work-in-progress documents. When a document is chosen, it loads each of
 * that document's stocks with Product and Serials and publishes an ItemConfirmEvent for each one.
 * If the CRM configuration enables system integration, it also links the matching
 * SystemIntegrationDocument to the current form model through dynamic properties and appends the
 * document's name to the model's Remark. SetModel has to supply the model first, or the writes to
 * the model are skipped. ModelSaved and SavingModel do nothing. The search view model in the same
 * file queries its service only for non-empty text.
 */
using Grassland.Applications;
using Grassland.Declarative;
using Grassland.Domain;
using Grassland.Foundation;
using Grassland.Infrastructure.Event;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.ViewModel;
using System;
using System.Linq;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using ObsaLin.Common;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;

namespace Grassland.Enterprise.Applications
{
    [QuickPropertyChanged]
    public class WorkInProgressAutoFillExVM : NotificationObject, IFormExtension
    {
        /// <summary>
        /// The model that the DocumentId setter and systemIntegration both write to.
        /// </summary>
        public IExtensible currentModel;
        public WorkInProgressAutoFillExVM()
        {

        }


        public virtual void OnPropertyChanged(string propertyName)
        {
            this.RaisePropertyChanged(propertyName);
        }

        public void ModelSaved<T>(T model)
        {
        }

        public void SavingModel<T>(T model)
        {
        }

        public void SetModel<T>(T model)
        {
            // Models that do not implement IExtensible leave currentModel null; DocumentId and
            // systemIntegration then skip their writes.
            currentModel = model as IExtensible;
        }

        #region ObviousProperties
        [Dependency]
        public WorkInProgressDocumentSearchVM WIPDocumentSearch { get; set; }

        [Dependency]
        public IEventAggregator EventService { get; set; }

        [Dependency]
        public IServiceBase<Stock> Stocks { get; set; }

        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }
        [Dependency]
        public IUnityContainer Container { get; set; }

        private string documentId;
        public string ViewName => "Work In Progress Search";

        public string DocumentId
        {
            get
            {
                return documentId;
            }

            set
            {
                documentId = value;
                // The id is stored under the model's "WorkInProgressDocument" dynamic property, so
                // the model carries it along with the field.
                if (currentModel != null)
                    currentModel.Dynamic.SetProperty("WorkInProgressDocument", value);
                RaisePropertyChanged(() => DocumentId);
            }
        }
        private WorkInProgressDocumentSelectionItem selectedDocument;

        public WorkInProgressDocumentSelectionItem SelectedDocument
        {
            get
            {
                return selectedDocument;
            }

            set
            {
                // Setting a non-null document runs confirm at once, so assigning the same document
                // again publishes its stocks again. Setting null only clears the field, and no
                // property change is raised either way.
                selectedDocument = value;
                if (selectedDocument != null)
                {
                    confirm(selectedDocument);

                }
            }
        }

        void confirm(WorkInProgressDocumentSelectionItem selectedDocument)
        {
            // Each stock is fetched again by Id with Product and Serials included, so subscribers
            // receive those related records. A document with 3 stocks makes 3 lookups and
            // publishes 3 events, in the order of its Stocks.
            var includes = new[] { "Product", "Serials" };
            selectedDocument.Stocks.ToList().ForEach(x => {
                var item = this.Stocks.GetItemById(x.Id, includes);
                this.EventService.GetEvent<ItemConfirmEvent<Stock>>().Publish(item);
            });
            if (ConfigurationManager.Set<CRMConfiguration>().Get(x => x.SystemIntegration.Enable))
            {
                systemIntegration(selectedDocument);
            }
        }

        private void systemIntegration(WorkInProgressDocumentSelectionItem selectedDocument)
        {
            if (this.currentModel != null && ConfigurationManager.Set<CRMConfiguration>().Get(x => x.SystemIntegration.Enable))
            {
                // The document service is resolved from the container on each call instead of
                // being injected.
                var documentService = Container.Resolve<IServiceBase<SystemIntegrationDocument>>();
                var document = documentService.GetItem(selectedDocument.DocumentId);
                if (document != null)
                {
                    this.currentModel.Dynamic.SetProperty("LinkedDocument", document.DocumentName);
                    this.currentModel.Dynamic.SetProperty("LinkedDocumentId", document.Id);
                    if (this.currentModel is GrasslandDocumentable)
                    {
                        // A null or empty Remark is set to an empty string, and then the name is
                        // appended with no separator. A Remark of "abc" and a document named
                        // "DOC1" give "abcDOC1". Choosing a second document appends its name as
                        // well.
                        if (string.IsNullOrEmpty((this.currentModel as GrasslandDocumentable).Remark))
                            (this.currentModel as GrasslandDocumentable).Remark = string.Empty;
                        (this.currentModel as GrasslandDocumentable).Remark += document.DocumentName;
                    }
                }
                else
                {
                    // If no integration document matches, both link properties are removed so a
                    // link from an earlier choice does not stay. Names already appended to Remark
                    // are kept.
                    this.currentModel.Dynamic.RemoveProperty("LinkedDocument");
                    this.currentModel.Dynamic.RemoveProperty("LinkedDocumentId");
                }
            }
        }
        #endregion

    }

    public class WorkInProgressDocumentSearchVM : GrasslandEntitySearchVM<WorkInProgressDocumentSelectionItem>
    {
        public WorkInProgressDocumentSearchVM() : base(null, null, null) { }

        protected override void query(string item)
        {
            // Null or empty search text leaves QueryCollection unchanged, so the earlier results
            // remain in place.
            if (!string.IsNullOrEmpty(item))
                this.QueryCollection = base.Service.GetCollection(item);
        }
    }
}
