/*
 * Wraps the base collection query for document templates and sets FileStream to null on each
 * template it enumerates before handing the collection back. Only collection queries go through
 * this override.
 */
using Grassland.Domain;
using Grassland.Foundation;
using Grassland.Services;
using System.Collections.Generic;
using System.Linq;


namespace ObsaLin.Services
{
    /// <summary>
    ///  单据模板服务
    /// </summary>
    public class DocumentTemplateService
        : ServiceBase<DocumentTemplate>
    {
        /// <summary>
        ///  获得集合
        /// </summary>
        /// <param name="query">查询</param>
        /// <param name="includes">需要加载的属性集合</param>
        /// <returns>符合查询条件的实体集合</returns>
        public override IEnumerable<DocumentTemplate> GetCollection(string query = null, string[] includes = null)
        {
            var rst = base.GetCollection(query, includes);
            // ToList enumerates the results so each template's FileStream can be cleared.
            rst.ToList().ForEach(x=>x.FileStream=null);
            return rst;
        }
    }
}
