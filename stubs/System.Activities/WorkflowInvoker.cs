// Stand-in for System.Activities (WF4): WorkflowInvoker runs a workflow at once on the calling
// thread, its arguments taken from the inputs by name; it returns the in/out and out arguments.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace System.Activities
{
    public static class WorkflowInvoker
    {
        public static IDictionary<string, object> Invoke(Activity workflow, IDictionary<string, object> inputs)
        {
            var arguments = workflow.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(x => typeof(Argument).IsAssignableFrom(x.PropertyType)).ToList();
            var unknown = inputs.Keys.Where(k => !arguments.Any(a => a.Name == k && directionOf(a) != typeof(OutArgument<>))).ToList();
            if (unknown.Any())
            {
                throw new ArgumentException("The following keys from the input dictionary do not map to in or in/out arguments of the workflow: " + string.Join(", ", unknown), nameof(inputs));
            }

            var scope = workflow.Run(null, inputs);
            return arguments.Where(a => directionOf(a) != typeof(InArgument<>))
                .ToDictionary(a => a.Name, a => scope.Find(a.Name).Value);
        }

        private static Type directionOf(PropertyInfo argument)
        {
            return argument.PropertyType.IsGenericType ? argument.PropertyType.GetGenericTypeDefinition() : argument.PropertyType;
        }
    }
}
