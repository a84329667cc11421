// Stand-in for Portable.Licensing's License: reads a licence file's XML (customer, product
// features) so the program can show what it holds. Reading proves nothing: whether a licence is
// genuine is decided by Validate().Signature(...), which in this stand-in always fails.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Portable.Licensing.Validation;

namespace Portable.Licensing
{
    public class License
    {
        private License(XElement root)
        {
            var customer = root.Element("Customer");
            Customer = new Customer
            {
                Company = customer?.Element("Company")?.Value,
                Email = customer?.Element("Email")?.Value
            };
            ProductFeatures = new LicenseAttributes(
                (root.Element("ProductFeatures")?.Elements("Feature") ?? Enumerable.Empty<XElement>())
                    .Where(x => x.Attribute("name") != null)
                    .GroupBy(x => (string)x.Attribute("name"))
                    .ToDictionary(g => g.Key, g => g.Last().Value));
        }

        public Customer Customer { get; }

        public LicenseAttributes ProductFeatures { get; }

        /// <summary>Reads a licence from its XML text (a License element holding Customer and
        /// ProductFeatures/Feature[@name]); malformed text throws.</summary>
        public static License Load(string xmlString)
        {
            var root = XDocument.Parse(xmlString).Root;
            if (root == null || root.Name.LocalName != "License") throw new System.FormatException("The text is no licence.");
            return new License(root);
        }

        /// <summary>Starts the chain of checks; AssertValidLicense returns what failed.</summary>
        public IStartValidationChain Validate()
        {
            return new ValidationChain();
        }
    }

    public class Customer
    {
        public string Company { get; set; }
        public string Email { get; set; }
    }

    public class LicenseAttributes
    {
        private readonly Dictionary<string, string> values;

        internal LicenseAttributes(Dictionary<string, string> values)
        {
            this.values = values;
        }

        /// <summary>The value of the named attribute, or null.</summary>
        public string Get(string key)
        {
            string value;
            return values.TryGetValue(key, out value) ? value : null;
        }

        public IDictionary<string, string> GetAll()
        {
            return new Dictionary<string, string>(values);
        }
    }
}
