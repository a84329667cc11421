/*
 * License checking: Validate, CheckLicense with an optional reload, feature lookup by key, and a
 * Rechecking flag.
 */
namespace Grassland.Foundation
{
    using System;

    public interface ILicenseManager
    {
        bool Rechecking { get; }
        void Validate();
        LicenseValidationResult CheckLicense(bool reload = false);
        String GetFeatures(string key);
    }
}
