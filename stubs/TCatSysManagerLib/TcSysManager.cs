// Stand-in for TCatSysManagerLib.TcSysManager, TwinCAT's System Manager automation object (a COM server that only
// exists on Windows with TwinCAT). A configuration here is an XML file of nested <TreeItem> elements (ItemName,
// ItemType, ItemSubType, ItemSubTypeName and the item's settings), the form ProduceXml hands out; the top-level items
// carry the shortcut names (TIID, ...). Every call that acts on TwinCAT is appended to the file that the environment
// variable TCATSYSMANAGER_LOG names, so a run can show what was asked.
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using TCatSysManagerTypeLib;

namespace TCatSysManagerLib
{
    public interface ITcSysManager2 : ITcSysManager
    {
        string GetTargetNetId();
    }

    public class TcSysManager : ITcSysManager2
    {
        private const int E_FAIL = unchecked((int)0x80004005);

        // The TwinCAT runtime is one per machine; here one per process.
        private static bool _started;

        private XmlDocument _configuration;
        private string _file;

        public void OpenConfiguration(string bstrFile = "")
        {
            Record("OpenConfiguration " + bstrFile);
            var configuration = new XmlDocument();
            try
            {
                configuration.Load(bstrFile);
            }
            catch (Exception e) when (e is IOException || e is XmlException || e is ArgumentException || e is UnauthorizedAccessException)
            {
                throw new COMException("Cannot open configuration '" + bstrFile + "': " + e.Message, E_FAIL);
            }
            _configuration = configuration;
            _file = bstrFile;
        }

        public void SaveConfiguration(string bstrFile = "")
        {
            string file = string.IsNullOrEmpty(bstrFile) ? OpenedFile : bstrFile;
            Record("SaveConfiguration " + file);
            Opened.Save(file);
        }

        public void ActivateConfiguration()
        {
            Record("ActivateConfiguration " + OpenedFile);
        }

        public ITcSmTreeItem LookupTreeItem(string bstrItem)
        {
            XmlElement item = Opened.DocumentElement;
            foreach (string name in bstrItem.Split('^'))
            {
                item = TcSmTreeItem.Children(item).FirstOrDefault(c => TcSmTreeItem.Text(c, "ItemName") == name);
                if (item == null) throw new COMException("Tree item '" + bstrItem + "' not found", E_FAIL);
            }
            return new TcSmTreeItem(item);
        }

        public void StartRestartTwinCAT()
        {
            Record("StartRestartTwinCAT");
            _started = true;
        }

        public bool IsTwinCATStarted() => _started;

        public string GetTargetNetId()
        {
            string netId = Environment.GetEnvironmentVariable("TCATSYSMANAGER_NETID") ?? "127.0.0.1.1.1";
            Record("GetTargetNetId " + netId);
            return netId;
        }

        private XmlDocument Opened => _configuration ?? throw new COMException("No configuration opened", E_FAIL);

        private string OpenedFile => _configuration != null ? _file : throw new COMException("No configuration opened", E_FAIL);

        private static void Record(string call)
        {
            string log = Environment.GetEnvironmentVariable("TCATSYSMANAGER_LOG");
            if (!string.IsNullOrEmpty(log))
                File.AppendAllText(log, DateTime.Now.ToString("s") + " " + call + Environment.NewLine);
        }
    }
}
