// Stand-in for Enterprise Library 5's Logging block configuration
// (Microsoft.Practices.EnterpriseLibrary.Logging.Configuration.LoggingSettings): reads the
// "loggingConfiguration" section of the application's configuration file. Declare it as
//   <section name="loggingConfiguration"
//            type="Microsoft.Practices.EnterpriseLibrary.Logging.Configuration.LoggingSettings, Microsoft.Practices.EnterpriseLibrary.Common" />
// and write it in Enterprise Library's shape:
//   <loggingConfiguration>
//     <listeners>
//       <add name="Trace Log" fileName="trace.log" />                      (a file; relative to the program's folder)
//       <add name="Console" type="System.Diagnostics.ConsoleTraceListener, System" initializeData="..." />
//     </listeners>
//     <categorySources>
//       <add name="Performance" switchValue="All"><listeners><add name="Trace Log" /></listeners></add>
//     </categorySources>
//     <specialSources>   (allEvents: every entry; notProcessed: entries of no configured category; errors: logging failures)
//       <allEvents switchValue="All"><listeners><add name="Trace Log" /></listeners></allEvents>
//     </specialSources>
//   </loggingConfiguration>
// Without the section every entry goes to trace.log and the "Error" category also to error.log.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml;

namespace Microsoft.Practices.EnterpriseLibrary.Logging.Configuration
{
    /// <summary>
    /// Builds the logging setup by parsing the section's XML itself. Named listeners are made
    /// first: a fileName attribute gives a file listener, and otherwise the named type is created
    /// by reflection, with initializeData as its single constructor argument when present. Each
    /// category source and special source then looks up its listeners by name, so naming a listener
    /// that is not listed raises a configuration error. A source with no switchValue lets every
    /// severity through, and a special source element that is absent stays null.
    /// </summary>
    public sealed class LoggingSettings : IConfigurationSectionHandler
    {
        public const string SectionName = "loggingConfiguration";

        internal Dictionary<string, LogSource> CategorySources { get; } = new Dictionary<string, LogSource>(StringComparer.Ordinal);
        internal LogSource AllEvents { get; private set; }
        internal LogSource NotProcessed { get; private set; }
        internal LogSource Errors { get; private set; }

        public object Create(object parent, object configContext, XmlNode section)
        {
            var settings = new LoggingSettings();
            var listeners = new Dictionary<string, TraceListener>(StringComparer.Ordinal);
            foreach (var add in Children(section.SelectSingleNode("listeners"), "add"))
            {
                var name = Attribute(add, "name") ?? throw new ConfigurationErrorsException("A logging listener has no name.", add);
                listeners[name] = CreateListener(name, add);
            }
            foreach (var add in Children(section.SelectSingleNode("categorySources"), "add"))
            {
                var name = Attribute(add, "name") ?? throw new ConfigurationErrorsException("A category source has no name.", add);
                settings.CategorySources[name] = ReadSource(add, listeners);
            }
            var special = section.SelectSingleNode("specialSources");
            if (special != null)
            {
                settings.AllEvents = ReadSource(special.SelectSingleNode("allEvents"), listeners);
                settings.NotProcessed = ReadSource(special.SelectSingleNode("notProcessed"), listeners);
                settings.Errors = ReadSource(special.SelectSingleNode("errors"), listeners);
            }
            return settings;
        }

        internal static LoggingSettings Load()
        {
            return ConfigurationManager.GetSection(SectionName) as LoggingSettings ?? CreateDefault();
        }

        private static LoggingSettings CreateDefault()
        {
            var settings = new LoggingSettings();
            settings.AllEvents = new LogSource(SourceLevels.All, new[] { (TraceListener)new FlatFileTraceListener("Trace Log", "trace.log") });
            settings.CategorySources["Error"] = new LogSource(SourceLevels.All, new[] { (TraceListener)new FlatFileTraceListener("Error Log", "error.log") });
            return settings;
        }

        private static LogSource ReadSource(XmlNode node, Dictionary<string, TraceListener> listeners)
        {
            if (node == null) return null;
            var level = SourceLevels.All;
            var switchValue = Attribute(node, "switchValue");
            if (switchValue != null) level = (SourceLevels)Enum.Parse(typeof(SourceLevels), switchValue, true);
            var used = new List<TraceListener>();
            foreach (var add in Children(node.SelectSingleNode("listeners"), "add"))
            {
                TraceListener listener;
                var name = Attribute(add, "name");
                if (name == null || !listeners.TryGetValue(name, out listener))
                    throw new ConfigurationErrorsException("The logging listener '" + name + "' is not configured.", add);
                used.Add(listener);
            }
            return new LogSource(level, used);
        }

        private static TraceListener CreateListener(string name, XmlNode add)
        {
            var fileName = Attribute(add, "fileName");
            if (fileName != null) return new FlatFileTraceListener(name, fileName);

            var typeName = Attribute(add, "type") ?? throw new ConfigurationErrorsException("The logging listener '" + name + "' names neither a fileName nor a type.", add);
            var type = Type.GetType(typeName, true);
            var data = Attribute(add, "initializeData");
            var listener = (TraceListener)(data == null ? Activator.CreateInstance(type) : Activator.CreateInstance(type, data));
            listener.Name = name;
            return listener;
        }

        private static IEnumerable<XmlNode> Children(XmlNode parent, string name)
        {
            return parent == null ? Enumerable.Empty<XmlNode>() : parent.ChildNodes.OfType<XmlElement>().Where(x => x.Name == name);
        }

        private static string Attribute(XmlNode node, string name)
        {
            return node.Attributes?[name]?.Value;
        }
    }

    /// <summary>A category (or special) source: the severities it lets through and its listeners.</summary>
    internal sealed class LogSource
    {
        public LogSource(SourceLevels level, IEnumerable<TraceListener> listeners)
        {
            Level = level;
            Listeners = listeners.ToList();
        }

        public SourceLevels Level { get; }
        public List<TraceListener> Listeners { get; }

        public bool Accepts(TraceEventType severity)
        {
            return ((int)Level & (int)severity) != 0;
        }
    }

    /// <summary>Appends each line to a file, opening and closing it per write so that the file can
    /// be read or copied while the program runs.</summary>
    internal sealed class FlatFileTraceListener : TraceListener
    {
        private readonly string path;

        public FlatFileTraceListener(string name, string fileName) : base(name)
        {
            path = Path.IsPathRooted(fileName) ? fileName : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
        }

        public override void Write(string message)
        {
            var folder = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(folder)) Directory.CreateDirectory(folder);
            File.AppendAllText(path, message);
        }

        public override void WriteLine(string message)
        {
            Write(message + Environment.NewLine);
        }
    }
}
