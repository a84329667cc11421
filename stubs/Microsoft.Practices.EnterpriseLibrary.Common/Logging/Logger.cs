// Stand-in for Enterprise Library 5's Logging block (Microsoft.Practices.EnterpriseLibrary.Logging):
// the static facade; entries go to the LogWriter of EnterpriseLibraryContainer.Current.
using System.Diagnostics;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;

namespace Microsoft.Practices.EnterpriseLibrary.Logging
{
    public static class Logger
    {
        public static void Write(object message, string category)
        {
            Write(message, category, -1, 1, TraceEventType.Information);
        }

        public static void Write(object message, string category, int priority, int eventId, TraceEventType severity)
        {
            var entry = new LogEntry { Message = message?.ToString(), Priority = priority, EventId = eventId, Severity = severity };
            entry.Categories.Add(category);
            EnterpriseLibraryContainer.Current.GetInstance<LogWriter>().Write(entry);
        }
    }
}
