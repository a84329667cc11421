using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Transitionals.Controls;
using Transitionals.Transitions;
using BradaFen.Grassland.Infrastructure.Utility;
namespace BradaFen.Grassland.Infrastructure
{
    /// <summary>
    /// Content host that shows each new content through a Transitionals TransitionElement found in
    /// its template.
    /// </summary>
    public class AnimatedContentControl : ContentControl

    {
        private const string EmptyPendingContent = "AnimatedContentControlEmptyState";
        /// <summary>
        /// Holds the animated content control we're animating.
        /// </summary>
        private TransitionElement _transitionBox;
        /// <summary>
        /// Start, End, Duration, Region and Status are read when Content changes, so set them
        /// before assigning Content.
        /// </summary>
        public Point Start { get; set; }
        public Point End { get; set; }
        public Duration Duration { get; set; }
        public string Region { get; set; }
        public NavigationStatus Status { get; set; }
        /// <summary>
        /// Holds the content that's scheduled to appear once the transition is complete.
        /// </summary>
        private object _pendingContent = EmptyPendingContent;

        /// <summary>
        /// Initializes a new instance of the <see cref="AnimatedContentControl"/> class.
        /// </summary>
        public AnimatedContentControl()
        {
            // Looks up the default style keyed by this type; that style must provide the
            // "TransitionBox" part.
            DefaultStyleKey = typeof(AnimatedContentControl);
            // Applied here so the transition element exists before the first content change,
            // because later changes are dropped while it is null.
            ApplyTemplate();
        }

        /// <summary>
        /// Invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // The cast throws if the "TransitionBox" part is not a TransitionElement; a missing
            // part leaves the field null.
            _transitionBox = (TransitionElement)GetTemplateChild("TransitionBox");
            base.OnApplyTemplate();
        }

        /// <summary>
        /// Called when the content has changed.
        /// </summary>
        /// <param name="oldContent">The old content.</param>
        /// <param name="newContent">The new content.</param>
        protected override void OnContentChanged(object oldContent, object newContent)
        {
            if (_transitionBox == null)
            {
                // It can be null if our template is loaded but we didn't call ApplyTemplate, yet.
                return;
            }
            // Background changes get a zero-length translate so the new content appears without
            // visible motion.
            if (Status == NavigationStatus.Background)
            {
                _transitionBox.Transition = new TranslateTransition() { StartPoint = this.Start, EndPoint = this.End, Duration = new Duration(TimeSpan.Zero) };
            }
            else
            {
                _transitionBox.Transition = new TranslateTransition() { StartPoint = this.Start, EndPoint = this.End, Duration = this.Duration };
                // A white background on user controls keeps the outgoing view from showing through
                // during the slide.
                if (newContent is UserControl)
                {
                    (newContent as UserControl).Background = Brushes.White;
                }
            }
            // The data region uses rotation: right for Back, left for any other non-background
            // status.
            if (Region == "DataRegion")
            {
                switch (Status)
                {
                    case NavigationStatus.Back:
                        _transitionBox.Transition = new RotateTransition() { Direction = RotateDirection.Right, Contained = false };
                        break;
                    case NavigationStatus.Background:
                        _transitionBox.Transition = new TranslateTransition() { Duration = new Duration(new TimeSpan(0)) };
                        break;
                    default:
                        _transitionBox.Transition = new RotateTransition() { Direction = RotateDirection.Left, Contained = false };
                        break;

                }
            }

            // The new content goes to the transition element, not to the base content presenter.
            _transitionBox.Content = newContent;
        }
    }
}
