using System.Diagnostics.CodeAnalysis;

namespace System.ComponentModel
{
    /// <summary>
    /// An interface that defines a view over a paged collection.
    /// </summary>
    public interface IPagedCollectionView
    {
        /// <summary>
        /// Gets a value indicating whether or not the collection view can change
        /// the page.
        /// </summary>
        /// <value>True if the view supports paging, false otherwise.</value>
        bool CanChangePage { get; }

        /// <summary>
        /// Gets a value indicating whether or not a page change is in progress.
        /// </summary>
        /// <value>True if the page is changing, false otherwise.</value>
        bool IsPageChanging { get; }

        /// <summary>
        /// Gets the number of items on the current page.
        /// </summary>
        int ItemCount { get; }

        /// <summary>
        /// Gets the zero-based index of the current page. Returns -1 when
        /// paging is disabled.
        /// </summary>
        int PageIndex { get; }

        /// <summary>
        /// Gets or sets the number of items to display on a page. Setting
        /// this value to 0 disables paging.
        /// </summary>
        int PageSize { get; set; }

        /// <summary>
        /// Gets the total number of items available in the collection view.
        /// </summary>
        int TotalItemCount { get; }

        /// <summary>
        /// Attempts to change to the first page of the collection.
        /// </summary>
        /// <returns>True if paging was successful, false otherwise.</returns>
        bool MoveToFirstPage();

        /// <summary>
        /// Attempts to change to the last page of the collection.
        /// </summary>
        /// <returns>True if paging was successful, false otherwise.</returns>
        bool MoveToLastPage();

        /// <summary>
        /// Occurs after the current page has changed.
        /// </summary>
        event EventHandler<EventArgs> PageChanged;

        /// <summary>
        /// Occurs when the current page is changing.
        /// </summary>
        event EventHandler<PageChangingEventArgs> PageChanging;

        /// <summary>
        /// Attempts to change to the next page of the collection.
        /// </summary>
        /// <returns>True if paging was successful, false otherwise.</returns>
        bool MoveToNextPage();

        /// <summary>
        /// Attempts to change to the previous page of the collection.
        /// </summary>
        /// <returns>True if paging was successful, false otherwise.</returns>
        bool MoveToPreviousPage();

        /// <summary>
        /// Attempts to move to the specified page.
        /// </summary>
        /// <param name="pageIndex">The zero-based page index of the page
        /// to move to.</param>
        bool MoveToPage(int pageIndex);
    }
}
