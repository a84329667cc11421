/*
 * Turns one DocumentViewData into report data or template-generation data.
 */
using System;
using System.Collections.Generic;

namespace Grassland.Foundation
{
    public interface IDocumentViewModule
    {
        /// <summary>
        /// Returns a string plus two lists of string-keyed object pairs.
        /// </summary>
        Tuple<string, List<Tuple<string, object>>, List<Tuple<string, object>>> GetReportData(DocumentViewData viewData);

        DocumentGenerationData PrepareDataForTemplate(DocumentViewData viewData);
    }
}
