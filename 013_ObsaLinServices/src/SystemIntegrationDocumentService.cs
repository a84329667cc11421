/*
 * Talks to an external system over HTTP with JSON, using a base URL read from CRMConfiguration
 * when the service is constructed. GetItem calls RunAsync, which GETs the searchUnpaid path for
 * the given id and reads back a list of (int, string) tuples. GetItem blocks on that task and
 * accepts only a single entry whose name matches the id. Submit reports a payment by encoding the
 * document id, name, price and payer into the path of a GET request to the paid endpoint. Each
 * call creates its own HttpClient with the base address and a JSON Accept header, and the
 * remaining members throw NotImplementedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ObsaLin.Common;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using System.Net.Http;
using System.Net.Http.Headers;
using Grassland.Enterprise.Domain.DTO;
using System.Web;

namespace ObsaLin.Services
{
    public class SystemIntegrationDocumentService : 
        IServiceBase<Grassland.Enterprise.Domain.DTO.SystemIntegrationDocument>,
        ICollectionService<Grassland.Enterprise.Domain.DTO.SystemIntegrationDocument>,
       IDeleteService<Grassland.Enterprise.Domain.DTO.SystemIntegrationDocument>
    {
        #region Constructor
        /// <summary>
        /// The configuration is read once, here. urlAddress must be an absolute URI, otherwise new
        /// Uri throws on every request.
        /// </summary>
        public SystemIntegrationDocumentService(IConfigurationManager configurationManager)
        {
            urlAddress = configurationManager.Set<CRMConfiguration>().Get(x => x.SystemIntegration.ExternalSystemUrl);
            salesDocumentApi = configurationManager.Set<CRMConfiguration>().Get(x => x.SystemIntegration.SalesDocumentApi);
            salesDocumentSearchApi = configurationManager.Set<CRMConfiguration>().Get(x => x.SystemIntegration.SalesDocumentSearchApi);
        }
        #endregion

        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        #region IReadService Members
        public Grassland.Enterprise.Domain.DTO.SystemIntegrationDocument GetItem(string id, string[] includes = null)
        {
            var value = RunAsync(id);
            // A match needs exactly one returned entry whose name equals id, ignoring case. For
            // example, id "inv-7" with the response [(42, "INV-7")] gives Id 42 and DocumentName
            // "INV-7". Zero entries, two or more entries, or a null result from a failed status
            // all lead to null.
            if (value.Result !=  null && value.Result.Count == 1 && value.Result.First().Item2.ToLower() == id.ToLower())
            {
                return new Grassland.Enterprise.Domain.DTO.SystemIntegrationDocument { Id = value.Result.First().Item1, DocumentName = value.Result.First().Item2 };
            }

            return null;
        }

        /// <summary>
        /// Returns null when the status code is not a success. The Accept list is cleared before
        /// JSON is added, so application/json is the only type requested.
        /// </summary>
        private async Task<List<Tuple<int, string>>> RunAsync(string id)
        {
            using (var client = new HttpClient())
            {
                client.BaseAddress = new Uri(urlAddress);
                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                // The id is URL encoded before being placed into the path.
                var response = client.GetAsync(string.Format("/ServiceSystemService/searchUnpaid/{0}", Uri.EscapeDataString(id))).Result;
                if (response.IsSuccessStatusCode)
                {
                    // ReadAsAsync parses the JSON body into tuples. GetItem treats Item1 as the
                    // document id and Item2 as its name.
                    var result = await response.Content.ReadAsAsync<List<Tuple<int, string>>>();

                    return result;

                }

                return null;
            }
        }

        public SystemIntegrationDocument GetItemById(int? id, string[] includes = null)
        {
            throw new NotImplementedException();
        }

        public IResultSet<SystemIntegrationDocument> Query(QueryModel query)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region ICreateService Members
        public SystemIntegrationDocument Submit(SystemIntegrationDocument model)
        {
            using (var client = new HttpClient())
            {
                client.BaseAddress = new Uri(urlAddress);
                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                string url = string.Format("/ServiceSystemService/paid/{0}/{1}/{2}/{3}",
                                           model.Id,
                                           HttpUtility.UrlEncode(model.SystemDocumentName),
                                           model.Price,
                                           HttpUtility.UrlEncode(model.PaidBy.Replace(@"\","-")));
                // On a success status the submitted model is returned unchanged, and any other
                // status returns null.
                var response = client.GetAsync(url).Result;
                if (response.IsSuccessStatusCode)
                {
                    var result = response.Content.ReadAsAsync<string>();
                    
                    return model;
                }

                return null;
            }
        }
        #endregion

        #region ICollectionService<SystemIntegrationDocument> Members

        public IEnumerable<SystemIntegrationDocument> GetCollection(string query = null, string[] includes = null)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region IDeleteService<SystemIntegrationDocument> Members


        public void Delete(SystemIntegrationDocument item)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region ConfigSettings
        /// <summary>
        /// Base address for both the search and the payment requests, set only in the constructor.
        /// </summary>
        private string urlAddress;
        private string salesDocumentSearchApi;
        private string salesDocumentApi;

        
        #endregion

    }
}
