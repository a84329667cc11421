/*
 * A stroke that draws an unfilled ellipse inside the box spanned by its first two stylus points,
 * using a fixed one-pixel red pen.
 */
using System;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;

namespace Grassland.Infrastructure.DrawingCanvas
{
    public class EllipseStroke : Stroke
    {
        public EllipseStroke(StylusPointCollection pts) : base(pts)
        {
            StylusPoints = pts;
        }

        protected override void DrawCore(DrawingContext drawingContext, DrawingAttributes drawingAttributes)
        {
            if (drawingContext == null)
            {
                throw new ArgumentNullException("drawingContext");
            }

            if (null == drawingAttributes)
            {
                throw new ArgumentNullException("drawingAttributes");
            }

            StylusPoint p1 = this.StylusPoints[0];
            StylusPoint p2 = this.StylusPoints[1];
            // Example: p1 = (10,20), p2 = (50,40) gives center (30,30) with radii 20 and 10; the
            // halves are signed, so dragging up or left makes them negative.
            double height = (p2.Y - p1.Y)/2;
            double width = (p2.X - p1.X)/2;

            drawingContext.DrawEllipse(null, new Pen(Brushes.Red, 1),
                new Point((p2.X + p1.X)/2, (p2.Y + p1.Y)/2), width, height);
        }
    }
}
