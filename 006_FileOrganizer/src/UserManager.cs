/*
 * Holds an event aggregator injected by Unity and a settable map of connections keyed by pairs of
 * strings, which other code assigns and reads.
 */
using FileOrganizer.Domains;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using System;

namespace FileOrganizer
{
    public class UserManager
    {
        System.Threading.SynchronizationContext syncContext;
        [Dependency]
        public IEventAggregator EventService { get; set; }

        public ConnectionMapping<Tuple<string, string>> Connections { get; set; }

        private void pushReceived(Object state)
        {
        }

        public UserManager()
        {

        }
    }
}
