/*
 * Holds paging and status values that the constructor sets once: page 5 of 18, item indexes 51 and
 * 100, 1685 items in total, and both flags true.
 */
using System.Windows;
using System.Windows.Controls;



namespace Grassland.Applications
{
    public class AsyncCollectionVSample
    {
        public int CurrentPage { get; set; }

        public int TotalPage { get; set; }

        public int TotalItem { get; set; }

        public int CurrentItemIndex { get; set; }

        public int LastItemIndex { get; set; }

        public bool Busy { get; set; }

        public bool Rest { get; set; }

        /// <summary>
        /// The setters are public, so any of these starting values can be overwritten after
        /// construction.
        /// </summary>
        public AsyncCollectionVSample()
        {
            this.CurrentPage = 5;
            this.TotalPage = 18;
            this.TotalItem = 1685;
            this.CurrentItemIndex = 51;
            this.LastItemIndex = 100;
            this.Busy = true;
            this.Rest = true;
        }
    }
}
