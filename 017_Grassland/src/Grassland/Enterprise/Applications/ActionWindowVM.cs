/*
 * Holds the content and visibility state for an action window; ShowWindow assigns the content
 * before setting the flag, so the window shows the new content.
 */
namespace Grassland.Enterprise.Applications
{
	using Grassland.Foundation;
	using Grassland.Declarative;
	using Microsoft.Practices.Prism.ViewModel;
	using Microsoft.Practices.Unity;
	using System;

	[QuickPropertyChanged]
	public class ActionWindowVM : NotificationObject
	{
		[RaiseChanged(nameof(WindowHide))]
		public bool WindowShow { get; set; }

		/// <summary>
		/// Always the inverse of WindowShow, for bindings that need the opposite state.
		/// </summary>
		public bool WindowHide => !WindowShow;

		[RaiseChanged()]
		public Object ActionContent { get; set; }

		public void ShowWindow(Object content)
		{
			ActionContent = content;
			WindowShow = true;
		}
		public void CloseWindow()
		{
			WindowShow = false;
		}

	}
}
