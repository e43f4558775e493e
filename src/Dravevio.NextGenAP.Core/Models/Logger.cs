using System.Diagnostics;

namespace Dravevio.NextGenAP.Core.Models
{
    /// <summary>
    /// Log of the controls: writes its entries through <see cref="Trace"/>.
    /// </summary>
    public class Logger
    {
        /// <summary>
        /// Gets the application-wide logger.
        /// </summary>
        public static Logger Instance { get; } = new Logger();

        /// <summary>
        /// Writes an error.
        /// </summary>
        /// <param name="message">Error message</param>
        public void Error(string message)
        {
            Trace.TraceError(message);
        }

        /// <summary>
        /// Writes a warning.
        /// </summary>
        /// <param name="message">Warning message</param>
        public void Warning(string message)
        {
            Trace.TraceWarning(message);
        }

        /// <summary>
        /// Writes a debug message of a category.
        /// </summary>
        /// <param name="category">Category, e.g. the writing class</param>
        /// <param name="message">Debug message</param>
        public void Debug(string category, string message)
        {
            Trace.WriteLine(message, category);
        }
    }
}
