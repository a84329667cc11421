/*
 * Declares an empty report DTO type that adds nothing to GrasslandDTOEntity.
 */
using Grassland.Domain.DTO;

namespace Grassland.Enterprise.Domain.DTO
{
    public class GenericReportDTO : GrasslandDTOEntity
    {
    }
}
