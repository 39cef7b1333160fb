namespace Cynerix.MultilabGlobal.Winforms.Controls
{
    partial class ChartEditor
    {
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
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonCpuTest = new System.Windows.Forms.Button();
            this.buttonCurveTest = new System.Windows.Forms.Button();
            this.rbVisualStyles = new System.Windows.Forms.CheckBox();
            this.rbChartBox = new System.Windows.Forms.CheckBox();
            this.rbShade = new System.Windows.Forms.CheckBox();
            this.rbScale = new System.Windows.Forms.CheckBox();
            this.rbGrid = new System.Windows.Forms.CheckBox();
            this.rbSubGrid = new System.Windows.Forms.CheckBox();
            this.rbUnits = new System.Windows.Forms.CheckBox();
            this.rbXAxis = new System.Windows.Forms.CheckBox();
            this.rbYAxisLeft = new System.Windows.Forms.CheckBox();
            this.rbYAxisRight = new System.Windows.Forms.CheckBox();
            this.rbCursor = new System.Windows.Forms.CheckBox();
            this.rbXAxisScaleButtons = new System.Windows.Forms.CheckBox();
            this.rbTopValues = new System.Windows.Forms.CheckBox();
            this.colorDialog1 = new System.Windows.Forms.ColorDialog();
            this.label1 = new System.Windows.Forms.Label();
            this.buttonPanelBG = new System.Windows.Forms.Button();
            this.buttonPanelFG = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.buttonSubScale = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.buttonScale = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.buttonSubGrid = new System.Windows.Forms.Button();
            this.label5 = new System.Windows.Forms.Label();
            this.buttonGrid = new System.Windows.Forms.Button();
            this.label6 = new System.Windows.Forms.Label();
            this.rbYAxisLeftScaleButtons = new System.Windows.Forms.CheckBox();
            this.rbYAxisRightScaleButtons = new System.Windows.Forms.CheckBox();
            this.chartPanel1 = new Cynerix.MultilabGlobal.Winforms.Controls.ChartPanel();
            this.rbSmartRendering = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // buttonCpuTest
            // 
            this.buttonCpuTest.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCpuTest.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonCpuTest.Location = new System.Drawing.Point(761, 673);
            this.buttonCpuTest.Name = "buttonCpuTest";
            this.buttonCpuTest.Size = new System.Drawing.Size(126, 46);
            this.buttonCpuTest.TabIndex = 1;
            this.buttonCpuTest.Text = "CPU Test";
            this.buttonCpuTest.UseVisualStyleBackColor = true;
            this.buttonCpuTest.Click += new System.EventHandler(this.OnCpuTestStarting);
            // 
            // buttonCurveTest
            // 
            this.buttonCurveTest.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCurveTest.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonCurveTest.Location = new System.Drawing.Point(893, 673);
            this.buttonCurveTest.Name = "buttonCurveTest";
            this.buttonCurveTest.Size = new System.Drawing.Size(126, 46);
            this.buttonCurveTest.TabIndex = 2;
            this.buttonCurveTest.Text = "Curve Test";
            this.buttonCurveTest.UseVisualStyleBackColor = true;
            this.buttonCurveTest.Click += new System.EventHandler(this.OnCurveTestStarting);
            // 
            // rbVisualStyles
            // 
            this.rbVisualStyles.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.rbVisualStyles.AutoSize = true;
            this.rbVisualStyles.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rbVisualStyles.Location = new System.Drawing.Point(842, 89);
            this.rbVisualStyles.Name = "rbVisualStyles";
            this.rbVisualStyles.Size = new System.Drawing.Size(96, 19);
            this.rbVisualStyles.TabIndex = 3;
            this.rbVisualStyles.Text = "Visual Styles";
            this.rbVisualStyles.UseVisualStyleBackColor = true;
            this.rbVisualStyles.CheckedChanged += new System.EventHandler(this.OnCheckedChanged);
            // 
            // rbChartBox
            // 
            this.rbChartBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.rbChartBox.AutoSize = true;
            this.rbChartBox.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rbChartBox.Location = new System.Drawing.Point(842, 111);
            this.rbChartBox.Name = "rbChartBox";
            this.rbChartBox.Size = new System.Drawing.Size(79, 19);
            this.rbChartBox.TabIndex = 4;
            this.rbChartBox.Text = "Chart Box";
            this.rbChartBox.UseVisualStyleBackColor = true;
            this.rbChartBox.CheckedChanged += new System.EventHandler(this.OnCheckedChanged);
            // 
            // rbShade
            // 
            this.rbShade.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.rbShade.AutoSize = true;
            this.rbShade.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rbShade.Location = new System.Drawing.Point(842, 133);
            this.rbShade.Name = "rbShade";
            this.rbShade.Size = new System.Drawing.Size(59, 19);
            this.rbShade.TabIndex = 5;
            this.rbShade.Text = "Shade";
            this.rbShade.UseVisualStyleBackColor = true;
            this.rbShade.CheckedChanged += new System.EventHandler(this.OnCheckedChanged);
            // 
            // rbScale
            // 
            this.rbScale.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.rbScale.AutoSize = true;
            this.rbScale.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rbScale.Location = new System.Drawing.Point(842, 155);
            this.rbScale.Name = "rbScale";
            this.rbScale.Size = new System.Drawing.Size(55, 19);
            this.rbScale.TabIndex = 6;
            this.rbScale.Text = "Scale";
            this.rbScale.UseVisualStyleBackColor = true;
            this.rbScale.CheckedChanged += new System.EventHandler(this.OnCheckedChanged);
            // 
            // rbGrid
            // 
            this.rbGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.rbGrid.AutoSize = true;
            this.rbGrid.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rbGrid.Location = new System.Drawing.Point(842, 177);
            this.rbGrid.Name = "rbGrid";
            this.rbGrid.Size = new System.Drawing.Size(50, 19);
            this.rbGrid.TabIndex = 7;
            this.rbGrid.Text = "Grid";
            this.rbGrid.UseVisualStyleBackColor = true;
            this.rbGrid.CheckedChanged += new System.EventHandler(this.OnCheckedChanged);
            // 
            // rbSubGrid
            // 
            this.rbSubGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.rbSubGrid.AutoSize = true;
            this.rbSubGrid.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rbSubGrid.Location = new System.Drawing.Point(842, 199);
            this.rbSubGrid.Name = "rbSubGrid";
            this.rbSubGrid.Size = new System.Drawing.Size(73, 19);
            this.rbSubGrid.TabIndex = 8;
            this.rbSubGrid.Text = "Sub Grid";
            this.rbSubGrid.UseVisualStyleBackColor = true;
            this.rbSubGrid.CheckedChanged += new System.EventHandler(this.OnCheckedChanged);
            // 
            // rbUnits
            // 
            this.rbUnits.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.rbUnits.AutoSize = true;
            this.rbUnits.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rbUnits.Location = new System.Drawing.Point(842, 221);
            this.rbUnits.Name = "rbUnits";
            this.rbUnits.Size = new System.Drawing.Size(55, 19);
            this.rbUnits.TabIndex = 9;
            this.rbUnits.Text = "Units";
            this.rbUnits.UseVisualStyleBackColor = true;
            this.rbUnits.CheckedChanged += new System.EventHandler(this.OnCheckedChanged);
            // 
            // rbXAxis
            // 
            this.rbXAxis.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.rbXAxis.AutoSize = true;
            this.rbXAxis.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rbXAxis.Location = new System.Drawing.Point(842, 243);
            this.rbXAxis.Name = "rbXAxis";
            this.rbXAxis.Size = new System.Drawing.Size(59, 19);
            this.rbXAxis.TabIndex = 10;
            this.rbXAxis.Text = "X Axis";
            this.rbXAxis.UseVisualStyleBackColor = true;
            this.rbXAxis.CheckedChanged += new System.EventHandler(this.OnCheckedChanged);
            // 
            // rbYAxisLeft
            // 
            this.rbYAxisLeft.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.rbYAxisLeft.AutoSize = true;
            this.rbYAxisLeft.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rbYAxisLeft.Location = new System.Drawing.Point(842, 287);
            this.rbYAxisLeft.Name = "rbYAxisLeft";
            this.rbYAxisLeft.Size = new System.Drawing.Size(80, 19);
            this.rbYAxisLeft.TabIndex = 11;
            this.rbYAxisLeft.Text = "Y Axis Left";
            this.rbYAxisLeft.UseVisualStyleBackColor = true;
            this.rbYAxisLeft.CheckedChanged += new System.EventHandler(this.OnCheckedChanged);
            // 
            // rbYAxisRight
            // 
            this.rbYAxisRight.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.rbYAxisRight.AutoSize = true;
            this.rbYAxisRight.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rbYAxisRight.Location = new System.Drawing.Point(842, 331);
            this.rbYAxisRight.Name = "rbYAxisRight";
            this.rbYAxisRight.Size = new System.Drawing.Size(89, 19);
            this.rbYAxisRight.TabIndex = 12;
            this.rbYAxisRight.Text = "Y Axis Right";
            this.rbYAxisRight.UseVisualStyleBackColor = true;
            this.rbYAxisRight.CheckedChanged += new System.EventHandler(this.OnCheckedChanged);
            // 
            // rbCursor
            // 
            this.rbCursor.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.rbCursor.AutoSize = true;
            this.rbCursor.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rbCursor.Location = new System.Drawing.Point(842, 375);
            this.rbCursor.Name = "rbCursor";
            this.rbCursor.Size = new System.Drawing.Size(63, 19);
            this.rbCursor.TabIndex = 13;
            this.rbCursor.Text = "Cursor";
            this.rbCursor.UseVisualStyleBackColor = true;
            this.rbCursor.CheckedChanged += new System.EventHandler(this.OnCheckedChanged);
            // 
            // rbXAxisScaleButtons
            // 
            this.rbXAxisScaleButtons.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.rbXAxisScaleButtons.AutoSize = true;
            this.rbXAxisScaleButtons.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rbXAxisScaleButtons.Location = new System.Drawing.Point(842, 265);
            this.rbXAxisScaleButtons.Name = "rbXAxisScaleButtons";
            this.rbXAxisScaleButtons.Size = new System.Drawing.Size(136, 19);
            this.rbXAxisScaleButtons.TabIndex = 14;
            this.rbXAxisScaleButtons.Text = "X Axis Scale Buttons";
            this.rbXAxisScaleButtons.UseVisualStyleBackColor = true;
            this.rbXAxisScaleButtons.CheckedChanged += new System.EventHandler(this.OnCheckedChanged);
            // 
            // rbTopValues
            // 
            this.rbTopValues.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.rbTopValues.AutoSize = true;
            this.rbTopValues.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rbTopValues.Location = new System.Drawing.Point(844, 397);
            this.rbTopValues.Name = "rbTopValues";
            this.rbTopValues.Size = new System.Drawing.Size(84, 19);
            this.rbTopValues.TabIndex = 15;
            this.rbTopValues.Text = "Top Values";
            this.rbTopValues.UseVisualStyleBackColor = true;
            this.rbTopValues.CheckedChanged += new System.EventHandler(this.OnCheckedChanged);
            // 
            // colorDialog1
            // 
            this.colorDialog1.AnyColor = true;
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(788, 460);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(52, 13);
            this.label1.TabIndex = 16;
            this.label1.Text = "Panel BG";
            // 
            // buttonPanelBG
            // 
            this.buttonPanelBG.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonPanelBG.BackColor = System.Drawing.Color.White;
            this.buttonPanelBG.Location = new System.Drawing.Point(847, 455);
            this.buttonPanelBG.Name = "buttonPanelBG";
            this.buttonPanelBG.Size = new System.Drawing.Size(40, 18);
            this.buttonPanelBG.TabIndex = 17;
            this.buttonPanelBG.UseVisualStyleBackColor = false;
            this.buttonPanelBG.Click += new System.EventHandler(this.OnColorPicking);
            // 
            // buttonPanelFG
            // 
            this.buttonPanelFG.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonPanelFG.BackColor = System.Drawing.Color.Black;
            this.buttonPanelFG.Location = new System.Drawing.Point(968, 455);
            this.buttonPanelFG.Name = "buttonPanelFG";
            this.buttonPanelFG.Size = new System.Drawing.Size(40, 18);
            this.buttonPanelFG.TabIndex = 19;
            this.buttonPanelFG.UseVisualStyleBackColor = false;
            this.buttonPanelFG.Click += new System.EventHandler(this.OnColorPicking);
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(909, 460);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(51, 13);
            this.label2.TabIndex = 18;
            this.label2.Text = "Panel FG";
            // 
            // buttonSubScale
            // 
            this.buttonSubScale.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonSubScale.BackColor = System.Drawing.Color.Black;
            this.buttonSubScale.Location = new System.Drawing.Point(968, 479);
            this.buttonSubScale.Name = "buttonSubScale";
            this.buttonSubScale.Size = new System.Drawing.Size(40, 18);
            this.buttonSubScale.TabIndex = 23;
            this.buttonSubScale.UseVisualStyleBackColor = false;
            this.buttonSubScale.Click += new System.EventHandler(this.OnColorPicking);
            // 
            // label3
            // 
            this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(909, 484);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(56, 13);
            this.label3.TabIndex = 22;
            this.label3.Text = "Sub Scale";
            // 
            // buttonScale
            // 
            this.buttonScale.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonScale.BackColor = System.Drawing.Color.Black;
            this.buttonScale.Location = new System.Drawing.Point(847, 479);
            this.buttonScale.Name = "buttonScale";
            this.buttonScale.Size = new System.Drawing.Size(40, 18);
            this.buttonScale.TabIndex = 21;
            this.buttonScale.UseVisualStyleBackColor = false;
            this.buttonScale.Click += new System.EventHandler(this.OnColorPicking);
            // 
            // label4
            // 
            this.label4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(788, 484);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(34, 13);
            this.label4.TabIndex = 20;
            this.label4.Text = "Scale";
            // 
            // buttonSubGrid
            // 
            this.buttonSubGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonSubGrid.BackColor = System.Drawing.Color.LightGray;
            this.buttonSubGrid.Location = new System.Drawing.Point(968, 503);
            this.buttonSubGrid.Name = "buttonSubGrid";
            this.buttonSubGrid.Size = new System.Drawing.Size(40, 18);
            this.buttonSubGrid.TabIndex = 27;
            this.buttonSubGrid.UseVisualStyleBackColor = false;
            this.buttonSubGrid.Click += new System.EventHandler(this.OnColorPicking);
            // 
            // label5
            // 
            this.label5.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(909, 508);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(48, 13);
            this.label5.TabIndex = 26;
            this.label5.Text = "Sub Grid";
            // 
            // buttonGrid
            // 
            this.buttonGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonGrid.BackColor = System.Drawing.Color.Gray;
            this.buttonGrid.Location = new System.Drawing.Point(847, 503);
            this.buttonGrid.Name = "buttonGrid";
            this.buttonGrid.Size = new System.Drawing.Size(40, 18);
            this.buttonGrid.TabIndex = 25;
            this.buttonGrid.UseVisualStyleBackColor = false;
            this.buttonGrid.Click += new System.EventHandler(this.OnColorPicking);
            // 
            // label6
            // 
            this.label6.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(788, 508);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(26, 13);
            this.label6.TabIndex = 24;
            this.label6.Text = "Grid";
            // 
            // rbYAxisLeftScaleButtons
            // 
            this.rbYAxisLeftScaleButtons.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.rbYAxisLeftScaleButtons.AutoSize = true;
            this.rbYAxisLeftScaleButtons.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rbYAxisLeftScaleButtons.Location = new System.Drawing.Point(842, 309);
            this.rbYAxisLeftScaleButtons.Name = "rbYAxisLeftScaleButtons";
            this.rbYAxisLeftScaleButtons.Size = new System.Drawing.Size(157, 19);
            this.rbYAxisLeftScaleButtons.TabIndex = 28;
            this.rbYAxisLeftScaleButtons.Text = "Y Axis Left Scale Buttons";
            this.rbYAxisLeftScaleButtons.UseVisualStyleBackColor = true;
            this.rbYAxisLeftScaleButtons.CheckedChanged += new System.EventHandler(this.OnCheckedChanged);
            // 
            // rbYAxisRightScaleButtons
            // 
            this.rbYAxisRightScaleButtons.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.rbYAxisRightScaleButtons.AutoSize = true;
            this.rbYAxisRightScaleButtons.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rbYAxisRightScaleButtons.Location = new System.Drawing.Point(842, 353);
            this.rbYAxisRightScaleButtons.Name = "rbYAxisRightScaleButtons";
            this.rbYAxisRightScaleButtons.Size = new System.Drawing.Size(166, 19);
            this.rbYAxisRightScaleButtons.TabIndex = 29;
            this.rbYAxisRightScaleButtons.Text = "Y Axis Right Scale Buttons";
            this.rbYAxisRightScaleButtons.UseVisualStyleBackColor = true;
            this.rbYAxisRightScaleButtons.CheckedChanged += new System.EventHandler(this.OnCheckedChanged);
            // 
            // chartPanel1
            // 
            this.chartPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.chartPanel1.BackColor = System.Drawing.Color.White;
            this.chartPanel1.Location = new System.Drawing.Point(16, 13);
            this.chartPanel1.Name = "chartPanel1";
            this.chartPanel1.Size = new System.Drawing.Size(766, 654);
            this.chartPanel1.TabIndex = 0;
            // 
            // rbSmartRendering
            // 
            this.rbSmartRendering.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.rbSmartRendering.AutoSize = true;
            this.rbSmartRendering.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rbSmartRendering.Location = new System.Drawing.Point(842, 419);
            this.rbSmartRendering.Name = "rbSmartRendering";
            this.rbSmartRendering.Size = new System.Drawing.Size(116, 19);
            this.rbSmartRendering.TabIndex = 30;
            this.rbSmartRendering.Text = "Smart Rendering";
            this.rbSmartRendering.UseVisualStyleBackColor = true;
            this.rbSmartRendering.CheckedChanged += new System.EventHandler(this.OnCheckedChanged);
            // 
            // ChartEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Gainsboro;
            this.Controls.Add(this.rbSmartRendering);
            this.Controls.Add(this.rbYAxisRightScaleButtons);
            this.Controls.Add(this.rbYAxisLeftScaleButtons);
            this.Controls.Add(this.buttonSubGrid);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.buttonGrid);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.buttonSubScale);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.buttonScale);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.buttonPanelFG);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.buttonPanelBG);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.rbTopValues);
            this.Controls.Add(this.rbXAxisScaleButtons);
            this.Controls.Add(this.rbCursor);
            this.Controls.Add(this.rbYAxisRight);
            this.Controls.Add(this.rbYAxisLeft);
            this.Controls.Add(this.rbXAxis);
            this.Controls.Add(this.rbUnits);
            this.Controls.Add(this.rbSubGrid);
            this.Controls.Add(this.rbGrid);
            this.Controls.Add(this.rbScale);
            this.Controls.Add(this.rbShade);
            this.Controls.Add(this.rbChartBox);
            this.Controls.Add(this.rbVisualStyles);
            this.Controls.Add(this.buttonCurveTest);
            this.Controls.Add(this.buttonCpuTest);
            this.Controls.Add(this.chartPanel1);
            this.Name = "ChartEditor";
            this.Size = new System.Drawing.Size(1033, 732);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private ChartPanel chartPanel1;
        private System.Windows.Forms.Button buttonCpuTest;
        private System.Windows.Forms.Button buttonCurveTest;
        private System.Windows.Forms.CheckBox rbVisualStyles;
        private System.Windows.Forms.CheckBox rbChartBox;
        private System.Windows.Forms.CheckBox rbShade;
        private System.Windows.Forms.CheckBox rbScale;
        private System.Windows.Forms.CheckBox rbGrid;
        private System.Windows.Forms.CheckBox rbSubGrid;
        private System.Windows.Forms.CheckBox rbUnits;
        private System.Windows.Forms.CheckBox rbXAxis;
        private System.Windows.Forms.CheckBox rbYAxisLeft;
        private System.Windows.Forms.CheckBox rbYAxisRight;
        private System.Windows.Forms.CheckBox rbCursor;
        private System.Windows.Forms.CheckBox rbXAxisScaleButtons;
        private System.Windows.Forms.CheckBox rbTopValues;
        private System.Windows.Forms.ColorDialog colorDialog1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button buttonPanelBG;
        private System.Windows.Forms.Button buttonPanelFG;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button buttonSubScale;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button buttonScale;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button buttonSubGrid;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Button buttonGrid;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.CheckBox rbYAxisLeftScaleButtons;
        private System.Windows.Forms.CheckBox rbYAxisRightScaleButtons;
        private System.Windows.Forms.CheckBox rbSmartRendering;
    }
}
