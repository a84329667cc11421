/*
 * Turns an OrderPointVM and the current time from a multi-binding into display text. When the
 * point has an EndTime it shows the time left as "L: h:mm"; otherwise it shows the time elapsed
 * since StartTime, or null. Active points near or past their end publish TimeoutEvent on each
 * conversion.
 */
using System;
using System.Linq;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Grassland.Business.FNB.Applications;
using Microsoft.Practices.ServiceLocation;
using ObsaLin.Applications.Retail;
using Microsoft.Practices.Prism.Events;

namespace Grassland.Business.FNB
{    
    public class TimeLapseConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values.Count() == 2 && values[0] != null && values[0] is OrderPointVM && values[1] is DateTime)
            {                                
                var model = values[0] as OrderPointVM;

                if ( model.EndTime != null)
                {
                   // Time remaining, which turns negative once EndTime has passed.
                   TimeSpan elapsedTime = model.EndTime.Value - (DateTime) values[1];
                    if (elapsedTime.TotalMinutes < 0 && model.Status == OrderPointStatus.Active)
                    {
                        ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<FNB.Applications.TimeoutEvent>().Publish(model);
                        return "Timeout";
                    }
                    else if (elapsedTime.TotalMinutes < 5 && model.Status == OrderPointStatus.Active)
                    {
                        // Within five minutes of the end an active point is announced but still
                        // shows its remaining time, so EndTime 12:30 at 12:27 publishes the event
                        // and gives "L: 0:03".
                        ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<FNB.Applications.TimeoutEvent>().Publish(model);                        
                    }
                    return "L: " + elapsedTime.ToString(@"h\:mm");
                }
                if (model.StartTime != null)
                    return ((DateTime) values[1] - model.StartTime.Value).ToString(@"h\:mm");
            }
            return null;
        }
       
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only one-way binding is supported.
            throw new NotSupportedException();
        }
    }
}
