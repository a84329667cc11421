// Stand-in for System.Activities (WF4): the statements Sequence, ForEach<T> and Assign<T>.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace System.Activities.Statements
{
    /// <summary>Runs its activities one after another.</summary>
    public sealed class Sequence : Activity
    {
        public Collection<Activity> Activities { get; } = new Collection<Activity>();

        internal override void Execute(Scope scope)
        {
            foreach (var activity in this.Activities) activity.Run(scope);
        }
    }

    /// <summary>Runs its body once for each of the values.</summary>
    public sealed class ForEach<T> : Activity
    {
        public InArgument<IEnumerable<T>> Values { get; set; }

        public ActivityAction<T> Body { get; set; }

        internal override void Execute(Scope scope)
        {
            var values = this.Values.Get(new ActivityContext(scope));
            if (values == null || this.Body == null) return;
            foreach (var value in values) this.Body.Run(scope, value);
        }
    }

    /// <summary>Writes a value to a location.</summary>
    public sealed class Assign<T> : Activity
    {
        public OutArgument<T> To { get; set; }

        public InArgument<T> Value { get; set; }

        internal override void Execute(Scope scope)
        {
            var context = new ActivityContext(scope);
            this.To.Set(context, this.Value.Get(context));
        }
    }
}
