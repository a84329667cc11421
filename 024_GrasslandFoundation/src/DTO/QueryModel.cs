using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Diagnostics.CodeAnalysis;

namespace Grassland.Foundation.DTO
{
    /// <summary>
    /// Search, filter and paging criteria sent by a caller; nothing here enforces that StartDate
    /// comes before EndDate or that PageSize is positive.
    /// </summary>
    public class QueryModel : GrasslandEntity
    {
        /// <summary>
        /// Gets or sets the search text.
        /// </summary>
        /// <value>The search text.</value>
        public string SearchText { get; set; }

        /// <summary>
        /// Gets or sets the type of the filter.
        /// </summary>
        /// <value>The type of the filter.</value>
        public string FilterType { get; set; }

        /// <summary>
        /// Gets or sets the start date.
        /// </summary>
        /// <value>The start date.</value>
        public DateTime StartDate { get; set; }

        /// <summary>
        /// Gets or sets the end date.
        /// </summary>
        /// <value>The end date.</value>
        public DateTime EndDate { get; set; }

        /// <summary>
        /// Gets or sets the type of the search.
        /// </summary>
        /// <value>The type of the search.</value>
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets the type of the query.
        /// </summary>
        /// <value>The type of the query.</value>
        public string QueryType { get; set; }

        /// <summary>
        /// Gets or sets the sorting array.
        /// </summary>
        /// <value>The sorting field.</value>
        public string Sort { get; set; }

        /// <summary>
        /// Gets or sets the sort direction.
        /// </summary>
        /// <value>The sort direction.</value>
        public QuerySortDirection SortDirection { get; set; }

        /// <summary>
        /// Gets or sets the payload of any additional parameters.
        /// </summary>
        /// <value>The payload.</value>
        public Dictionary<string, string> Payload { get; set; }
    
        /// <summary>
        /// Gets or sets the query payload - usually some sort of complex type that needs to
        /// be accessed within a query.
        /// </summary>
        /// <value>The query payload.</value>
        public Dictionary<string, object> QueryPayload { get; set; }

        #region Stored Procedure Parameters

        /// <summary>
        /// Gets or sets the query.
        /// </summary>
        /// <value>The query.</value>
        public string Query { get; set; }

        /// <summary>
        /// Gets or sets the additional predicate.
        /// </summary>
        /// <value>The additional predicate.</value>
        public string AdditionalPredicate { get; set; }

        /// <summary>
        /// Gets or sets the archive.
        /// </summary>
        /// <value>The archive.</value>
        public bool? Archive { get; set; }

        #endregion

        /// <summary>
        /// Gets or sets the pagination.
        /// </summary>
        /// <value>The pagination required.</value>
        public bool Pagination { get; set; }
        
        /// <summary>
        /// Gets or sets the size of the page.
        /// </summary>
        /// <value>The size of the page.</value>
        public int PageSize { get; set; }

        /// <summary>
        /// Gets or sets the current page.
        /// </summary>
        /// <value>The current page.</value>
        public int CurrentPage { get; set; }

        /// <summary>
        /// Gets or sets the query includes.
        /// </summary>
        /// <value>The includes.</value>
        public string[] Includes { get; set; }

        /// <summary>
        /// Gets or sets the minimum value for range based filters.
        /// </summary>
        /// <value>The minimum.</value>
        public Nullable<double> Minimum { get; set; }

        /// <summary>
        /// Gets or sets the maximum value for range based filters.
        /// </summary>
        /// <value>The maximum.</value>
        public Nullable<double> Maximum { get; set; }

        /// <summary>
        /// Gets or sets the flag values.
        /// </summary>
        /// <value>The Flag Values.</value>
        public int[] FlagValues { get; set; }

        /// <summary>
        /// Gets or sets the multiple filters.
        /// </summary>
        /// <value>The multiple filters.</value>
        public List<QueryModelDetail> MultipleFilters { get; set; }
    }

    /// <summary>
    /// One criterion among MultipleFilters; Optional marks a criterion the caller does not require.
    /// </summary>
    public class QueryModelDetail
    {
        /// <summary>
        /// Gets or sets the query parameter type.
        /// </summary>
        /// <value>The type.</value>
        public string ParameterType { get; set; }

        /// <summary>
        /// Gets or sets the name of the query parameter.
        /// </summary>
        /// <value>The name.</value>
        public string ParameterName { get; set; }

        /// <summary>
        /// Gets or sets the enum value.
        /// </summary>
        /// <value>The enum value.</value>
        public string EnumValue { get; set; }

        /// <summary>
        /// Gets or sets the query text.
        /// </summary>
        /// <value>The query text.</value>
        public string QueryText { get; set; }

        /// <summary>
        /// Gets or sets the earliest date range.
        /// </summary>
        /// <value>The start date.</value>
        public DateTime StartDate { get; set; }

        /// <summary>
        /// Gets or sets the latest date range.
        /// </summary>
        /// <value>The end date.</value>
        public DateTime EndDate { get; set; }

        /// <summary>
        /// Gets or sets the query.
        /// </summary>
        /// <value>The query.</value>
        public string Query { get; set; }

        /// <summary>
        /// Gets or sets the minimum.
        /// </summary>
        /// <value>The minimum.</value>
        public Nullable<double> Minimum { get; set; }

        /// <summary>
        /// Gets or sets the maximum.
        /// </summary>
        /// <value>The maximum.</value>
        public Nullable<double> Maximum { get; set; }

        /// <summary>
        /// Gets or sets the flag values.
        /// </summary>
        /// <value>The Flag Values.</value>
        public int[] FlagValues { get; set; }

        /// <summary>
        /// Gets or sets a value indicating if the criteria is optional.
        /// </summary>
        /// <value>The Optional field (true/false).</value>
        public bool Optional { get; set; }
    }
}
