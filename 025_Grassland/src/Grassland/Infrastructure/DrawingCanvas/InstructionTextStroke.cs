/*
 * A stroke that renders its stored text as a note: 16-point dark grey Arial text over a
 * semi-transparent bisque box with a coral border, anchored at the first stylus point.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;

namespace Grassland.Infrastructure.DrawingCanvas
{
    public class InstructionTextStroke : Stroke
    {
        private string text;

        public InstructionTextStroke(StylusPointCollection pts, string text) : base(pts)
        {
            this.text = text;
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
            //得到开始点作为文本定位
            StylusPoint start = this.StylusPoints[0];
            var objDrawingGroup = new DrawingGroup();
            using (DrawingContext dc = objDrawingGroup.Open())
            {
                FormattedText ft = new FormattedText(this.text,
                System.Globalization.CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight,
                new Typeface("Arial"),
                16, new SolidColorBrush((Color)ColorConverter.ConvertFromString("#333333")));

                // The box starts 5 units up and left of the text origin and is 10 units wider and
                // taller than the text, leaving 5 units of padding on every side.
                Point bgStart = start.ToPoint();
                bgStart.Offset(-5, -5);
                Color backgroundColor = Colors.Bisque;
                // Color is a struct, so this sets alpha 200 of 255 on the local copy only and
                // leaves Colors.Bisque unchanged.
                backgroundColor.A = 200;
                drawingContext.DrawRectangle(new SolidColorBrush(backgroundColor),
                    new Pen(Brushes.Coral, 1), new Rect(bgStart, new Size(ft.Width + 10, ft.Height + 10)));

                // The text is drawn after the box so it sits on top of it.
                drawingContext.DrawText(ft, start.ToPoint());

            }
        }
    }
}
