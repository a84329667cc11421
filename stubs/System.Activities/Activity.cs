// Stand-in for System.Activities (WF4): the activity base classes and their contexts. An activity
// either runs code (CodeActivity.Execute) or is built from other activities (Implementation).
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace System.Activities
{
    public abstract class Activity
    {
        private Activity body;

        /// <summary>Builds the activity's body; called once, on the first run.</summary>
        protected virtual Func<Activity> Implementation { get; set; }

        /// <summary>Binds the activity's arguments in the caller's scope (or, for the workflow's
        /// root, to the inputs by name), then runs it in a scope of its own that holds them.</summary>
        internal Scope Run(Scope callerScope, IDictionary<string, object> inputs = null)
        {
            var own = new Scope(callerScope);
            foreach (var property in this.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(x => typeof(Argument).IsAssignableFrom(x.PropertyType) && x.CanRead))
            {
                var argument = (Argument)property.GetValue(this);
                if (argument == null)
                {
                    // An argument nobody set still exists and reads as its type's default.
                    argument = (Argument)Activator.CreateInstance(property.PropertyType);
                    property.SetValue(this, argument);
                }
                Cell cell;
                if (inputs == null)
                {
                    cell = argument.Bind(callerScope);
                }
                else
                {
                    inputs.TryGetValue(property.Name, out var value);
                    cell = new Cell { Value = value };
                }
                own.Add(argument, property.Name, cell);
            }
            this.Execute(own);
            return own;
        }

        internal virtual void Execute(Scope scope)
        {
            if (this.Implementation == null) return;
            if (this.body == null) this.body = this.Implementation();
            this.body?.Run(scope);
        }
    }

    /// <summary>An activity that yields a value of TResult.</summary>
    public abstract class Activity<TResult> : Activity
    {
    }

    public abstract class CodeActivity : Activity
    {
        protected abstract void Execute(CodeActivityContext context);

        internal override void Execute(Scope scope)
        {
            this.Execute(new CodeActivityContext(scope));
        }
    }

    public class ActivityContext
    {
        internal ActivityContext(Scope scope)
        {
            this.Scope = scope;
        }

        internal Scope Scope { get; }

        public T GetValue<T>(InArgument<T> argument)
        {
            return argument.Get(this);
        }

        public T GetValue<T>(InOutArgument<T> argument)
        {
            return argument.Get(this);
        }
    }

    public sealed class CodeActivityContext : ActivityContext
    {
        internal CodeActivityContext(Scope scope) : base(scope)
        {
        }
    }

    /// <summary>A cell holding one argument's or variable's value.</summary>
    internal sealed class Cell
    {
        public object Value;
    }

    /// <summary>The cells an activity can see: its own arguments, then those of the scopes around
    /// it (the enclosing activity's arguments and the loop values of the delegates it runs in).</summary>
    internal sealed class Scope
    {
        private readonly Scope parent;
        private readonly Dictionary<object, Cell> byKey = new Dictionary<object, Cell>();
        private readonly Dictionary<string, Cell> byName = new Dictionary<string, Cell>();

        public Scope(Scope parent)
        {
            this.parent = parent;
        }

        public void Add(object key, string name, Cell cell)
        {
            this.byKey[key] = cell;
            if (name != null) this.byName[name] = cell;
        }

        public Cell Find(object key)
        {
            for (var s = this; s != null; s = s.parent)
            {
                if (s.byKey.TryGetValue(key, out var cell)) return cell;
            }
            throw new InvalidOperationException("The argument is not visible from this activity.");
        }

        public Cell Find(string name)
        {
            for (var s = this; s != null; s = s.parent)
            {
                if (s.byName.TryGetValue(name, out var cell)) return cell;
            }
            throw new InvalidOperationException("No argument named '" + name + "' is visible from this activity.");
        }
    }
}
