// Stands in for Enterprise Library 5.0 Common: EnterpriseLibraryContainer, the configuration sources (the
// app.config's loggingConfiguration section, or one built in code) and ConfigurationElementTypeAttribute.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Xml.Linq;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using Microsoft.Practices.EnterpriseLibrary.Logging.Configuration;
using Microsoft.Practices.ServiceLocation;

namespace Microsoft.Practices.EnterpriseLibrary.Common.Configuration
{
    /// <summary>
    /// The shown code never reads this attribute's type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ConfigurationElementTypeAttribute : Attribute
    {
        public ConfigurationElementTypeAttribute(Type configurationType) { ConfigurationType = configurationType; }
        public Type ConfigurationType { get; }
    }

    public interface IConfigurationSource
    {
        object GetSection(string sectionName);
        void Add(string sectionName, object section);
    }

    public class DictionaryConfigurationSource : IConfigurationSource
    {
        readonly Dictionary<string, object> sections = new Dictionary<string, object>();
        public virtual object GetSection(string sectionName) { lock (sections) return sections.TryGetValue(sectionName, out var s) ? s : null; }
        public void Add(string sectionName, object section) { lock (sections) sections[sectionName] = section; }
    }

    /// <summary>Reads the loggingConfiguration section of the application's .config file.</summary>
    public class SystemConfigurationSource : DictionaryConfigurationSource
    {
        /// <summary>
        /// Only the loggingConfiguration section is read from the .config file here. Enterprise
        /// Library's SystemConfigurationSource returns any section of the application's
        /// configuration.
        /// </summary>
        public override object GetSection(string sectionName)
        {
            var section = base.GetSection(sectionName);
            if (section != null || sectionName != LoggingSettings.SectionName)
                return section;
            var file = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
            if (file == null || !File.Exists(file))
                return null;
            XElement element;
            try { element = XDocument.Load(file).Root?.Element(sectionName); }
            catch (Exception ex) { throw new ConfigurationErrorsException(ex.Message, ex); }
            if (element == null)
                return null;
            section = LoggingSettings.FromXml(element);
            Add(sectionName, section);
            return section;
        }
    }

    public static class EnterpriseLibraryContainer
    {
        static volatile IServiceLocator current;

        public static IServiceLocator Current
        {
            get { return current ?? (current = CreateDefaultContainer(new SystemConfigurationSource())); }
            set { current = value; }
        }

        public static IServiceLocator CreateDefaultContainer(IConfigurationSource configurationSource)
        {
            return new Container(configurationSource);
        }

        sealed class Container : IServiceLocator
        {
            readonly IConfigurationSource source;
            LogWriter writer;

            public Container(IConfigurationSource source) { this.source = source; }

            public TService GetInstance<TService>() { return (TService)GetService(typeof(TService)); }

            public object GetService(Type serviceType)
            {
                // Only LogWriter resolves in this stub. The Enterprise Library container resolves
                // every type its configuration registers.
                if (serviceType != typeof(LogWriter))
                    throw new ActivationException("No registration for type " + serviceType.Name);
                lock (this)
                {
                    if (writer == null)
                    {
                        var settings = source.GetSection(LoggingSettings.SectionName) as LoggingSettings;
                        if (settings == null)
                            throw new ActivationException("Resolution of LogWriter failed: no " + LoggingSettings.SectionName + " section");
                        writer = new LogWriter(settings);
                    }
                    return writer;
                }
            }
        }
    }
}
