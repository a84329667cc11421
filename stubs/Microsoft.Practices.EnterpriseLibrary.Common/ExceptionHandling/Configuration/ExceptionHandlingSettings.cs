// Stand-in for Enterprise Library 5's Exception Handling block configuration
// (Microsoft.Practices.EnterpriseLibrary.ExceptionHandling.Configuration.ExceptionHandlingSettings):
// reads the "exceptionHandling" section of the application's configuration file. Declare it as
//   <section name="exceptionHandling"
//            type="Microsoft.Practices.EnterpriseLibrary.ExceptionHandling.Configuration.ExceptionHandlingSettings, Microsoft.Practices.EnterpriseLibrary.Common" />
// and write it in Enterprise Library's shape:
//   <exceptionHandling>
//     <exceptionPolicies>
//       <add name="GrasslandPolicy">
//         <exceptionTypes>
//           <add type="System.Exception, mscorlib" postHandlingAction="NotifyRethrow">   (None | NotifyRethrow | ThrowNewException)
//             <exceptionHandlers>
//               <add type="LoggingExceptionHandler" logCategory="Error" severity="Error" priority="0" eventId="100" title="..." />
//               <add type="WrapHandler" wrapExceptionType="..." exceptionMessage="..." />
//               <add type="ReplaceHandler" replaceExceptionType="..." exceptionMessage="..." />
//             </exceptionHandlers>
//           </add>
//         </exceptionTypes>
//       </add>
//     </exceptionPolicies>
//   </exceptionHandling>
// The most specific configured type that the exception is an instance of picks the handlers.
// Without the section every policy logs the exception to the "Error" category and rethrows it.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using System.Xml;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Logging;

namespace Microsoft.Practices.EnterpriseLibrary.ExceptionHandling.Configuration
{
    public sealed class ExceptionHandlingSettings : IConfigurationSectionHandler
    {
        public const string SectionName = "exceptionHandling";

        // Null when the section is absent: then every policy name gets the default policy.
        private Dictionary<string, ExceptionPolicy> policies;

        public object Create(object parent, object configContext, XmlNode section)
        {
            var settings = new ExceptionHandlingSettings { policies = new Dictionary<string, ExceptionPolicy>(StringComparer.Ordinal) };
            foreach (var policyNode in Children(section.SelectSingleNode("exceptionPolicies"), "add"))
            {
                var name = Attribute(policyNode, "name") ?? throw new ConfigurationErrorsException("An exception policy has no name.", policyNode);
                var policy = new ExceptionPolicy();
                foreach (var typeNode in Children(policyNode.SelectSingleNode("exceptionTypes"), "add"))
                {
                    var type = Type.GetType(Attribute(typeNode, "type") ?? "System.Exception", true);
                    var action = (PostHandlingAction)Enum.Parse(typeof(PostHandlingAction), Attribute(typeNode, "postHandlingAction") ?? "NotifyRethrow", true);
                    var handlers = Children(typeNode.SelectSingleNode("exceptionHandlers"), "add").Select(CreateHandler).ToList();
                    policy.Entries[type] = new ExceptionTypeEntry(action, handlers);
                }
                settings.policies[name] = policy;
            }
            return settings;
        }

        internal static ExceptionHandlingSettings Load()
        {
            return ConfigurationManager.GetSection(SectionName) as ExceptionHandlingSettings ?? new ExceptionHandlingSettings();
        }

        internal ExceptionPolicy GetPolicy(string policyName)
        {
            // In Enterprise Library, handling an exception without an "exceptionHandling" section
            // fails because the policy cannot be resolved. This stub instead gives every name the
            // built-in policy that logs to "Error" and rethrows.
            if (policies == null) return DefaultPolicy;
            ExceptionPolicy policy;
            if (policyName != null && policies.TryGetValue(policyName, out policy)) return policy;
            throw new ExceptionHandlingException("The exception policy '" + policyName + "' is not configured.");
        }

        private static readonly ExceptionPolicy DefaultPolicy = CreateDefaultPolicy();

        private static ExceptionPolicy CreateDefaultPolicy()
        {
            var policy = new ExceptionPolicy();
            policy.Entries[typeof(Exception)] = new ExceptionTypeEntry(PostHandlingAction.NotifyRethrow,
                new List<IExceptionHandler> { new LoggingExceptionHandler("Error", TraceEventType.Error, 0, 100, "Exception") });
            return policy;
        }

        private static IExceptionHandler CreateHandler(XmlNode node)
        {
            var type = Attribute(node, "type") ?? string.Empty;
            var kind = type.Split(',')[0].Trim();
            kind = kind.Substring(kind.LastIndexOf('.') + 1);
            var message = Attribute(node, "exceptionMessage");
            // Enterprise Library resolves handlers by their full type name and also supports
            // custom handlers. This stub matches only the last part of the type name against its
            // three built-in handlers and rejects anything else.
            switch (kind)
            {
                case "LoggingExceptionHandler":
                    return new LoggingExceptionHandler(
                        Attribute(node, "logCategory") ?? "Error",
                        (TraceEventType)Enum.Parse(typeof(TraceEventType), Attribute(node, "severity") ?? "Error", true),
                        int.Parse(Attribute(node, "priority") ?? "0"),
                        int.Parse(Attribute(node, "eventId") ?? "100"),
                        Attribute(node, "title") ?? "Exception");
                case "WrapHandler":
                    return new WrapHandler(Type.GetType(Attribute(node, "wrapExceptionType"), true), message);
                case "ReplaceHandler":
                    return new ReplaceHandler(Type.GetType(Attribute(node, "replaceExceptionType"), true), message);
                default:
                    throw new ConfigurationErrorsException("Unknown exception handler type '" + type + "'.", node);
            }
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

    internal enum PostHandlingAction
    {
        None,
        NotifyRethrow,
        ThrowNewException
    }

    internal sealed class ExceptionPolicy
    {
        public Dictionary<Type, ExceptionTypeEntry> Entries { get; } = new Dictionary<Type, ExceptionTypeEntry>();

        /// <summary>The entry of the exception's own type or of its nearest configured base type.</summary>
        public ExceptionTypeEntry Find(Type exceptionType)
        {
            for (var type = exceptionType; type != null; type = type.BaseType)
            {
                ExceptionTypeEntry entry;
                if (Entries.TryGetValue(type, out entry)) return entry;
            }
            return null;
        }
    }

    internal sealed class ExceptionTypeEntry
    {
        public ExceptionTypeEntry(PostHandlingAction postHandlingAction, List<IExceptionHandler> handlers)
        {
            PostHandlingAction = postHandlingAction;
            Handlers = handlers;
        }

        public PostHandlingAction PostHandlingAction { get; }
        public List<IExceptionHandler> Handlers { get; }
    }

    internal interface IExceptionHandler
    {
        Exception Handle(Exception exception, Guid handlingInstanceId);
    }

    /// <summary>Writes the exception to the Logging block and passes it on unchanged.</summary>
    internal sealed class LoggingExceptionHandler : IExceptionHandler
    {
        private readonly string category;
        private readonly TraceEventType severity;
        private readonly int priority;
        private readonly int eventId;
        private readonly string title;

        public LoggingExceptionHandler(string category, TraceEventType severity, int priority, int eventId, string title)
        {
            this.category = category;
            this.severity = severity;
            this.priority = priority;
            this.eventId = eventId;
            this.title = title;
        }

        public Exception Handle(Exception exception, Guid handlingInstanceId)
        {
            // Enterprise Library's logging handler writes the exception through a configurable
            // exception formatter. This stub logs only the handling instance id followed by the
            // exception's ToString text.
            var entry = new LogEntry
            {
                Title = title,
                Severity = severity,
                Priority = priority,
                EventId = eventId,
                Message = "HandlingInstanceID: " + handlingInstanceId + Environment.NewLine + exception
            };
            entry.Categories.Add(category);
            EnterpriseLibraryContainer.Current.GetInstance<LogWriter>().Write(entry);
            return exception;
        }
    }

    /// <summary>Wraps the exception, as inner exception, in a new one of the configured type.</summary>
    internal sealed class WrapHandler : IExceptionHandler
    {
        private readonly Type type;
        private readonly string message;

        public WrapHandler(Type type, string message)
        {
            this.type = type;
            this.message = message;
        }

        public Exception Handle(Exception exception, Guid handlingInstanceId)
        {
            return (Exception)Activator.CreateInstance(type, message ?? exception.Message, exception);
        }
    }

    /// <summary>Replaces the exception by a new one of the configured type.</summary>
    internal sealed class ReplaceHandler : IExceptionHandler
    {
        private readonly Type type;
        private readonly string message;

        public ReplaceHandler(Type type, string message)
        {
            this.type = type;
            this.message = message;
        }

        public Exception Handle(Exception exception, Guid handlingInstanceId)
        {
            return (Exception)Activator.CreateInstance(type, message ?? exception.Message);
        }
    }
}
