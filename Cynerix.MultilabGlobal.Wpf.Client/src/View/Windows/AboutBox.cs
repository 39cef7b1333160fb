using System;
using System.Reflection;
using System.Windows.Forms;
using Cynerix.iM2.Localization;
using Cynerix.MultilabGlobal.Service.General.Utils;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.Windows
{
    /// <summary>
    /// The about box (WinForms, shown modeless from the main page): product, client version and
    /// the version the service reports.
    /// </summary>
    public class AboutBox : Form
    {
        public AboutBox()
        {
            Text = LocalizationManager.GetTranslatedText("About");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new System.Drawing.Size(420, 180);

            Assembly assembly = Assembly.GetExecutingAssembly();
            string product = "Multilab Global";
            var productAttribute = (AssemblyProductAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyProductAttribute));
            if (productAttribute != null && !string.IsNullOrEmpty(productAttribute.Product))
                product = productAttribute.Product;

            string serverVersion;
            try
            {
                serverVersion = Utils.GetServerDisplayVersion();
            }
            catch (Exception)
            {
                // The about box also opens when the service cannot be reached.
                serverVersion = "-";
            }

            var table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, Padding = new Padding(12) };
            AddRow(table, LocalizationManager.GetTranslatedText("Product"), product);
            AddRow(table, LocalizationManager.GetTranslatedText("ClientVersion"), assembly.GetName().Version.ToString());
            AddRow(table, LocalizationManager.GetTranslatedText("ServerVersion"), serverVersion);

            var ok = new Button { Text = LocalizationManager.GetTranslatedText("Ok"), DialogResult = DialogResult.OK, Anchor = AnchorStyles.Right };
            ok.Click += (s, e) => Close();
            table.Controls.Add(ok, 1, 3);
            AcceptButton = ok;
            Controls.Add(table);
        }

        private static void AddRow(TableLayoutPanel table, string label, string value)
        {
            int row = table.Controls.Count / 2;
            table.Controls.Add(new Label { Text = label, AutoSize = true }, 0, row);
            table.Controls.Add(new Label { Text = value, AutoSize = true }, 1, row);
        }
    }
}
