/*
 * A stroke that draws a straight line between its first two stylus points, with a filled arrowhead
 * at the first point, using a fixed one-pixel red pen whatever the drawing attributes hold.
 */
using System;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;

namespace Grassland.Infrastructure.DrawingCanvas
{
    public class ArrowStroke : Stroke
    {
        public ArrowStroke(StylusPointCollection pts) : base(pts)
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
            // Needs at least two points; the canvas builds it from the mouse-down point (index 0)
            // and the current pointer position (index 1).
            StylusPoint p1 = this.StylusPoints[0];
            StylusPoint p2 = this.StylusPoints[1];

            double lineLength = Math.Sqrt(Math.Pow(p2.X - p1.X, 2) + Math.Pow(p2.Y - p1.Y, 2));

            Pen pen = new Pen(Brushes.Red, 1);
            drawingContext.DrawLine(pen, p2.ToPoint(), p1.ToPoint());

            double pHeight = p1.Y - p2.Y;
            double baseWidth = p2.X - p1.X;

            // The angle of the p1-to-p2 direction in y-up terms, since pHeight flips the screen's
            // downward y; Asin alone only yields -90° to 90°, so the branches below move leftward
            // directions into the correct half.
            double aangle = Math.Asin(pHeight / lineLength);

            if (baseWidth < 0 && pHeight < 0)
            {
                aangle = -Math.PI - aangle;
            }
            else if (baseWidth < 0)
            {
                aangle = Math.PI - aangle;
            }

            double arc = Math.PI / 6; //30度是箭头的角度
            double _30Angle1 = aangle + arc;
            double _30Angle2 = aangle - arc;

            // Example: p1 = (0,0), p2 = (100,0) gives angle 0, so the barbs end at (17.3,-10) and
            // (17.3,10), a triangle with its tip at p1 pointing away from p2; the minus sign
            // converts back to y-down screen coordinates.
            double jianTtouHeight1 = -Math.Sin(_30Angle1) * 20; //箭头线长度暂定20个item大小
            double jianTtouWidth1 = Math.Cos(_30Angle1) * 20;

            double jianTtouHeight2 = -Math.Sin(_30Angle2) * 20;
            double jianTtouWidth2 = Math.Cos(_30Angle2) * 20;

            var figure = new PathFigure(p1.ToPoint(),new[] { new LineSegment(new Point(jianTtouWidth1 + p1.X, jianTtouHeight1 + p1.Y ), true),
            new LineSegment(new Point(jianTtouWidth2 + p1.X, jianTtouHeight2 + p1.Y), true), }, true);
            
            var geometry = new PathGeometry(new[] {figure});

            drawingContext.DrawGeometry(Brushes.Red, pen, geometry);
        }
    }

}
