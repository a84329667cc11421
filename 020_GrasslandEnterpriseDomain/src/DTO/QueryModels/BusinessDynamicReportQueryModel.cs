/*
 * Query model that bundles a stored dynamic report entity with string-keyed input values, so one
 * request carries both the report's definition and its parameters.
 */
using System.Collections.Generic;
using Grassland.Domain;
using Grassland.Foundation.DTO;

namespace Grassland.Enterprise.Domain.DTO.QueryModels
{
    public class BusinessDynamicReportQueryModel : QueryModel
    {
        /// <summary>
        /// 用于传入报表中所需要的参数
        /// </summary>
        public Dictionary<string, object> Inputs { get; set; }
        /// <summary>
        /// 原始的BusinessDynamicReport实体数据
        /// </summary>
        public BusinessDynamicReport DynamicReport { get; set; }
    }
}
