/*
 * Settable holder for a client string, data-preparation flag and product code.
 */
namespace Grassland.Foundation
{
    public class GrasslandConfiguration
    {
        public string Client { get; set; }

        public bool DataPreparation { get; set; }

        public string ProductCode { get; set; }
    }
}
