/*
 * Holds the TwinCAT setup progress flags and the MLG version, persisted as XML. Load reads the
 * file through XmlTransform after adding a default MLGVersion element to files that lack one, and
 * Save writes the whole object back.
 */
using System;
using System.IO;
using System.Xml;

namespace DeployAgent.App.SensorLab
{
    [Serializable]
    public sealed class SensorLabProperties
    {
        public SensorLabProperties()
        {
        }

        public static SensorLabProperties Load(string path)
        {
            // A missing file gives an instance with every flag false and MLGVersion null; a
            // malformed file makes XmlDocument.Load throw.
            if (File.Exists(path))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(path);
                BackwardCompatibleCheck(doc);
                return Utils.XmlTransform.Deserialize<SensorLabProperties>(doc);
            }
            else
            {
                return new SensorLabProperties();
            }
        }

        private static void BackwardCompatibleCheck(XmlDocument doc)
        {
            XmlNodeList nodes = doc.GetElementsByTagName("MLGVersion");
            if (nodes == null || nodes.Count == 0)
            { 
                // add node "MLGVersion" to support older versions
                XmlElement mlgs = doc.CreateElement("MLGVersion");
                // Files without the element load with version 0.0.0 instead of null.
                mlgs.InnerText = "0.0.0";
                doc.DocumentElement.AppendChild(mlgs);
            }
        }

        public void Save(string path)
        {
            Utils.XmlTransform.Serialize(this).Save(path);
        }
        public string MLGVersion { get; set; }
        public bool TwincatPlcDirectoryCopied { get; set; }
        public bool TwincatBootDirectoryCopied { get; set; }
        public bool TwincatConfigured { get; set; }
        public bool TwincatNetDriverInstalled { get; set; }
        public bool TwincatPropertiesSet { get; set; }
    }
}
