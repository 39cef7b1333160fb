/*
 * Converts objects to and from XML with XmlSerializer, renders XML as coloured RTF for a
 * RichTextBox, runs XSLT transforms, validates XML against an XSD, and runs xsd.exe to infer
 * schemas or generate source code. The Bind overloads chain Serialize, ToFormattedXml and
 * ToFormattedRtf, so an object ends up as indented, coloured XML in the control. Schema inference
 * and code generation share one pattern: write the input to a fresh temp file, run xsd.exe through
 * RunXsdExe, read the output file whose name is predicted by swapping the extension, and delete
 * both files in a finally block. XsdExeLocation must be set before any xsd.exe call.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Xml.Xsl;

using Cynerix.MultilabGlobal.CustomCollections;

namespace DeployAgent.Utils {
    /// <summary>
    /// Contains functions to manipulate xml documents.
    /// </summary>
    public static class XmlTransform
    {
        /// <summary>
        /// Shared by every xsd.exe call; stays null until the XsdExeLocation setter is used, and
        /// the getter throws while it is null.
        /// </summary>
        private static string _xsdExeLocation = null;
        /// <summary>
        /// Gives the extension xsd.exe uses for each output language, so GenerateCode can predict
        /// the name of the file it must read back.
        /// </summary>
        private static readonly SerializableDictionary<Languages, string> _extensionMap = new SerializableDictionary<Languages, string>();

        static XmlTransform() {
            InitializeXsdExtensionMap();
        }

        /// <summary>
        /// Serializes into a StringBuilder and then parses the text again, so the caller gets a
        /// full DOM rather than a string.
        /// </summary>
        public static XmlDocument Serialize<T>(T obj) {
            XmlDocument xdoc = new XmlDocument();
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            StringBuilder sb = new StringBuilder();
            using (StringWriter sw = new StringWriter(sb)) {
                serializer.Serialize(sw, obj);
            }
            // The builder still holds the complete text after the StringWriter is disposed, so
            // loading it after the using block is fine.
            xdoc.LoadXml(sb.ToString());
            return xdoc;
        }

        public static T Deserialize<T>(XmlDocument xdoc) {
            return XmlTransform.Deserialize<T>(xdoc.OuterXml);
        }

        public static T Deserialize<T>(string xml) {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            using (StringReader sr = new StringReader(xml)) {
                return (T)serializer.Deserialize(sr);
            }
        }

        /// <summary>
        /// Indented formatting gives one element per line, which ToFormattedRtf then colours for
        /// display in Bind.
        /// </summary>
        public static string ToFormattedXml(XmlDocument xdoc, Formatting formatting) {
            StringBuilder sb = new StringBuilder();
            using (StringWriter sw = new StringWriter(sb)) {
                using (XmlTextWriter xtw = new XmlTextWriter(sw)) {
                    xtw.Formatting = formatting;
                    xdoc.Save(xtw);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Colours XML in an off-screen RichTextBox. Each "&lt;...&gt;" run gets blue brackets and
        /// a brown body. Its space-separated tokens are then recoloured: "&lt;?xml" in blue, and
        /// any token containing '=' with its name in red and everything from the '=' up to, but not
        /// including, the token's last character in blue. For &lt;a b="c"&gt; the token b="c"&gt;
        /// shows b in red and ="c" in blue, and the final &gt; stays blue.
        /// </summary>
        public static string ToFormattedRtf(string xml) {
            RichTextBox rtb = new RichTextBox();
            rtb.Text = xml;
            Regex regex = new Regex("[<]([^>])*[>]"); // Find strings like <...>, e.g. tags
            foreach (Match m in regex.Matches(xml)) {
                rtb.Select(m.Index, 1);
                rtb.SelectionColor = Color.Blue; // "<"
                rtb.Select(m.Index + 1, m.Length - 2);
                rtb.SelectionColor = Color.Brown; // "..."
                rtb.Select(m.Index + m.Length - 1, 1);
                rtb.SelectionColor = Color.Blue; // ">"
                rtb.Select(m.Index, m.Length);
                string str = rtb.SelectedText;
                Regex regexInner = new Regex("[^ ]+"); // Find sub-items delimited by space, e.g. tag name and parameters
                foreach (Match mInner in regexInner.Matches(str)) {
                    string mValue = mInner.Value;
                    if (string.Equals("<?xml", mValue, StringComparison.OrdinalIgnoreCase)) {
                        rtb.Select(m.Index + mInner.Index, mInner.Length);
                        rtb.SelectionColor = Color.Blue; // <?xml
                    }
                    else {
                        int index = mValue.IndexOf("=");
                        if (index != -1) { // Parameter found
                            rtb.Select(m.Index + mInner.Index, index);
                            rtb.SelectionColor = Color.Red; // Name = red
                            rtb.Select(m.Index + mInner.Index + index, mInner.Length - 1 - index);
                            rtb.SelectionColor = Color.Blue; // Value = blue
                        }
                    }
                }
            }
            // The Rtf text must be read before the box is disposed.
            string rtf = rtb.Rtf;
            rtb.Dispose();
            return rtf;
        }

        public static void Bind<T>(RichTextBox control, T obj) {
            XmlDocument xdoc = XmlTransform.Serialize<T>(obj);
            XmlTransform.Bind(control, xdoc);
        }

        public static void Bind(RichTextBox control, XmlDocument xdoc) {
            string xml = XmlTransform.ToFormattedXml(xdoc, Formatting.Indented);
            XmlTransform.Bind(control, xml);
        }

        /// <summary>
        /// Colours the text the control actually holds after the assignment, not the raw argument,
        /// and suspends layout while both Text and Rtf are replaced.
        /// </summary>
        public static void Bind(RichTextBox control, string xml) {
            control.SuspendLayout();
            control.Text = xml;
            control.Rtf = XmlTransform.ToFormattedRtf(control.Text);
            control.ResumeLayout(true);
        }

        public static void Transform(XmlReader xmlTransformReader, XmlReader xmlReader, XmlWriter outputWriter) {
            if (xmlTransformReader == null) { throw new ArgumentNullException("xmlTransformReader"); }
            if (xmlReader == null) { throw new ArgumentNullException("xmlReader"); }
            if (outputWriter == null) { throw new ArgumentNullException("outputWriter"); }

            // The false argument compiles the stylesheet without debug information; the stylesheet
            // is loaded first and then applied to the whole input reader.
            XslCompiledTransform xslt = new XslCompiledTransform(false);
            xslt.Load(xmlTransformReader);
            xslt.Transform(xmlReader, outputWriter);
        }

        public static string Transform(string xml, string xmlTransform) {
            if (xml == null) { throw new ArgumentNullException("xml"); }
            if (xmlTransform == null) { throw new ArgumentNullException("xmlTransform"); }

            StringBuilder sb = new StringBuilder();
            // A null XmlResolver keeps both readers from resolving external DTDs or entities.
            using (XmlReader xmlTransformReader = new XmlTextReader(new StringReader(xmlTransform)) { XmlResolver = null }) {
                using (XmlReader xmlReader = new XmlTextReader(new StringReader(xml)) { XmlResolver = null }) {
                    // The writer is disposed before sb.ToString runs, so all buffered output is
                    // flushed into the builder by then.
                    using (XmlWriter outputWriter = new XmlTextWriter(new StringWriter(sb))) {
                        XmlTransform.Transform(xmlTransformReader, xmlReader, outputWriter);
                    }
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Runs once from the static constructor; a second call would throw on the duplicate keys.
        /// </summary>
        private static void InitializeXsdExtensionMap() {
            _extensionMap.Add(Languages.CS, ".cs");
            _extensionMap.Add(Languages.VB, ".vb");
            _extensionMap.Add(Languages.JS, ".js");
            _extensionMap.Add(Languages.VJS, ".jsl");
            _extensionMap.Add(Languages.CPP, ".h");
        }

        public static string XsdExeLocation {
            get {
                // Reading the property fails with InvalidOperationException until a path is
                // assigned; assigning null brings that state back.
                if (_xsdExeLocation == null) { throw new InvalidOperationException("the location of xsd.exe is not set"); }
                return _xsdExeLocation;
            }
            set {
                _xsdExeLocation = value;
            }
        }

        public static bool ValidateXml(string xml, string xmlSchema) {
            using (XmlReader xmlSchemaReader = new XmlTextReader(new StringReader(xmlSchema)) { XmlResolver = null }) {
                using (XmlReader xmlReader = new XmlTextReader(new StringReader(xml)) { XmlResolver = null }) {
                    return XmlTransform.ValidateXml(xmlReader, xmlSchemaReader);
                }
            }
        }

        /// <summary>
        /// Never returns false: every validation error is collected through the handler, and if
        /// there are any, one XmlSchemaValidationException carries the count and all messages. A
        /// null argument raises ArgumentException naming the parameter.
        /// </summary>
        public static bool ValidateXml(XmlReader xmlReader, XmlReader xmlSchemaReader) {
            if (xmlReader == null) { throw new ArgumentException("xmlReader"); }
            if (xmlSchemaReader == null) { throw new ArgumentException("xmlSchemaReader"); }

            int errorsCount = 0;
            string errorMessage = string.Empty;

            XmlReaderSettings xrSettings = new XmlReaderSettings();
            xrSettings.ValidationType = ValidationType.Schema;
            xrSettings.ValidationEventHandler += delegate(object sender, ValidationEventArgs e) {
                errorMessage += e.Message + Environment.NewLine;
                errorsCount++;
            };
            // A null target namespace makes the schema set take the namespace declared inside the
            // schema itself.
            xrSettings.Schemas.Add(null, xmlSchemaReader);

            // The empty Read loop walks the whole document, because validation only happens as the
            // wrapping reader advances.
            using (XmlReader reader = XmlReader.Create(xmlReader, xrSettings)) {
                while (reader.Read()) { };
            }
            if (errorsCount > 0) {
                throw new XmlSchemaValidationException(string.Format("Xml validation failed with {0} error(s):\r\nError Message = {1}", errorsCount, errorMessage));
            }
            return true;
        }

        /// <summary>
        /// xsd.exe given an .xml file writes the inferred schema into the /out directory with the
        /// same base name, so tmp_0.xml produces tmp_0.xsd next to it. The finally block runs even
        /// when xsd.exe fails, and ForceDelete ignores the null names left if CreateTempFile threw.
        /// </summary>
        public static string GenerateXmlSchema(string xml) {
            if (xml == null) { throw new ArgumentException("xml"); }

            string tempFile = null; // temporary *.xml file name
            string tempOutputFile = null; // temporary *.xsd output file name to pass to xsd.exe
            try {
                tempFile = IOHelper.CreateTempFile(".xml");
                tempOutputFile = Path.ChangeExtension(tempFile, ".xsd");
                IOHelper.WriteContent(tempFile, xml);

                RunXsdExe("\"{0}\" /out:\"{1}\"", tempFile, Path.GetDirectoryName(tempOutputFile));
                return IOHelper.ReadContent(tempOutputFile);
            }
            finally {
                IOHelper.ForceDelete(tempFile);
                IOHelper.ForceDelete(tempOutputFile);
            }
        }

        public static string GenerateCode(string xmlSchema, OutputModes outputMode, Languages language) {
            return XmlTransform.GenerateCode(xmlSchema, outputMode, language, false, null, null);
        }

        /// <summary>
        /// Builds a format template whose {0}, {1} and {2} are filled in later by RunXsdExe. For
        /// Classes, CS, element "Order", no uri and noLogo set, the result is "tmp_0.xsd"
        /// /out:"&lt;temp dir&gt;" /l:CS /classes /e:"Order" /nologo. The /l value is the enum
        /// member's name.
        /// </summary>
        public static string GenerateCode(string xmlSchema, OutputModes outputMode, Languages language, bool noLogo, string element, string uri) {
            if (xmlSchema == null) { throw new ArgumentException("xmlSchema"); }

            string tempFile = null; // temporary *.xsd file name
            string tempOutputFile = null; // temporary *.cs output file name to pass to xsd.exe
            try {
                tempFile = IOHelper.CreateTempFile(".xsd");
                // For example tmp_3.xsd becomes tmp_3.cs for CS or tmp_3.h for CPP. A language
                // value missing from the map would throw KeyNotFoundException before xsd.exe runs.
                tempOutputFile = Path.ChangeExtension(tempFile, _extensionMap[language]);
                IOHelper.WriteContent(tempFile, xmlSchema);

                StringBuilder args = new StringBuilder("\"{0}\" /out:\"{1}\" /l:{2} ");
                args.Append(outputMode == OutputModes.Classes ? "/classes " : "/dataset ");
                if (element != null) { args.Append("/e:" + QuoteArgument(element) + " "); }
                if (uri != null) { args.Append("/uri:" + QuoteArgument(uri) + " "); }
                if (noLogo) { args.Append("/nologo "); }
                RunXsdExe(args.ToString().TrimEnd(), tempFile, Path.GetDirectoryName(tempOutputFile), language.ToString());
                return IOHelper.ReadContent(tempOutputFile);
            }
            finally {
                IOHelper.ForceDelete(tempFile);
                IOHelper.ForceDelete(tempOutputFile);
            }
        }

        /// <summary>
        /// Removes double quotes so the value cannot close its own quoting, and trims trailing
        /// backslashes so none sits right before the closing quote. It also doubles braces because
        /// the text goes into a string.Format template: a{b}\ becomes "a{{b}}", which Format turns
        /// back into "a{b}".
        /// </summary>
        private static string QuoteArgument(string value) {
            string cleaned = value.Replace("\"", string.Empty).TrimEnd('\\');
            return "\"" + cleaned.Replace("{", "{{").Replace("}", "}}") + "\"";
        }

        /// <summary>
        /// Puts arg0 first and then the params array into one argument list for string.Format.
        /// </summary>
        public static string RunXsdExe(string format, string arg0, params string[] args) {
            return XmlTransform.RunXsdExe(string.Format(format, CollectionHelper.ToArray(arg0, args)));
        }

        /// <summary>
        /// Shell execute must be off for output redirection to work. Standard output is returned,
        /// and any text at all on standard error becomes a Win32Exception.
        /// </summary>
        public static string RunXsdExe(string arguments) {
            ProcessStartInfo psi = new ProcessStartInfo(XsdExeLocation);
            psi.Arguments = arguments;
            psi.CreateNoWindow = true;
            psi.RedirectStandardError = true;
            psi.RedirectStandardOutput = true;
            psi.UseShellExecute = false;

            Process ps = Process.Start(psi);
            string output = ps.StandardOutput.ReadToEnd();
            string error = ps.StandardError.ReadToEnd();
            if (!string.IsNullOrEmpty(error)) {
                throw new System.ComponentModel.Win32Exception(string.Format("failure running xsd.exe: {0}", error));
            }
            return output;
        }

        #region Nested Types

        /// <summary>
        /// The member names are passed as-is as the /l: value, and each one has an entry in the
        /// extension map.
        /// </summary>
        public enum Languages { CS, VB, JS, VJS, CPP }
        public enum OutputModes { Classes, Dataset }
        #region Helper Types

        /// <summary>
        /// Provides convenient methods to manipulate collections.
        /// </summary>
        private sealed class CollectionHelper {
            private CollectionHelper() { }

            /// <summary>
            /// A null params array gives just the single leading element.
            /// </summary>
            internal static T[] ToArray<T>(T element, params T[] elements) {
                List<T> newList = new List<T>();
                newList.Add(element);
                if (elements != null) { newList.AddRange(elements); }
                return newList.ToArray();
            }
        }
        private sealed class IOHelper {
            private IOHelper() { }

            internal static string ReadContent(string file) {
                return File.ReadAllText(file);
            }

            internal static void WriteContent(string file, string content) {
                // FileMode.Open requires the file to exist already, which CreateTempFile ensures;
                // the file is empty, so nothing old is left after the written content.
                using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Write)) {
                    using (StreamWriter sw = new StreamWriter(fs)) {
                        sw.Write(content);
                    }
                }
            }

            /// <summary>
            /// Tries tmp_0, tmp_1, ... in the temp folder until a name is free. If tmp_0.xml and
            /// tmp_1.xml exist, it returns tmp_2.xml. CreateNew throws IOException if another
            /// process takes that name between the check and the creation.
            /// </summary>
            internal static string CreateTempFile(string extension) {
                string fileName = null;
                string baseDir = Path.GetTempPath();
                int counter = 0;
                do {
                    string sCombine = Path.Combine(baseDir, string.Format("tmp_{0}{1}", counter++, extension));
                    fileName = sCombine;
                } while (File.Exists(fileName));

                using (FileStream fs = new FileStream(fileName, FileMode.CreateNew, FileAccess.Write, FileShare.Read)) {
                    using (StreamWriter sw = new StreamWriter(fs)) {
                        sw.Write(string.Empty);
                    }
                }
                return fileName;
            }

            /// <summary>
            /// Clears the read-only flag first, since FileInfo.Delete fails on read-only files; a
            /// null or missing path does nothing.
            /// </summary>
            internal static void ForceDelete(string file) {
                if (file != null) {
                    FileInfo fi = new FileInfo(file);
                    if (fi.Exists) {
                        if (fi.IsReadOnly) {
                            fi.IsReadOnly = false;
                        }
                        fi.Delete();
                    }
                }
            }
        }

        #endregion

        #endregion
    }
}
