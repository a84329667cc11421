/*
 * Draws an ink stroke as an unfilled red rectangle outline spanned by its first two stylus points,
 * using a fixed pen rather than the drawing attributes' colour.
 */
using System;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows;
using System.Windows.Media;

namespace Grassland.Infrastructure.DrawingCanvas
{
    /// <summary>
    /// 绘制矩形图标的笔触
    /// </summary>
    public class RectangleStroke : Stroke
    {

        public RectangleStroke(StylusPointCollection pts)
            : base(pts)
        {
            this.StylusPoints = pts;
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

            // Needs at least two points; the collection indexer throws for a shorter collection.
            StylusPoint p1 = StylusPoints[0];
            StylusPoint p2 = StylusPoints[1];

            double distanceY = (p2.Y - p1.Y) / 2;//纵距
            double distanceX = (p2.X - p1.X) / 2;//横距

           

            // Rect(Point, Point) treats the two points as opposite corners in either order, so any
            // drag direction works: p1=(10,40), p2=(30,5) gives x=10, y=5, width 20, height 35.
            drawingContext.DrawRectangle(null, new Pen(Brushes.Red, 1), new Rect(p2.ToPoint(), p1.ToPoint()));
        }
    }
}
