/*
 * Defines the store grid and the views its rows open. The grid shows the id, a 250-wide name
 * column rendered as a link to ViewCommand, and the description through the longer SetColumn
 * overload. StoreEditV serves both editing and creating, and StoreV shows details.
 */
namespace GarbeZo.Applications
{
	using Grassland.Applications;
	using Grassland.Declarative;
	using Grassland.Enterprise.Domain;
	using Grassland.Infrastructure;
	using Microsoft.Practices.Prism;
	using Microsoft.Practices.Prism.Events;
	using System;
	using System.Windows;
	using System.Windows.Controls;
	
	[AutoCommands]
	public class StoreListVM: ListVM<Store>
	{
		public StoreListVM(IEventAggregator eventService): base(typeof(StoreListV))
		{
			SetColumn<int>(x => x.Id);
			// SetColumn returns the view model, so the description column is chained onto the name
			// column call.
			SetColumn<string>(x => x.Name, width: 250.0,
			columnTemplate: DataGridColumnHelper.GenerateLink("Name","Name","ViewCommand", 150.0))
				.SetColumn<string>(x => x.Description, null, false, -1);
		}
		public override Type ItemEditView
		{
			get => typeof(StoreEditV);
		}
		public override Type ItemDetailView
		{
			get => typeof(StoreV);
		}
		public override Type ItemNewView
		{
			get => typeof(StoreEditV);
		}
	}
}
