/*
 * Builds the inputs for the Malaysian GST filing report: an RDLC template read from an embedded
 * resource into bytes, three report parameters, and two datasets queried for the requested date
 * range. The Unity container must set the injected services through the [Dependency] properties
 * before PrepareData runs. One query returns all filing rows, which are split by tax charge type:
 * collected tax goes to DataSet1 and paid tax goes to DataSet2.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grassland.Domain;

using Grassland.Foundation;

using Microsoft.Practices.Unity;
using System.IO;


namespace Grassland.Business.MY
{
    public class GSTFillingGenerator : IDocumentGenerator
    {
        [Dependency]
        public IServiceBase<Grassland.Enterprise.Domain.CompanyProfile> CompanyProfiles {
            get;
            set;
        }

       
        [Dependency]
        public IGrasslandSecurityGuard SecurityGuard {
            get;
            set;
        }


        [Dependency]
        public IUnityContainer Container
        {
            get;
            set;
        }


        [Dependency]
        public IServiceBase<GSTFillingModel> GSTFillingModels { get; set; }
        public DocumentGenerationData PrepareData(DocumentTemplate template = null, DocumentViewData viewData = null)
        {
            DocumentGenerationData docData = new DocumentGenerationData();

            var executionAssembly = this.GetType().Assembly;
            string reportStream = "Grassland.Business.MY.MalaysianGSTFilling.rdlc";
            // If no embedded resource has this name, the stream is null and the StreamReader
            // constructor below throws.
            var stream = executionAssembly.GetManifestResourceStream(reportStream);

            using (stream)
            {
                using (var reader = new StreamReader(stream))
                {
                    docData.TemplateStream = ReadFully(stream);
                }
            }
            // First throws when no company profile exists, and when there are several, only the
            // first one's name is used.
            var model = CompanyProfiles.GetCollection().First();
            string userName = SecurityGuard.CurrentUser;

            docData.Parameters.Add(new Tuple<string, object>("CompanyName", model.Name));
            docData.Parameters.Add(new Tuple<string, object>("User", userName));
            docData.Parameters.Add(new Tuple<string, object>("DateRange", viewData.Data.DateRange));

           
            {

                Foundation.DTO.QueryModel query = new Foundation.DTO.QueryModel();
                // viewData must be non-null, with Start and End both set, or these casts fail.
                query.StartDate = (DateTime)viewData.Data.Start;
                query.EndDate = (DateTime)viewData.Data.End;
                
                
                var result= GSTFillingModels.Query(query);
                                                                    
                

                // The lists are materialized here, and rows whose Type is neither Collected nor
                // Paid appear in neither dataset.
                docData.Data.Add(new Tuple<string, object>("DataSet1", result.List.Where(x => x.Type == Enterprise.Domain.DTO.TaxChargeType.Collected).ToList()));
                
                docData.Data.Add(new Tuple<string,object>("DataSet2", result.List.Where(x=> x.Type==Enterprise.Domain.DTO.TaxChargeType.Paid).ToList()));


                return docData;

            }


           
        }
        /// <summary>
        /// Copies the stream in 16 KB chunks until Read returns 0, so a 40 KB resource would
        /// typically take reads of 16, 16 and 8 KB.
        /// </summary>
        public static byte[] ReadFully(Stream input)
        {
            byte[] buffer = new byte[16 * 1024];
            using (MemoryStream ms = new MemoryStream())
            {
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }
                return ms.ToArray();
            }
        }
        
    }
}
