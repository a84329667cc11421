using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Grassland.Declarative
{
    /// <summary>
    /// What the notifying setters call after the new value is stored (the setters the weaver adds
    /// for [AutoNotifyPropertyChanged]/[RaiseChanged], and those written out by hand).
    /// </summary>
    public static class NotificationAmender<T>
    {
        /// <summary>
        /// When the value read back differs from the old one, raises PropertyChanged for the
        /// property and then for each name of its [RaiseChanged].
        /// </summary>
        public static void OnPropertyChanged<TProperty>(T instance, string propertyName, TProperty oldValue, TProperty value, TProperty newValue)
        {
            if (EqualityComparer<TProperty>.Default.Equals(oldValue, newValue)) return;
            PropertyNotifier.Raise(instance, propertyName);
            foreach (var also in PropertyNotifier.AlsoRaised(instance.GetType(), propertyName))
                PropertyNotifier.Raise(instance, also);
        }

        /// <summary>
        /// The same for the [RaiseChanged] properties of a [QuickPropertyChanged] class.
        /// </summary>
        public static void OnQuickPropertyChanged<TProperty>(T instance, string propertyName, TProperty oldValue, TProperty value, TProperty newValue)
        {
            OnPropertyChanged(instance, propertyName, oldValue, value, newValue);
        }
    }

    internal static class PropertyNotifier
    {
        private static readonly ConcurrentDictionary<Type, MethodInfo> raisers = new ConcurrentDictionary<Type, MethodInfo>();
        private static readonly ConcurrentDictionary<Tuple<Type, string>, string[]> alsoRaised = new ConcurrentDictionary<Tuple<Type, string>, string[]>();

        /// <summary>
        /// Goes through the class's own hook, so overrides of OnPropertyChanged run: its
        /// INotifyPropertyChangedAmendment, else its OnPropertyChanged(string) or
        /// RaisePropertyChanged(string) (e.g. NotificationObject's), else the event itself.
        /// </summary>
        internal static void Raise(object instance, string propertyName)
        {
            var amendment = instance as INotifyPropertyChangedAmendment;
            if (amendment != null)
            {
                amendment.OnPropertyChanged(propertyName);
                return;
            }
            var raiser = raisers.GetOrAdd(instance.GetType(), type =>
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                return type.GetMethod("OnPropertyChanged", flags, null, new[] { typeof(string) }, null)
                    ?? type.GetMethod("RaisePropertyChanged", flags, null, new[] { typeof(string) }, null);
            });
            if (raiser != null)
                NotifyHelper.Invoke(raiser, instance, propertyName);
            else
                NotifyHelper.RaiseEvent(instance, propertyName);
        }

        internal static string[] AlsoRaised(Type type, string propertyName)
        {
            return alsoRaised.GetOrAdd(Tuple.Create(type, propertyName), key =>
            {
                for (var t = key.Item1; t != null; t = t.BaseType)
                {
                    var property = t.GetProperty(key.Item2, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                    if (property != null)
                        return property.GetCustomAttributes(typeof(RaiseChangedAttribute), true).OfType<RaiseChangedAttribute>().SelectMany(x => x.Also).ToArray();
                }
                return new string[0];
            });
        }
    }
}
