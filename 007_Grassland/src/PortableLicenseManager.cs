/*
 * Decides whether the product may run. Client installs and the NoLicense setting skip all checks.
 * Otherwise a license file in the data folder is signature-verified against the embedded public
 * key and matched against the local company, email, product code and machine fingerprint. Without
 * a file, a 30-day trial counted from the first check applies. The verified license and its
 * features stay cached until a reload or a failure, and Rechecking paces re-validation with a
 * counter shared by every instance.
 */
using Grassland.Foundation;
using Portable.Licensing;
using Portable.Licensing.Validation;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Text;

namespace Grassland
{
	public class PortableLicenseManager : ILicenseManager
	{
		[Dependency]
		public ILocalSettingsManager LocalSettings { get; set; }
		private string PublicKey { get; set; }
		public PortableLicenseManager(ILocalSettingsManager localSettings)
		{
			PublicKey = "MIIBKjCB4wYHKoZIzj0CATCB1wIBATAsBgcqhkjOPQEBAiEA/////wAAAAEAAAAAAAAAAAAAAAD///////////////8wWwQg/////wAAAAEAAAAAAAAAAAAAAAD///////////////wEIFrGNdiqOpPns+u9VXaYhrxlHQawzFOw9jvOPD4n0mBLAxUAxJ02CIbnBJNqZnjhE50mt4GffpAEIQNrF9Hy4SxCR/i85uVjpEDydwN9gS3rM6D0oTlF2JjClgIhAP////8AAAAA//////////+85vqtpxeehPO5ysL8YyVRAgEBA0IABAjS5wgoB5jfXyCA52nNutgWqhcR9WkdQaG17uvY7q5+BzOFoe7KNfGzMzAQAoYdjRtkBggvMyFkCLh1xadT34c=";
			// Checks are disabled when the NoLicense app setting equals the local product code.
			// The flag stays fixed for the instance's lifetime.
			var key = ConfigurationManager.AppSettings["NoLicense"];
			if (key == localSettings.ProductCode)
			{
				noChecking = true;
			}
		}
		/// <summary>
		/// Static, so the recheck cycle is shared by every instance.
		/// </summary>
		private static int count;

		/// <summary>
		/// Returns true on one read per cycle. Reads see count values 0 to 100, the read at 30
		/// returns true, and a count of 101 resets to 0, so a cycle is 101 reads. Client installs
		/// and disabled checks return false without touching the count.
		/// </summary>
		public bool Rechecking
		{
			get
			{
				if (LocalSettings.IsClient || noChecking) return false;

				if (count > 100)
				{
					count = 0;
				}

				if (count == 30)
				{
					count++;
					return true;
				}
				else
				{
					count++;
					return false;
				}
			}
		}

		/// <summary>
		/// The first read with no stored start date records today and saves it, so the trial begins
		/// at the first check.
		/// </summary>
		public DateTime LicenseDate
		{
			get
			{
				if (LocalSettings.StartDate == DateTime.MinValue)
				{
					LocalSettings.StartDate = DateTime.Today;
					LocalSettings.Save();
				}
				return LocalSettings.StartDate;
			}
		}
		public string CustomerName { get; set; }

		public string FingerPrint { get; set; }

		private IDictionary<string, string> features;
		public string GetFeatures(string key)
		{
			if (features == null) return null;
			if (features.ContainsKey(key))
			{
				return features[key];
			}
			return null;
		}

		private bool noChecking;
		private Portable.Licensing.License license;
		public void Validate()
		{
			var result = CheckLicense(false);
			if (!result.Success)
			{
				// After a failure the count is set to 28, so the third Rechecking read after it
				// returns true: 28 and 29 give false, 30 gives true.
				count = 28;
				throw new ApplicationException(result.Message);
			}
		}

		/// <summary>
		/// The verified licence is cached. Pass reload to read and verify the file again.
		/// </summary>
		public LicenseValidationResult CheckLicense(bool reload = false)
		{
			if (LocalSettings.IsClient || noChecking)
			{
				return new LicenseValidationResult { Success = true, Message = "Valid" };
			}

			string loadFileName = "license.lic";
			string fileName = Path.Combine(LocalSettings.CurrentDataFolder, loadFileName);

			if (File.Exists(fileName))
			{
				try
				{
					// Without reload the cached license is reused, but the customer, product code
					// and fingerprint checks below still run on every call.
					if (license == null || reload)
					{
						var licenseText = File.ReadAllText(fileName, Encoding.UTF8);

						var loaded = Portable.Licensing.License.Load(licenseText);

						var validationResult = loaded.Validate()
							.Signature(PublicKey)
							.AssertValidLicense();

						// Only a verified licence is kept, so a later check without reload and
						// GetFeatures never rest on a licence that failed.
						if (validationResult.Any())
						{
							license = null;
							features = null;
							return new LicenseValidationResult { Success = false, Message = "License is invalid." };
						}

						license = loaded;
						features = license.ProductFeatures.GetAll();
					}
					// An empty local company or email accepts any license value. Likewise, an
					// empty ProductCode feature in the license accepts any product.
					if (!(string.IsNullOrEmpty(LocalSettings.CompanyName) || LocalSettings.CompanyName == license.Customer.Company))
					{
						return new LicenseValidationResult { Success = false, Message = "Wrong License is used: Company" };
					}

					if (!(string.IsNullOrEmpty(LocalSettings.Email) || LocalSettings.Email == license.Customer.Email))
					{
						return new LicenseValidationResult { Success = false, Message = "Wrong License is used: Email" };
					}

					if (!(string.IsNullOrEmpty(license.ProductFeatures.Get("ProductCode")) || license.ProductFeatures.Get("ProductCode") == LocalSettings.ProductCode))
					{
						return new LicenseValidationResult { Success = false, Message = "Wrong License is used: Product Code" };
					}

					// The fingerprint is matched only when the license carries one. The local
					// value is generated once and kept in FingerPrint.
					if (!string.IsNullOrEmpty(license.ProductFeatures.Get("FingerPrint")))
					{
						if (string.IsNullOrEmpty(FingerPrint))
						{
							FingerPrint = FingerPrintGenerator.Value();
						}

						if (license.ProductFeatures.Get("FingerPrint") != FingerPrint)
						{
							return new LicenseValidationResult { Success = false, Message = "Wrong Licese is used: Finger Print" };
						}
					}

					return new LicenseValidationResult { Success = true, Message = "Registered: " + license.Customer.Company };
				}
				catch
				{
					license = null;
					features = null;
					return new LicenseValidationResult { Success = false, Message = "License is invalid." };
				}
			}
			else
			{
				DateTime startDate = LicenseDate;
				int trialDays = 30;
				// Example: 25 days after the start date the result is a trial reading "Expiring in
				// 5 days.". From day 30 on, it fails as expired.
				if (startDate.AddDays(trialDays) <= DateTime.Today)
				{
					return new LicenseValidationResult { Success = false, Message = "Trial License is expired." };
				}
				else
				{
					return new LicenseValidationResult { Success = true, Trial = true, Message = string.Format("Expiring in {0} days.", (startDate.AddDays(trialDays) - DateTime.Today).Days) };
				}
			}
		}
	}
}
