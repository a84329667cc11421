/*
 * Wires a Prism region to an AnimatedContentControl so the control shows the region's first active
 * view, or null when none is active. On each change to the active views the handler sets Region,
 * Duration, Start and Status before Content, because the control reads them while switching
 * content. A view added while nothing is active is activated at once.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Microsoft.Practices.Prism.Regions;
using BradaFen.Grassland.Infrastructure.Utility;


namespace BradaFen.Grassland.Infrastructure
{
    public class AnimatedContentControlRegionAdapter : RegionAdapterBase<AnimatedContentControl>
    {
        public AnimatedContentControlRegionAdapter(IRegionBehaviorFactory regionBehaviorFactory) : base(regionBehaviorFactory)
        {
        }
        protected override void Adapt(IRegion region,AnimatedContentControl regionTarget)

        {
        if (regionTarget == null) 
            {
                throw new ArgumentNullException("regionTarget");
            }
        // The adapter owns Content and replaces it on every change, so a control already holding
        // content or a Content binding is refused.
        if (regionTarget.Content != null || BindingOperations.GetBinding(regionTarget, ContentControl.ContentProperty) != null)
            {
                throw new InvalidOperationException();
            }
        region.ActiveViews.CollectionChanged += (param0, param1) => 
            {
                var status = region.Status();
                var content = region.ActiveViews.FirstOrDefault();
                if (region.Name == "DataRegion") 
                {
                   regionTarget.Region = "DataRegion";
                   regionTarget.Duration = Duration.Automatic;
                   switch (status) 
                  {
                      case NavigationStatus.Back:
                          // Start is the translation origin: (-1, 0) for Back, (1, 0) for any
                          // other status.
                          regionTarget.Start = new Point(-1, 0);
                          break;
                      default:
                           regionTarget.Start = new Point(1, 0);
                           break;
                  }
                  regionTarget.Status = status;
                  // A BackgroundView overrides the status to Background, which the control turns
                  // into a zero-length transition.
                  if (content is BackgroundView)
                  {
                      regionTarget.Status = NavigationStatus.Background;
                  }
                }
                else 
               {
                   regionTarget.Region = "Else";
               }
                 regionTarget.Content = region.ActiveViews.FirstOrDefault();
            };
          region.Views.CollectionChanged += (sender,e) => 
          {
              if (e.Action == NotifyCollectionChangedAction.Add && region.ActiveViews.Count() == 0)
              {
                  region.Activate(e.NewItems[0]);
              }
          };
        }
        protected override IRegion CreateRegion()
            {
                return new AnimatedSingleActiveRegion();
            }
    }
}
