/*
 * Prism module that, once initialized, maps the stock service interface to ProductService in the
 * Unity container and then makes sure every ERPDocumentType value that has a format has a document
 * control. Initialize relies on Container having been injected through [Dependency].
 */
using GarbeZo.Applications;
using Grassland.Declarative;
using Grassland.Enterprise.Applications;
using Grassland.Enterprise.Domain;
using GarbeZo.Common;
using Grassland.Foundation;
using Grassland.Services;
using Grassland.Utilities;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Unity;
using System;

namespace GarbeZo.Applications
{
    /// <summary>
    /// ERP 数据准备模块
    /// </summary>
    public class ERPDataPreparationModule : IModule
    {
        /// <summary>
        /// 依赖容器
        /// </summary>
        [Dependency]
        public IUnityContainer Container
        {
            get;
            set;
        }

        /// <summary>
        /// 公司简档服务
        /// </summary>
        [Dependency]
        public IAsyncServiceBase<CompanyProfile> CompanyProfiles
        {
            get;
            set;
        }

        /// <summary>
        /// 初始化模块
        /// </summary>
        public void Initialize()
        {
            // The stock posting of the stock receive, issue and transfer services (023 ProductService).
            Container.RegisterType<ObsaLin.Common.IProductStockService, GarbeZo.Services.ProductService>();
            prepareDocumentControl();
        }

        // 预先创建文档编构操作器
        private void prepareDocumentControl()
        {
            var DocumentControlService = Container.Resolve<GrasslandDocumentService>();
            // Enumerating the Array returns each enum value as an object, so the format and
            // display-name helpers below are called on the object.
            var DocumentTypes = Enum.GetValues(typeof(ERPDocumentType));
            // Values with a null format are skipped. The existence check is keyed by the enum
            // name, so a later start adds nothing for types created earlier.
            foreach (var DocumentType in DocumentTypes)
                if ( DocumentType.GetFormat() != null && !DocumentControlService.CheckDocumentControlExists(DocumentType.ToString()))
                    DocumentControlService.AddDocumentControl(DocumentType.ToString(), DocumentType.GetDisplayName(), DocumentType.GetFormat(), DocumentType.GetRevisionFormat());

        }
    }
}
