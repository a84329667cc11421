// Stand-in for the Transitionals library: a TransitionElement shows its Content and, when the content
// changes, animates it in with the Transition set: a slide from StartPoint to EndPoint (in multiples
// of the element's size) or a quarter turn to the left or right.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Transitionals
{
    public abstract class Transition : DependencyObject
    {
        public static readonly DependencyProperty DurationProperty = DependencyProperty.Register(
            "Duration", typeof(Duration), typeof(Transition), new PropertyMetadata(new Duration(TimeSpan.FromSeconds(0.5))));

        public Duration Duration
        {
            get { return (Duration)GetValue(DurationProperty); }
            set { SetValue(DurationProperty, value); }
        }

        /// <summary>Starts the animation of the new content inside the element.</summary>
        protected internal abstract void Begin(FrameworkElement element, UIElement newContent);
    }
}

namespace Transitionals.Transitions
{
    public enum RotateDirection { Left, Right }

    public class TranslateTransition : Transition
    {
        public static readonly DependencyProperty StartPointProperty = DependencyProperty.Register(
            "StartPoint", typeof(Point), typeof(TranslateTransition), new PropertyMetadata(new Point(-1, 0)));
        public static readonly DependencyProperty EndPointProperty = DependencyProperty.Register(
            "EndPoint", typeof(Point), typeof(TranslateTransition), new PropertyMetadata(new Point(0, 0)));

        public Point StartPoint { get { return (Point)GetValue(StartPointProperty); } set { SetValue(StartPointProperty, value); } }
        public Point EndPoint { get { return (Point)GetValue(EndPointProperty); } set { SetValue(EndPointProperty, value); } }

        protected internal override void Begin(FrameworkElement element, UIElement newContent)
        {
            var translate = new TranslateTransform();
            newContent.RenderTransform = translate;
            translate.BeginAnimation(TranslateTransform.XProperty,
                new DoubleAnimation(StartPoint.X * element.ActualWidth, EndPoint.X * element.ActualWidth, Duration));
            translate.BeginAnimation(TranslateTransform.YProperty,
                new DoubleAnimation(StartPoint.Y * element.ActualHeight, EndPoint.Y * element.ActualHeight, Duration));
        }
    }

    public class RotateTransition : Transition
    {
        public static readonly DependencyProperty DirectionProperty = DependencyProperty.Register(
            "Direction", typeof(RotateDirection), typeof(RotateTransition), new PropertyMetadata(RotateDirection.Left));
        public static readonly DependencyProperty ContainedProperty = DependencyProperty.Register(
            "Contained", typeof(bool), typeof(RotateTransition), new PropertyMetadata(false));

        public RotateDirection Direction { get { return (RotateDirection)GetValue(DirectionProperty); } set { SetValue(DirectionProperty, value); } }

        /// <summary>When true the turning content is clipped to the element.</summary>
        public bool Contained { get { return (bool)GetValue(ContainedProperty); } set { SetValue(ContainedProperty, value); } }

        protected internal override void Begin(FrameworkElement element, UIElement newContent)
        {
            element.ClipToBounds = Contained;
            var rotate = new RotateTransform(0, element.ActualWidth / 2, element.ActualHeight / 2);
            newContent.RenderTransform = rotate;
            rotate.BeginAnimation(RotateTransform.AngleProperty,
                new DoubleAnimation(Direction == RotateDirection.Left ? 90 : -90, 0, Duration));
        }
    }
}

namespace Transitionals.Controls
{
    public class TransitionElement : ContentControl
    {
        public static readonly DependencyProperty TransitionProperty = DependencyProperty.Register(
            "Transition", typeof(Transition), typeof(TransitionElement));

        public Transition Transition
        {
            get { return (Transition)GetValue(TransitionProperty); }
            set { SetValue(TransitionProperty, value); }
        }

        /// <summary>
        /// Only content that is a UIElement is animated, and the old content vanishes at once. The
        /// library's TransitionElement keeps the old content on screen during the transition and
        /// animates the change for any content.
        /// </summary>
        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            var element = newContent as UIElement;
            if (Transition != null && element != null)
                Transition.Begin(this, element);
        }
    }
}
