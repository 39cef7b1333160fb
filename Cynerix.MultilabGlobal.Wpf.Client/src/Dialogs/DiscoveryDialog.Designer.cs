namespace Cynerix.MultilabGlobal.Wpf.Client.Dialogs
{
    partial class DiscoveryDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.laServiceAddress = new System.Windows.Forms.Label();
            this.tbServiceAddress = new System.Windows.Forms.TextBox();
            this.btOk = new System.Windows.Forms.Button();
            this.bgWorkerDiscovery = new System.ComponentModel.BackgroundWorker();
            this.listviewAddresses = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.btnRefresh = new System.Windows.Forms.Button();
            this.progressIndicator1 = new Cynerix.MultilabGlobal.Winforms.Controls.ProgressIndicator();
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.btCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // laServiceAddress
            // 
            this.laServiceAddress.AutoSize = true;
            this.laServiceAddress.Location = new System.Drawing.Point(13, 26);
            this.laServiceAddress.Name = "laServiceAddress";
            this.laServiceAddress.Size = new System.Drawing.Size(87, 13);
            this.laServiceAddress.TabIndex = 0;
            this.laServiceAddress.Text = "Service Address:";
            // 
            // tbServiceAddress
            // 
            this.tbServiceAddress.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbServiceAddress.Location = new System.Drawing.Point(107, 23);
            this.tbServiceAddress.Name = "tbServiceAddress";
            this.tbServiceAddress.Size = new System.Drawing.Size(217, 20);
            this.tbServiceAddress.TabIndex = 1;
            this.tbServiceAddress.Enter += new System.EventHandler(this.tbServiceAddress_Enter);
            this.tbServiceAddress.Leave += new System.EventHandler(this.tbServiceAddress_Leave);
            // 
            // btOk
            // 
            this.btOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btOk.Location = new System.Drawing.Point(15, 173);
            this.btOk.Name = "btOk";
            this.btOk.Size = new System.Drawing.Size(75, 23);
            this.btOk.TabIndex = 2;
            this.btOk.Text = "OK";
            this.btOk.UseVisualStyleBackColor = true;
            this.btOk.Click += new System.EventHandler(this.btOk_Click);
            // 
            // bgWorkerDiscovery
            // 
            this.bgWorkerDiscovery.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bgWorkerDiscovery_DoWork);
            this.bgWorkerDiscovery.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bgWorkerDiscovery_RunWorkerCompleted);
            // 
            // listviewAddresses
            // 
            this.listviewAddresses.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.listviewAddresses.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            this.listviewAddresses.FullRowSelect = true;
            this.listviewAddresses.GridLines = true;
            this.listviewAddresses.HideSelection = false;
            this.listviewAddresses.Location = new System.Drawing.Point(16, 49);
            this.listviewAddresses.MultiSelect = false;
            this.listviewAddresses.Name = "listviewAddresses";
            this.listviewAddresses.Size = new System.Drawing.Size(308, 118);
            this.listviewAddresses.TabIndex = 3;
            this.listviewAddresses.UseCompatibleStateImageBehavior = false;
            this.listviewAddresses.View = System.Windows.Forms.View.Details;
            this.listviewAddresses.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.listviewAddresses_ItemSelectionChanged);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Instruments";
            this.columnHeader1.Width = 296;
            // 
            // btnRefresh
            // 
            this.btnRefresh.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRefresh.Location = new System.Drawing.Point(221, 173);
            this.btnRefresh.Name = "btnRefresh";
            this.btnRefresh.Size = new System.Drawing.Size(75, 23);
            this.btnRefresh.TabIndex = 4;
            this.btnRefresh.Text = "Refresh";
            this.btnRefresh.UseVisualStyleBackColor = true;
            this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
            // 
            // progressIndicator1
            // 
            this.progressIndicator1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.progressIndicator1.Location = new System.Drawing.Point(302, 173);
            this.progressIndicator1.Name = "progressIndicator1";
            this.progressIndicator1.Size = new System.Drawing.Size(21, 21);
            this.progressIndicator1.TabIndex = 5;
            this.progressIndicator1.Text = "progressIndicator1";
            // 
            // timer
            // 
            this.timer.Interval = 1000;
            this.timer.Tick += new System.EventHandler(this.timer_Tick);
            // 
            // btCancel
            // 
            this.btCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btCancel.Location = new System.Drawing.Point(96, 173);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new System.Drawing.Size(75, 23);
            this.btCancel.TabIndex = 6;
            this.btCancel.Text = "Cancel";
            this.btCancel.UseVisualStyleBackColor = true;
            this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
            // 
            // DiscoveryDialog
            // 
            this.AcceptButton = this.btOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(336, 208);
            this.ControlBox = false;
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.progressIndicator1);
            this.Controls.Add(this.btnRefresh);
            this.Controls.Add(this.listviewAddresses);
            this.Controls.Add(this.btOk);
            this.Controls.Add(this.tbServiceAddress);
            this.Controls.Add(this.laServiceAddress);
            this.MaximumSize = new System.Drawing.Size(352, 244);
            this.MinimumSize = new System.Drawing.Size(352, 244);
            this.Name = "DiscoveryDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Service Endpoint Configuration";
            this.Load += new System.EventHandler(this.HostForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label laServiceAddress;
        private System.Windows.Forms.TextBox tbServiceAddress;
        private System.Windows.Forms.Button btOk;
        private System.ComponentModel.BackgroundWorker bgWorkerDiscovery;
        private System.Windows.Forms.ListView listviewAddresses;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.Button btnRefresh;
        private Cynerix.MultilabGlobal.Winforms.Controls.ProgressIndicator progressIndicator1;
        private System.Windows.Forms.Timer timer;
        private System.Windows.Forms.Button btCancel;
    }
}
