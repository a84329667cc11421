/*
 * Shows user interactions raised through this Prism InteractionRequest. Each request is handled on
 * the synchronization context that was current when the service was built. The Success, Info,
 * Warning and Error helpers skip Raised and publish toast notifications straight to the event
 * aggregator. Raised requests go through InteractionService_Raised, which either runs them at once
 * or posts them to the captured context. ProcessNotification then shows a message box or hands the
 * request on as an aggregator event, based on its type. After that the caller's callback runs.
 * EventAggregator has to be injected before any of these paths are used.
 */
using GrasslandInfrastructure.Interaction;
using Grassland.Declarative;
using Grassland.Infrastructure.Interaction;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Prism.Events;
using System.Windows.Controls;
using Grassland.Infrastructure.Event;

namespace Grassland.Applications
{
    [LicenseCheck]

    public class GrasslandInteractionService : InteractionRequest<Microsoft.Practices.Prism.Interactivity.InteractionRequest.Notification>
    {
        [Dependency]
        public IEventAggregator EventAggregator { get; set; }
        private SynchronizationContext _synchronizationContext;
        public GrasslandInteractionService()
        {
            // Captures the constructing thread's context, so requests raised from other threads
            // are marshalled back to it.
            _synchronizationContext = SynchronizationContext.Current;

            Logger.Write("Initialized", "Info", 1, 1, TraceEventType.Information);
            Logger.Write(Environment.StackTrace, "Info", 1, 1, TraceEventType.Information);
            Logger.Write("Initialized Sync Context: " + _synchronizationContext, "Info", 1, 1, TraceEventType.Information);

            // The service subscribes to its own Raised event, so each Raise call is routed to the
            // handler below.
            Raised += InteractionService_Raised;
        }

        public void Success(String message, String title = null)
        {
            // When no title is passed, a fixed default title for each kind of toast is used; this
            // is the same in all four helpers.
            if (title == null)
                title = "Success";
            var toast = new ToastNotification() { Message = message, Title = title, Type = ToastType.Success };
            EventAggregator.GetEvent<ShowNotificationEvent>().Publish(toast as Microsoft.Practices.Prism.Interactivity.InteractionRequest.Notification);
        }

        public void Info(String message, String title = null)
        {
            if (title == null)
                title = "Information";
            var toast = new ToastNotification() { Message = message, Title = title, Type = ToastType.Info };
            EventAggregator.GetEvent<ShowNotificationEvent>().Publish(toast as Microsoft.Practices.Prism.Interactivity.InteractionRequest.Notification);
        }

        public void Warning(String message, String title = null)
        {
            if (title == null)
                title = "Warning";
            var toast = new ToastNotification() { Message = message, Title = title, Type = ToastType.Warning };
            EventAggregator.GetEvent<ShowNotificationEvent>().Publish(toast as Microsoft.Practices.Prism.Interactivity.InteractionRequest.Notification);
        }

        public void Error(String message, String title = null)
        {
            if (title == null)
                title = "Error";
            var toast = new ToastNotification() { Message = message, Title = title, Type = ToastType.Error };
            EventAggregator.GetEvent<ShowNotificationEvent>().Publish(toast as Microsoft.Practices.Prism.Interactivity.InteractionRequest.Notification);
        }

        private void InteractionService_Raised(object sender, InteractionRequestedEventArgs e)
        {
            Logger.Write("Event raised", "Info", 1, 1, TraceEventType.Information);
            Logger.Write("Current Context:" + SynchronizationContext.Current, "Info", 1, 1, TraceEventType.Information);
            Logger.Write("Sync Context:" + _synchronizationContext, "Info", 1, 1, TraceEventType.Information);
            // On the capturing thread the request is processed at once, and Raise returns only
            // after any dialog has closed. On any other thread, Post queues it and Raise returns
            // right away.
            if (SynchronizationContext.Current == _synchronizationContext)
                RaiseInteractinonService(e);
            else
                _synchronizationContext.Post(RaiseInteractinonService, e);
        }

        private void RaiseInteractinonService(object param)
        {
            InteractionRequestedEventArgs args = param as InteractionRequestedEventArgs;
            ProcessNotification(args.Context);
            // The callback runs only after ProcessNotification has set any result, so it can read
            // Result or Confirmed.
            args.Callback();
        }

        private void ProcessNotification(Microsoft.Practices.Prism.Interactivity.InteractionRequest.Notification notification)
        {
            // The type checks run in order and the first match wins, so a notification that
            // matches more than one type is handled by the earliest branch.
            if (notification is ResponseRequest)
            {
                var confirmation = notification as ResponseRequest;
                // ButtonType is cast straight to MessageBoxButton. Cancel maps to a null Result,
                // Yes or OK to true, and anything else, such as No, to false.
                MessageBoxResult result = MessageBox.Show(notification.Content.ToString(), notification.Title, (MessageBoxButton)confirmation.ButtonType);
                if (result == MessageBoxResult.Cancel)
                    confirmation.Result = null;
                else if (result == MessageBoxResult.Yes || result == MessageBoxResult.OK)
                    confirmation.Result = true;
                else
                    confirmation.Result = false;
            }
            else if (notification is FullScreenRequest)
            {
                var fullscreen = notification as FullScreenRequest;
                // A set ContentType takes priority over Content; either one is published together
                // with the target monitor number.
                if (fullscreen.ContentType != null)
                    EventAggregator.GetEvent<ShowFullScreenEvent>().Publish(new Tuple<object,int>(fullscreen.ContentType, fullscreen.MonitorNumber));
                else
                    EventAggregator.GetEvent<ShowFullScreenEvent>().Publish(new Tuple<object, int>(fullscreen.Content, fullscreen.MonitorNumber));
            }
            else if (notification is WindowRequest)
            {
                var window = notification as WindowRequest;
                EventAggregator.GetEvent<ShowWindowEvent>().Publish(window.Content);

            }
            else if (notification is Microsoft.Practices.Prism.Interactivity.InteractionRequest.Confirmation)
            {
                (notification as Microsoft.Practices.Prism.Interactivity.InteractionRequest.Confirmation).Confirmed = MessageBox.Show(notification.Content.ToString(), notification.Title, MessageBoxButton.OKCancel) == MessageBoxResult.OK;
            }
            else if (notification is InteractionDocument)
            {
                EventAggregator.GetEvent<DocumentGenerationEvent>().Publish(notification as InteractionDocument);
            }
            else if (notification is Alert)
            {
                // Alerts only show a message box with an OK button and record no result.
                MessageBox.Show(notification.Content.ToString(), notification.Title);
            }
            else if (notification != null)
            {
                // Any other non-null notification is forwarded as an ordinary notification event,
                // and a null one is ignored.
                EventAggregator.GetEvent<ShowNotificationEvent>().Publish(notification);
            }
        }
       
    }
}
