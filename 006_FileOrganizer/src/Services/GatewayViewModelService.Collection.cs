using FileOrganizer.Domains.DTO;
using System;

namespace FileOrganizer.Services
{
    /// <summary>
    /// The rest of ICollectionService: gateway view models are not stored.
    /// </summary>
    public partial class GatewayViewModelService
    {
        public void Delete(GatewayViewModel item) => throw new NotSupportedException("A gateway view model is not stored.");
    }
}
