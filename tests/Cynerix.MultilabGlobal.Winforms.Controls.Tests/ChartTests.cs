using System.Drawing;
using Cynerix.MultilabGlobal.Winforms.Controls;
using Xunit;

// WinForms controls under Mono: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ChartTests
{
    // Exposes the plot area the chart lays out, to know where a value must land.
    private class ProbeChart : Chart
    {
        public Rectangle Plot => ChartRegion;

        // The row of value v on an axis spanning min..max.
        public int Row(double v, double min, double max) => Plot.Bottom - (int)System.Math.Round((v - min) * Plot.Height / (max - min));
        public int Column(double x) => Plot.Left + (int)System.Math.Round(x * Plot.Width / 10.0);
    }

    private static bool Near(Bitmap bmp, int x, int y, Color color)
    {
        for (int dy = -1; dy <= 1; dy++)
        {
            var c = bmp.GetPixel(x, y + dy);
            if (System.Math.Abs(c.R - color.R) < 60 && System.Math.Abs(c.G - color.G) < 60 && System.Math.Abs(c.B - color.B) < 60)
                return true;
        }
        return false;
    }

    private static ProbeChart TwoCurves()
    {
        // Default axes: 0 on the left (0..20), 1 on the right (500..1000), x 0..10 s.
        var chart = new ProbeChart { Size = new Size(400, 300) };
        var left = chart.AddChannel(0, 0, Color.Blue);
        var right = chart.AddChannel(1, 1, Color.Red);
        for (int i = 0; i <= 5; i++)
        {
            left.AddPoint(i, 5);
            right.AddPoint(i, 900);
        }
        return chart;
    }

    private static Bitmap Render(Chart chart)
    {
        var bmp = new Bitmap(chart.Width, chart.Height);
        chart.DrawToBitmap(bmp, new Rectangle(Point.Empty, chart.Size));
        return bmp;
    }

    [Fact]
    public void DrawsEachCurveAtTheRowsOfItsOwnAxis()
    {
        var chart = TwoCurves();
        var bmp = Render(chart);

        int x = chart.Column(2.5);
        int blueRow = chart.Row(5, 0, 20), redRow = chart.Row(900, 500, 1000);
        Assert.True(Near(bmp, x, blueRow, Color.Blue));
        Assert.True(Near(bmp, x, redRow, Color.Red));
        Assert.False(Near(bmp, x, redRow, Color.Blue));
        Assert.False(Near(bmp, chart.Column(8), blueRow, Color.Blue)); // no points past 5 s yet
    }

    [Fact]
    public void PointAddedAfterRenderingIsDrawnIntoTheChartBitmap()
    {
        var chart = TwoCurves();
        Render(chart);

        // Right of every drawn point: smart rendering draws the segment straight into Bitmap.
        chart.GetChannel(0).AddPoint(9, 5);

        Assert.True(Near(chart.Bitmap, chart.Column(8), chart.Row(5, 0, 20), Color.Blue));
    }

    [Fact]
    public void AxisZoomStepsBackToItsLevelsAndDefaultUndoesPanning()
    {
        // The ChartPanel buttons: + Grow, - Shrink, up/down Up/Down, o Default.
        var axis = new Chart().GetAxis(0);
        axis.Shrink();
        axis.Shrink();
        Assert.Equal((4d, 16d), (axis.MinLevel, axis.MaxLevel));
        axis.Grow();
        axis.Grow();
        Assert.Equal((0d, 20d), (axis.MinLevel, axis.MaxLevel));
        axis.Up();
        axis.Shrink();
        Assert.Equal((4d, 20d), (axis.MinLevel, axis.MaxLevel));
        axis.Default();
        Assert.Equal((0d, 20d), (axis.MinLevel, axis.MaxLevel));
    }
}
