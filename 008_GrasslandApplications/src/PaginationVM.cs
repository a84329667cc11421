/*
 * Keeps paging state for a list view: the total item count, the page size and a 1-based current
 * page, from which it derives the page count and the range of items shown. The PageSize,
 * TotalItems and CurrentPage setters each raise change notices for all derived values, so bindings
 * stay in step. Changing PageSize calls goToPage(1), which sets the page and fires PageUpdated so
 * the owner can reload data. Setting TotalItems or CurrentPage directly does not fire that event.
 * Message and Busy report their changes through NotificationAmender instead.
 */
using Grassland.Declarative;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Grassland.Applications
{
	[QuickPropertyChanged]
	[AutoCommands]
	public class PaginationVM : NotificationObject, INotifyPropertyChangedAmendment
	{
		public event Action PageUpdated;
		private int currentPage;

		public void OnPageUpdated()
		{
			if (this.PageUpdated != null)
			{
				this.PageUpdated();
			}
		}

		public int CurrentPage
		{
			get
			{
				return this.currentPage;
			}
			set
			{
				if (this.currentPage != value)
				{
					this.currentPage = value;
					this.RaisePropertyChanged(() => this.TotalPage);
					this.RaisePropertyChanged(() => this.CurrentPage);
					this.RaisePropertyChanged(() => this.CurrentItemIndex);
					this.RaisePropertyChanged(() => this.LastItemIndex);
					this.RaisePropertyChanged(() => this.HasPagination);
				}
			}
		}

		public List<Tuple<string, int>> PageSizes { get; set; }

		private int pageSize;

		public int PageSize
		{
			get
			{
				return this.pageSize;
			}
			set
			{
				if (this.pageSize != value)
				{
					this.pageSize = value;
					// Resets to page 1 and fires PageUpdated, because the old page number may lie
					// past the new last page.
					this.goToPage(1);
					this.RaisePropertyChanged(() => this.TotalPage);
					this.RaisePropertyChanged(() => this.CurrentPage);
					this.RaisePropertyChanged(() => this.CurrentItemIndex);
					this.RaisePropertyChanged(() => this.LastItemIndex);
					this.RaisePropertyChanged(() => this.HasPagination);
				}
			}
		}

		private int totalItems;

		public int TotalItems
		{
			get
			{
				return this.totalItems;
			}
			set
			{
				if (this.totalItems != value)
				{
					this.totalItems = value;
					this.RaisePropertyChanged(() => this.TotalItems);
					this.RaisePropertyChanged(() => this.TotalPage);
					this.RaisePropertyChanged(() => this.CurrentPage);
					this.RaisePropertyChanged(() => this.CurrentItemIndex);
					this.RaisePropertyChanged(() => this.LastItemIndex);
					this.RaisePropertyChanged(() => this.HasPagination);
				}
			}
		}

		public int TotalPage
		{
			get
			{
				// With PageSize 0 ("All") every item is on a single page, or none when empty.
				// Example: 250 items at size 100 gives ceiling(2.5) = 3
				// pages.
				if (this.PageSize == 0)
				{
					return this.TotalItems > 0 ? 1 : 0;
				}
				return (int)Math.Ceiling((double)this.TotalItems / (double)this.PageSize);
			}
		}

		public bool HasPagination
		{
			get
			{
				// True only with two or more pages; an empty list (0 pages) or a single page needs
				// no pager.
				return this.TotalPage != 1 && this.TotalPage != 0;
			}
		}

		public int CurrentItemIndex
		{
			get
			{
				if (this.TotalItems == 0)
				{
					return 0;
				}
				// Example: page 3 at size 100 starts at item 201. With size 0 ("All"), page 1
				// gives 1.
				return (this.CurrentPage - 1) * this.PageSize + 1;
			}
		}

		public int LastItemIndex
		{
			get
			{
				int pageEnd = this.CurrentPage * this.PageSize;
				// Clamps to the total on the final page: page 3 at size 100 with 250 items gives
				// 250, not 300.
				if (this.PageSize == 0 || this.TotalItems <= pageEnd)
				{
					return this.TotalItems;
				}
				return pageEnd;
			}
		}

		private string message;

		[RaiseChanged]
		public string Message
		{
			get
			{
				return this.message;
			}
			set
			{
                // Reads the old value before storing, so the amender receives both the old and the
                // new value.
                var orginalValue = this.Message;
				this.message = value;
				NotificationAmender<PaginationVM>.OnQuickPropertyChanged<string>(this, "Message", orginalValue, value, this.Message);
			}
		}
		private bool busy;
		/// <summary>
		/// Rest has no setter of its own and is derived from Busy, which names it in this
		/// attribute.
		/// </summary>
		[RaiseChanged("Rest")]
		public bool Busy
		{
			get
			{
				return this.busy;
			}
			set
			{
                var orginalValue = this.Busy;
				this.busy = value;
				NotificationAmender<PaginationVM>.OnQuickPropertyChanged<bool>(this, "Busy", orginalValue, value, this.Busy);
			}
		}

		public bool Rest
		{
			get
			{
				return !this.Busy;
			}
		}

		[AutoCommand]
		private void goToPage(int pageNumber)
		{
			this.CurrentPage = pageNumber;
			this.OnPageUpdated();
		}

		public virtual void OnPropertyChanged(string propertyName)
		{
			base.RaisePropertyChanged(propertyName);
		}

		public PaginationVM()
		{
			// Each entry pairs a label with a size. "All" maps to 0, which TotalPage and
			// LastItemIndex treat as one page holding everything.
			this.PageSizes = new List<Tuple<string, int>>
			{
				new Tuple<string, int>("20", 20),
				new Tuple<string, int>("30", 30),
				new Tuple<string, int>("50", 50),
				new Tuple<string, int>("100", 100),
				new Tuple<string, int>("200", 200),
				new Tuple<string, int>("500", 500),
				new Tuple<string, int>("All", 0)
			};
			// Set last, directly on the field, so the constructor does not trigger a page
			// jump.
			this.pageSize = 100;
		}

		private System.Windows.Input.ICommand goToPageCommand;
		public System.Windows.Input.ICommand GoToPageCommand {
			// Created on first read from the command name; the setter lets a caller replace it.
			get => this.goToPageCommand ?? ( this.goToPageCommand = CommandAmender<PaginationVM>.Initialize( this, "GoToPageCommand" ) );
			set => this.goToPageCommand = value;
		}

		/// <summary>
		/// Explicit implementation, reachable only through the interface, that forwards ready-made
		/// event args to NotifyHelper.
		/// </summary>
		void INotifyPropertyChangedAmendment.NotifyPropertyChanged(PropertyChangedEventArgs args)
		{
			NotifyHelper.RaiseArgEvent(this, args);
		}
	}
}
