/*
 * Holds one configuration entry as a tree node with its path, flags, current value, reflected
 * property and child entries, plus a flat name/value pair for export.
 */
using System.Collections.Generic;
using System.Reflection;

namespace Grassland
{
	[Declarative.AutoNotifyPropertyChanged]
    public class ConfigurationVM
    {
		public ConfigurationVM()
		{
			// Children starts empty, so child nodes can be added straight away.
			this.Children = new List<ConfigurationVM>();
		}

		public string Name { get; set; }

		public string Path { get; set; }

		public bool Local { get; set; }

		public bool HasDefault { get; set; }

		[Declarative.RaiseChanged]
		[System.ComponentModel.DataAnnotations.Display(Name ="")]
		public object Field { get; set; }

		public List<ConfigurationVM> Children { get; set; }

		public PropertyInfo PropertyInfo { get; set; }

		/// <summary>
		/// For example, Path "a.b" with Field 5 gives "a.b: 5", and a null Field gives "a.b: ".
		/// </summary>
		public override string ToString() => $"{this.Path}: {this.Field}";

		[Declarative.RaiseChanged]
		public bool Show { get; set; }
    }

	public class ConfigurationExportModel
	{
		public string Name { get; set; }

		public object Value { get; set; }
	}
}
