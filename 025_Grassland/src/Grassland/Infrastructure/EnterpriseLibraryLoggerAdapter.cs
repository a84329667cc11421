using Microsoft.Practices.EnterpriseLibrary.Logging;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;

namespace Grassland.Infrastructure
{
    /// <summary>
    /// Adapter to use the Logging Block.
    /// </summary>
    public class EnterpriseLibraryLoggerAdapter : ILoggerFacade
    {
        private LogWriter logWriter;

        /// <summary>
        /// Initializes a new instance of the <see cref="EnterpriseLibraryLoggerAdapter"/> class.
        /// </summary>
        public EnterpriseLibraryLoggerAdapter()
        {
            // The LogWriter is resolved once here, so later changes to
            // EnterpriseLibraryContainer.Current do not reach this adapter.
            this.logWriter = EnterpriseLibraryContainer.Current.GetInstance<LogWriter>();
        }

        /// <summary>
        /// Writes a message to the configured sinks through the Logging Block.
        /// </summary>
        /// <param name="message">Message to write.</param>
        /// <param name="category">Category of event.</param>
        /// <param name="priority">Priority of event.</param>
        public void Log(string message, Category category, Priority priority)
        {
            // The Category enum name becomes the category string (Category.Exception gives
            // "Exception"), so the logging configuration must use those names. The priority is the
            // enum's numeric value.
            this.logWriter.Write(message, category.ToString(), (int)priority);
        }
    }
}
