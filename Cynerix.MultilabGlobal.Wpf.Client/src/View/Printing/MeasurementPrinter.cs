/*
 * Renders a list of measurements into a PDF with two measurements per page. Each measurement gets
 * a header, a chart image and a results table. PrintMeasurementsToPdf drives the layout. For every
 * measurement it posts GenerateGraphImage through App.Current.Context and waits up to ten seconds
 * for the bitmap. GenerateGraphImage builds a Chart from the channels numbered up to 2, hosts it
 * in a borderless form so it paints, and returns the chart's bitmap, which is encoded as PNG and
 * placed on the page. The same axis limits passed to PrintMeasurementsToPdf apply to every chart
 * in the document.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Cynerix.iM2.Localization;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling;
using Cynerix.MultilabGlobal.Service.General.State;
using Cynerix.MultilabGlobal.Winforms.Controls;
using Cynerix.MultilabGlobal.Wpf.Client.Converters;
using Cynerix.MultilabGlobal.Wpf.Client.Service;
using PdfSharp;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using System.IO;
using System.Linq;
using System.Threading;
using System.Runtime.ExceptionServices;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.Printing
{
    public class MeasurementPrinter
    {
        /// <summary>
        /// Both fonts are static, so every instance and every call shares them: 8 pt for body text
        /// and 12 pt underlined for each measurement's title line.
        /// </summary>
        private static XFont generalFont = new XFont("Verdana", 8, XFontStyleEx.Regular);
        private static XFont titleFont = new XFont("Verdana", 12, XFontStyleEx.Underline);

        /// <summary>
        /// The axis limits are passed unchanged to every GenerateGraphImage call, so all charts in
        /// one file use the same scales. An empty list reaches document.Save with no page added.
        /// </summary>
        public void PrintMeasurementsToPdf(List<Cynerix.MultilabGlobal.Service.General.DataEntities.Measurement> measurements, string fileName, 
            int xMin, int xMax, int yLeftMin, int yLeftMax, int yRightMin, int yRightMax, int yLanceMin, int yLanceMax)
        {
            PdfDocument document = new PdfDocument();
            // pageOne is true while the next measurement goes in the upper half of a page. It
            // flips after each measurement, so a page is added only for the 1st, 3rd, 5th and
            // later odd-numbered measurements. For example, three measurements give two pages, and
            // the second page has only its upper half filled.
            bool pageOne = true;
            PdfPage page = null;
            XGraphics gfx = null;

            DoubleWithTwoDecimalsConverter doubleConverter = new DoubleWithTwoDecimalsConverter();
            TimeConverter timeConverter = new TimeConverter();
            DateConverter dateConverter = new DateConverter();

            foreach (var measurement in measurements)
            {
                if (pageOne)
                {
                    page = document.AddPage();
                    gfx = XGraphics.FromPdfPage(page);
                }

                // The upper half starts at 0 and the lower half at 375 points, and every vertical
                // position below is offset from yStart.
                var yStart = pageOne ? 0 : 375;

                // The title line shows the timestamp as date and time, then the localized
                // application name. The converters are called with null target type, parameter and
                // culture.
                gfx.DrawString($"{dateConverter.Convert(measurement.Timestamp, null, null, null)} {timeConverter.Convert(measurement.Timestamp, null, null, null)}: {LocalizationManager.GetTranslatedText(measurement.ApplicationDisplayName)}",
                    titleFont, XBrushes.Black, new XRect(50, yStart + 20, page.Width, 10), XStringFormats.TopLeft);

                gfx.DrawString($"{LocalizationManager.GetTranslatedText("Heatnumber")}: {measurement.HeatNumber}",
                    generalFont, XBrushes.Black, new XRect(50, yStart + 40, page.Width, 10), XStringFormats.TopLeft);

                gfx.DrawString($"{LocalizationManager.GetTranslatedText("ProbeName")} {measurement.ProbeType.ToString()}",
                    generalFont, XBrushes.Black, new XRect(200, yStart + 40, page.Width, 10), XStringFormats.TopLeft);

                // The error code is drawn in red beside the probe name only when the measurement
                // carries an error.
                if (measurement.MeasurementErrorCode != ErrorCode.NO_ERROR)
                {
                    gfx.DrawString(measurement.MeasurementErrorCode.ToString(),
                        generalFont, XBrushes.Red, new XRect(350, yStart + 40, page.Width, 10), XStringFormats.TopLeft);
                }

                Image image = null;

                ManualResetEventSlim waitHandle = new ManualResetEventSlim();
                // The chart is rendered through App.Current.Context, and this thread blocks until
                // that work finishes. If the caller is the thread that Context runs work on, the
                // posted work cannot start while Wait blocks, so the call always times out. If
                // GenerateGraphImage throws, its exception is rethrown on this thread.
                Exception renderError = null;
                App.Current.Context.Post(_ =>
                {
                    try
                    {
                        image = GenerateGraphImage(measurement, xMin, xMax, yLeftMin, yLeftMax, yRightMin, yRightMax, yLanceMin, yLanceMax);
                    }
                    catch (Exception ex)
                    {
                        renderError = ex;
                    }
                    finally
                    {
                        waitHandle.Set();
                    }
                }, null);
                if (!waitHandle.Wait(TimeSpan.FromSeconds(10)))
                {
                    throw new TimeoutException("Timeout while rendering image");
                }
                if (renderError != null)
                {
                    ExceptionDispatchInfo.Capture(renderError).Throw();
                }

                XImage xImage = null;
                // The bitmap is encoded to PNG in memory so that PdfSharp can load it through
                // XImage.FromStream.
                using (MemoryStream ms = new MemoryStream())
                {
                    image.Save(ms, ImageFormat.Png);
                    xImage = XImage.FromStream(ms);
                }

                // The 400x400 pixel chart is scaled into a 325x325 point box that starts 50 points
                // below the top of its half.
                gfx.DrawImage(xImage, 50, yStart + 50, 325, 325);

                // Table rows start 80 points into the half and each row is 15 points high. yRes
                // runs on through every channel's evaluated results and then the calculated
                // results, so they all form one table. For example, two evaluated results and one
                // calculated result put rows at 80, 95 and 110 and leave yRes at 125.
                int yRes = yStart + 80;

                foreach (var chan in measurement.Channels)
                {
                    foreach (var evalRes in chan.EvaluatedResults)
                    {
                        gfx.DrawString(evalRes.DisplayName, generalFont, XBrushes.Black, new XRect(400, yRes, 100, 15), XStringFormats.TopLeft);

                        // Only Valid results show the formatted value and unit. Every other state
                        // shows a text from the user configuration, and NoCalculation and
                        // ConditionNotSatisfied share the missing-data text.
                        switch (evalRes.State)
                        {
                            case ResultState.Valid:
                                gfx.DrawString($"{doubleConverter.Convert(new object[] { evalRes.Value, evalRes.NumberOfDecimals, evalRes.Unit.Id }, null, null, null)} {evalRes.Unit.Abbreviation}", generalFont, XBrushes.Black, new XRect(450, yRes, 100, 15), XStringFormats.TopLeft);
                                break;
                            case ResultState.Error:
                                gfx.DrawString(ServiceCache.UserSettings.Model.Configuration.CalculationError, generalFont, XBrushes.Black, new XRect(450, yRes, 100, 15), XStringFormats.TopLeft);
                                break;
                            case ResultState.NoCalculation:
                            case ResultState.ConditionNotSatisfied:
                                gfx.DrawString(ServiceCache.UserSettings.Model.Configuration.MissingData, generalFont, XBrushes.Black, new XRect(450, yRes, 100, 15), XStringFormats.TopLeft);
                                break;
                            default:
                                gfx.DrawString(ServiceCache.UserSettings.Model.Configuration.NotApplicable, generalFont, XBrushes.Black, new XRect(450, yRes, 100, 15), XStringFormats.TopLeft);
                                break;
                        }

                        // Each row's line is drawn at its top edge, and the bottom edge of the
                        // last row is drawn after the loops.
                        gfx.DrawLine(XPens.Black, 395, yRes, 550, yRes);
                        yRes += 15;
                    }
                }

                foreach (var calcRes in measurement.CalulatedResults)
                {
                    gfx.DrawString(calcRes.DisplayName, generalFont, XBrushes.Black, new XRect(400, yRes, 100, 15), XStringFormats.TopLeft);

                    // NoCalculation has no case here, so for calculated results it falls through
                    // to the not-applicable text.
                    switch (calcRes.State)
                    {
                        case ResultState.Valid:
                            gfx.DrawString($"{doubleConverter.Convert(new object[] { calcRes.Value, calcRes.NumberOfDecimals, calcRes.Unit.Id }, null, null, null)} {calcRes.Unit.Abbreviation}", generalFont, XBrushes.Black, new XRect(450, yRes, 100, 15), XStringFormats.TopLeft);
                            break;
                        case ResultState.Error:
                            gfx.DrawString(ServiceCache.UserSettings.Model.Configuration.CalculationError, generalFont, XBrushes.Black, new XRect(450, yRes, 100, 15), XStringFormats.TopLeft);
                            break;
                        case ResultState.ConditionNotSatisfied:
                            gfx.DrawString(ServiceCache.UserSettings.Model.Configuration.MissingData, generalFont, XBrushes.Black, new XRect(450, yRes, 100, 15), XStringFormats.TopLeft);
                            break;
                        default:
                            gfx.DrawString(ServiceCache.UserSettings.Model.Configuration.NotApplicable, generalFont, XBrushes.Black, new XRect(450, yRes, 100, 15), XStringFormats.TopLeft);
                            break;
                    }

                    gfx.DrawLine(XPens.Black, 395, yRes, 550, yRes);
                    yRes += 15;
                }

                // Closes the table with its bottom edge at the final yRes and with vertical lines
                // at 395 (left), 445 (column divider) and 550 (right). With no results, these
                // vertical lines have zero length.
                gfx.DrawLine(XPens.Black, 395, yRes, 550, yRes);
                gfx.DrawLine(XPens.Black, 395, yStart + 80, 395, yRes);
                gfx.DrawLine(XPens.Black, 550, yStart + 80, 550, yRes);
                gfx.DrawLine(XPens.Black, 445, yStart + 80, 445, yRes);

                if (pageOne)
                {
                    // The separator between the halves is drawn only after an upper-half
                    // measurement, so a page holding a single measurement still gets it.
                    gfx.DrawLine(XPens.Black, 50, 380, 560, 380);
                }

                pageOne = !pageOne;
            }

            document.Save(fileName);
        }

        /// <summary>
        /// Creates, shows and disposes a WinForms Form, so it runs on the thread reached through
        /// Context.Post and not on the printing thread.
        /// </summary>
        private Image GenerateGraphImage(Cynerix.MultilabGlobal.Service.General.DataEntities.Measurement measurement, 
            int xMin, int xMax, int yLeftMin, int yLeftMax, int yRightMin, int yRightMax, int yLanceMin, int yLanceMax)
        {
            // The counter is shared across all channels, so the evaluations on one chart get
            // consecutive ids 0, 1, 2 and so on.
            int evalCounter = 0;

            var cht = new Chart();
            cht.ClearAxes();
            cht.ClearData();
            
            cht.DrawChannels = true;
            cht.DrawEnabled = true;
            cht.DrawGrid = false;
            cht.BackColor = System.Drawing.Color.White;

            cht.XAxis.MinLevel = xMin;
            cht.XAxis.MaxLevel = xMax;

            cht.Font = new Font("Verdana", 8f, FontStyle.Regular);

            // Checked up front because a channel above 1 needs right axis number 1. That axis is
            // added separately only when channel 1 does not add it itself.
            bool channelOneIncluded = measurement.Channels.Any(c => c.ChannelNumber == 1);
            

            // Only channels numbered 2 or lower are charted. Channel 0 uses the left axis with the
            // primary color and channel 1 the right axis with the secondary color. Any other
            // channel gets a second right axis with the lance range and is drawn in black.
            foreach (var chan in measurement.Channels.Where(c => c.ChannelNumber <= 2).ToList())
            {
                var color = System.Drawing.Color.Fuchsia;
                if (chan.ChannelNumber == 0)
                {
                    var yLeft = cht.AddAxis(chan.ChannelNumber, Chart.Alignment.Left, string.Empty, string.Empty, "0", yLeftMin, yLeftMax);
                    cht.LeftYAxis = yLeft;
                    color = ServiceCache.UserSettings.Model.Configuration.PrimaryAxisColorObject;
                }
                else if (chan.ChannelNumber == 1)
                {
                    var yRight = cht.AddAxis(chan.ChannelNumber, Chart.Alignment.Right, string.Empty, string.Empty, "0", yRightMin, yRightMax);
                    cht.RightYAxis = yRight;
                    color = ServiceCache.UserSettings.Model.Configuration.SecondaryAxisColorObject;
                }
                else
                {
                    if (!channelOneIncluded)
                    {
                        // Adds right axis number 1 with the right-hand range even though no
                        // channel 1 data exists, before the second right axis is added.
                        var yRight = cht.AddAxis(1, Chart.Alignment.Right, string.Empty, string.Empty, "0", yRightMin, yRightMax);
                        cht.RightYAxis = yRight;
                    }

                    cht.AddAxis(chan.ChannelNumber, Chart.Alignment.Right, string.Empty, string.Empty, "0", yLanceMin, yLanceMax);
                    cht.AxisRight2 = chan.ChannelNumber;
                    color = System.Drawing.Color.Black;
                }

                var drawableChannel = cht.AddChannel(chan.ChannelNumber, chan.ChannelNumber, color);

                chan.Samples.ForEach(s =>
                {
                    // Value is nullable, so a sample with no value throws
                    // InvalidOperationException. That exception reaches the printing thread
                    // through renderError.
                    drawableChannel.AddPoint(s.SampleIndex, s.Value.Value);
                });


                // Only results flagged for the graph and in the Valid state are marked, and only
                // when neither index equals Int32.MinValue.
                chan.EvaluatedResults.Where(e => e.DrawOnGraph 
                    && e.State == ResultState.Valid
                    && e.BeginIndex > Int32.MinValue
                    && e.EndIndex > Int32.MinValue).ToList().ForEach(e =>
                {
                    if (Math.Abs(e.BeginIndex - e.EndIndex) < 0.0000001)
                    {
                        //draw one vertical line as a line has no width therefore it will not be drawn
                        //due to the way the evaluations are drawn in the chart

                        var value = Math.Round(e.BeginIndex, 1);
                        // The marker width is half the channel's line width, but never below 1.
                        drawableChannel.AddEvaluation(evalCounter++, e.DisplayName, value, value, drawableChannel.Color,
                            Math.Max(drawableChannel.LineWidth / 2, 1), 7, true);
                    }
                    else
                    {
                        drawableChannel.AddEvaluation(evalCounter++, e.DisplayName, e.BeginIndex, e.EndIndex, drawableChannel.Color,
                            Math.Max(drawableChannel.LineWidth / 2, 1), 7, true);
                    }
                });
            }

            // The borderless form is kept out of the taskbar and hosts the chart at 400x400
            // pixels. That pixel size is what PrintMeasurementsToPdf scales into its 325-point
            // box.
            var trainingGraphParentForm = new Form {FormBorderStyle = FormBorderStyle.None, Width = 500, Height = 500, ShowInTaskbar = false};
            trainingGraphParentForm.Controls.Add(cht);
            cht.Width = 400;
            cht.Height = 400;

            //show so that rendering can be done
            trainingGraphParentForm.Show();
            // Invalidate marks the chart and form for repainting, and Update runs the pending
            // paint at once, so Bitmap holds the drawn chart when it is read.
            cht.Invalidate();
            trainingGraphParentForm.Invalidate();
            trainingGraphParentForm.Update();

            //get bitmap
            var bitmap = cht.Bitmap;

            // A null bitmap becomes an exception here, which PrintMeasurementsToPdf rethrows on
            // its own thread.
            if (bitmap == null)
            {
                throw new InvalidOperationException("Bitmap from chart is NULL");
            }

            // Disposing the form also disposes the chart it contains.
            trainingGraphParentForm.Close();
            trainingGraphParentForm.Dispose();

            return bitmap;
        }
    }
}
