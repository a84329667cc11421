/*
 * Company profile service that adds nothing to ObsaLinService's behaviour.
 */
using System.Web;
using Grassland.Enterprise.Domain;

namespace ObsaLin.Services
{
    public class CompanyProfileService : ObsaLinService<CompanyProfile>
    {

    }
}
