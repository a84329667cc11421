using System;

namespace Grassland.Declarative
{
    /// <summary>
    /// Marker of the product's licence protection on a class (008 and 031 name it through
    /// Grassland.Declarative). Nothing in the code reads it; it neither checks nor grants a licence.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class LicenseCheckAttribute : Attribute { }
}

namespace Grassland.License
{
    /// <summary>
    /// Marker of the product's licence protection on a method. Nothing in the code reads it; it
    /// neither checks nor grants a licence, and its arguments are kept as written, undecoded.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class LicenseKeyAttribute : Attribute
    {
        public LicenseKeyAttribute(string license, string key)
        {
            this.License = license;
            this.Key = key;
        }

        public string License { get; private set; }

        public string Key { get; private set; }
    }
}
