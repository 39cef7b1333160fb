// Stands in for Enterprise Library 5.0 Logging's LoggingSettings: the loggingConfiguration section
// (listeners, formatters, logFilters, categorySources, specialSources), read from the .config XML or
// filled by the fluent ConfigurationSourceBuilder.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Practices.EnterpriseLibrary.Logging.Formatters;
using Microsoft.Practices.EnterpriseLibrary.Logging.TraceListeners;

namespace Microsoft.Practices.EnterpriseLibrary.Logging.Configuration
{
    public class LoggingSettings
    {
        public const string SectionName = "loggingConfiguration";

        internal string DefaultCategory = "General";
        internal bool Enabled = true;
        internal int MinimumPriority = int.MinValue, MaximumPriority = int.MaxValue;
        internal HashSet<string> FilteredCategories = new HashSet<string>();
        internal bool DenyAllExceptAllowed;
        internal readonly Dictionary<string, LogSource> Sources = new Dictionary<string, LogSource>();
        internal readonly Dictionary<string, TraceListener> Listeners = new Dictionary<string, TraceListener>();
        internal readonly LogSource AllEvents = new LogSource("All Events"), Unprocessed = new LogSource("Unprocessed Category"),
            Errors = new LogSource("Logging Errors & Warnings");

        /// <summary>An unset priority (below 0) counts as the minimum, as in Enterprise Library.</summary>
        internal bool PassesPriority(int priority)
        {
            if (priority < 0)
                priority = MinimumPriority;
            return priority >= MinimumPriority && priority <= MaximumPriority;
        }

        internal bool PassesCategories(IEnumerable<string> categories)
        {
            var match = categories.Any(c => c != null && FilteredCategories.Contains(c));
            return DenyAllExceptAllowed ? match : !match;
        }

        internal static LoggingSettings FromXml(XElement root)
        {
            try
            {
                var s = new LoggingSettings();
                s.DefaultCategory = (string)root.Attribute("defaultCategory") ?? s.DefaultCategory;
                // Every formatter becomes a TextFormatter here, whatever its type attribute names.
                // Enterprise Library builds the configured formatter type.
                var formatters = Adds(root.Element("formatters")).ToDictionary(Name, f => (ILogFormatter)new TextFormatter((string)f.Attribute("template")));
                foreach (var l in Adds(root.Element("listeners")))
                    s.Listeners[Name(l)] = CreateListener(l, formatters);
                foreach (var f in Adds(root.Element("logFilters")))
                {
                    var type = (string)f.Attribute("type") ?? "";
                    if (type.Contains("PriorityFilter"))
                    {
                        s.MinimumPriority = (int?)f.Attribute("minimumPriority") ?? s.MinimumPriority;
                        s.MaximumPriority = (int?)f.Attribute("maximumPriority") ?? s.MaximumPriority;
                    }
                    else if (type.Contains("CategoryFilter"))
                    {
                        s.DenyAllExceptAllowed = (string)f.Attribute("categoryFilterMode") == "DenyAllExceptAllowed";
                        s.FilteredCategories = new HashSet<string>(Adds(f.Element("categoryFilters")).Select(Name));
                    }
                    else if (type.Contains("LogEnabledFilter"))
                        s.Enabled = (bool?)f.Attribute("enabled") ?? true;
                }
                foreach (var c in Adds(root.Element("categorySources")))
                    s.Sources[Name(c)] = ReadSource(new LogSource(Name(c)), c);
                var special = root.Element("specialSources");
                ReadSource(s.AllEvents, special?.Element("allEvents"));
                ReadSource(s.Unprocessed, special?.Element("notProcessed"));
                ReadSource(s.Errors, special?.Element("errors"));
                return s;
            }
            catch (Exception ex) when (!(ex is ConfigurationException))
            {
                throw new ConfigurationErrorsException("Invalid " + SectionName + " section: " + ex.Message, ex);
            }
        }

        static IEnumerable<XElement> Adds(XElement parent)
        {
            return parent?.Elements("add") ?? Enumerable.Empty<XElement>();
        }

        static string Name(XElement e)
        {
            return (string)e.Attribute("name");
        }

        static LogSource ReadSource(LogSource source, XElement e)
        {
            if (e == null)
                return source;
            var level = (string)e.Attribute("switchValue");
            if (level != null)
                source.Level = (SourceLevels)Enum.Parse(typeof(SourceLevels), level, true);
            source.Listeners.AddRange(Adds(e.Element("listeners")).Select(Name));
            return source;
        }

        /// <summary>The listener type is looked up by its full name, whatever assembly the config names.</summary>
        static TraceListener CreateListener(XElement e, Dictionary<string, ILogFormatter> formatters)
        {
            var typeName = ((string)e.Attribute("type") ?? "").Split(',')[0].Trim();
            var type = Type.GetType((string)e.Attribute("type") ?? "", false)
                ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName, false)).FirstOrDefault(t => t != null);
            if (type == null || !typeof(TraceListener).IsAssignableFrom(type))
                throw new ConfigurationErrorsException("Unknown trace listener type '" + typeName + "'");
            var formatterName = (string)e.Attribute("formatter");
            var formatter = formatterName != null ? formatters[formatterName] : null;

            TraceListener listener;
            if (type == typeof(FlatFileTraceListener))
                listener = new FlatFileTraceListener((string)e.Attribute("fileName") ?? "trace.log");
            else if (type == typeof(FormattedEventLogTraceListener))
                listener = new FormattedEventLogTraceListener { Source = (string)e.Attribute("source") ?? "Enterprise Library Logging", Log = (string)e.Attribute("log") ?? "" };
            else
                listener = (TraceListener)Activator.CreateInstance(type);
            if (listener is CustomTraceListener custom)
                custom.Formatter = formatter;
            listener.Name = Name(e);
            var filter = (string)e.Attribute("filter");
            if (filter != null)
                listener.Filter = new EventTypeFilter((SourceLevels)Enum.Parse(typeof(SourceLevels), filter, true));
            return listener;
        }
    }

    internal sealed class LogSource
    {
        public LogSource(string name) { Name = name; }
        public string Name { get; }
        public SourceLevels Level { get; set; } = SourceLevels.All;
        public List<string> Listeners { get; } = new List<string>();
    }

    /// <summary>Only named as the configuration type of custom listeners.</summary>
    public class CustomTraceListenerData
    {
    }
}
