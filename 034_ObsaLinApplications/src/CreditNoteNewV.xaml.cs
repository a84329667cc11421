/*
 * Hosts the form for a new credit note, bound to the given view model. It recomputes the lines
 * total each time the grid's current cell moves and scrolls its scroll viewer itself on mouse
 * wheel.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

// 使用相关命名空间和类库

namespace ObsaLin.Applications
{
    /// <summary>
    /// منطق التفاعل لواجهة إنشاء مذكرة ائتمان جديدة
    /// </summary>
    public partial class CreditNoteNewV : UserControl
    {
        // 初始化实例
        public CreditNoteNewV(CreditNoteEditVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
            // Subscribed after DataContext is set, because the handler casts DataContext to
            // CreditNoteEditVM.
            creditNoteLinesV.dataGrid.CurrentCellChanged += dataGrid_CurrentCellChanged;

        }
        /// <summary>
        /// تحديث المبلغ الإجمالي
        /// </summary>
        void dataGrid_CurrentCellChanged(object sender, EventArgs e)
        {
            (DataContext as CreditNoteEditVM).CreditNoteLines.UpdateTotal();
        }

        /// <summary>
        /// 鼠标滚动事件
        /// </summary>
        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var scrollViewer = (ScrollViewer)sender;
            // Delta is positive when the wheel turns up, so a Delta of 120 moves the offset up by
            // 120.
            scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - e.Delta);
            // Marking the preview event handled stops inner controls from also scrolling.
            e.Handled = true;
        }
    }
}
