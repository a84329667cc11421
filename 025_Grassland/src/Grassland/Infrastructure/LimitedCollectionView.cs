/*
 * Wraps an enumerable in a CollectionView whose visible item count is capped by Limit. Limit
 * defaults to Int32.MaxValue, so nothing is capped until it is set. Count and the cursor moves are
 * overridden so the current position stays within the first Limit items or goes just past them.
 * Enumeration through IEnumerable walks the view's own cursor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using System.Collections;

namespace Grassland.Infrastructure
{
    /// <summary>
    /// 可以限制显示结果的视图实现
    /// 当查询的时候一次显示全部的结果。
    /// 为了解决原生的CollectionView实现是死的。
    /// </summary>
    public class LimitedCollectionView : CollectionView, IEnumerable
    {
        public int Limit { get; set; }
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="list"></param>
        public LimitedCollectionView(IEnumerable list)
            : base(list)
        {
            this.Limit = Int32.MaxValue;
        }

        public override int Count
        {
            // Example: 10 source items with Limit 3 give Count 3; with Limit 20 they give 10.
            get { return Math.Min(base.Count, Limit); }
        }

        public override bool MoveCurrentToLast()
        {
            return base.MoveCurrentToPosition(Count - 1);
        }
        public override bool MoveCurrentToNext()
        {
            // From the last visible item the cursor jumps past the end of the visible items, so items
            // beyond the limit never become current.
            if (base.CurrentPosition == (Count - 1))
            {
                return base.MoveCurrentToPosition(Count);
            }
            else
            {
                return base.MoveCurrentToNext();
            }
        }

        public override bool MoveCurrentToPrevious()
        {
            // From past the end, stepping back lands on the last visible item rather than the last
            // source item: position 2 in the example above.
            if (base.IsCurrentAfterLast)
            {
                return base.MoveCurrentToPosition(Count - 1);
            }
            else
            {
                return base.MoveCurrentToPrevious();
            }
        }
        public override bool MoveCurrentToPosition(int position)
        {
            // Positions inside the cap pass straight through. Any other position is sent to
            // base.Count, the uncapped source count, for example 10 rather than 3.
            if (position < Count)
            {
                return base.MoveCurrentToPosition(position);
            }
            else
            {
                return base.MoveCurrentToPosition(base.Count);
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            // Enumeration starts at the current item, not the first, and moves the view's cursor
            // as it goes. It yields CurrentItem once before any move, even on an empty view. With
            // 10 items, Limit 3 and current position 0, it yields items 0, 1 and 2;
            // MoveCurrentToNext then leaves the visible range and returns false, ending the loop.
            do
                yield return CurrentItem;
            while (this.MoveCurrentToNext());
        }

    }
}
