/*
 * Holds a fixed paging state in settable properties: page 7 of 20, items 51 to 100 of 1685, and
 * both flags set.
 */
using System;

namespace Grassland.Applications
{
	public class ListPaginatorVSample
	{
		public ListPaginatorVSample()
		{
			CurrentPage = 7;
			TotalPage = 20;
			TotalItems = 1685;
			CurrentItemIndex = 51;
			LastItemIndex = 100;
			Busy = true;
			Rest = true;
		}
		public Int32 CurrentPage { get; set; }
		public Int32 TotalPage { get; set; }
		public Int32 TotalItems { get; set; }
		public Int32 CurrentItemIndex { get; set; }
		public Int32 LastItemIndex { get; set; }
		public Boolean Busy { get; set; }
		public Boolean Rest { get; set; }
	}
}
