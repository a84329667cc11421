/*
 * Draws a string given at construction at the stroke's first stylus point, in 12-unit red Arial,
 * left to right, using the current culture; the stroke's points only serve as the anchor.
 */
using System;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows;
using System.Windows.Media;

namespace Grassland.Infrastructure.DrawingCanvas
{
    /// <summary>
    /// 绘制文字的笔触
    /// </summary>
    public class TextStroke : Stroke
    {
        string text;

        public TextStroke(StylusPointCollection pts, string text)
            : base(pts)
        {
            this.text = text;
        }

        protected override void DrawCore(DrawingContext drawingContext,
           DrawingAttributes drawingAttributes)
        {

            if (null == drawingContext)
            {
                throw new ArgumentNullException("drawingContext");
            }

            if (null == drawingAttributes)
            {
                throw new ArgumentNullException("drawingAttributes");
            }

            StylusPoint p1 = StylusPoints[0];

            // The first point becomes the top-left origin of the text; a null text makes the
            // FormattedText constructor throw ArgumentNullException.
            drawingContext.DrawText(new FormattedText(text,System.Globalization.CultureInfo.CurrentCulture, System.Windows.FlowDirection.LeftToRight, new Typeface("Arial"), 12, Brushes.Red), p1.ToPoint());
        }
    }
}
