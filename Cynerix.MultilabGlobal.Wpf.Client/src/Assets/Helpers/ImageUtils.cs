/*
 * Image helpers for chart output. CaptureBitmapToStream encodes a bitmap into a caller-supplied
 * memory stream, choosing the codec through getEncoderInfo, and returns the stream's bytes.
 * CloneChart builds a new WinForms Chart from an existing one: it rebuilds the axes, then the
 * channels with their points, evaluations, lines and milestones, and finally copies the display
 * properties. The class holds no state.
 */
using Cynerix.MultilabGlobal.Winforms.Controls;
using Cynerix.MultilabGlobal.Wpf.Client.View.Mockup;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers
{
    public class ImageUtils
    {
        /// <summary>
        /// The caller owns and disposes the stream; ToArray returns the whole stream contents
        /// regardless of position, so bytes already in the stream are included in the result.
        /// </summary>
        public static byte[] CaptureBitmapToStream(Bitmap bitmap, MemoryStream memoryStream, ImageFormat imageFormat)
        {
            // 100 is the top of the 0 to 100 quality range used by the JPEG encoder.
            var encoderParam = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 100L);
            var encoderInfo = getEncoderInfo(imageFormat);

            // Holds exactly one parameter, the quality set above.
            var encoderParameters = new EncoderParameters(1);
            encoderParameters.Param[0] = encoderParam;

            bitmap.Save(memoryStream, encoderInfo, encoderParameters);
            return memoryStream.ToArray();
        }

        private static ImageCodecInfo getEncoderInfo(ImageFormat format)
        {
            // Returns the first codec from GetImageDecoders whose FormatID equals the requested
            // format's Guid, or null when none matches.
            var encoders = ImageCodecInfo.GetImageDecoders();
            foreach (var encoder in encoders)
            {
                if (encoder.FormatID == format.Guid)
                {
                    return encoder;
                }
            }

            return null;
        }

        public static Chart CloneChart(Chart target)
        {
            // The parameter named target is the chart read from; newChart is the copy returned.
            Chart newChart = new Chart();
            // Every change to the new chart happens inside this BatchUpdater scope, which is
            // disposed before the chart is returned.
            using (Chart.BatchUpdater batchUpdater = new Chart.BatchUpdater(newChart))
            {
                // Axes already on the fresh chart are removed first so only the copied ones
                // remain.
                newChart.ClearAxes();

                newChart.XAxis.Color = target.XAxis.Color;
                newChart.XAxis.DefaultMaxLevel = target.XAxis.DefaultMaxLevel;
                newChart.XAxis.DefaultMinLevel = target.XAxis.DefaultMinLevel;
                newChart.XAxis.Format = target.XAxis.Format;
                newChart.XAxis.FormatProvider = target.XAxis.FormatProvider;
                newChart.XAxis.MaxLevel = target.XAxis.MaxLevel;
                newChart.XAxis.MinLevel = target.XAxis.MinLevel;
                newChart.XAxis.Name = target.XAxis.Name;
                newChart.XAxis.Unit = target.XAxis.Unit;

                // Axes are recreated with their original Ids before any channel is added, and each
                // channel keeps its AxisId, so channels refer to copied axes with the same Ids.
                foreach (var element in target.Axes)
                {
                    newChart.AddAxis(element.Id, element.Alignment, element.Name, element.Unit, element.Format, element.MinLevel, element.MaxLevel, element.Color);
                }

                foreach (var element in target.Channels)
                {
                    // AddChannel returns the new channel, which then receives the source channel's
                    // data in this order: points, evaluations, lines, milestones.
                    var channel = newChart.AddChannel(element.Id, element.AxisId, element.Color, element.MilestoneColor, element.LineWidth);

                    foreach (var point in element.Points)
                    {
                        channel.AddPoint(point.XValue, point.YValue);
                    }

                    foreach (var evaluation in element.Evaluations)
                    {
                        channel.AddEvaluation(evaluation.Id, evaluation.Name, evaluation.Begin, evaluation.End, evaluation.DrawingColor, evaluation.Thickness, evaluation.CornerDelta);
                    }

                    foreach (var line in element.Lines)
                    {
                        channel.AddLine(line.Id, line.Name, line.Value, line.Dimension);
                    }

                    foreach (var milestone in element.Milestones)
                    {
                        channel.AddMilestone(milestone.XValue, milestone.YValue);
                    }
                }

                // Display properties are assigned after the content; Height, Width and Name are
                // included, so the copy has the source's size and name.
                newChart.AxesFont = target.AxesFont;
                newChart.AxisForeColor = target.AxisForeColor;
                newChart.AxisLeft = target.AxisLeft;
                newChart.AxisRight = target.AxisRight;
                newChart.BackColor = target.BackColor;
                newChart.BorderStyle = target.BorderStyle;
                newChart.Cursor = target.Cursor;
                newChart.CursorColor = target.CursorColor;
                newChart.DrawChannels = target.DrawChannels;
                newChart.DrawChannelsMark = target.DrawChannelsMark;
                newChart.DrawChartBox = target.DrawChartBox;
                newChart.DrawCursor = target.DrawCursor;
                newChart.DrawEnabled = target.DrawEnabled;
                newChart.DrawGrid = target.DrawGrid;
                newChart.DrawMessage = target.DrawMessage;
                newChart.DrawScale = target.DrawScale;
                newChart.DrawScaleIndicators = target.DrawScaleIndicators;
                newChart.DrawShade = target.DrawShade;
                newChart.DrawSubGrid = target.DrawSubGrid;
                newChart.DrawSubscaleIndicators = target.DrawSubscaleIndicators;
                newChart.DrawText = target.DrawText;
                newChart.DrawUnits = target.DrawUnits;
                newChart.DrawXAxis = target.DrawXAxis;
                newChart.DrawYAxisLeft = target.DrawYAxisLeft;
                newChart.DrawYAxisRight = target.DrawYAxisRight;
                newChart.Enabled = target.Enabled;
                newChart.Font = target.Font;
                newChart.ForeColor = target.ForeColor;
                newChart.FormatProvider = target.FormatProvider;
                newChart.Height = target.Height;
                newChart.HorizontalGridColor = target.HorizontalGridColor;
                newChart.HorizontalSubgridColor = target.HorizontalSubgridColor;
                newChart.Message = target.Message;
                newChart.MessageBackColor = target.MessageBackColor;
                newChart.MessageFont = target.MessageFont;
                newChart.MessageForeColor = target.MessageForeColor;
                newChart.Name = target.Name;
                newChart.Orientation = target.Orientation;
                newChart.ScaleColor = target.ScaleColor;
                newChart.SmartRenderingEnabled = target.SmartRenderingEnabled;
                newChart.SubscaleColor = target.SubscaleColor;
                newChart.Text = target.Text;
                newChart.TextBackColor = target.TextBackColor;
                newChart.TextFont = target.TextFont;
                newChart.TextForeColor = target.TextForeColor;
                newChart.VerticalGridColor = target.VerticalGridColor;
                newChart.VerticalSubgridColor = target.VerticalSubgridColor;
                newChart.Visible = target.Visible;
                newChart.Width = target.Width;
            }
            return newChart;
        }
    }
}
