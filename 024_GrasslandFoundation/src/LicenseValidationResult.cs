/*
 * Plain result holder with two flags and a message, all settable.
 */
namespace Grassland.Foundation
{
     public  class LicenseValidationResult
     {
        public bool Success { get; set; }

        public bool Trial { get; set; }

        public string Message { get; set; }
     }
}
