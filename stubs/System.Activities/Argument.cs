// Stand-in for System.Activities (WF4): arguments. An in-argument is bound to a value (a constant,
// a lambda over the caller's context or a delegate's argument); an in/out or out argument is bound
// to a location of the caller (an ArgumentReference by name), so writes reach the caller.
using System.Activities.Expressions;

namespace System.Activities
{
    public abstract class Argument
    {
        /// <summary>The cell this argument uses while its activity runs.</summary>
        internal abstract Cell Bind(Scope callerScope);

        /// <summary>Reads the argument's value in the context of the activity it belongs to (or of
        /// an activity inside that one's body).</summary>
        internal object GetValue(ActivityContext context)
        {
            return context.Scope.Find(this).Value;
        }

        internal static Cell Reference(object expression, Scope callerScope)
        {
            if (expression == null) return new Cell();
            return callerScope.Find(((IArgumentReference)expression).ArgumentName);
        }
    }

    public sealed class InArgument<T> : Argument
    {
        private readonly Func<ActivityContext, T> value;

        public InArgument()
        {
        }

        public InArgument(Func<ActivityContext, T> expression)
        {
            this.value = expression;
        }

        public InArgument(DelegateArgument delegateArgument)
        {
            this.value = c => (T)c.Scope.Find(delegateArgument).Value;
        }

        public T Get(ActivityContext context)
        {
            var v = this.GetValue(context);
            return v == null ? default(T) : (T)v;
        }

        internal override Cell Bind(Scope callerScope)
        {
            return new Cell { Value = this.value == null ? default(T) : this.value(new ActivityContext(callerScope)) };
        }
    }

    public sealed class InOutArgument<T> : Argument
    {
        private readonly Activity<Location<T>> expression;

        public InOutArgument()
        {
        }

        public InOutArgument(Activity<Location<T>> expression)
        {
            this.expression = expression;
        }

        public T Get(ActivityContext context)
        {
            var v = this.GetValue(context);
            return v == null ? default(T) : (T)v;
        }

        internal override Cell Bind(Scope callerScope)
        {
            return Reference(this.expression, callerScope);
        }
    }

    public sealed class OutArgument<T> : Argument
    {
        private readonly Activity<Location<T>> expression;

        public OutArgument()
        {
        }

        public OutArgument(Activity<Location<T>> expression)
        {
            this.expression = expression;
        }

        internal void Set(ActivityContext context, T value)
        {
            context.Scope.Find(this).Value = value;
        }

        internal override Cell Bind(Scope callerScope)
        {
            return Reference(this.expression, callerScope);
        }
    }

    /// <summary>The place a value of T is kept; what an ArgumentReference yields.</summary>
    public abstract class Location<T>
    {
    }

    public abstract class DelegateArgument
    {
    }

    /// <summary>The value a delegate (such as a ForEach body) is called with.</summary>
    public sealed class DelegateInArgument<T> : DelegateArgument
    {
        public DelegateInArgument(string name)
        {
            this.Name = name;
        }

        public string Name { get; }
    }

    /// <summary>A body run with one value, as ForEach runs its body once per item.</summary>
    public sealed class ActivityAction<T>
    {
        public DelegateInArgument<T> Argument { get; set; }

        public Activity Handler { get; set; }

        internal void Run(Scope scope, T value)
        {
            if (this.Handler == null) return;
            var inner = new Scope(scope);
            if (this.Argument != null) inner.Add(this.Argument, null, new Cell { Value = value });
            this.Handler.Run(inner);
        }
    }
}

namespace System.Activities.Expressions
{
    internal interface IArgumentReference
    {
        string ArgumentName { get; }
    }

    /// <summary>Refers to an argument of the enclosing activity by its name.</summary>
    public sealed class ArgumentReference<T> : Activity<Location<T>>, IArgumentReference
    {
        public ArgumentReference(string argumentName)
        {
            this.ArgumentName = argumentName;
        }

        public string ArgumentName { get; set; }
    }
}
