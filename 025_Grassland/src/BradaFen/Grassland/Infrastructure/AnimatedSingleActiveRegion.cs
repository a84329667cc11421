/*
 * A Prism region that keeps one active view: activating a view deactivates the view that was first
 * active before, if it differs.
 */
using System.Linq;
using Microsoft.Practices.Prism.Regions;

namespace BradaFen.Grassland.Infrastructure
{
    /// <summary>
    /// A Region that has one Active view.
    /// </summary>
    public class AnimatedSingleActiveRegion : Region
    {
        public override void Activate(object view)
        {
           object previousView = ActiveViews.FirstOrDefault();
            base.Activate(view);
            // The Contains check skips a previous view already removed from Views.
            if (previousView != null && previousView != view && this.Views.Contains(previousView)) 
            {
                base.Deactivate(previousView);
            }
        }
    }
}
