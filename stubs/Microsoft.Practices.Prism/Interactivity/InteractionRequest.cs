// Stand-in for Prism 4: interaction requests. A view model raises a Notification (or Confirmation)
// through an InteractionRequest<T>; whoever handles the Raised event shows it and then calls the
// callback, which hands the (possibly answered) notification back to the view model.
using System;

namespace Microsoft.Practices.Prism.Interactivity.InteractionRequest
{
    public class Notification
    {
        public string Title { get; set; }

        public object Content { get; set; }
    }

    public class Confirmation : Notification
    {
        public bool Confirmed { get; set; }
    }

    public class InteractionRequestedEventArgs : EventArgs
    {
        public InteractionRequestedEventArgs(Notification context, Action callback)
        {
            Context = context;
            Callback = callback;
        }

        public Notification Context { get; private set; }

        /// <summary>To be called once the interaction is over.</summary>
        public Action Callback { get; private set; }
    }

    public class InteractionRequest<T> where T : Notification
    {
        public event EventHandler<InteractionRequestedEventArgs> Raised;

        public void Raise(T context)
        {
            Raise(context, c => { });
        }

        public void Raise(T context, Action<T> callback)
        {
            if (callback == null) throw new ArgumentNullException(nameof(callback));
            Raised?.Invoke(this, new InteractionRequestedEventArgs(context, () => callback(context)));
        }
    }
}
