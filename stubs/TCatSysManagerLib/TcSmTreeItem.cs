// Stand-in for a TwinCAT System Manager tree item (ITcSmTreeItem) of the XML configuration TcSysManager opened.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using TCatSysManagerTypeLib;

namespace TCatSysManagerLib
{
    internal class TcSmTreeItem : ITcSmTreeItem
    {
        private readonly XmlElement _element;

        public TcSmTreeItem(XmlElement element)
        {
            _element = element;
        }

        public string Name
        {
            get => Text(_element, "ItemName");
            set => Child(_element, "ItemName").InnerText = value;
        }

        public int ItemType => int.TryParse(Text(_element, "ItemType"), out int type) ? type : 0;

        public int ItemSubType
        {
            get => int.TryParse(Text(_element, "ItemSubType"), out int subType) ? subType : 0;
            set => Child(_element, "ItemSubType").InnerText = value.ToString();
        }

        public string ItemSubTypeName => Text(_element, "ItemSubTypeName");

        public string ProduceXml(bool bRecursive = true)
        {
            var copy = (XmlElement)_element.CloneNode(true);
            if (!bRecursive)
                foreach (XmlElement child in Children(copy).ToList()) copy.RemoveChild(child);
            return copy.OuterXml;
        }

        /// <summary>Takes over the values of a TreeItem document in ProduceXml's form; child items are matched by name.</summary>
        public void ConsumeXml(string bstrXML)
        {
            var document = new XmlDocument();
            document.LoadXml(bstrXML);
            Merge(_element, document.DocumentElement);
        }

        public IEnumerator GetEnumerator() => Children(_element).Select(c => new TcSmTreeItem(c)).GetEnumerator();

        internal static IEnumerable<XmlElement> Children(XmlElement element) => element.ChildNodes.OfType<XmlElement>().Where(e => e.Name == "TreeItem");

        internal static string Text(XmlElement element, string name) => element[name]?.InnerText;

        private static XmlElement Child(XmlElement element, string name) => element[name] ?? (XmlElement)element.AppendChild(element.OwnerDocument.CreateElement(name));

        private static void Merge(XmlElement target, XmlElement source)
        {
            foreach (XmlElement value in source.ChildNodes.OfType<XmlElement>())
            {
                XmlElement match = value.Name == "TreeItem"
                    ? Children(target).FirstOrDefault(c => Text(c, "ItemName") == Text(value, "ItemName"))
                    : target[value.Name];
                if (match == null)
                    target.AppendChild(target.OwnerDocument.ImportNode(value, true));
                else if (value.ChildNodes.OfType<XmlElement>().Any())
                    Merge(match, value);
                else
                    match.InnerText = value.InnerText;
            }
        }
    }
}
