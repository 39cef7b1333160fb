using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Cynerix.MultilabGlobal.Winforms.Controls;

// Opens a form with a ChartPanel whose Chart shows two curves: a temperature on the left axis and an
// EMF on the right axis over 10 s. "--close-after N" closes the window after N seconds.
static class Program
{
    [STAThread]
    static void Main(string[] args)
    {
        var form = new Form { Text = "Chart example", ClientSize = new Size(900, 600) };
        var panel = new ChartPanel { Dock = DockStyle.Fill };
        form.Controls.Add(panel);

        var chart = panel.Chart;
        using (new Chart.BatchUpdater(chart))
        {
            panel.LabelLeftTitle.Text = "Temperature";
            panel.LabelRightTitle.Text = "EMF";
            chart.LeftYAxisName = "Temperature";
            chart.LeftYAxisUnit = "°C";
            chart.LeftYAxisMinLevel = 1500;
            chart.LeftYAxisMaxLevel = 1700;
            chart.RightYAxisName = "EMF";
            chart.RightYAxisUnit = "mV";
            chart.RightYAxisMinLevel = 0;
            chart.RightYAxisMaxLevel = 400;

            var temperature = chart.AddChannel(0, 0, Color.Blue);
            var emf = chart.AddChannel(1, 1, Color.Red);
            for (int i = 0; i <= 100; i++)
            {
                double x = i / 10.0;
                temperature.AddPoint(x, 1520 + 120 * (1 - Math.Exp(-x / 2)));
                emf.AddPoint(x, 200 + 150 * Math.Sin(x));
            }
        }
        Console.WriteLine($"channels={chart.Channels.Count()} points={string.Join("/", chart.Channels.Select(c => c.Points.Count()))}");

        int closeArg = Array.IndexOf(args, "--close-after");
        if (closeArg >= 0 && closeArg + 1 < args.Length)
        {
            var timer = new Timer { Interval = int.Parse(args[closeArg + 1]) * 1000 };
            timer.Tick += (s, e) => form.Close();
            timer.Start();
        }
        Application.Run(form);
    }
}
