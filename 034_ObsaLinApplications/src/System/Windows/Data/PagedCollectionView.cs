// Stand-in for the WPF Toolkit's PagedCollectionView (its other pieces are vendored beside this
// file): a fixed list shown one page at a time, with the members the selection grid calls.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace System.Windows.Data
{
    public class PagedCollectionView : IEnumerable
    {
        private readonly List<object> items;
        private int pageSize;

        public PagedCollectionView(IEnumerable source)
        {
            this.items = source.Cast<object>().ToList();
        }

        public int PageIndex { get; private set; }

        /// <summary>
        /// 0 shows every item on one page; a new size goes back to the first page.
        /// </summary>
        public int PageSize
        {
            get { return this.pageSize; }
            set
            {
                this.pageSize = value;
                this.PageIndex = 0;
            }
        }

        public int PageCount
        {
            get { return this.pageSize == 0 ? 1 : Math.Max(1, (this.items.Count + this.pageSize - 1) / this.pageSize); }
        }

        /// <summary>
        /// The number of items on the current page.
        /// </summary>
        public int Count
        {
            get { return this.page().Count(); }
        }

        public bool MoveToNextPage()
        {
            if (this.PageIndex + 1 >= this.PageCount)
                return false;
            this.PageIndex++;
            return true;
        }

        public bool MoveToPreviousPage()
        {
            if (this.PageIndex == 0)
                return false;
            this.PageIndex--;
            return true;
        }

        public IEnumerator GetEnumerator()
        {
            return this.page().GetEnumerator();
        }

        private IEnumerable<object> page()
        {
            return this.pageSize == 0 ? this.items : this.items.Skip(this.PageIndex * this.pageSize).Take(this.pageSize);
        }
    }
}
