using Core.Lib.Interface;
using Core.Lib.UsageAnalytics;
using System;

namespace Dravevio.NextGenAP.Controls.Models
{
    /// <summary>
    /// Logger for composer
    /// </summary>
    public class ComposerLogger : ICustomLogger
    {
        /// <summary>
        /// Always false, so callers that check this flag before building debug text skip that work;
        /// every Debug overload below discards its message anyway.
        /// </summary>
        public bool IsDebugEnabled
        {
            get
            {
                // Constant rather than configurable, so debug output cannot be turned on for this
                // logger at runtime.
                return false;
            }
        }

        /// <summary>
        /// Empty because all write methods in this class discard their input and no log file is
        /// produced.
        /// </summary>
        public string LogFilePath => string.Empty;

        /// <summary>
        /// Member variable: Usage Collector
        /// </summary>
        private IUsageAnalyticsCollector usageCollector;

        /// <summary>
        /// get or set IUsageAnalytics collector
        /// </summary>
        public IUsageAnalyticsCollector UsageCollector
        {
            get
            {
                return this.usageCollector;
            }

            // Stored exactly as given with no null check, so null is accepted and is returned by
            // the getter.
            set
            {
                this.usageCollector = value;
            }
        }

        /// <summary>
        /// Write debug message with no type
        /// </summary>
        /// <param name="message">Debug message</param>
        public void Debug(string message)
        {
        }

        /// <summary>
        /// Write debug message with type
        /// </summary>
        /// <param name="type">Type of the caller</param>
        /// <param name="message">Debug message</param>
        public void Debug(Type type, string message)
        {
        }

        /// <summary>
        /// Write debug message with Module name
        /// </summary>
        /// <param name="moduleName">Module name</param>
        /// <param name="type">Type of the caller</param>
        /// <param name="message">Info message</param>
        public void Debug(string moduleName, Type type, string message)
        {
        }

        /// <summary>
        /// Write error message with no type
        /// </summary>
        /// <param name="message">Error message</param>
        public void Error(string message)
        {
        }

        /// <summary>
        /// Write error message with type
        /// </summary>
        /// <param name="type">Type of the caller</param>
        /// <param name="message">Error message</param>
        public void Error(Type type, string message)
        {
        }

        /// <summary>
        /// Write error message with Module name
        /// </summary>
        /// <param name="moduleName">Module name</param>
        /// <param name="type">Type of the caller</param>
        /// <param name="message">Error message</param>
        public void Error(string moduleName, Type type, string message)
        {
        }

        /// <summary>
        /// Write info message with no type
        /// </summary>
        /// <param name="message">Info message</param>
        public void Info(string message)
        {
        }

        /// <summary>
        /// Write info message with type
        /// </summary>
        /// <param name="type">Type of the caller</param>
        /// <param name="message">Info message</param>
        public void Info(Type type, string message)
        {
        }

        /// <summary>
        /// Write info message with Module name
        /// </summary>
        /// <param name="moduleName">Module name</param>
        /// <param name="type">Type of the caller</param>
        /// <param name="message">Info message</param>
        public void Info(string moduleName, Type type, string message)
        {
        }

        /// <summary>
        /// Write Warning message with no type
        /// </summary>
        /// <param name="message">Warning message</param>
        public void Warn(string message)
        {
        }

        /// <summary>
        /// Write Warning message with type
        /// </summary>
        /// <param name="type">Type of the caller</param>
        /// <param name="message">Warning message</param>
        public void Warn(Type type, string message)
        {
        }

        /// <summary>
        /// Write Warning message with Module name
        /// </summary>
        /// <param name="moduleName">Module name</param>
        /// <param name="type">Type of the caller</param>
        /// <param name="message">Warning message</param>
        public void Warn(string moduleName, Type type, string message)
        {
        }
    }
}
