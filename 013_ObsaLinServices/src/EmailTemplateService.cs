/*
 * Exposes EmailTemplate entities through ObsaLinService with no added behaviour.
 */
namespace ObsaLin.Services
{
    using Grassland.Enterprise.Domain;
    using Grassland.Foundation;
    
    public class EmailTemplateService : ObsaLinService<EmailTemplate>
    {
    }
}
