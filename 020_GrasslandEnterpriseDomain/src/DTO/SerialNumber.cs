/*
 * Holds a single integer counter, LatestSerialNumber, on a standard entity.
 */
using Grassland.Domain;

namespace Grassland.Enterprise.Domain.DTO
{
    public class SerialNumber : GrasslandStandardEntity
    {
        public int LatestSerialNumber
        {
            get; set;
        }
    }
}
