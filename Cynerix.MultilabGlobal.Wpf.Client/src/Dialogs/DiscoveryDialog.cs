/*
 * Lets the user choose the service host, either by typing it or by picking a host found through
 * WCF UDP discovery of IMlgRevision services, and writes the choice into the executable's config
 * file. Loading the form fills the text box from the MLGServer app setting, starts a one-second
 * discovery on a BackgroundWorker and starts a countdown. The completion handler merges the found
 * hosts into the list, and selecting one copies it into the box. A message filter restarts the
 * countdown on user activity; when it runs out, the timer clicks OK, which saves whatever address
 * the box holds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Linq;
using System.Windows.Forms;

using Cynerix.MultilabGlobal.Service.General.Interface;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Wpf.Client.View.Mockup;

namespace Cynerix.MultilabGlobal.Wpf.Client.Dialogs
{
    public partial class DiscoveryDialog : Form, IMessageFilter
    {
        /// <summary>
        /// Idle time allowed before OK is clicked automatically; each key press or mouse move
        /// grants it again.
        /// </summary>
        TimeSpan _timeoutSpan = TimeSpan.FromSeconds(20d);
        /// <summary>
        /// Deadline for the automatic OK; MaxValue keeps it out of reach until the form has loaded
        /// and set a real one.
        /// </summary>
        DateTime _timeout = DateTime.MaxValue;
        /// <summary>
        /// When false, each timer tick pushes the deadline forward instead of letting it expire.
        /// </summary>
        volatile bool _timeoutEnabled = true;

        public DiscoveryDialog()
        {
            InitializeComponent();
        }

        private void tbServiceAddress_Enter(object sender, EventArgs e)
        {
            var keyboard = new Cynerix.MultilabGlobal.Service.General.Providers.Implementation.WinOskProvider();
            keyboard.Show(this);
        }

        private void tbServiceAddress_Leave(object sender, EventArgs e)
        {
            WinOsk.Close();
        }

        /// <summary>
        /// Saves in two passes over the same file: first the MLGServer app setting through the
        /// configuration API, then every client endpoint address through raw XML. The XML is loaded
        /// only after config.Save has written the file; otherwise doc.Save would write the old
        /// setting back. Any failure, including a missing MLGServer entry (element is null), goes
        /// to the catch, which shows a warning and leaves DialogResult unset, so the dialog stays
        /// open.
        /// </summary>
        private void btOk_Click(object sender, EventArgs e)
        {
            WinOsk.Close();
            try
            {
                // open exe.config file
                ExeConfigurationFileMap map = new ExeConfigurationFileMap();
                map.ExeConfigFilename = Application.ExecutablePath.Replace("EXE", "exe") + ".config";
                Configuration config = System.Configuration.ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);

                // save config
                var hostName = tbServiceAddress.Text.Trim();
                KeyValueConfigurationElement element = config.AppSettings.Settings["MLGServer"];
                element.Value = hostName;
                config.Save(ConfigurationSaveMode.Modified);

                // replace addresses in client endpoints
                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                doc.XmlResolver = null;
                doc.Load(map.ExeConfigFilename);

                // Selects the address attribute of every endpoint under a client element, at any
                // depth.
                var nodeList = doc.SelectNodes("/descendant::*/client/endpoint/@address");
                foreach (System.Xml.XmlNode node in nodeList)
                {
                    // split node value into its URL parts - protocol, server, endpoint
                    var nodeUrl = node.Value;
                    int serverStartPos = nodeUrl.IndexOf('/') + 2;
                    int serverEndPos = nodeUrl.IndexOf('/', serverStartPos);
                    if (serverStartPos != -1 && serverEndPos != -1)
                    {
                        // replace server setting with new hostName
                        var newUrl = nodeUrl.Replace(nodeUrl.Substring(serverStartPos, serverEndPos - serverStartPos), hostName);
                        node.Value = newUrl;
                    }
                }
                doc.Save(map.ExeConfigFilename);

                this.DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                WindowGeneralConfirmation.Show(
                    "Failure configuring host address: " + ex.Message,
                    this.Text,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning,
                    null);
            }
        }

        /// <summary>
        /// The first probe runs for one second so the list fills quickly; Refresh uses five.
        /// Refresh is disabled while a probe runs because RunWorkerAsync throws while the worker is
        /// busy, and the completion handler enables it again.
        /// </summary>
        private void HostForm_Load(object sender, EventArgs e)
        {
            var hostName = System.Configuration.ConfigurationManager.AppSettings["MLGServer"].ToString().Trim();
            tbServiceAddress.Text = hostName;
            tbServiceAddress.Focus();

            btnRefresh.Enabled = false;
            progressIndicator1.Start();
            bgWorkerDiscovery.RunWorkerAsync(1);

            // Registering the filter sends the messages of this thread's message loop through
            // PreFilterMessage, which resets the countdown. The count is drawn once here, so OK
            // shows the full time before the first tick.
            Application.AddMessageFilter(this);
            _timeout = DateTime.Now + _timeoutSpan;
            ShowRemaining();
            timer.Enabled = true;
        }

        private void listviewAddresses_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            if (e.IsSelected)
            {
                var serviceAddress = e.Item.Text;
                tbServiceAddress.Text = serviceAddress;
            }
        }

        /// <summary>
        /// Runs on a worker thread, so it touches no controls and passes its result back through
        /// e.Result. The argument is the probe duration in seconds. Each address is cut down to its
        /// server part with the same slicing as in btOk_Click, trimmed and added once. If no
        /// endpoint answers, e.Result is never assigned, so the completion handler gets null and
        /// leaves the list unchanged.
        /// </summary>
        private void bgWorkerDiscovery_DoWork(object sender, DoWorkEventArgs e)
        {
            int timeout = (int)e.Argument;

            var serverList = new List<string>();
            var client = new System.ServiceModel.Discovery.DiscoveryClient(new System.ServiceModel.Discovery.UdpDiscoveryEndpoint());
            var findCriteria = new System.ServiceModel.Discovery.FindCriteria(typeof(IMlgRevision))
            {
                MaxResults = 255,
                Duration = TimeSpan.FromSeconds(timeout)
            };
            var result = client.Find(findCriteria);
            foreach (var endpoint in result.Endpoints)
            {
                // split URL string to get server value
                string server = string.Empty;
                var nodeUrl = endpoint.Address.ToString();
                server = nodeUrl;
                int serverStartPos = nodeUrl.IndexOf('/') + 2;
                int serverEndPos = nodeUrl.IndexOf('/', serverStartPos);
                if (serverStartPos != -1 && serverEndPos != -1)
                {
                    // split node value into its URL parts - protocol, server, endpoint
                    server = nodeUrl.Substring(serverStartPos, serverEndPos - serverStartPos);
                }
                server = server.Trim();

                // add server to list if it is not already there
                if (!serverList.Contains(server))
                {
                    serverList.Add(server);
                }

                e.Result = serverList;
            }
        }

        /// <summary>
        /// Runs on the UI thread after discovery ends. An exception from DoWork arrives as e.Error
        /// and is shown with its stack trace. Reading e.Result in that case would rethrow, so it is
        /// read only in the else branch.
        /// </summary>
        private void bgWorkerDiscovery_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            btnRefresh.Enabled = true;
            progressIndicator1.Stop();

            if (e.Error != null)
            {
                WindowGeneralConfirmation.Show(
                    "Failure probing instruments: " + e.Error?.ToString(),
                    this.Text,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning,
                    null);
            }
            else
            {
                var instrumentsList = e.Result as List<string>;

                // exit if no instruments found
                if (instrumentsList == null || instrumentsList.Count == 0)
                {
                    return;
                }

                // add any found instruments (that are not already in the list) to list of addresses
                foreach (string server in instrumentsList)
                {
                    bool serverAlreadyInList = false;
                    foreach(ListViewItem item in listviewAddresses.Items)
                    {
                        if(item.Text.Equals(server))
                        {
                            serverAlreadyInList = true;
                            break; //*** must break ***
                        }
                    }
                    // add server to list if it is not already there
                    if (!serverAlreadyInList)
                    listviewAddresses.Items.Add(new ListViewItem(server));
                }
            }
        }

        /// <summary>
        /// Clears the list first, so after a refresh it shows only hosts that answer this
        /// five-second probe.
        /// </summary>
        private void btnRefresh_Click(object sender, EventArgs e)
        {
            // remove any items from previous scan from list
            listviewAddresses.Items.Clear();

            // start discover
            btnRefresh.Enabled = false;
            progressIndicator1.Start();
            bgWorkerDiscovery.RunWorkerAsync(5);
        }

        /// <summary>
        /// Shows the whole seconds left, rounded up: 19.2 seconds left displays "OK [20]". Once the
        /// timer is off, the plain localized OK text comes back.
        /// </summary>
        private void ShowRemaining()
        {
            if (timer.Enabled == true)
            {
                var diff = _timeout - DateTime.Now;
                btOk.Text = String.Format("OK [{0}]", (int)Math.Ceiling(diff.TotalSeconds));
            }
            else
                btOk.Text = Properties.Resources.Ok;
        }


        /// <summary>
        /// Implements IMessageFilter interface.
        /// This method is called for message of a control which is associated with this
        /// window. It is not called for other windows (as for this implementation of IMessageFilter).
        /// For such messages must be used the WndProc() method.
        /// </summary>
        /// <param name="m"></param>
        /// <returns>Return true if you handled the message and don't want it dispatched to a control's WndProc method.
        /// Return false to allow the message to be dispatched to the appropriate control's WndProc method.</returns>
        public bool PreFilterMessage(ref Message m)
        {
            Control ctrl = Control.FromHandle(m.HWnd);

            // Key presses and mouse moves count as activity and restart the 20-second countdown
            // while it runs. Returning false for every message lets it still reach its control.
            switch ((WinMessage)m.Msg)
            {
                case WinMessage.WM_KEYDOWN:
                case WinMessage.WM_MOUSEMOVE:
                    if (timer.Enabled)
                    {
                        _timeout = DateTime.Now + _timeoutSpan;
                        ShowRemaining();
                    }
                    break;
            }
            return false;
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            // Ticks once per second. On expiry the timer is switched off before PerformClick, so
            // the button text goes back to plain OK; if saving fails, the dialog stays open with
            // the countdown stopped.
            if (_timeoutEnabled && DateTime.Now > _timeout)
            {
                timer.Enabled = false;
                btOk.PerformClick();
                ShowRemaining();
            }
            else
            {
                if (!_timeoutEnabled)
                {
                    _timeout = DateTime.Now + _timeoutSpan;
                }
                ShowRemaining();
            }
        }

        /// <summary>
        /// Returns Cancel without writing the config file.
        /// </summary>
        private void btCancel_Click(object sender, EventArgs e)
        {
            WinOsk.Close();
            this.DialogResult = DialogResult.Cancel;
        }
    }
}
