// Stand-in for Enterprise Library 5's Logging block (Microsoft.Practices.EnterpriseLibrary.Logging):
// one message on its way to the trace listeners.
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Microsoft.Practices.EnterpriseLibrary.Logging
{
    public class LogEntry
    {
        public LogEntry()
        {
            Categories = new List<string>();
            Priority = -1;
            Severity = TraceEventType.Information;
            TimeStamp = DateTime.Now;
        }

        public string Message { get; set; }
        public string Title { get; set; }
        public ICollection<string> Categories { get; set; }
        public int Priority { get; set; }
        public int EventId { get; set; }
        public TraceEventType Severity { get; set; }
        public DateTime TimeStamp { get; set; }

        /// <summary>
        /// Formats the entry as one line here, while the library's LogEntry.ToString writes its
        /// multi-line default text template.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1} [{2}] {3}{4}",
                TimeStamp, Severity, string.Join(", ", Categories),
                string.IsNullOrEmpty(Title) ? string.Empty : Title + ": ", Message);
        }
    }
}
