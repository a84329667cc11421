/*
 * A panel that lays its children out in rows of equal-width columns. Measure and arrange both run
 * the same Layout pass, so children are measured and then placed at the same positions. Changing
 * Columns, or a child's Col or NewRow, triggers a new measure.
 */
namespace Grassland.Infrastructure
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Responsive grid: each child spans Col of the Columns columns (all of them when unset) and is
    /// placed after the previous one, wrapping to a new row when it does not fit or NewRow is set.
    /// A row is as high as its highest child.
    /// </summary>
    public class RespGrid : Panel
    {
        public static readonly DependencyProperty ColumnsProperty = DependencyProperty.Register(
            "Columns", typeof(int), typeof(RespGrid),
            new FrameworkPropertyMetadata(12, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public static readonly DependencyProperty ColProperty = DependencyProperty.RegisterAttached(
            "Col", typeof(int), typeof(RespGrid),
            new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.AffectsParentMeasure));

        public static readonly DependencyProperty NewRowProperty = DependencyProperty.RegisterAttached(
            "NewRow", typeof(bool), typeof(RespGrid),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsParentMeasure));

        public int Columns
        {
            get { return (int)GetValue(ColumnsProperty); }
            set { SetValue(ColumnsProperty, value); }
        }

        public static int GetCol(DependencyObject obj) => (int)obj.GetValue(ColProperty);

        public static void SetCol(DependencyObject obj, int value) => obj.SetValue(ColProperty, value);

        public static bool GetNewRow(DependencyObject obj) => (bool)obj.GetValue(NewRowProperty);

        public static void SetNewRow(DependencyObject obj, bool value) => obj.SetValue(NewRowProperty, value);

        protected override Size MeasureOverride(Size availableSize)
        {
            return Layout(availableSize, false);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            Layout(finalSize, true);
            return finalSize;
        }

        private Size Layout(Size size, bool arrange)
        {
            // An unbounded width, as inside a horizontal scroll viewer, is taken as 600; Math.Max
            // keeps the division away from zero.
            double width = double.IsInfinity(size.Width) ? 600 : size.Width;
            double columnWidth = width / Math.Max(1, Columns);
            int column = 0;
            double top = 0, rowHeight = 0;
            foreach (UIElement child in InternalChildren)
            {
                int span = GetCol(child);
                if (span <= 0 || span > Columns) span = Columns;
                // A row wraps only when it already holds something, so a child wider than the
                // space left still starts its row, and NewRow on the first child of a row has no
                // effect. Example: Columns 12 and width 600 give a columnWidth of 50. Children
                // with Col 6, 6 and 4 land at x 0 and 300 on the first row. The third starts a new
                // row at x 0, 200 wide, since 12 + 4 exceeds 12.
                if (column > 0 && (GetNewRow(child) || column + span > Columns))
                {
                    top += rowHeight;
                    rowHeight = 0;
                    column = 0;
                }
                if (arrange)
                    child.Arrange(new Rect(column * columnWidth, top, span * columnWidth, child.DesiredSize.Height));
                else
                    child.Measure(new Size(span * columnWidth, double.PositiveInfinity));
                rowHeight = Math.Max(rowHeight, child.DesiredSize.Height);
                column += span;
            }
            return new Size(width, top + rowHeight);
        }
    }
}
