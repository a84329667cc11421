/*
 * Query model that adds a start date and an end date to the base query, so it can select a date
 * range.
 */
using System;
using Grassland.Foundation.DTO;

namespace Grassland.Enterprise.Domain.DTO.QueryModels
{
    public class DocumentQueryModel : QueryModel
    {
        /// <summary>
        /// 起始日期
        /// </summary>
        public DateTime Start { get; set; }
        /// <summary>
        /// 结束日期
        /// </summary>
        public DateTime End { get; set; }
    }
}
