/*
 * Draws an ink stroke from its first two stylus points as a coral line with a filled triangular
 * arrowhead whose tip sits on the first point. DrawCore does all the rendering. The line and the
 * head use a fixed coral brush rather than the drawing attributes' colour, and any points after
 * the second are not drawn.
 */
using System;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows;
using System.Windows.Media;

namespace Grassland.Infrastructure.DrawingCanvas
{
    /// <summary>
    /// 绘制箭头图标的笔触
    /// </summary>
    public class InstructionArrowStroke : Stroke
    {
        public InstructionArrowStroke(StylusPointCollection pts)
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

            drawingAttributes.Clone();

            SolidColorBrush fillBrush = new SolidColorBrush(drawingAttributes.Color);
            fillBrush.Freeze();

            // Needs at least two points; the collection indexer throws for a shorter collection.
            StylusPoint p1 = StylusPoints[0];
            StylusPoint p2 = StylusPoints[1];

            double length = Math.Sqrt(Math.Pow(p2.X - p1.X, 2.0) + Math.Pow(p2.Y - p1.Y, 2.0));//直线长度
            double distanceY = (p2.Y - p1.Y) / 2;//纵距
            double distanceX = (p2.X - p1.X) / 2;//横距

            drawingContext.DrawLine(new Pen(Brushes.Coral, 1), p2.ToPoint(), p1.ToPoint());

            Point start = p1.ToPoint();
            // py is negated because screen Y grows downward, so the angle below is measured in
            // ordinary math orientation from p1 toward p2.
            double py = p1.Y - p2.Y;//求直线和横轴的夹角
            double px = p2.X - p1.X; //求直线和纵轴的夹角

            //求出直线弧度
            double infletionAngle = Math.Asin(py / length);
            // Asin only yields -90 to 90 degrees, so leftward lines are mirrored into the other
            // half. Example: p1=(0,0), p2=(-10,0) gives asin(0)=0 and px<0, so the angle becomes
            // π, pointing left. If the two points coincide, length is 0 and the angle is NaN.
            if (px < 0 && py < 0)
            {
                infletionAngle = -Math.PI - infletionAngle;
            }
            else if (px < 0)
            {
                infletionAngle = Math.PI - infletionAngle;
            }

            //求出箭头中间点对应的弧度
            //箭头和直线的角度差为30度
            double awA = infletionAngle + (Math.PI / 6);
            double awB = infletionAngle - (Math.PI / 6);

            // Each wing end lies 20 units from p1 along the line angle ±30°, with Y negated back
            // into screen space. For angle π, A = (cos 210°·20, -sin 210°·20) ≈ (-17.3, 10) and B
            // ≈ (-17.3, -10), so the head opens back toward p2.
            double ayA = -Math.Sin(awA) * 20;
            double axA = Math.Cos(awA) * 20;
            double ayB = -Math.Sin(awB) * 20;
            double axB = Math.Cos(awB) * 20;

           
            LineSegment lineSegment2 = new LineSegment(new Point(axA + start.X, ayA + start.Y), true);
            LineSegment lineSegment3 = new LineSegment(new Point(axB + start.X, ayB + start.Y), true);
            // The closed figure p1 → wing A → wing B → back to p1 forms the triangle that is both
            // filled and outlined.
            PathFigure myPathFigure = new PathFigure(p1.ToPoint(), new LineSegment[] {
                lineSegment2,
                lineSegment3
            }, closed: true);
            PathGeometry myPathGeometry = new PathGeometry(new PathFigure[] { myPathFigure });


            drawingContext.DrawGeometry(Brushes.Coral, new Pen(Brushes.Coral, 1), myPathGeometry);
        }
    }
}
