using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Diagnostics.CodeAnalysis;

namespace Grassland.Foundation.DTO
{
    /// <summary>
    /// A single page of results along with paging facts; TotalItems counts every match, not only
    /// the items in List.
    /// </summary>
    [DataContract(IsReference = true)]
    public class ResultSet<T> : GrasslandEntity, IResultSet<T> where T : GrasslandEntity 
    {
        /// <summary>
        /// The number of results to return per individual page.
        /// </summary>
        /// <value></value>
        [DataMember]
        public Int32 PageSize { get; set; }

        /// <summary>
        /// The current page number.
        /// </summary>
        /// <value></value>
        [DataMember]
        public Int32 CurrentPage { get; set; }

        /// <summary>
        /// The total number of items given the query.
        /// </summary>
        /// <value>The total results.</value>
        [DataMember]
        public Int32 TotalItems { get; set; }

        /// <summary>
        /// The collection of results
        /// </summary>
        [DataMember]
        public IEnumerable<T> List { get; set; }

    }
}
