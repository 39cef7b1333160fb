namespace Cynerix.MultilabGlobal.Winforms.Controls
{
    partial class ChartPanel
    {
        /// <summary>
        /// Das Chart
        /// </summary>
        [global::System.Diagnostics.DebuggerHidden()]
        [global::System.ComponentModel.Category("Components")]
        [global::System.ComponentModel.Description("The chart")]
        public Chart Chart
        {
            get { return chart1; }
        }

        /// <summary>
        /// Der Titel des linken Panels
        /// </summary>
        [global::System.Diagnostics.DebuggerHidden()]
        [global::System.ComponentModel.Category("Components")]
        [global::System.ComponentModel.Description("The title panel at the top left")]
        public System.Windows.Forms.Label LabelLeftTitle
        {
            get { return labelLeftTitle; }
        }

        /// <summary>
        /// Der Wert die Panels auf der linken Seite
        /// </summary>
        [global::System.Diagnostics.DebuggerHidden()]
        [global::System.ComponentModel.Category("Components")]
        [global::System.ComponentModel.Description("The value panel at the top left")]
        public System.Windows.Forms.Label LabelLeftValue
        {
            get { return labelLeftValue; }
        }

        /// <summary>
        /// Der Titel des rechten Panels
        /// </summary>
        [global::System.Diagnostics.DebuggerHidden()]
        [global::System.ComponentModel.Category("Components")]
        [global::System.ComponentModel.Description("The title panel at the top right")]
        public System.Windows.Forms.Label LabelRightTitle
        {
            get { return labelRightTitle; }
        }

        /// <summary>
        /// Der Wert des Panels auf der rechten Seite
        /// </summary>
        [global::System.Diagnostics.DebuggerHidden()]
        [global::System.ComponentModel.Category("Components")]
        [global::System.ComponentModel.Description("The value panel at the top right")]
        public System.Windows.Forms.Label LabelRightValue
        {
            get { return labelRightValue; }
        }

        /// <summary>
        /// Das obere Panel
        /// </summary>
        [global::System.Diagnostics.DebuggerHidden()]
        [global::System.ComponentModel.Category("Components")]
        [global::System.ComponentModel.Description("The panel docked at the top")]
        public System.Windows.Forms.Panel PanelTop
        {
            get { return panelTop; }
        }

        /// <summary>
        /// Das untere Panel
        /// </summary>
        [global::System.Diagnostics.DebuggerHidden()]
        [global::System.ComponentModel.Category("Components")]
        [global::System.ComponentModel.Description("The panel docked at the bottom")]
        public System.Windows.Forms.Panel PanelBottom
        {
            get { return panelBottom; }
        }

        /// <summary>
        /// Das linke Panel
        /// </summary>
        [global::System.Diagnostics.DebuggerHidden()]
        [global::System.ComponentModel.Category("Components")]
        [global::System.ComponentModel.Description("The panel docked at the left")]
        public System.Windows.Forms.Panel PanelLeft
        {
            get { return panelLeft; }
        }

        /// <summary>
        /// Das rechte Panel
        /// </summary>
        [global::System.Diagnostics.DebuggerHidden()]
        [global::System.ComponentModel.Category("Components")]
        [global::System.ComponentModel.Description("The panel docked at the right")]
        public System.Windows.Forms.Panel PanelRight
        {
            get { return panelRight; }
        }

        /// <summary>
        /// Das zentrale panel
        /// </summary>
        [global::System.Diagnostics.DebuggerHidden()]
        [global::System.ComponentModel.Category("Components")]
        [global::System.ComponentModel.Description("The panel docked at the center")]
        public System.Windows.Forms.Panel PanelCenter
        {
            get { return panelCenter; }
        }

        /// <summary>
        /// Der linke Y-Default Button
        /// </summary>
        [global::System.Diagnostics.DebuggerHidden()]
        [global::System.ComponentModel.Category("Components")]
        [global::System.ComponentModel.Description("The left Y axis default button")]
        public System.Windows.Forms.Button ButtonLeftYDefault
        {
            get { return buttonLeftYDefault; }
        }

        /// <summary>
        /// Der linke Y-Down Button
        /// </summary>
        [global::System.Diagnostics.DebuggerHidden()]
        [global::System.ComponentModel.Category("Components")]
        [global::System.ComponentModel.Description("The left Y axis down button")]
        public System.Windows.Forms.Button ButtonLeftYDown
        {
            get { return buttonLeftYDown; }
        }

        /// <summary>
        /// Der linke Y-Up button
        /// </summary>
        [global::System.Diagnostics.DebuggerHidden()]
        [global::System.ComponentModel.Category("Components")]
        [global::System.ComponentModel.Description("The left Y axis up button")]
        public System.Windows.Forms.Button ButtonLeftYUp
        {
            get { return buttonLeftYUp; }
        }

        /// <summary>
        /// Der linke Y-Shrink Button
        /// </summary>
        [global::System.Diagnostics.DebuggerHidden()]
        [global::System.ComponentModel.Category("Components")]
        [global::System.ComponentModel.Description("The left Y axis shrink button")]
        public System.Windows.Forms.Button ButtonLeftYShrink
        {
            get { return buttonLeftYShrink; }
        }

        /// <summary>
        /// Der linke Y-Grow Button
        /// </summary>
        [global::System.Diagnostics.DebuggerHidden()]
        [global::System.ComponentModel.Category("Components")]
        [global::System.ComponentModel.Description("The left Y axis grow button")]
        public System.Windows.Forms.Button ButtonLeftYGrow
        {
            get { return buttonLeftYGrow; }
        }

        /// <summary>
        /// Der X-Default Button
        /// </summary>
        [global::System.Diagnostics.DebuggerHidden()]
        [global::System.ComponentModel.Category("Components")]
        [global::System.ComponentModel.Description("The X axis default button")]
        public System.Windows.Forms.Button ButtonXDefault
        {
            get { return buttonXDefault; }
        }

        /// <summary>
        /// Der X-Down Button
        /// </summary>
        [global::System.Diagnostics.DebuggerHidden()]
        [global::System.ComponentModel.Category("Components")]
        [global::System.ComponentModel.Description("The X axis down button")]
        public System.Windows.Forms.Button ButtonXDown
        {
            get { return buttonXDown; }
        }

        /// <summary>
        /// Der X-Up Button
        /// </summary>
        [global::System.Diagnostics.DebuggerHidden()]
        [global::System.ComponentModel.Category("Components")]
        [global::System.ComponentModel.Description("The X axis up button")]
        public System.Windows.Forms.Button ButtonXUp
        {
            get { return buttonXUp; }
        }

        /// <summary>
        /// Der X-Shrink button
        /// </summary>
        [global::System.Diagnostics.DebuggerHidden()]
        [global::System.ComponentModel.Category("Components")]
        [global::System.ComponentModel.Description("The X axis shrink button")]
        public System.Windows.Forms.Button ButtonXShrink
        {
            get { return buttonXShrink; }
        }

        /// <summary>
        /// Der X-Grow Button
        /// </summary>
        [global::System.Diagnostics.DebuggerHidden()]
        [global::System.ComponentModel.Category("Components")]
        [global::System.ComponentModel.Description("The X axis grow button")]
        public System.Windows.Forms.Button ButtonXGrow
        {
            get { return buttonXGrow; }
        }

        /// <summary>
        /// Der rechte Y-Default Button
        /// </summary>
        [global::System.Diagnostics.DebuggerHidden()]
        [global::System.ComponentModel.Category("Components")]
        [global::System.ComponentModel.Description("The right Y axis default button")]
        public System.Windows.Forms.Button ButtonRightYDefault
        {
            get { return buttonRightYDefault; }
        }

        /// <summary>
        /// Der rechte Y-Down Button
        /// </summary>
        [global::System.Diagnostics.DebuggerHidden()]
        [global::System.ComponentModel.Category("Components")]
        [global::System.ComponentModel.Description("The right Y axis down button")]
        public System.Windows.Forms.Button ButtonRightYDown
        {
            get { return buttonRightYDown; }
        }

        /// <summary>
        /// Der rechte Y-Up Button
        /// </summary>
        [global::System.Diagnostics.DebuggerHidden()]
        [global::System.ComponentModel.Category("Components")]
        [global::System.ComponentModel.Description("The right Y axis up button")]
        public System.Windows.Forms.Button ButtonRightYUp
        {
            get { return buttonRightYUp; }
        }

        /// <summary>
        /// Der rechte Y-Shrink Button
        /// </summary>
        [global::System.Diagnostics.DebuggerHidden()]
        [global::System.ComponentModel.Category("Components")]
        [global::System.ComponentModel.Description("The right Y axis shrink button")]
        public System.Windows.Forms.Button ButtonRightYShrink
        {
            get { return buttonRightYShrink; }
        }

        /// <summary>
        /// Der rechte Y-Grow Button
        /// </summary>
        [global::System.Diagnostics.DebuggerHidden()]
        [global::System.ComponentModel.Category("Components")]
        [global::System.ComponentModel.Description("The right Y axis grow button")]
        public System.Windows.Forms.Button ButtonRightYGrow
        {
            get { return buttonRightYGrow; }
        }

        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Komponenten-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf mit dem Code-Editor nicht geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.panelTop = new System.Windows.Forms.Panel();
            this.labelRightValue = new System.Windows.Forms.Label();
            this.labelLeftValue = new System.Windows.Forms.Label();
            this.labelRightTitle = new System.Windows.Forms.Label();
            this.labelLeftTitle = new System.Windows.Forms.Label();
            this.panelBottom = new System.Windows.Forms.Panel();
            this.buttonXDefault = new System.Windows.Forms.Button();
            this.buttonXDown = new System.Windows.Forms.Button();
            this.buttonXUp = new System.Windows.Forms.Button();
            this.buttonXShrink = new System.Windows.Forms.Button();
            this.buttonXGrow = new System.Windows.Forms.Button();
            this.panelLeft = new System.Windows.Forms.Panel();
            this.buttonLeftYDefault = new System.Windows.Forms.Button();
            this.buttonLeftYDown = new System.Windows.Forms.Button();
            this.buttonLeftYUp = new System.Windows.Forms.Button();
            this.buttonLeftYShrink = new System.Windows.Forms.Button();
            this.buttonLeftYGrow = new System.Windows.Forms.Button();
            this.panelRight = new System.Windows.Forms.Panel();
            this.buttonRightYDefault = new System.Windows.Forms.Button();
            this.buttonRightYDown = new System.Windows.Forms.Button();
            this.buttonRightYUp = new System.Windows.Forms.Button();
            this.buttonRightYShrink = new System.Windows.Forms.Button();
            this.buttonRightYGrow = new System.Windows.Forms.Button();
            this.panelCenter = new System.Windows.Forms.Panel();
            this.chart1 = new Cynerix.MultilabGlobal.Winforms.Controls.Chart();
            this.panelTop.SuspendLayout();
            this.panelBottom.SuspendLayout();
            this.panelLeft.SuspendLayout();
            this.panelRight.SuspendLayout();
            this.panelCenter.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chart1)).BeginInit();
            this.SuspendLayout();
            // 
            // panelTop
            // 
            this.panelTop.Controls.Add(this.labelRightValue);
            this.panelTop.Controls.Add(this.labelLeftValue);
            this.panelTop.Controls.Add(this.labelRightTitle);
            this.panelTop.Controls.Add(this.labelLeftTitle);
            this.panelTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelTop.Location = new System.Drawing.Point(0, 0);
            this.panelTop.Name = "panelTop";
            this.panelTop.Size = new System.Drawing.Size(967, 75);
            this.panelTop.TabIndex = 0;
            // 
            // labelRightValue
            // 
            this.labelRightValue.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelRightValue.Font = new System.Drawing.Font("Arial Unicode MS", 20.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelRightValue.Location = new System.Drawing.Point(755, 10);
            this.labelRightValue.Name = "labelRightValue";
            this.labelRightValue.Size = new System.Drawing.Size(169, 52);
            this.labelRightValue.TabIndex = 3;
            this.labelRightValue.Text = "<Value>";
            this.labelRightValue.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelLeftValue
            // 
            this.labelLeftValue.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.labelLeftValue.Font = new System.Drawing.Font("Arial Unicode MS", 20.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelLeftValue.Location = new System.Drawing.Point(150, 10);
            this.labelLeftValue.Name = "labelLeftValue";
            this.labelLeftValue.Size = new System.Drawing.Size(131, 52);
            this.labelLeftValue.TabIndex = 2;
            this.labelLeftValue.Text = "<Value>";
            this.labelLeftValue.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelRightTitle
            // 
            this.labelRightTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelRightTitle.Font = new System.Drawing.Font("Arial Unicode MS", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelRightTitle.Location = new System.Drawing.Point(617, 10);
            this.labelRightTitle.Name = "labelRightTitle";
            this.labelRightTitle.Size = new System.Drawing.Size(131, 52);
            this.labelRightTitle.TabIndex = 1;
            this.labelRightTitle.Text = "<Title>";
            this.labelRightTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelLeftTitle
            // 
            this.labelLeftTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.labelLeftTitle.Font = new System.Drawing.Font("Arial Unicode MS", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelLeftTitle.Location = new System.Drawing.Point(12, 10);
            this.labelLeftTitle.Name = "labelLeftTitle";
            this.labelLeftTitle.Size = new System.Drawing.Size(131, 52);
            this.labelLeftTitle.TabIndex = 0;
            this.labelLeftTitle.Text = "<Title>";
            this.labelLeftTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // panelBottom
            // 
            this.panelBottom.Controls.Add(this.buttonXDefault);
            this.panelBottom.Controls.Add(this.buttonXDown);
            this.panelBottom.Controls.Add(this.buttonXUp);
            this.panelBottom.Controls.Add(this.buttonXShrink);
            this.panelBottom.Controls.Add(this.buttonXGrow);
            this.panelBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelBottom.Location = new System.Drawing.Point(0, 678);
            this.panelBottom.Name = "panelBottom";
            this.panelBottom.Size = new System.Drawing.Size(967, 50);
            this.panelBottom.TabIndex = 1;
            // 
            // buttonXDefault
            // 
            this.buttonXDefault.Image = global::Cynerix.MultilabGlobal.Winforms.Controls.Images._default;
            this.buttonXDefault.Location = new System.Drawing.Point(287, 2);
            this.buttonXDefault.Name = "buttonXDefault";
            this.buttonXDefault.Size = new System.Drawing.Size(40, 41);
            this.buttonXDefault.TabIndex = 10;
            this.buttonXDefault.UseVisualStyleBackColor = true;
            this.buttonXDefault.Click += new System.EventHandler(this.buttonXDefault_Click);
            // 
            // buttonXDown
            // 
            this.buttonXDown.Image = global::Cynerix.MultilabGlobal.Winforms.Controls.Images.down;
            this.buttonXDown.Location = new System.Drawing.Point(195, 2);
            this.buttonXDown.Name = "buttonXDown";
            this.buttonXDown.Size = new System.Drawing.Size(40, 41);
            this.buttonXDown.TabIndex = 9;
            this.buttonXDown.UseVisualStyleBackColor = true;
            this.buttonXDown.Click += new System.EventHandler(this.buttonXDown_Click);
            // 
            // buttonXUp
            // 
            this.buttonXUp.Image = global::Cynerix.MultilabGlobal.Winforms.Controls.Images.up;
            this.buttonXUp.Location = new System.Drawing.Point(241, 2);
            this.buttonXUp.Name = "buttonXUp";
            this.buttonXUp.Size = new System.Drawing.Size(40, 41);
            this.buttonXUp.TabIndex = 8;
            this.buttonXUp.UseVisualStyleBackColor = true;
            this.buttonXUp.Click += new System.EventHandler(this.buttonXUp_Click);
            // 
            // buttonXShrink
            // 
            this.buttonXShrink.Image = global::Cynerix.MultilabGlobal.Winforms.Controls.Images.smaller;
            this.buttonXShrink.Location = new System.Drawing.Point(149, 2);
            this.buttonXShrink.Name = "buttonXShrink";
            this.buttonXShrink.Size = new System.Drawing.Size(40, 41);
            this.buttonXShrink.TabIndex = 7;
            this.buttonXShrink.UseVisualStyleBackColor = true;
            this.buttonXShrink.Click += new System.EventHandler(this.buttonXShrink_Click);
            // 
            // buttonXGrow
            // 
            this.buttonXGrow.Image = global::Cynerix.MultilabGlobal.Winforms.Controls.Images.bigger;
            this.buttonXGrow.Location = new System.Drawing.Point(103, 2);
            this.buttonXGrow.Name = "buttonXGrow";
            this.buttonXGrow.Size = new System.Drawing.Size(40, 41);
            this.buttonXGrow.TabIndex = 6;
            this.buttonXGrow.UseVisualStyleBackColor = true;
            this.buttonXGrow.Click += new System.EventHandler(this.buttonXGrow_Click);
            // 
            // panelLeft
            // 
            this.panelLeft.Controls.Add(this.buttonLeftYDefault);
            this.panelLeft.Controls.Add(this.buttonLeftYDown);
            this.panelLeft.Controls.Add(this.buttonLeftYUp);
            this.panelLeft.Controls.Add(this.buttonLeftYShrink);
            this.panelLeft.Controls.Add(this.buttonLeftYGrow);
            this.panelLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.panelLeft.Location = new System.Drawing.Point(0, 75);
            this.panelLeft.Name = "panelLeft";
            this.panelLeft.Size = new System.Drawing.Size(50, 603);
            this.panelLeft.TabIndex = 2;
            // 
            // buttonLeftYDefault
            // 
            this.buttonLeftYDefault.Image = global::Cynerix.MultilabGlobal.Winforms.Controls.Images._default;
            this.buttonLeftYDefault.Location = new System.Drawing.Point(8, 231);
            this.buttonLeftYDefault.Name = "buttonLeftYDefault";
            this.buttonLeftYDefault.Size = new System.Drawing.Size(40, 41);
            this.buttonLeftYDefault.TabIndex = 4;
            this.buttonLeftYDefault.UseVisualStyleBackColor = true;
            this.buttonLeftYDefault.Click += new System.EventHandler(this.buttonLeftYDefault_Click);
            // 
            // buttonLeftYDown
            // 
            this.buttonLeftYDown.Image = global::Cynerix.MultilabGlobal.Winforms.Controls.Images.down;
            this.buttonLeftYDown.Location = new System.Drawing.Point(8, 184);
            this.buttonLeftYDown.Name = "buttonLeftYDown";
            this.buttonLeftYDown.Size = new System.Drawing.Size(40, 41);
            this.buttonLeftYDown.TabIndex = 3;
            this.buttonLeftYDown.UseVisualStyleBackColor = true;
            this.buttonLeftYDown.Click += new System.EventHandler(this.buttonLeftYDown_Click);
            // 
            // buttonLeftYUp
            // 
            this.buttonLeftYUp.Image = global::Cynerix.MultilabGlobal.Winforms.Controls.Images.up;
            this.buttonLeftYUp.Location = new System.Drawing.Point(8, 137);
            this.buttonLeftYUp.Name = "buttonLeftYUp";
            this.buttonLeftYUp.Size = new System.Drawing.Size(40, 41);
            this.buttonLeftYUp.TabIndex = 2;
            this.buttonLeftYUp.UseVisualStyleBackColor = true;
            this.buttonLeftYUp.Click += new System.EventHandler(this.buttonLeftYUp_Click);
            // 
            // buttonLeftYShrink
            // 
            this.buttonLeftYShrink.Image = global::Cynerix.MultilabGlobal.Winforms.Controls.Images.smaller;
            this.buttonLeftYShrink.Location = new System.Drawing.Point(8, 90);
            this.buttonLeftYShrink.Name = "buttonLeftYShrink";
            this.buttonLeftYShrink.Size = new System.Drawing.Size(40, 41);
            this.buttonLeftYShrink.TabIndex = 1;
            this.buttonLeftYShrink.UseVisualStyleBackColor = true;
            this.buttonLeftYShrink.Click += new System.EventHandler(this.buttonLeftYShrink_Click);
            // 
            // buttonLeftYGrow
            // 
            this.buttonLeftYGrow.Image = global::Cynerix.MultilabGlobal.Winforms.Controls.Images.bigger;
            this.buttonLeftYGrow.Location = new System.Drawing.Point(8, 43);
            this.buttonLeftYGrow.Name = "buttonLeftYGrow";
            this.buttonLeftYGrow.Size = new System.Drawing.Size(40, 41);
            this.buttonLeftYGrow.TabIndex = 0;
            this.buttonLeftYGrow.UseVisualStyleBackColor = true;
            this.buttonLeftYGrow.Click += new System.EventHandler(this.buttonLeftYGrow_Click);
            // 
            // panelRight
            // 
            this.panelRight.Controls.Add(this.buttonRightYDefault);
            this.panelRight.Controls.Add(this.buttonRightYDown);
            this.panelRight.Controls.Add(this.buttonRightYUp);
            this.panelRight.Controls.Add(this.buttonRightYShrink);
            this.panelRight.Controls.Add(this.buttonRightYGrow);
            this.panelRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.panelRight.Location = new System.Drawing.Point(917, 75);
            this.panelRight.Name = "panelRight";
            this.panelRight.Size = new System.Drawing.Size(50, 603);
            this.panelRight.TabIndex = 3;
            // 
            // buttonRightYDefault
            // 
            this.buttonRightYDefault.Image = global::Cynerix.MultilabGlobal.Winforms.Controls.Images._default;
            this.buttonRightYDefault.Location = new System.Drawing.Point(1, 231);
            this.buttonRightYDefault.Name = "buttonRightYDefault";
            this.buttonRightYDefault.Size = new System.Drawing.Size(40, 41);
            this.buttonRightYDefault.TabIndex = 9;
            this.buttonRightYDefault.UseVisualStyleBackColor = true;
            this.buttonRightYDefault.Click += new System.EventHandler(this.buttonRightYDefault_Click);
            // 
            // buttonRightYDown
            // 
            this.buttonRightYDown.Image = global::Cynerix.MultilabGlobal.Winforms.Controls.Images.down;
            this.buttonRightYDown.Location = new System.Drawing.Point(1, 184);
            this.buttonRightYDown.Name = "buttonRightYDown";
            this.buttonRightYDown.Size = new System.Drawing.Size(40, 41);
            this.buttonRightYDown.TabIndex = 8;
            this.buttonRightYDown.UseVisualStyleBackColor = true;
            this.buttonRightYDown.Click += new System.EventHandler(this.buttonRightYDown_Click);
            // 
            // buttonRightYUp
            // 
            this.buttonRightYUp.Image = global::Cynerix.MultilabGlobal.Winforms.Controls.Images.up;
            this.buttonRightYUp.Location = new System.Drawing.Point(1, 137);
            this.buttonRightYUp.Name = "buttonRightYUp";
            this.buttonRightYUp.Size = new System.Drawing.Size(40, 41);
            this.buttonRightYUp.TabIndex = 7;
            this.buttonRightYUp.UseVisualStyleBackColor = true;
            this.buttonRightYUp.Click += new System.EventHandler(this.buttonRightYUp_Click);
            // 
            // buttonRightYShrink
            // 
            this.buttonRightYShrink.Image = global::Cynerix.MultilabGlobal.Winforms.Controls.Images.smaller;
            this.buttonRightYShrink.Location = new System.Drawing.Point(1, 90);
            this.buttonRightYShrink.Name = "buttonRightYShrink";
            this.buttonRightYShrink.Size = new System.Drawing.Size(40, 41);
            this.buttonRightYShrink.TabIndex = 6;
            this.buttonRightYShrink.UseVisualStyleBackColor = true;
            this.buttonRightYShrink.Click += new System.EventHandler(this.buttonRightYShrink_Click);
            // 
            // buttonRightYGrow
            // 
            this.buttonRightYGrow.Image = global::Cynerix.MultilabGlobal.Winforms.Controls.Images.bigger;
            this.buttonRightYGrow.Location = new System.Drawing.Point(1, 43);
            this.buttonRightYGrow.Name = "buttonRightYGrow";
            this.buttonRightYGrow.Size = new System.Drawing.Size(40, 41);
            this.buttonRightYGrow.TabIndex = 5;
            this.buttonRightYGrow.UseVisualStyleBackColor = true;
            this.buttonRightYGrow.Click += new System.EventHandler(this.buttonRightYGrow_Click);
            // 
            // panelCenter
            // 
            this.panelCenter.Controls.Add(this.chart1);
            this.panelCenter.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelCenter.Location = new System.Drawing.Point(50, 75);
            this.panelCenter.Name = "panelCenter";
            this.panelCenter.Size = new System.Drawing.Size(867, 603);
            this.panelCenter.TabIndex = 4;
            // 
            // chart1
            // 
            this.chart1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.chart1.AxesFont = new System.Drawing.Font("Arial Unicode MS", 10F);
            this.chart1.AxisLeft = 0;
            this.chart1.AxisRight = 1;
            this.chart1.BackColor = System.Drawing.SystemColors.Control;
            this.chart1.CursorColor = System.Drawing.Color.Turquoise;
            this.chart1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chart1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chart1.GridColor = System.Drawing.Color.Gray;
            this.chart1.LeftYAxisDefaultMaxLevel = 20D;
            this.chart1.LeftYAxisDefaultMinLevel = 0D;
            this.chart1.LeftYAxisFormat = "0.0";
            this.chart1.LeftYAxisMaxLevel = 20D;
            this.chart1.LeftYAxisMinLevel = 0D;
            this.chart1.LeftYAxisName = "Y0";
            this.chart1.LeftYAxisUnit = "<unit>";
            this.chart1.Location = new System.Drawing.Point(6, 6);
            this.chart1.Message = null;
            this.chart1.MessageBackColor = System.Drawing.Color.White;
            this.chart1.MessageFont = new System.Drawing.Font("Arial Unicode MS", 32F, System.Drawing.FontStyle.Bold);
            this.chart1.MessageForeColor = System.Drawing.Color.Black;
            this.chart1.Name = "chart1";
            this.chart1.Orientation = Cynerix.MultilabGlobal.Winforms.Controls.Chart.GridOrientation.Left;
            this.chart1.RightYAxisDefaultMaxLevel = 1000D;
            this.chart1.RightYAxisDefaultMinLevel = 500D;
            this.chart1.RightYAxisFormat = "0.00";
            this.chart1.RightYAxisMaxLevel = 1000D;
            this.chart1.RightYAxisMinLevel = 500D;
            this.chart1.RightYAxisName = "Y1";
            this.chart1.RightYAxisUnit = "<unit>";
            this.chart1.ScaleColor = System.Drawing.Color.Black;
            this.chart1.Size = new System.Drawing.Size(855, 591);
            this.chart1.SmartRenderingEnabled = true;
            this.chart1.SubgridColor = System.Drawing.Color.LightGray;
            this.chart1.SubscaleColor = System.Drawing.Color.Black;
            this.chart1.TabIndex = 0;
            this.chart1.TextBackColor = System.Drawing.Color.White;
            this.chart1.TextFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chart1.TextForeColor = System.Drawing.Color.Black;
            this.chart1.XAxisDefaultMaxLevel = 10D;
            this.chart1.XAxisDefaultMinLevel = 0D;
            this.chart1.XAxisFormat = "0.0";
            this.chart1.XAxisMaxLevel = 10D;
            this.chart1.XAxisMinLevel = 0D;
            this.chart1.XAxisName = "Time";
            this.chart1.XAxisUnit = "s";
            // 
            // ChartPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelCenter);
            this.Controls.Add(this.panelRight);
            this.Controls.Add(this.panelLeft);
            this.Controls.Add(this.panelBottom);
            this.Controls.Add(this.panelTop);
            this.Name = "ChartPanel";
            this.Size = new System.Drawing.Size(967, 728);
            this.panelTop.ResumeLayout(false);
            this.panelBottom.ResumeLayout(false);
            this.panelLeft.ResumeLayout(false);
            this.panelRight.ResumeLayout(false);
            this.panelCenter.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.chart1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel panelTop;
        private System.Windows.Forms.Panel panelBottom;
        private System.Windows.Forms.Panel panelLeft;
        private System.Windows.Forms.Panel panelRight;
        private System.Windows.Forms.Panel panelCenter;
        private Chart chart1;
        private System.Windows.Forms.Label labelRightTitle;
        private System.Windows.Forms.Label labelLeftTitle;
        private System.Windows.Forms.Label labelRightValue;
        private System.Windows.Forms.Label labelLeftValue;
        private System.Windows.Forms.Button buttonLeftYDefault;
        private System.Windows.Forms.Button buttonLeftYDown;
        private System.Windows.Forms.Button buttonLeftYUp;
        private System.Windows.Forms.Button buttonLeftYShrink;
        private System.Windows.Forms.Button buttonLeftYGrow;
        private System.Windows.Forms.Button buttonXDefault;
        private System.Windows.Forms.Button buttonXDown;
        private System.Windows.Forms.Button buttonXUp;
        private System.Windows.Forms.Button buttonXShrink;
        private System.Windows.Forms.Button buttonXGrow;
        private System.Windows.Forms.Button buttonRightYDefault;
        private System.Windows.Forms.Button buttonRightYDown;
        private System.Windows.Forms.Button buttonRightYUp;
        private System.Windows.Forms.Button buttonRightYShrink;
        private System.Windows.Forms.Button buttonRightYGrow;

    }
}
