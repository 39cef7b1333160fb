/*
 * Drives a chart demo panel: the constructor sets the left axis to °C over -50..50, the right axis
 * to hPa over 400..1900 and the X axis to seconds over 0..30, then, at run time, stores an action
 * in the Tag of every checkbox and colour button. The shared OnCheckedChanged and OnColorPicking
 * handlers run whatever action they find in the sender's Tag, so RegisterActions must run before
 * any box is toggled. The two test buttons start a thread-pool loop of 301 steps. Each step posts
 * its chart update to the UI thread through the stored SynchronizationContext and waits for it to
 * finish before the next step. Both buttons stay disabled until the loop posts their re-enabling.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;

namespace Cynerix.MultilabGlobal.Winforms.Controls
{
    public partial class ChartEditor : UserControl
    {

        /// <summary>
        /// Assigned only when DesignMode is false; the test handlers post every chart and label
        /// change through it so those changes run on the thread that built the control.
        /// </summary>
        private SynchronizationContext context;

        public ChartEditor()
        {
            InitializeComponent();
            // Chart.BatchUpdater is disposable and is used as a scope around groups of chart
            // changes; its scope ends at the closing brace of this block.
            using (new Chart.BatchUpdater(chartPanel1.Chart))
            {
                // Visuals
                chartPanel1.BackColor = Color.White;
                chartPanel1.LabelLeftTitle.Text = string.Empty;
                chartPanel1.LabelLeftValue.Text = string.Empty;
                chartPanel1.LabelRightTitle.Text = string.Empty;
                chartPanel1.LabelRightValue.Text = string.Empty;
                chartPanel1.Chart.BackColor = Color.White;
                chartPanel1.Chart.Orientation = Chart.GridOrientation.Left;
                // A fixed en-US provider makes axis formats such as "0.0" write a period as
                // decimal separator on any machine, e.g. -12.345 becomes "-12.3".
                chartPanel1.Chart.FormatProvider = new CultureInfo("en-US");
                chartPanel1.Chart.SmartRenderingEnabled = true;
                // Left axis
                chartPanel1.Chart.GetAxis(0).Unit = "°C";
                chartPanel1.Chart.GetAxis(0).Format = "0.0";
                // The current range and the default range start out identical on every axis.
                chartPanel1.Chart.GetAxis(0).MinLevel = -50;
                chartPanel1.Chart.GetAxis(0).MaxLevel = +50;
                chartPanel1.Chart.GetAxis(0).DefaultMinLevel = -50;
                chartPanel1.Chart.GetAxis(0).DefaultMaxLevel = +50;
                // Right axis
                chartPanel1.Chart.GetAxis(1).Unit = "hPa";
                chartPanel1.Chart.GetAxis(1).Format = "0";
                chartPanel1.Chart.GetAxis(1).MinLevel = 400;
                chartPanel1.Chart.GetAxis(1).MaxLevel = 1900;
                chartPanel1.Chart.GetAxis(1).DefaultMinLevel = 400;
                chartPanel1.Chart.GetAxis(1).DefaultMaxLevel = 1900;
                // XAxis
                chartPanel1.Chart.XAxis.Unit = "s";
                chartPanel1.Chart.XAxis.MinLevel = 0;
                chartPanel1.Chart.XAxis.MaxLevel = 30;
                chartPanel1.Chart.XAxis.DefaultMinLevel = 0;
                chartPanel1.Chart.XAxis.DefaultMaxLevel = 30;
            }
            if (DesignMode == false)
            {
                // Runt-Time
                context = new WindowsFormsSynchronizationContext();
                // Must come before the checkbox loop below: OnCheckedChanged looks up each box's
                // action in its Tag, and without it the chart would not follow the initial box
                // states.
                RegisterActions();
                using (new Chart.BatchUpdater(chartPanel1.Chart))
                {
                    // Only direct children are visited; every checkbox is added straight to
                    // Controls. Setting Checked raises CheckedChanged only when the value actually
                    // changes, so each box that starts unchecked pushes true to its action here.
                    foreach (var control in Controls)
                    {
                        var cb = control as CheckBox;
                        if (cb != null)
                        {
                            cb.Checked = true;
                        }
                    }
                    // Seven boxes are switched back off, leaving visual styles, chart box, scale,
                    // grid, the three axes, top values and smart rendering on. Clearing the three
                    // scale-button boxes last hides the bottom, left and right panels even though
                    // the axis boxes showed them moments earlier.
                    rbCursor.Checked = false;
                    rbShade.Checked = false;
                    rbUnits.Checked = false;
                    rbXAxisScaleButtons.Checked = false;
                    rbYAxisLeftScaleButtons.Checked = false;
                    rbYAxisRightScaleButtons.Checked = false;
                    rbSubGrid.Checked = false;
                }
            }
        }

        /// <summary>
        /// Shared Click handler of the six colour buttons. Cancelling the dialog changes nothing.
        /// On OK the button itself is repainted as a colour swatch, then its Action&lt;Color&gt; is
        /// run. A Tag holding anything else only recolours the button.
        /// </summary>
        private void OnColorPicking(object sender, EventArgs e)
        {
            var ctl = sender as Control;
            if (ctl != null && colorDialog1.ShowDialog() == DialogResult.OK)
            {
                var color = colorDialog1.Color;
                ctl.BackColor = color;
                var color_act = ctl.Tag as Action<Color>;
                if (color_act != null)
                {
                    color_act(color);
                }
            }
        }

        /// <summary>
        /// Shared CheckedChanged handler; a Tag that is not an Action&lt;Boolean&gt; is silently
        /// ignored, and a sender that is not a CheckBox would pass false.
        /// </summary>
        private void OnCheckedChanged(object sender, EventArgs e)
        {
            var ctl = sender as Control;
            if (ctl != null)
            {
                var bool_act = ctl.Tag as Action<Boolean>;
                if (bool_act != null)
                {
                    Boolean checkBoxChecked = false;
                    var checkBox = ctl as CheckBox;
                    if (checkBox != null)
                    {
                        checkBoxChecked = checkBox.Checked;
                    }
                    bool_act(checkBoxChecked);
                }
            }
        }

        /// <summary>
        /// Binds each control to the chart setting it edits by storing a typed delegate in its Tag;
        /// the two dispatch handlers cast the Tag back to Action&lt;Color&gt; or
        /// Action&lt;Boolean&gt;.
        /// </summary>
        private void RegisterActions()
        {
            // Colors
            buttonPanelBG.Tag = (Action<Color>)((Color color) =>
            {
                // Both the surrounding panel and the inner chart receive the colour, so the margin
                // around the plot matches the plot area.
                chartPanel1.BackColor = color;
                chartPanel1.Chart.BackColor = color;
            });
            buttonPanelFG.Tag = (Action<Color>)((Color color) =>
            {
                chartPanel1.ForeColor = color;
                chartPanel1.Chart.ForeColor = color;
            });
            buttonScale.Tag = (Action<Color>)((Color color) => chartPanel1.Chart.ScaleColor = color);
            buttonSubScale.Tag = (Action<Color>)((Color color) => chartPanel1.Chart.SubscaleColor = color);
            buttonGrid.Tag = (Action<Color>)((Color color) => chartPanel1.Chart.GridColor = color);
            buttonSubGrid.Tag = (Action<Color>)((Color color) => chartPanel1.Chart.SubgridColor = color);
            rbSmartRendering.Tag = (Action<Boolean>)((Boolean check) => chartPanel1.Chart.SmartRenderingEnabled = check);
            rbChartBox.Tag = (Action<Boolean>)((Boolean check) => chartPanel1.Chart.DrawChartBox = check);
            rbCursor.Tag = (Action<Boolean>)((Boolean check) => chartPanel1.Chart.DrawCursor = check);
            rbGrid.Tag = (Action<Boolean>)((Boolean check) => chartPanel1.Chart.DrawGrid = check);
            rbScale.Tag = (Action<Boolean>)((Boolean check) => chartPanel1.Chart.DrawScale = check);
            rbShade.Tag = (Action<Boolean>)((Boolean check) => chartPanel1.Chart.DrawShade = check);
            rbSubGrid.Tag = (Action<Boolean>)((Boolean check) => chartPanel1.Chart.DrawSubGrid = check);
            // Unlike most boxes, this one toggles a panel's visibility rather than a chart drawing
            // flag.
            rbTopValues.Tag = (Action<Boolean>)((Boolean check) => chartPanel1.PanelTop.Visible = check);
            rbUnits.Tag = (Action<Boolean>)((Boolean check) => chartPanel1.Chart.DrawUnits = check);
            // The box labelled Visual Styles drives DrawEnabled.
            rbVisualStyles.Tag = (Action<Boolean>)((Boolean check) => chartPanel1.Chart.DrawEnabled = check);
            // Each axis pairs with its scale-button box: the panel is visible only when the axis
            // is drawn and the box is checked. Each closure reads the other half of that
            // condition, so toggling either control updates the panel. Example: X axis on and
            // scale buttons off leaves it hidden; checking scale buttons gives true && DrawXAxis,
            // so it shows; unchecking X axis hides it again.
            rbXAxis.Tag = (Action<Boolean>)((Boolean check) =>
            {
                chartPanel1.Chart.DrawXAxis = check;
                chartPanel1.PanelBottom.Visible = check && rbXAxisScaleButtons.Checked;
            });
            rbXAxisScaleButtons.Tag = (Action<Boolean>)((Boolean check) =>
            {
                chartPanel1.PanelBottom.Visible = check && chartPanel1.Chart.DrawXAxis;
            });
            rbYAxisLeft.Tag = (Action<Boolean>)((Boolean check) =>
                {
                    chartPanel1.Chart.DrawYAxisLeft = check;
                    chartPanel1.PanelLeft.Visible = check && rbYAxisLeftScaleButtons.Checked;
                });
            rbYAxisLeftScaleButtons.Tag = (Action<Boolean>)((Boolean check) =>
            {
                chartPanel1.PanelLeft.Visible = check && chartPanel1.Chart.DrawYAxisLeft;
            });
            rbYAxisRight.Tag = (Action<Boolean>)((Boolean check) =>
                {
                    chartPanel1.Chart.DrawYAxisRight = check;
                    chartPanel1.PanelRight.Visible = check && rbYAxisRightScaleButtons.Checked;
                });
            rbYAxisRightScaleButtons.Tag = (Action<Boolean>)((Boolean check) =>
            {
                chartPanel1.PanelRight.Visible = check && chartPanel1.Chart.DrawYAxisRight;
            });
        }

        private void OnCpuTestStarting(object sender, EventArgs e)
        {
            // Both buttons are disabled because either test clears the channels the other is
            // feeding; the final post of the loop re-enables them.
            buttonCpuTest.Enabled = false;
            buttonCurveTest.Enabled = false;
            var panel = chartPanel1;
            var chart = chartPanel1.Chart;
            using (new Chart.BatchUpdater(chart))
            {
                panel.LabelLeftTitle.Text = "Temperature";
                panel.LabelLeftValue.Text = "";
                panel.LabelRightTitle.Text = "Pressure";
                panel.LabelRightValue.Text = "";
                // Twenty channels replace the old ones; the first argument is the number later
                // passed to GetChannel, and the second picks axis 0 for ids 0–9 and axis 1 for ids
                // 10–19.
                chart.ClearChannels();
                chart.Text = "";
                chart.Message = "";
                // Left Channels
                chart.AddChannel(0, 0, Color.Blue);
                chart.AddChannel(1, 0, Color.CornflowerBlue);
                chart.AddChannel(2, 0, Color.DarkBlue);
                chart.AddChannel(3, 0, Color.DarkSlateBlue);
                chart.AddChannel(4, 0, Color.DeepSkyBlue);
                chart.AddChannel(5, 0, Color.DodgerBlue);
                chart.AddChannel(6, 0, Color.LightBlue);
                chart.AddChannel(7, 0, Color.LightSkyBlue);
                chart.AddChannel(8, 0, Color.LightSteelBlue);
                chart.AddChannel(9, 0, Color.MediumBlue);
                // Right Channels
                chart.AddChannel(10, 1, Color.Green);
                chart.AddChannel(11, 1, Color.DarkGreen);
                chart.AddChannel(12, 1, Color.DarkOliveGreen);
                chart.AddChannel(13, 1, Color.DarkSeaGreen);
                chart.AddChannel(14, 1, Color.ForestGreen);
                chart.AddChannel(15, 1, Color.GreenYellow);
                chart.AddChannel(16, 1, Color.LawnGreen);
                chart.AddChannel(17, 1, Color.LightGreen);
                chart.AddChannel(18, 1, Color.LightSeaGreen);
                chart.AddChannel(19, 1, Color.LimeGreen);
                var func = new WaitCallback((unused) =>
                    {
                        var signal = new ManualResetEvent(false);
                        // i steps 0, 100, …, 30000, which is 301 iterations, so x = i / 1000.0
                        // spans 0.0 to 30.0 and fills the X range set in the constructor.
                        for (int i = 0; i <= 30000; i += 100)
                        {
                            // Reset, Post, then WaitOne keeps exactly one update in flight. The
                            // posted lambda captures the single loop variable i, so without the
                            // wait the loop could advance i before the UI thread reads it.
                            signal.Reset();
                            context.Post((unused2) =>
                                {
                                    var x = i / 1000.0;
                                    // Math.Sin takes the integer i as radians, so consecutive
                                    // samples jump around; amplitude 2 plus offsets from -2.0 to
                                    // +2.5 keep these ten curves within -4..4.5.
                                    chart.GetChannel(0).AddPoint(x, Math.Sin(i) * 2);
                                    chart.GetChannel(1).AddPoint(x, Math.Sin(i) * 2 + 0.5);
                                    chart.GetChannel(2).AddPoint(x, Math.Sin(i) * 2 + 1.0);
                                    chart.GetChannel(3).AddPoint(x, Math.Sin(i) * 2 + 1.5);
                                    chart.GetChannel(4).AddPoint(x, Math.Sin(i) * 2 + 2.0);
                                    chart.GetChannel(5).AddPoint(x, Math.Sin(i) * 2 + 2.5);
                                    chart.GetChannel(6).AddPoint(x, Math.Sin(i) * 2 - 0.5);
                                    chart.GetChannel(7).AddPoint(x, Math.Sin(i) * 2 - 1.0);
                                    chart.GetChannel(8).AddPoint(x, Math.Sin(i) * 2 - 1.5);
                                    chart.GetChannel(9).AddPoint(x, Math.Sin(i) * 2 - 2.0);
                                    // Pressure curves start at 1000 minus their offset at i = 0.
                                    // For channel 19 at i = 30000: 1000 - 30000·(30000/350000) -
                                    // 50 + 3000 ≈ 1378.6.
                                    chart.GetChannel(10).AddPoint(x, 1000 - i * (i / 100000.0) - 0 + i * 0.1);
                                    chart.GetChannel(11).AddPoint(x, 1000 - i * (i / 125000.0) - 10 + i * 0.1);
                                    chart.GetChannel(12).AddPoint(x, 1000 - i * (i / 160000.0) - 15 + i * 0.1);
                                    chart.GetChannel(13).AddPoint(x, 1000 - i * (i / 180000.0) - 20 + i * 0.1);
                                    chart.GetChannel(14).AddPoint(x, 1000 - i * (i / 200000.0) - 25 + i * 0.1);
                                    chart.GetChannel(15).AddPoint(x, 1000 - i * (i / 250000.0) - 30 + i * 0.1);
                                    chart.GetChannel(16).AddPoint(x, 1000 - i * (i / 275000.0) - 35 + i * 0.1);
                                    chart.GetChannel(17).AddPoint(x, 1000 - i * (i / 290000.0) - 40 + i * 0.1);
                                    chart.GetChannel(18).AddPoint(x, 1000 - i * (i / 300000.0) - 45 + i * 0.1);
                                    chart.GetChannel(19).AddPoint(x, 1000 - i * (i / 350000.0) - 50 + i * 0.1);
                                    // Labels refresh on every third step, formatted with the axis
                                    // format, provider and unit; at i = 30000 the right label
                                    // reads "1379 hPa" because the right axis format is "0".
                                    if (i % 300 == 0)
                                    {
                                        panel.LabelLeftValue.Text = (Math.Sin(i) * 2).ToString(chart.GetChannel(0).Axis.Format, chart.GetChannel(0).Axis.FormatProvider) + " " + chart.GetChannel(0).Axis.Unit;
                                        panel.LabelRightValue.Text = (1000 - i * (i / 350000.0) - 50 + i * 0.1).ToString(chart.GetChannel(19).Axis.Format, chart.GetChannel(19).Axis.FormatProvider) + " " + chart.GetChannel(19).Axis.Unit;
                                    }
                                    // On the last step the final right-hand reading is copied into
                                    // the chart message.
                                    if (i == 30000)
                                    {
                                        chart.SetMessage("Pressure", panel.LabelRightValue.Text);
                                    }
                                    signal.Set();
                                }, null);
                            signal.WaitOne();
                            // Sets the pace: with 301 steps the run takes at least about 30
                            // seconds, matching the 30 s X range.
                            Thread.Sleep(100);
                        }
                        context.Post((unused2) =>
                            {
                                buttonCpuTest.Enabled = true;
                                buttonCurveTest.Enabled = true;
                            }, null);
                    });
                // Posted delegates cannot run until this handler returns to the message loop, so
                // every sample lands after the batch scope above has been disposed.
                ThreadPool.QueueUserWorkItem(func, null);
            }
        }

        /// <summary>
        /// Same pacing scheme as the CPU test, but with one temperature and one pressure channel
        /// and scripted events at fixed values of i.
        /// </summary>
        private void OnCurveTestStarting(object sender, EventArgs e)
        {
            buttonCpuTest.Enabled = false;
            buttonCurveTest.Enabled = false;
            var panel = chartPanel1;
            var chart = chartPanel1.Chart;
            using (new Chart.BatchUpdater(chart))
            {
                panel.LabelLeftTitle.Text = "Temperature";
                panel.LabelLeftValue.Text = "";
                panel.LabelRightTitle.Text = "Pressure";
                panel.LabelRightValue.Text = "";
                chart.ClearChannels();
                chart.Text = "";
                chart.Message = "";
            }
            // Left
            chart.AddChannel(0, 0, Color.Blue);
            // Right
            chart.AddChannel(1, 1, Color.Red);
            var pressureFunc = new WaitCallback((unused) =>
                {
                    var signal = new ManualResetEvent(false);
                    for (int i = 0; i <= 30000; i += 100)
                    {
                        signal.Reset();
                        context.Post((unused2) =>
                            {
                                var x = i / 1000.0;
                                // (int)(30 - x) / 4 is integer division, so the amplitude drops in
                                // whole steps: 7 at x = 0, 5 at x = 10, 1 at x = 26, and 0 for any
                                // x above 26, giving a flat line at the end.
                                chart.GetChannel(0).AddPoint(x, Math.Sin(i) * ((int)(30 - x) / 4));
                                chart.GetChannel(1).AddPoint(x, 1000 - i * (i / 350000.0) - 50 + i * 0.1);
                                if (i % 300 == 0)
                                {
                                    panel.LabelLeftValue.Text = (Math.Sin(i) * ((int)(30 - x) / 4)).ToString(chart.GetChannel(0).Axis.Format, chart.GetChannel(0).Axis.FormatProvider) + " " + chart.GetChannel(0).Axis.Unit;
                                    panel.LabelRightValue.Text = (1000 - i * (i / 350000.0) - 50 + i * 0.1).ToString(chart.GetChannel(1).Axis.Format, chart.GetChannel(1).Axis.FormatProvider) + " " + chart.GetChannel(1).Axis.Unit;
                                }
                                // At x = 6.0, twenty points with x from -2.0 to -0.1 (j = 2000
                                // down to 100) are appended to channel 0 in one call; the note
                                // stays until i = 8000, twenty steps later.
                                if (i == 6000)
                                {
                                    // Inject 20 additional samples.
                                    var samples = new List<PointF>();
                                    for (int j = 2000; j > 0; j -= 100)
                                    {
                                        samples.Add(new PointF((float)(j / -1000.0), (float)(Math.Sin(-j) * 2)));
                                    }
                                    chart.GetChannel(0).AddPoints(samples.ToArray());
                                    chart.Text = "missing samples added ..";
                                }
                                if (i == 8000)
                                {
                                    chart.Text = "";
                                }
                                // At x = 18.0 a separate work item waits one second and then posts
                                // a milestone, a horizontal line and an evaluation spanning x
                                // 17..19 on the pressure channel, while the sampling loop keeps
                                // running.
                                if (i == 18000)
                                {
                                    // Let us assume that certain values say that we have reached the plateau.
                                    // We use the channel value as a ruler to say that the channel is save to read.
                                    // But maybe we like to retrieve some other value like temperature/pressure at distinct moment.
                                    var func = new WaitCallback((unused3) =>
                                        {
                                            // x is a local of this posted lambda invocation, so
                                            // milestoneX is 18.0 no matter how far the loop has
                                            // moved.
                                            var milestoneX = x;
                                            var milestoneI = i;
                                            // Last chance to chicken out. We should wait a second before we add
                                            // an evaluation otherwise it wont  go away. Kind of features a cool down before
                                            // the OK sign turns away because the user selected another task, e.g. the wrong one.
                                            Thread.Sleep(1000);
                                            context.Post((unused4) =>
                                                {
                                                    using (new Chart.BatchUpdater(chart))
                                                    {
                                                        chart.GetChannel(1).AddMilestone(milestoneX, 1000 - milestoneI * (milestoneI / 350000.0) - 50 + milestoneI * 0.1);
                                                        chart.GetChannel(1).AddLine(1, "Barrier", 1000 - milestoneI * (milestoneI / 350000.0) - 50 + milestoneI * 0.1, Chart.Dimension.Horizontal);
                                                        chart.GetChannel(1).AddEvaluation(0, "Plateau", milestoneX - 1, milestoneX + 1);
                                                        chart.Text = "Evaluation found";
                                                    }
                                                }, null);
                                        });
                                    ThreadPool.QueueUserWorkItem(func, null);
                                }
                                // Clears the evaluation text four seconds of sampling after it was
                                // set.
                                if (i == 22000)
                                {
                                    chart.Text = "";
                                }
                                // Marks x = 28.0 with a vertical line on the temperature channel,
                                // inside the stretch where its amplitude has already reached 0.
                                if (i == 28000)
                                {
                                    chart.GetChannel(0).AddLine(0, "Steady Temp.", x, Chart.Dimension.Vertical);
                                }
                                // Shows the final pressure reading as the chart message, and a
                                // second work item clears that message about one second later on
                                // the UI thread.
                                if (i == 30000)
                                {
                                    chart.SetMessage("Pressure", panel.LabelRightValue.Text);
                                            // Last chance to chicken out. We should wait a second before we delete the
                                            // chart message.
                                    ThreadPool.QueueUserWorkItem(
                                        (unused3) => 
                                            {
                                                Thread.Sleep(1000);
                                                context.Post((unused4) => chart.Message = "", null);
                                            }, null);
                                }
                                signal.Set();
                            }, null);
                        signal.WaitOne();
                        Thread.Sleep(100);
                    }
                    // Runs on the UI thread after the last sample step has completed, since that
                    // step's WaitOne has already returned.
                    context.Post((unused2) =>
                        {
                            buttonCpuTest.Enabled = true;
                            buttonCurveTest.Enabled = true;
                        }, null);
                });
            ThreadPool.QueueUserWorkItem(pressureFunc, null);
        }
    }
}
