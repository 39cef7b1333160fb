/*
 * Hosts the Chart control inside a set of docked panels: a title and value strip on top, X-axis
 * buttons at the bottom, and left and right Y-axis button columns. InitializeComponent builds the
 * layout and attaches each button's Click event to one of the handlers below. Each handler
 * forwards the click to a single axis object of chart1 (LeftYAxis, RightYAxis or XAxis) and calls
 * Grow, Shrink, Up, Down or Default on it. The constructor must run InitializeComponent before
 * setting the styles.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Cynerix.MultilabGlobal.Winforms.Controls
{
    /// <summary>
    /// The individual trend class
    /// </summary>
    [Serializable()]
    [global::System.Runtime.InteropServices.ComVisible(true)]
    [global::System.Runtime.InteropServices.ClassInterface(global::System.Runtime.InteropServices.ClassInterfaceType.AutoDispatch)]
    [System.ComponentModel.Designer("System.Windows.Forms.Design.UserControlDocumentDesigner, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(System.ComponentModel.Design.IRootDesigner))]
    [System.ComponentModel.DefaultEvent("Load")]
    [System.ComponentModel.DesignerCategory("UserControl")]
    [System.ComponentModel.DefaultProperty("Chart")]
    [System.ComponentModel.Design.Serialization.DesignerSerializer("System.Windows.Forms.Design.ControlCodeDomSerializer, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [System.ComponentModel.ToolboxItemFilter("System.Windows.Forms")]
    public partial class ChartPanel : UserControl
    {
        /// <summary>
        /// Konstruktor
        /// </summary>
        public ChartPanel()
        { 
		    // initialize component
            this.InitializeComponent();
            
            // set some special styles
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            // ResizeRedraw invalidates the whole control on every size change, so the docked
            // panels and chart are repainted as a whole rather than only in the newly exposed
            // strip.
            this.SetStyle(ControlStyles.ResizeRedraw, true);
            // With this style off, assigning a transparent BackColor to the control throws instead
            // of being accepted.
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, false);
            // Opaque makes WinForms skip background painting, which relies on the five docked
            // panels covering the whole client area.
            this.SetStyle(ControlStyles.Opaque, true);
        }

        private void buttonLeftYGrow_Click(object sender, EventArgs e)
        {
            // Every handler checks its axis for null first, so a click while the chart has no such
            // axis does nothing instead of throwing.
            if (chart1.LeftYAxis != null) chart1.LeftYAxis.Grow();
        }

        private void buttonLeftYShrink_Click(object sender, EventArgs e)
        {
            if (chart1.LeftYAxis != null) chart1.LeftYAxis.Shrink();
        }

        private void buttonLeftYUp_Click(object sender, EventArgs e)
        {
            if (chart1.LeftYAxis != null) chart1.LeftYAxis.Up();
        }

        private void buttonLeftYDown_Click(object sender, EventArgs e)
        {
            if (chart1.LeftYAxis != null) chart1.LeftYAxis.Down();
        }

        private void buttonLeftYDefault_Click(object sender, EventArgs e)
        {
            if (chart1.LeftYAxis != null) chart1.LeftYAxis.Default();
        }

        private void buttonRightYGrow_Click(object sender, EventArgs e)
        {
            // The right-side handlers touch only RightYAxis and leave the left axis range as it
            // is.
            if (chart1.RightYAxis != null) chart1.RightYAxis.Grow();
        }

        private void buttonRightYShrink_Click(object sender, EventArgs e)
        {
            if (chart1.RightYAxis != null) chart1.RightYAxis.Shrink();
        }

        private void buttonRightYUp_Click(object sender, EventArgs e)
        {
            if (chart1.RightYAxis != null) chart1.RightYAxis.Up();
        }

        private void buttonRightYDown_Click(object sender, EventArgs e)
        {
            if (chart1.RightYAxis != null) chart1.RightYAxis.Down();
        }

        private void buttonRightYDefault_Click(object sender, EventArgs e)
        {
            if (chart1.RightYAxis != null) chart1.RightYAxis.Default();
        }

        private void buttonXGrow_Click(object sender, EventArgs e)
        {
            // The bottom-row handlers drive XAxis in the same way as the Y-axis columns.
            if (chart1.XAxis != null) chart1.XAxis.Grow();
        }

        private void buttonXShrink_Click(object sender, EventArgs e)
        {
            if (chart1.XAxis != null) chart1.XAxis.Shrink();
        }

        private void buttonXUp_Click(object sender, EventArgs e)
        {
            if (chart1.XAxis != null) chart1.XAxis.Up();
        }

        private void buttonXDown_Click(object sender, EventArgs e)
        {
            if (chart1.XAxis != null) chart1.XAxis.Down();
        }

        private void buttonXDefault_Click(object sender, EventArgs e)
        {
            // Every handler here is attached by name in InitializeComponent, so renaming one also
            // requires changing that Click wiring.
            if (chart1.XAxis != null) chart1.XAxis.Default();
        }
    }
}
