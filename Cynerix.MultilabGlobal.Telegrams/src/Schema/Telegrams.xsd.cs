using System;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Schema;

namespace Cynerix.MultilabGlobal.Telegrams.Schema
{
    /// <summary>
    /// Uses the tlgtxt.xsd to validate Telegrams
    /// </summary>
    public class TelegramXmlSchemaValidator
    {
        private string _schemaContent;
        /// <summary>
        /// Shared validator built from the embedded schema on first access.
        /// </summary>
        private static TelegramXmlSchemaValidator _instance;

        public string SchemaContent
        {
            get
            {
                return _schemaContent;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("SchemaContent");
                }

                _schemaContent = value;
            }
        }

        public static TelegramXmlSchemaValidator Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new TelegramXmlSchemaValidator();
                }

                return _instance;
            }
        }

        /// <summary>
        /// Lets a caller supply schema text instead of the embedded resource; null throws.
        /// </summary>
        public TelegramXmlSchemaValidator(string schemaContent)
        {
            SchemaContent = schemaContent;
        }

        private TelegramXmlSchemaValidator()
        {
            var assembly = Assembly.GetAssembly(GetType());
            // The name is derived from this type's namespace, giving
            // "Cynerix.MultilabGlobal.Telegrams.Schema.Telegrams.xsd"; moving the class to
            // another namespace changes the resource it looks for.
            var resourceName = $"{GetType().Namespace}.Telegrams.xsd";
            // A missing resource yields a null stream, and the StreamReader then throws.
            using (var stream = assembly.GetManifestResourceStream(resourceName))
            {
                using (var reader = new StreamReader(stream))
                {
                    SchemaContent = reader.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// Validates the given content against the previously specifed schema value
        /// </summary>
        /// <param name="xmlContent">The xml content to be checked against the internal used schema.</param>
        /// <returns>True if xml content fits to the schema.</returns>
        /// <exception cref="XmlSchemaValidationException">Throws a <see cref="XmlSchemaValidationException"/> to indicate that the given xml content is not valid.</exception>
        public bool Validate(string xmlContent)
        {
            // Returns true or throws; it never returns false.
            return ValidateXml(xmlContent, SchemaContent);
        }

        /// <summary>
        /// Validates the given content against the specifed schema value
        /// </summary>
        /// <param name="xml">The xml to be checked against the internal used schema.</param>
        /// <param name="xmlSchema">The xml schema the given xml needs to fit.</param>        
        /// <returns>True if xml content fits to the schema.</returns>
        /// <exception cref="ArgumentException">Throws a <see cref="ArgumentException"/> if one of the given parameters is invalid.</exception>
        /// <exception cref="XmlSchemaValidationException">Throws a <see cref="XmlSchemaValidationException"/> to indicate that the given xml content is not valid.</exception>
        protected bool ValidateXml(string xml, string xmlSchema)
        {
            if (xml == null) { throw new ArgumentException("xml"); }
            if (xmlSchema == null) { throw new ArgumentException("xmlSchema"); }

            // XmlResolver is null so neither the schema nor the document resolves external
            // references.
            using (var xmlSchemaReader = new XmlTextReader(new StringReader(xmlSchema)) { XmlResolver = null })
            using (var xmlReader = new XmlTextReader(new StringReader(xml)) { XmlResolver = null })
            {
                return ValidateXml(xmlReader, xmlSchemaReader);
            }
        }

        /// <summary>
        /// Validates the given content against the specifed schema value
        /// </summary>
        /// <param name="xmlReader">An <see cref="XmlReader"/> containing the xml to be checked against the internal used schema.</param>
        /// <param name="xmlSchemaReader">An <see cref="XmlReader"/> containing the xml schema the given xml needs to fit.</param>        
        /// <returns>True if xml content fits to the schema.</returns>
        /// <exception cref="ArgumentException">Throws a <see cref="ArgumentException"/> if one of the given parameters is invalid.</exception>
        /// <exception cref="XmlSchemaValidationException">Throws a <see cref="XmlSchemaValidationException"/> to indicate that the given xml content is not valid.</exception>
        protected virtual bool ValidateXml(XmlReader xmlReader, XmlReader xmlSchemaReader)
        {
            if (xmlReader == null) { throw new ArgumentException("xmlReader"); }
            if (xmlSchemaReader == null) { throw new ArgumentException("xmlSchemaReader"); }

            var errorsCount = 0;
            var errorMessage = string.Empty;
            // Because a handler is attached, validation events are collected here instead of being
            // thrown during Read, so all errors can be reported together.
            var xmlReaderSettings = new XmlReaderSettings { ValidationType = ValidationType.Schema };

            xmlReaderSettings.ValidationEventHandler += (sender, e) =>
            {
                // Every event reaching the handler counts, warnings included, because Severity is
                // not checked.
                errorMessage += e.Message + Environment.NewLine;
                errorsCount++;
            };
            // A null target namespace means the one declared in the schema is used.
            xmlReaderSettings.Schemas.Add(null, xmlSchemaReader);

            using (var reader = XmlReader.Create(xmlReader, xmlReaderSettings))
            {
                // Reading to the end drives the validation; malformed XML throws XmlException here
                // instead of being counted.
                while (reader.Read()) { }
            }

            if (errorsCount > 0)
            {
                // Two events give "Xml validation failed with 2 error(s):" followed by both
                // messages, one per line.
                throw new XmlSchemaValidationException($"Xml validation failed with {errorsCount} error(s):\r\nError Message = {errorMessage}");
            }

            return true;
        }
    }
}
