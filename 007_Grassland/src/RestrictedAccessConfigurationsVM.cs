/*
 * Edit view model for restricted access configurations. It shows the model's configuration list
 * through a collection view filtered by matching each item's TypeFullName against SearchText.
 * Setting SearchText re-runs the filter.
 */
using Grassland.Applications;
using Grassland.Domain;
using Grassland.Domain.DTO;
using Grassland.Infrastructure;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.ComponentModel.DataAnnotations;

namespace Grassland
{
	public class RestrictedAccessConfigurationsVM : GrasslandEditVM<AccessConfigurationCollectionDTO>
	{
		private string searchText;

		[Display(Description="Search configurations")]
		[MinLength(0)]
		public string SearchText
		{
			get
			{
				return searchText;
			}
			set
			{
				searchText = value;
				itemCollectionView.Refresh();
				RaisePropertyChanged(() => ItemCollectionView);
			}
		}

		public string ViewName
		{
			get
			{
				return "Restricted Access";
			}
		}
		private ICollectionView itemCollectionView;
		public ICollectionView ItemCollectionView
		{
			get
			{
				if (itemCollectionView == null)
				{
					// Built once, on first read. GetDefaultView returns the collection's shared
					// default view, so this filter also affects other bindings to the same list.
					itemCollectionView = CollectionViewSource.GetDefaultView(Model.AccessConfigurationDTOs);
					itemCollectionView.Filter = x => (FilterHelper.TextFilter((x as AccessConfigurationDTO).TypeFullName, searchText, true));
				}
				return itemCollectionView;
			}
		}
	}
}
