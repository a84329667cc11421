/*
 * Reports purchase order and goods received events for an integrated requisition to an external
 * system over HTTP. Both settings are read once in the constructor. Each public method reads the
 * requisition's IntegrationId and passes it to updateSystem, along with a fixed status code and
 * the document's DocumentId. updateSystem issues a GET and blocks until the response arrives.
 */
using ObsaLin.Common;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Microsoft.Practices.Unity;
using System.Net.Http;
using System.Net.Http.Headers;

namespace GarbeZo.Services
{
    public class PurchaseRequisitionIntegrationService
    {
        private string urlAddress = string.Empty;
        private string partOrderUpdateApi = string.Empty;

        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        /// <summary>
        /// Settings are captured at construction, so later configuration changes do not reach an
        /// existing instance.
        /// </summary>
        public PurchaseRequisitionIntegrationService(IConfigurationManager configurationManager)
        {
            this.urlAddress = configurationManager.Set<CRMConfiguration>().Get<string>(x => x.SystemIntegration.ExternalSystemUrl);
            this.partOrderUpdateApi = configurationManager.Set<CRMConfiguration>().Get<string>(x => x.SystemIntegration.SalesDocumentApi);
        }

        public void SubmitPurchaseOrder(PurchaseRequisition pr, PurchaseOrder po)
        {
            int id = pr.Dynamic.GetProperty<int>("IntegrationId");
            updateSystem(id, 2, po.DocumentId);
        }

        public void SubmitGoodsReceived(PurchaseRequisition pr, GoodsReceivedNote po)
        {
            int id = pr.Dynamic.GetProperty<int>("IntegrationId");
            updateSystem(id, 3, po.DocumentId);
        }

        /// <summary>
        /// For example, id 15, status 2 and document PO-7 give
        /// /ServiceSystemService/partOrder/15/2/PO-7. The document text is inserted as is. Because
        /// the path starts with a slash, it replaces any path part of the base URL.
        /// </summary>
        void updateSystem(int id, int status, string document)
        {
            using (var client = new HttpClient())
            {
                client.BaseAddress = new System.Uri(this.urlAddress);
                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                HttpResponseMessage response = client.GetAsync($"/ServiceSystemService/partOrder/{id}/{status}/{document}").Result;
                if (response.IsSuccessStatusCode)
                {
                    var product = response.Content.ReadAsAsync<string>();
                }
            }
        }
    }
}
