using Grassland.Declarative;


namespace Grassland.Foundation
{
	/// <summary>
	/// You can define you Grassland configurations here.
	/// But DO NOT change the name GrasslandConfiguration.
	/// </summary>
	[GrasslandConfigurations]
	public class GrasslandConfiguration
    {
		/// <summary>
		/// Client is the code represent current client name.
		/// It is corresponding to the suffix in app.Debug.config.
		/// </summary>
		public string Client { get; set; }

		/// <summary>
		/// DataPreparation is a property represent should the database
		/// clean up all existing data and generate sample data for test.
		/// If it is ture, all existing data will disappear, and the system should be
		/// reset as it running on first time. So do not open it in production environment.
		/// Instead you can open it to create a "virgin" environment for test.
		/// </summary>
		public bool DataPreparation { get; set; }

		/// <summary>
		/// This code is used to lock down the software for specific clients.
		/// </summary>
		public string ProductCode { get; set; }

		/// <summary>
		/// To generate the document control document data or not.
		/// </summary>
		public bool DocumentControlPreparation { get; set; }
    }
}
