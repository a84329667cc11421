/*
 * Finds the document generator for a request and gets its prepared data. A target type that is
 * itself a generator is resolved directly, while any other target type T resolves
 * IDocumentGenerator<T>. Requests arrive either through two events, whose handler publishes the
 * data together with the request for display, or through a direct call that returns the data.
 * Generator lookup and template reading are the same on both paths.
 */
using System;
using System.Collections.Generic;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;
using Grassland.Applications;
using Grassland.Foundation;
using Grassland.Infrastructure.Event;
using Grassland.Domain;
using System.Windows;

namespace Grassland
{
    public class GrasslandDocumentViewManager : IDocumentViewManager
    {
        public GrasslandDocumentViewManager(IEventAggregator eventService)
        {
            // Both events end in the same handler; DocumentGenerationEvent carries the request in
            // its Parameters.
            eventService.GetEvent<GrasslandDocumentEvent>().Subscribe(documentEventProcess);
            eventService.GetEvent<DocumentGenerationEvent>().Subscribe(x => documentEventProcess(x.Parameters));
        }

        [Dependency]
        public IUnityContainer Container { get; set; }
        [Dependency]
        public IEventAggregator EventManager { get; set; }
        [Dependency]
        public ExceptionManager ExceptionManager { get; set; }

        private void documentEventProcess(DocumentViewData viewData)
        {
            IDocumentGenerator documentSource = null;
            // A null TargetType fails both tests, so no generator is found and nothing is
            // published.
            if (typeof(IDocumentGenerator).IsAssignableFrom(viewData.TargetType))
            {
                documentSource = Container.Resolve(viewData.TargetType) as IDocumentGenerator;
            }
            else if (viewData.TargetType != null)
            {
                var generatorType = typeof(IDocumentGenerator<>);
                generatorType = generatorType.MakeGenericType(viewData.TargetType);

                // A failed resolve, such as no generator registered for the type, goes to the
                // "GrasslandPolicy" exception policy and the request is dropped. GetDocumentData
                // instead lets the failure reach its caller.
                try
                {
                    documentSource = Container.Resolve(generatorType) as IDocumentGenerator;
                }
                catch (Exception ex)
                {
                    ExceptionManager.HandleException(ex, "GrasslandPolicy");
                    return;
                }
            }
            DocumentTemplate template = null;
            // Data is tested as a string-keyed dictionary before its dynamic Template member is
            // read. If the key is missing, or its value is not a DocumentTemplate, the template
            // stays null.
            if (((IDictionary<string, Object>)viewData.Data).ContainsKey("Template"))
                template = viewData.Data.Template as DocumentTemplate;
            DocumentGenerationData generatedData = documentSource != null ? documentSource.PrepareData(template, viewData) : null;

            if (generatedData != null)
            {
                var tuple = new Tuple<DocumentGenerationData, DocumentViewData>(generatedData, viewData);
                EventManager.GetEvent<ShowTemplatedDocumentEvent>().Publish(tuple);
            }
        }

        /// <summary>
        /// Returns null when no generator is found or the generator prepares nothing.
        /// </summary>
        public DocumentGenerationData GetDocumentData(DocumentViewData viewData)
        {
            IDocumentGenerator documentSource = null;
            if (typeof(IDocumentGenerator).IsAssignableFrom(viewData.TargetType))
            {
                documentSource = Container.Resolve(viewData.TargetType) as IDocumentGenerator;
            }
            else if (viewData.TargetType != null)
            {
                var generatorType = typeof(IDocumentGenerator<>);
                generatorType = generatorType.MakeGenericType(viewData.TargetType);

                documentSource = Container.Resolve(generatorType) as IDocumentGenerator;
            }
            DocumentTemplate template = null;
            if (((IDictionary<string, Object>)viewData.Data).ContainsKey("Template"))
                template = viewData.Data.Template as DocumentTemplate;

            if(documentSource != null)
            {
                DocumentGenerationData generatedData = documentSource.PrepareData(template, viewData);        
                if (generatedData != null)
                    return generatedData;
            } 

            return null;
        }

    }
}
