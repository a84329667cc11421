/*
 * Saves company branches, tying each one to the first stored company profile and, for new
 * branches, optionally creating a store and a sales bill document control. SubmitCore fills
 * CompanyId and, on insert, StoreId on the model before handing it to the base save. Submit wraps
 * the base submit and, for new branches, registers a document control keyed by the saved branch's
 * Id. Both steps read their on/off flags from the Branch section of EnterpriseConfiguration.
 */
using System.Linq;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Microsoft.Practices.Unity;
using Grassland.Enterprise.Common;

namespace ObsaLin.Services
{
    public class CompanyBranchService : Grassland.Services.ServiceBase<CompanyBranch>
    {
        [Dependency]
        public IServiceBase<CompanyProfile> CompanyProfiles { get; set; }

        [Dependency]
        public IServiceBase<Store> Stores { get; set; }

        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        protected override void SubmitCore(IGrasslandDataContext entities, CompanyBranch model)
        {
            // if the company branch is new, 
            // add a store for the company and update CompanyBranch.StoreId
            var insertMode = model.Id == 0;

            // First() throws when no company profile exists, and any CompanyId the caller set is
            // overwritten with this profile's Id.
            var company = this.CompanyProfiles.GetCollection().First();
            model.CompanyId = company.Id;

            if (insertMode)
            {
                // submit a store for the company
                var isHasStore = ConfigurationManager.Set<EnterpriseConfiguration>().Get(x => x.Branch.HasStore);

                if (isHasStore)
                {
                    // The store is saved through its own service before the branch. A branch named
                    // "North" gets a store described as "North's Store".
                    var store = this.Stores.Submit(new Store { Name = model.Name, Description = model.Name + "'s Store" });
                    model.StoreId = store.Id;
                }
            }

            base.SubmitCore(entities, model);
        }

        public override CompanyBranch Submit(CompanyBranch model)
        {
            // Captured before base.Submit so the check reflects the model exactly as the caller
            // passed it.
            var insertMode = model.Id == 0;

            var result = base.Submit(model);

            if (insertMode)
            {
                // check whether to create separate SalesBill Document Control
                var isSeparateSalesBill = ConfigurationManager.Set<EnterpriseConfiguration>().Get(x => x.Branch.SeparateSalesBill);
                if (isSeparateSalesBill)
                {
                    // create new Document Control for the company branch
                    string branchDocControlId = string.Format("{0}-SalesBill", result.Id);

                    // The existence check stops a second control from being added for the same
                    // key.
                    if (!this.DocumentService.CheckDocumentControlExists(branchDocControlId))
                    {
                        // Name.First() takes the first character and throws on an empty name. For
                        // "North" the pattern is "N {0:D5}", which as a .NET format turns 42 into
                        // "N 00042", and "-{0:D2}" turns 3 into "-03".
                        this.DocumentService.AddDocumentControl(branchDocControlId
                            , string.Format("{0}-SalesBill", result.Name)
                            , result.Name.First() + " {0:D5}"
                            , "-{0:D2}");
                    }
                }
            }

            return result;
        }

        protected override string entitySetName
        {
            get { return "CompanyBranches"; }
        }
    }
}
