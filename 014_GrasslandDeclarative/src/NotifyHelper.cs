using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace Grassland.Declarative
{
    /// <summary>
    /// Raises an object's PropertyChanged event from outside the class.
    /// </summary>
    public static class NotifyHelper
    {
        private static readonly ConcurrentDictionary<Type, FieldInfo> eventFields = new ConcurrentDictionary<Type, FieldInfo>();

        /// <summary>
        /// Raises through the object's INotifyPropertyChangedAmendment.NotifyPropertyChanged where it
        /// has one, else straight on its event.
        /// </summary>
        public static void RaiseEvent(object source, string propertyName)
        {
            var args = new PropertyChangedEventArgs(propertyName);
            var amendment = source as INotifyPropertyChangedAmendment;
            if (amendment != null)
                amendment.NotifyPropertyChanged(args);
            else
                RaiseArgEvent(source, args);
        }

        /// <summary>
        /// Invokes the handlers held by the object's PropertyChanged event: the delegate field of
        /// the class or of its nearest base class that has one. Nothing happens without handlers.
        /// </summary>
        public static void RaiseArgEvent(object source, PropertyChangedEventArgs args)
        {
            var field = eventFields.GetOrAdd(source.GetType(), type =>
            {
                for (var t = type; t != null; t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (f.FieldType == typeof(PropertyChangedEventHandler)) return f;
                return null;
            });
            var handler = field?.GetValue(source) as PropertyChangedEventHandler;
            handler?.Invoke(source, args);
        }

        /// <summary>
        /// Raises the handler for the selected property when the value changed.
        /// </summary>
        public static void Amend<T, TProperty>(this PropertyChangedEventHandler handler, T sender, Expression<Func<T, TProperty>> property, TProperty oldValue, TProperty newValue)
        {
            if (handler == null || Equals(oldValue, newValue)) return;
            handler(sender, new PropertyChangedEventArgs(((MemberExpression)property.Body).Member.Name));
        }

        /// <summary>
        /// NotificationAmender's OnQuickPropertyChanged for a setter written out by hand, the
        /// property named by a selector and its new value read back through it.
        /// </summary>
        public static void OnQuickPropertyChanged<T, TProperty>(this T instance, Expression<Func<T, TProperty>> property, TProperty oldValue)
        {
            var current = property.Compile()(instance);
            NotificationAmender<T>.OnQuickPropertyChanged(instance, ((MemberExpression)property.Body).Member.Name, oldValue, current, current);
        }

        /// <summary>
        /// The same with the value set and a selector that reads the value back.
        /// </summary>
        public static void OnQuickPropertyChanged<T, TProperty>(this T instance, Expression<Func<T, TProperty>> property, TProperty oldValue, TProperty value, Expression<Func<T, TProperty>> current)
        {
            NotificationAmender<T>.OnQuickPropertyChanged(instance, ((MemberExpression)property.Body).Member.Name, oldValue, value, current.Compile()(instance));
        }

        /// <summary>
        /// Invokes by reflection and lets the method's own exception through unwrapped.
        /// </summary>
        internal static object Invoke(MethodInfo method, object target, params object[] args)
        {
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }
    }
}
