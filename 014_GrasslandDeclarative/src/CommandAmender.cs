using System;
using System.Linq;
using System.Reflection;
using System.Windows.Input;

namespace Grassland.Declarative
{
    /// <summary>
    /// Builds the command behind an XCommand property from the class's [AutoCommand] method X.
    /// </summary>
    public static class CommandAmender<T>
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>
        /// The command runs the method X (or x) named by "XCommand", passing the command parameter
        /// when X takes one; it can execute while the class's CanX/canX method or bool property,
        /// where there is one, returns true.
        /// </summary>
        public static ICommand Initialize(object instance, string commandName)
        {
            var name = commandName.EndsWith("Command") ? commandName.Substring(0, commandName.Length - "Command".Length) : commandName;
            var members = hierarchy(instance.GetType()).SelectMany(t => t.GetMembers(Members)).ToList();

            var candidates = members.OfType<MethodInfo>().Where(x => matches(x.Name, name) && x.GetParameters().Length <= 1).ToList();
            var execute = candidates.FirstOrDefault(x => x.IsDefined(typeof(AutoCommandAttribute), false)) ?? candidates.FirstOrDefault();
            if (execute == null)
                throw new MissingMethodException(instance.GetType().FullName, name);

            var canExecute = members.FirstOrDefault(x => matches(x.Name, "Can" + name) &&
                ((x as MethodInfo)?.ReturnType == typeof(bool) && ((MethodInfo)x).GetParameters().Length <= 1 ||
                 (x as PropertyInfo)?.PropertyType == typeof(bool)));
            return new AmendedCommand(instance, execute, canExecute);
        }

        private static bool matches(string memberName, string name)
        {
            return GrasslandActionTabAttribute.FirstCharToUpper(memberName) == name;
        }

        private static System.Collections.Generic.IEnumerable<Type> hierarchy(Type type)
        {
            for (var t = type; t != null; t = t.BaseType) yield return t;
        }
    }

    /// <summary>
    /// A command over a method of an object and its optional can-execute member.
    /// </summary>
    internal class AmendedCommand : ICommand
    {
        private readonly object target;
        private readonly MethodInfo execute;
        private readonly MemberInfo canExecute;

        public AmendedCommand(object target, MethodInfo execute, MemberInfo canExecute)
        {
            this.target = target;
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            if (canExecute == null) return true;
            var property = canExecute as PropertyInfo;
            if (property != null) return (bool)property.GetValue(target, null);
            var method = (MethodInfo)canExecute;
            return (bool)NotifyHelper.Invoke(method, target, method.GetParameters().Length == 0 ? null : new[] { parameter });
        }

        public void Execute(object parameter)
        {
            NotifyHelper.Invoke(execute, target, execute.GetParameters().Length == 0 ? null : new[] { parameter });
        }

        /// <summary>
        /// WPF asks again whenever its CommandManager suggests it (input, focus changes).
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
    }
}
