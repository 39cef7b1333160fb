// Stands in for Enterprise Library 5.0's fluent configuration API (ConfigurationSourceBuilder,
// ConfigureLogging(), FormatterBuilder): the chain builds the same LoggingSettings the .config section gives.
using System.Diagnostics;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration.Fluent;
using Microsoft.Practices.EnterpriseLibrary.Logging.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Logging.Formatters;
using Microsoft.Practices.EnterpriseLibrary.Logging.TraceListeners;

namespace Microsoft.Practices.EnterpriseLibrary.Common.Configuration
{
    public class ConfigurationSourceBuilder
    {
        internal LoggingSettings Logging;

        public void UpdateConfigurationWithReplace(IConfigurationSource source)
        {
            if (Logging != null)
                source.Add(LoggingSettings.SectionName, Logging);
        }
    }

    public static class LoggingConfigurationSourceBuilderExtensions
    {
        public static LoggingConfigurationBuilder ConfigureLogging(this ConfigurationSourceBuilder builder)
        {
            return new LoggingConfigurationBuilder(builder.Logging = new LoggingSettings());
        }
    }

    public class FormatterBuilder
    {
        internal string Template;

        /// <summary>
        /// The name is ignored in this stub. In Enterprise Library it names the formatter in the
        /// configuration.
        /// </summary>
        public FormatterBuilder TextFormatterNamed(string name) { return this; }

        public FormatterBuilder UsingTemplate(string template) { Template = template; return this; }
    }
}

namespace Microsoft.Practices.EnterpriseLibrary.Common.Configuration.Fluent
{
    /// <summary>Every step of the chain; each call acts on the category source or listener named last.</summary>
    public class LoggingConfigurationBuilder
    {
        readonly LoggingSettings settings;
        LogSource source;
        CustomTraceListener listener;

        internal LoggingConfigurationBuilder(LoggingSettings settings) { this.settings = settings; }

        public LoggingConfigurationBuilder WithOptions => this;
        public LoggingConfigurationBuilder SendTo => this;
        public LoggingConfigurationBuilder SpecialSources => this;

        public LoggingConfigurationBuilder UnprocessedCategory
        {
            get { source = settings.Unprocessed; return this; }
        }

        /// <summary>
        /// Does nothing in this stub. In Enterprise Library it turns off reverting impersonation
        /// while logging.
        /// </summary>
        public LoggingConfigurationBuilder DoNotRevertImpersonation() { return this; }

        public LoggingConfigurationBuilder LogToCategoryNamed(string categoryName)
        {
            settings.Sources[categoryName] = source = new LogSource(categoryName);
            return this;
        }

        public LoggingConfigurationBuilder SetAsDefaultCategory() { settings.DefaultCategory = source.Name; return this; }

        public LoggingConfigurationBuilder ToSourceLevels(SourceLevels levels) { source.Level = levels; return this; }

        public LoggingConfigurationBuilder EventLog(string listenerName)
        {
            settings.Listeners[listenerName] = listener = new FormattedEventLogTraceListener { Name = listenerName };
            return SharedListenerNamed(listenerName);
        }

        public LoggingConfigurationBuilder FormatWith(FormatterBuilder formatter) { listener.Formatter = new TextFormatter(formatter.Template); return this; }

        public LoggingConfigurationBuilder ToLog(string logName) { ((FormattedEventLogTraceListener)listener).Log = logName; return this; }

        public LoggingConfigurationBuilder SharedListenerNamed(string listenerName) { source.Listeners.Add(listenerName); return this; }
    }
}
