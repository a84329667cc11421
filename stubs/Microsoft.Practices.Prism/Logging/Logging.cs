// Stand-in for Prism 4: the logging facade (ILoggerFacade, Category, Priority) and the default
// logger, which writes each entry as a line to a TextWriter (the console unless one is given).
using System;
using System.Globalization;
using System.IO;

namespace Microsoft.Practices.Prism.Logging
{
    public enum Category { Debug, Exception, Info, Warn }

    public enum Priority { None, High, Medium, Low }

    public interface ILoggerFacade
    {
        void Log(string message, Category category, Priority priority);
    }

    public class TextLogger : ILoggerFacade
    {
        private readonly TextWriter writer;

        public TextLogger() : this(Console.Out) { }

        public TextLogger(TextWriter writer)
        {
            this.writer = writer ?? throw new ArgumentNullException(nameof(writer));
        }

        public void Log(string message, Category category, Priority priority)
        {
            writer.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0:u} {1} ({2}): {3}",
                DateTime.Now, category.ToString().ToUpperInvariant(), priority, message));
        }
    }
}
