using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.Regions;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace BradaFen.Grassland.Infrastructure.Utility
{
    /// <summary>
    /// Provides access to the internal state of a region navigation journal.
    /// </summary>
    public static class INavigationJournalExtension
    {
        /// <summary>
        /// Gets a value indicating whether this instance is internal navigation in progress.
        /// </summary>
        /// <param name="journal"></param>
        /// <returns>
        ///   <c>true</c> if this instance is internal navigation in progress; otherwise, <c>false</c>.
        /// </returns>
        public static bool GetIsNavigatingInternal(this IRegionNavigationJournal journal)
        {
            // Journal state is read through reflection on a non-public field, so this only works
            // with a journal type that declares a field with exactly this name.
            if (journal==null)
            {
                throw new ArgumentNullException("Target can not be null");
            }
            // Both binding flags are given so the field is found whether it is private or public,
            // but only on the runtime type itself.
            FieldInfo info = journal.GetType().GetField("isNavigatingInternal", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
            if (info == null)
            {
                throw new ArgumentOutOfRangeException("isNavigatingInternal", string.Format("Property {0} was not found in Type {1}", "isNavigatingInternal", journal.GetType().FullName));
            }
            // The field must hold a bool; any other type makes this cast throw
            // InvalidCastException.
            return (bool)info.GetValue(journal);
        }

        /// <summary>
        /// Gets the back stach<see cref="IRegionNavigationJournalEntry"/>
        /// </summary>
        /// <param name="journal"></param>
        /// <returns></returns>
        public static IRegionNavigationJournalEntry NextBack(this IRegionNavigationJournal journal)
        {
            if (journal == null)
            {
                throw new ArgumentNullException("Target can not be null");
            }
            // The field must hold a Stack<IRegionNavigationJournalEntry>, or the cast below
            // throws.
            FieldInfo info = journal.GetType().GetField("backStack", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
            if (info == null)
            {
                throw new ArgumentOutOfRangeException("backStack", string.Format("Property {0} was not found in Type {1}", "backStack", journal.GetType().FullName));
            }

            var value = (Stack<IRegionNavigationJournalEntry>)info.GetValue(journal);
            // An empty stack returns null here because Peek would throw InvalidOperationException.
            if (value.Count==0)
            {
                return null;
            }
            // Peek does not pop, so reading the entry leaves the journal unchanged.
            return value.Peek();
        }

        /// <summary>
        /// Gets the top of the forward stack<see cref="IRegionNavigationJournalEntry"/>
        /// </summary>
        /// <param name="journal"></param>
        /// <returns></returns>
        public static IRegionNavigationJournalEntry NextForward(this IRegionNavigationJournal journal)
        {
            if (journal == null)
            {
                throw new ArgumentNullException("Target can not be null");
            }
            FieldInfo info = journal.GetType().GetField("forwardStack", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
            if (info == null)
            {
                throw new ArgumentOutOfRangeException("forwardStack", string.Format("Property {0} was not found in Type {1}", "forwardStack", journal.GetType().FullName));
            }

            var value = (Stack<IRegionNavigationJournalEntry>)info.GetValue(journal);
            // An empty forward stack gives null for the same reason as NextBack.
            if (value.Count == 0)
            {
                return null;
            }
            return value.Peek();
        }
    }

    /// <summary>
    /// In-process status of navigation
    /// </summary>
    public enum NavigationStatus
    {
        /// <summary>
        /// back operation.
        /// </summary>
        Back,

        /// <summary>
        /// Forward operation.
        /// </summary>
        Forward,

        /// <summary>
        /// navigate to new view.
        /// </summary>
        New,

        /// <summary>
        /// Background operation. 
        /// </summary>
        Background
    }
}
