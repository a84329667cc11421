namespace Grassland.Services
{
    using Foundation;
    using Domain;
    using Foundation.DTO;
    using Domain.DTO;
    using Microsoft.Practices.Unity;

    public partial class DTOServiceBase<T> : IServiceBase<T>
        where T : GrasslandDTOEntity, new()
    {
    }
}
