/*
 * An ink canvas for marking up content with the mouse: depending on the current DrawingMode it
 * either lets WPF collect freehand ink or builds shape strokes itself from mouse events. The three
 * handlers share the mouse-down point, the latest pointer position, the IsDrawing flag and st, the
 * stroke shown as a live preview. In a shape mode, each drag replaces the preview on every move
 * and commits a copy on release. In text and instruction modes, an editable TextBox is placed on
 * the canvas and becomes a text stroke on the next click.
 */
using Grassland.Infrastructure.DrawingCanvas;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;

namespace Grassland.Infrastructure
{
    public class ErrorCanvas : InkCanvas
    {
        private DrawingMode mode;
        private bool IsDrawing;

        #region//var

        private Stroke st;
        private Point currentPoint;
        /// <summary>
        /// Set on every mouse-down, from any button; each shape is drawn from this point to
        /// currentPoint.
        /// </summary>
        private Point mouseLeftDownPoint;
        #endregion

        public ErrorCanvas()
        {
            this.UseCustomCursor = true;
            this.Cursor = Cursors.Pen;
            this.MouseMove += errorCanvas_MouseMove;
            this.MouseUp += errorCanvas_MouseUp;
            this.MouseDown += errorCanvas_MouseDown;
            // EditingMode None keeps the InkCanvas from collecting ink so the handlers below can
            // draw; SetDrawingMode turns ink collection back on only for Freehand.
            this.EditingMode = InkCanvasEditingMode.None;
            this.DefaultDrawingAttributes.Color = Colors.Red;
            this.DefaultDrawingAttributes.Width = 1;
            // A transparent background, unlike a null one, keeps empty areas hit-testable, so
            // mouse events arrive anywhere on the canvas.
            this.Background = Brushes.Transparent;
        }

        public void SetDrawingMode(DrawingMode mode)
        {
            this.mode = mode;
            if (mode == DrawingMode.Freehand)
            {
                this.EditingMode = InkCanvasEditingMode.Ink;
            }
            else
            {
                this.EditingMode = InkCanvasEditingMode.None;
            }
        }

        private void errorCanvas_MouseDown(object sender, MouseButtonEventArgs e)
        {
            mouseLeftDownPoint = e.GetPosition((InkCanvas)sender);
            if (mode == DrawingMode.Text)
            {
                // A click while a TextBox is on the canvas commits the first one as a text stroke
                // and removes it instead of opening another box; the click after that opens a new
                // one.
                if (this.Children.OfType<TextBox>().Any())
                {
                    var existingText = this.Children.OfType<TextBox>().First();

                    StylusPointCollection pts = new StylusPointCollection();

                    // The stroke is anchored 3 right of and 1 below the box's canvas position; the
                    // casts rely on Left and Top having been set as doubles, as these handlers do.
                    pts.Add(new StylusPoint((double)existingText.GetValue(InkCanvas.LeftProperty) + 3,
                        (double)existingText.GetValue(InkCanvas.TopProperty) + 1));
                    //以起始位置作为定位点
                    st = new TextStroke(pts, existingText.Text);
                    this.Strokes.Add(st.Clone());
                    this.Children.Remove(existingText);
                    st = null;
                }
                else if (!(e.Source is TextBox))
                {
                    //add new textbox at mouse click position and the textbox grows on wrap
                    TextBox tb = new TextBox();
                    tb.FontSize = 12;
                    tb.Foreground = Brushes.Red;
                    tb.AcceptsReturn = true;
                    tb.FontFamily = new FontFamily("Arial");
                    tb.BorderThickness = new Thickness(0);
                    tb.Text = "Enter Text Here";
                    tb.SetValue(InkCanvas.TopProperty, mouseLeftDownPoint.Y);
                    tb.SetValue(InkCanvas.LeftProperty, mouseLeftDownPoint.X);
                    tb.Margin = new Thickness(0);
                    tb.SelectAll();
                    this.Children.Add(tb);
                    FocusManager.SetFocusedElement(this, tb);
                }
            }
            else if (mode == DrawingMode.Instruction)
            {
                // In instruction mode the same click either commits the pending TextBox as an
                // InstructionTextStroke or, when there is none, starts dragging the instruction
                // arrow.
                if (this.Children.OfType<TextBox>().Any())
                {
                    var existingText = this.Children.OfType<TextBox>().First();
                    StylusPointCollection pts = new StylusPointCollection();
                    pts.Add(new StylusPoint((double)existingText.GetValue(InkCanvas.LeftProperty) + 3,
                        (double)existingText.GetValue(InkCanvas.TopProperty) + 1));

                    st = new InstructionTextStroke(pts, existingText.Text);
                    this.Strokes.Add(st.Clone());
                    this.Children.Remove(existingText);
                    st = null;
                }
                else
                {
                    IsDrawing = true;
                }
            }
            else if (continousDrawing(mode))
            {
                IsDrawing = true;
            }
        }
        private void errorCanvas_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (continousDrawing(mode))
            {
                // st is still null when the button goes up without any move in between, so a plain
                // click adds nothing.
                if (st != null)
                {
                    this.Strokes.Remove(st);
                    // The preview is swapped for its clone, so the stroke kept in Strokes is a
                    // separate object from st, which is then cleared for the next drag.
                    this.Strokes.Add(st.Clone());
                    st = null;
                    // Once an instruction arrow is committed, a TextBox opens at the drag's end
                    // point; the next click in this mode turns its text into a note.
                    if (mode == DrawingMode.Instruction)
                    {
                        TextBox tb = new TextBox();
                        tb.FontSize = 16;
                        tb.AcceptsReturn = true;
                        tb.FontFamily = new FontFamily("Arial");
                        tb.BorderThickness = new Thickness(0);
                        tb.Text = "Enter Text Here";
                        tb.SetValue(InkCanvas.TopProperty, currentPoint.Y);
                        tb.SetValue(InkCanvas.LeftProperty, currentPoint.X);
                        tb.Margin = new Thickness(0);
                        tb.SelectAll();
                        this.Children.Add(tb);
                        FocusManager.SetFocusedElement(this, tb);
                    }
                }
                IsDrawing = false;
            }
        }

        private void errorCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (continousDrawing(mode) && IsDrawing)
            {
                // Every move rebuilds a two-point stroke from the down point to here and replaces
                // the previous preview; a press at (10,10) followed by a move to (50,30) gives a
                // stroke from (10,10) to (50,30).
                currentPoint = e.GetPosition((InkCanvas)sender);
                StylusPointCollection pts = new StylusPointCollection();
                pts.Add(new StylusPoint(mouseLeftDownPoint.X, mouseLeftDownPoint.Y));
                pts.Add(new StylusPoint(currentPoint.X, currentPoint.Y));

                if (st != null)
                {
                    this.Strokes.Remove(st);
                }
                if (mode == DrawingMode.Ellipse)
                {
                    st = new EllipseStroke(pts);
                }
                else if (mode == DrawingMode.Rectangle)
                {
                    st = new RectangleStroke(pts);
                }
                else if (mode == DrawingMode.Arrow)
                {
                    st = new ArrowStroke(pts);
                }
                else
                {
                    st = new InstructionArrowStroke(pts);
                }

                // The stroke shares the canvas's DefaultDrawingAttributes object, which the
                // constructor set to red with width 1.
                st.DrawingAttributes = this.DefaultDrawingAttributes;
                this.Strokes.Add(st);
            }
        }
        /// <summary>
        /// These are the modes drawn by dragging from the mouse-down point; Text and Freehand are
        /// not among them, so MouseUp and MouseMove do nothing in those modes.
        /// </summary>
        private bool continousDrawing(DrawingMode mode)
        {
            return mode == DrawingMode.Ellipse || mode == DrawingMode.Rectangle || mode == DrawingMode.Instruction
                || mode == DrawingMode.Arrow;
        }
    }
}
