/*
 * Event data holding a target page index, with the inherited Cancel flag letting handlers stop the
 * change.
 */
using System;

namespace System.ComponentModel
{
    public sealed class PageChangingEventArgs : CancelEventArgs
    {
        public PageChangingEventArgs(int newPageIndex)
        {
            NewPageIndex = newPageIndex;
        }

        public Int32 NewPageIndex { get; private set; }
    }
}
