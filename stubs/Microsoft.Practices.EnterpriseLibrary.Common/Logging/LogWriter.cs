// Stand-in for Enterprise Library 5's Logging block (Microsoft.Practices.EnterpriseLibrary.Logging):
// routes each entry to the trace listeners that the "loggingConfiguration" section names for its
// categories (see Configuration/LoggingSettings.cs; without that section: trace.log and error.log).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Logging.Configuration;

namespace Microsoft.Practices.EnterpriseLibrary.Logging
{
    public class LogWriter
    {
        private readonly LoggingSettings settings;

        /// <summary>
        /// In Enterprise Library 5, LogWriter is abstract and has no public parameterless
        /// constructor; this stub reads its settings itself.
        /// </summary>
        public LogWriter() : this(LoggingSettings.Load())
        {
        }

        internal LogWriter(LoggingSettings settings)
        {
            this.settings = settings;
        }

        public void Write(object message, string category, int priority)
        {
            var entry = new LogEntry { Message = message?.ToString(), Priority = priority };
            entry.Categories.Add(category);
            Write(entry);
        }

        /// <summary>
        /// This is internal here, while the library's Write(LogEntry) is public. This stub also
        /// applies no configured log filters, such as category or priority filters; the only check
        /// is each source's severity level.
        /// </summary>
        internal void Write(LogEntry entry)
        {
            var sources = new List<LogSource>();
            if (settings.AllEvents != null) sources.Add(settings.AllEvents);
            var matched = false;
            foreach (var category in entry.Categories)
            {
                LogSource source;
                if (category != null && settings.CategorySources.TryGetValue(category, out source))
                {
                    sources.Add(source);
                    matched = true;
                }
            }
            if (!matched && settings.NotProcessed != null) sources.Add(settings.NotProcessed);

            var text = entry.ToString();
            foreach (var listener in sources.Where(x => x.Accepts(entry.Severity)).SelectMany(x => x.Listeners).Distinct())
            {
                try
                {
                    Send(listener, text);
                }
                catch (Exception ex)
                {
                    ReportFailure(listener, ex, text);
                }
            }
        }

        // A failing listener never breaks the caller: the failure goes to the "errors" special
        // source when one is configured.
        private void ReportFailure(TraceListener failed, Exception ex, string text)
        {
            if (settings.Errors == null) return;
            var report = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} Logging to '{1}' failed: {2}{3}Entry: {4}",
                DateTime.Now, failed.Name, ex, Environment.NewLine, text);
            foreach (var listener in settings.Errors.Listeners.Where(x => x != failed))
            {
                try { Send(listener, report); } catch { }
            }
        }

        private static void Send(TraceListener listener, string text)
        {
            lock (listener)
            {
                listener.WriteLine(text);
                listener.Flush();
            }
        }
    }
}
