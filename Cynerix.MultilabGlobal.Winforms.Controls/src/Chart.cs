/*
 * Implements a WinForms chart control that plots channels of x/y data against one bottom x axis
 * and a keyed set of y axes, adding reference lines, evaluation boxes, milestone dots, a crosshair
 * cursor, and overlay text and message boxes. Settings live in a string-keyed property bag, and
 * each change goes either to Recalculate, which lays out the canvas, chart, text and message
 * regions and scales every axis, or to Redraw, which drops the cached bitmap and forces a repaint.
 * OnPaint renders the whole scene once into that bitmap through OnRender and then only copies it
 * to the screen until the next Redraw. Nested components keep a back-reference to the chart and
 * call Redraw or Recalculate when a property changes. A BeginUpdate/EndUpdate counter, usually
 * held through BatchUpdater, holds back repainting until the outermost batch ends. With smart
 * rendering, Channel.AddPoint draws only the newest segment into the cached bitmap instead of
 * rendering everything again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Diagnostics;
using System.Data;
using System.Drawing;
using System.Globalization;

namespace Cynerix.MultilabGlobal.Winforms.Controls
{
	/// <summary>
	/// Makes Text the default property and CrossXChanged the default event in the designer.
	/// ISupportInitialize maps onto the update counter, and SetProperty raises PropertyChanged for
	/// each bag entry it changes.
	/// </summary>
	[DefaultProperty("Text")]
	[DefaultEvent("CrossXChanged")]
	public class Chart : UserControl, ISupportInitialize, INotifyPropertyChanged
	{
		#region type definitions

		/// <summary>
		/// Passed to CrossXChanged from RenderCursor. MouseX and MouseY are the cursor position in
		/// control pixels, and XValue is the x-axis value under it, computed from the x axis Scale
		/// and MinLevel.
		/// </summary>
		public class CrossXChangedEventArgs : EventArgs
		{
			private int mouseX;
			private int mouseY;
			private double xValue;

			public CrossXChangedEventArgs(int mouseX, int mouseY, double xValue)
			{
				this.mouseX = mouseX;
				this.mouseY = mouseY;
				this.xValue = xValue;
			}

			public int MouseX
			{
				[DebuggerHidden]
				get
				{
					return mouseX;
				}
			}

			public int MouseY
			{
				[DebuggerHidden]
				get
				{
					return mouseY;
				}
			}

			public double XValue
			{
				[DebuggerHidden]
				get
				{
					return xValue;
				}
			}
		}

		/// <summary>
		/// Argument type for the RaiseDiagnosticsPublished methods, whose calls are compiled only
		/// when the DIAGNOSTICS symbol is defined. The message passed to the constructor is not
		/// kept.
		/// </summary>
		internal sealed class DiagnosticsEventArgs
		{
			internal DiagnosticsEventArgs(string message)
			{
			}
		}

		/// <summary>
		/// A straight reference line owned by one channel. For Horizontal, Value is read on the
		/// channel's y axis and the line spans the chart width. For Vertical, Value is read on the
		/// x axis and the line spans the chart height. IsBackground decides whether RenderChannel
		/// draws the line before the curve or after it. Every setter calls RedrawChart, so each
		/// change discards the cached bitmap.
		/// </summary>
		public class Line : ComponentBase
		{
			private double value = 0;
			private int channelId = -1;
			private Dimension dimension;
			private string name;
			/// <summary>
			/// Null means the channel's own LineWidth is used when the line is drawn.
			/// </summary>
			private int? linewidth;
            private bool isBackground;

			/// <summary>
			/// Shorthand for a foreground line with no width override.
			/// </summary>
			internal Line(Chart chart, int id, string name, int channelId, double value, Dimension dimension)
				: this (chart, id, name, channelId, value, dimension, null, false)
			{
			}

			internal Line(Chart chart, int id, string name, int channelId, double value, Dimension dimension, int? linewidth, bool isBackground)
				: base(chart, id)
			{
				this.channelId = channelId;
				this.value = value;
				this.name = name;
				this.dimension = dimension;
				this.linewidth = linewidth;
                this.isBackground = isBackground;
			}

            public int ChannelId
			{
				[DebuggerHidden]
				get
				{
					return channelId;
				}
			}

            /// <summary>
            /// Looked up by id on every access, so it returns null once the channel has been
            /// removed from the chart.
            /// </summary>
            public Channel Channel
			{
				[DebuggerHidden]
				get
				{
					return Chart.GetChannel(ChannelId);
				}
			}

			public string Name
			{
				[DebuggerHidden]
				get
				{
					return name;
				}
				set
				{
					name = value;
					RedrawChart();
				}
			}

			public double Value
			{
				[DebuggerHidden]
				get
				{
					return this.value;
				}
				set
				{
					this.value = value;
					RedrawChart();
				}
			}

			public Dimension Dimension
			{
				[DebuggerHidden]
				get
				{
					return dimension;
				}
				set
				{
					dimension = value;
					RedrawChart();
				}
			}

            public int? LineWidth
			{
				[DebuggerHidden]
				get
				{
					return linewidth;
				}
				set
				{
					linewidth = value;
					RedrawChart();
				}
			}

            public bool IsBackground
            {
                [DebuggerHidden]
                get
                {
                    return isBackground;
                }
                set
                {
                    isBackground = value;
                    RedrawChart();
                }
            }
		}

        /// <summary>
        /// A single value of a channel's curve or one of its milestones. The base id is 0 for every
        /// point, because channels key their points by the x value given at insertion instead.
        /// </summary>
        public class DataPoint : ComponentBase
        {
            private double xValue;
            private double yValue;
            private int channelId = -1;
            private string text;

            internal DataPoint(Chart chart, int channelId, double xValue, double yValue, string text)
                : base(chart, 0)
            {
                this.channelId = channelId;
                this.xValue = xValue;
                this.yValue = yValue;
                this.text = text;
            }

            public int ChannelId
            {
                [DebuggerHidden]
                get
                {
                    return channelId;
                }
            }

            public Channel Channel
            {
                [DebuggerHidden]
                get
                {
                    return Chart.GetChannel(ChannelId);
                }
            }

            public double XValue
            {
                [DebuggerHidden]
                get
                {
                    return xValue;
                }
                // Only this object changes here. The channel's sorted list stays keyed by the x
                // value passed to AddPoint or AddMilestone, so lookups and drawing order keep
                // following the key the point was inserted with.
                set
                {
                    xValue = value;
                    RedrawChart();
                }
            }

            public double YValue
            {
                [DebuggerHidden]
                get
                {
                    return yValue;
                }
                set
                {
                    yValue = value;
                    RedrawChart();
                }
            }

            public string Text
            {
                [DebuggerHidden]
                get
                {
                    return text;
                }
                set
                {
                    text = value;
                    RedrawChart();
                }
            }
        }

		/// <summary>
		/// Marks an x range from Begin to End on a channel. RenderEvaluations draws a box around
		/// the minimum and maximum y values of the channel's points inside that range, or a single
		/// vertical line when Begin equals End, and labels it with Name.
		/// </summary>
		public class Evaluation : ComponentBase
		{
            private int channelId = -1;
			private string name;
			private double begin;
			private double end;
			/// <summary>
			/// Null draws the border in the channel colour.
			/// </summary>
			private Color? drawingcolor;
			/// <summary>
			/// Null draws with a 1 pixel pen.
			/// </summary>
			private int? thickness;
			/// <summary>
			/// Null draws a plain rectangle. A value is the diameter, in pixels, of each rounded
			/// corner arc.
			/// </summary>
			private int? cornerdelta;
			/// <summary>
			/// When set, the name goes below the box instead of above it, unless clipping pushed
			/// the box against the bottom edge.
			/// </summary>
			private bool textAtBottom;
			private bool drawText;
			private bool drawBorder;

            internal Evaluation(Chart chart, int id, int channelId, string name, double begin, double end, Color? drawingcolor, int? thickness, int? cornerdelta, bool textAtBottom, bool drawText, bool drawBorder)
                : base(chart, id)
			{
				this.channelId = channelId;
				this.name = name;
				this.begin = begin;
				this.end = end;
				this.drawingcolor = drawingcolor;
				this.thickness = thickness;
				this.cornerdelta = cornerdelta;
				this.textAtBottom = textAtBottom;
				this.drawText = drawText;
				this.drawBorder = drawBorder;
			}

			public int ChannelId
			{
				[DebuggerHidden]
				get
				{
					return channelId;
				}
			}

			public Channel Channel
			{
				[DebuggerHidden]
				get
				{
					return Chart.GetChannel(ChannelId);
				}
			}

			public string Name
			{
				[DebuggerHidden]
				get
				{
					return name;
				}
				set
				{
					name = value;
					RedrawChart();
				}
			}

			public double Begin
			{
				[DebuggerHidden]
				get
				{
					return begin;
				}
				set
				{
					begin = value;
					RedrawChart();
				}
			}

			public double End
			{
				[DebuggerHidden]
				get
				{
					return end;
				}
				set
				{
					end = value;
					RedrawChart();
				}
			}

			public Color? DrawingColor
			{
				[DebuggerHidden]
				get
				{
					return drawingcolor;
				}
				set
				{
					drawingcolor = value;
					RedrawChart();
				}
			}

			public int? Thickness
			{
				[DebuggerHidden]
				get
				{
					return thickness;
				}
				set
				{
					thickness = value;
					RedrawChart();
				}
			}

			public int? CornerDelta
			{
				[DebuggerHidden]
				get
				{
					return cornerdelta;
				}
				set
				{
					cornerdelta = value;
					RedrawChart();
				}
			}

			public bool TextAtBottom
			{
				[DebuggerHidden]
				get
				{
					return textAtBottom;
				}
				set
				{
					textAtBottom = value;
					RedrawChart();
				}
			}

			public bool DrawText
			{
				[DebuggerHidden]
				get
				{
					return drawText;
				}
				set
				{
					drawText = value;
					RedrawChart();
				}
			}

			public bool DrawBorder
			{
				[DebuggerHidden]
				get
				{
					return drawBorder;
				}
				set
				{
					drawBorder = value;
					RedrawChart();
				}
			}
		}

		/// <summary>
		/// A data series bound to one y axis by id. Points and milestones are sorted by x value,
		/// and lines and evaluations by id. Each key must be unique, because SortedList.Add throws
		/// ArgumentException on a duplicate. RenderChannel draws all four collections into the
		/// chart area, and most mutators end with RedrawChart.
		/// </summary>
		public class Channel : ComponentBase
		{
			private int axisId = -1;
			private Color color;
			private Color milestoneColor;
			private SortedList<double, DataPoint> points;
			private SortedList<double, DataPoint> milestones;
			private SortedList<int, Line> lines;
			private SortedList<int, Evaluation> evaluations;
			private int linewidth = 2;

            /// <summary>
            /// stores the x value of the newest DataPoint of the Points collection. In opposite to that, the smart renderer adds a line which connects the last DataPoint with a new added one which destroys the order.
            /// </summary>
            private double newest = double.MinValue;
            /// <summary>
            /// Pixel position of the last curve point drawn, either by RenderPoints or by the
            /// incremental path in AddPoint. (0, 0) means there is none yet, and AddPoint then
            /// draws no connecting segment.
            /// </summary>
            private int newestX;
            private int newestY;

			internal Channel(Chart chart, int id, int axisId, Color color, Color milestoneColor, int linewidth)
				: base(chart, id)
			{
				this.axisId = axisId;
				this.color = color;
				this.milestoneColor = milestoneColor;
				points = new SortedList<double, DataPoint>();
				milestones = new SortedList<double, DataPoint>();
				lines = new SortedList<int, Line>();
				evaluations = new SortedList<int, Evaluation>();
				this.linewidth = linewidth;
			}

			/// <summary>
			/// Renders the evaluation bars.
			/// </summary>
			private void RenderEvaluations(Graphics graphics, Font font, Brush brush, Rectangle chart, Rectangle canvas, StringFormat format)
			{
				try
				{
					IList<DataPoint> datapoints = points.Values;

					// render lines of max and min values
					foreach (Evaluation evaluationbar in evaluations.Values)
					{
						// Pen width comes from Thickness, defaulting to 1, and the pen starts in
						// the channel colour.
						using (Pen pen = new Pen(Color, evaluationbar.Thickness.HasValue ? evaluationbar.Thickness.Value : 1))
						{
							// This brush takes the pen colour at this moment, which is the channel
							// colour. The DrawingColor override further down changes only the pen,
							// so labels stay in the channel colour.
							using (Brush evbarbrush = new SolidBrush(pen.Color))
							{
								brush = evbarbrush;	// the text has same color as evaluation rectangle

								// Exact comparison: only identical Begin and End values give the
								// single-line form.
								bool isPointMeasurement = evaluationbar.Begin == evaluationbar.End;

								// bar x-cross (begin and end values)
								double begin = evaluationbar.Begin - Chart.XAxis.MinLevel;
								// beginX and endX are offsets from the x-axis MinLevel and may be
								// widened below, while begin keeps the true start for the single
								// line.
								double beginX = evaluationbar.Begin - Chart.XAxis.MinLevel;
								double endX = evaluationbar.End - Chart.XAxis.MinLevel;
								double midX = (beginX + endX) / 2;
								// Keeps the box at least 16 pixels wide. Example: with XAxis.Scale
								// at 50 pixels per unit, minXDelta is 0.32. A range from 1.0 to
								// 1.1 (offsets, MinLevel 0) has midpoint 1.05 and widens to 0.89
								// to 1.21.
								double minXDelta = 16 / Chart.XAxis.Scale;
								if ((endX - beginX) < minXDelta)
								{
									beginX = midX - minXDelta / 2;
									endX = midX + minXDelta / 2;
								}

								// calculate max and min values
								double minv = Double.MaxValue;
								double maxv = Double.MinValue;
								// Scans every point and keeps those whose XValue lies inside the
								// unwidened range. If none qualifies, minv stays Double.MaxValue
								// and maxv stays Double.MinValue. Their mean is 0 and their
								// difference is negative infinity, so the widening below centres
								// the box on the y value 0.
								for (int j = 0; j < datapoints.Count; j++)
								{
									if (datapoints[j].XValue >= evaluationbar.Begin && datapoints[j].XValue <= evaluationbar.End)
									{
										if (datapoints[j].YValue < minv)
											minv = datapoints[j].YValue;
										if (datapoints[j].YValue > maxv)
											maxv = datapoints[j].YValue;
									}
								}

								// if the min and max values are too close, create an artifical range
								double yMidValue = (minv + maxv) / 2;
								// Applies the same 16 pixel minimum to the height, on the
								// channel's own y axis. If the channel's AxisId is not a chart
								// axis, Axis is null and the resulting exception ends this call
								// through the outer catch, so the remaining evaluations are not
								// drawn.
								double minYDelta = 16 / Axis.Scale;
								if ((maxv - minv) < minYDelta)
								{
									minv = yMidValue - minYDelta / 2;
									maxv = yMidValue + minYDelta / 2;
								}

								// Calculate the final pixel cross.
								int beginValue = chart.Left + (int)Math.Round(begin * Chart.XAxis.Scale);
								int beginXValue = chart.Left + (int)Math.Round(beginX * Chart.XAxis.Scale);
								int minValue = chart.Bottom - (int)Math.Round((maxv - Axis.MinLevel) * Axis.Scale);
								int endXValue = chart.Left + (int)Math.Round(endX * Chart.XAxis.Scale);
								int maxValue = chart.Bottom - (int)Math.Round((minv - Axis.MinLevel) * Axis.Scale);

								// With clipping on, a box lying wholly above or below the chart
								// area is recentred on that edge so half of it stays visible.
								// height is the top minus the bottom and is therefore negative.
								// Example: for height -40 and a box above the area, the bottom
								// becomes Top + 20 and the top becomes Top - 20. The two flags
								// steer label placement below.
								bool positiveClipped = false;
								bool negativeClipped = false;
								if (Chart.EnableClipping)
								{
									int height = minValue - maxValue;
									if (maxValue < Chart.ChartRegion.Top)
									{
										maxValue = Chart.ChartRegion.Top - height / 2;
										minValue = Chart.ChartRegion.Top + height / 2;
										positiveClipped = true;
									}
									if (minValue > Chart.ChartRegion.Bottom)
									{
										maxValue = Chart.ChartRegion.Bottom - height / 2;
										minValue = Chart.ChartRegion.Bottom + height / 2;
										negativeClipped = true;
									}
								}

								// Draw the evaluation rectangle
								if (evaluationbar.DrawingColor.HasValue)
									pen.Color = evaluationbar.DrawingColor.Value;

								// A point measurement becomes a vertical line at the unwidened
								// begin x, running between the box's top and bottom rows.
								if (isPointMeasurement)
								{
									// Just create a line.
									if (evaluationbar.DrawBorder)
										graphics.DrawLine(pen, beginValue, minValue, beginValue, maxValue);

									if (evaluationbar.DrawText)
									{
										int textoffset = minValue;

										// The format from RenderChannels is bottom-aligned, so a
										// label drawn at the box top sits above the box. Moving
										// the anchor to the box bottom plus one text height places
										// the label just below the box. && binds tighter than ||,
										// so the test reads: (TextAtBottom and not pushed to the
										// bottom edge) or pushed to the top edge.
										if (!negativeClipped && evaluationbar.TextAtBottom || positiveClipped)
										{
											SizeF textsize = graphics.MeasureString(evaluationbar.Name, font);
											textoffset = (int)(maxValue + textsize.Height);
										}

										graphics.DrawString(evaluationbar.Name != null ? evaluationbar.Name : "", font, brush, beginValue, textoffset, format);
									}
								}
								else
								{
									// Create a rectangle.
									if (evaluationbar.DrawBorder)
									{
										if (evaluationbar.CornerDelta == null)
											graphics.DrawRectangle(pen, beginXValue, minValue, endXValue - beginXValue, maxValue - minValue);
										else
											try
											{
												// The path rectangle is shrunk on every side by the
												// pen width rounded up. Four arcs of diameter
												// cornerDelta, one per corner, are then joined by
												// CloseAllFigures. If building or drawing the path
												// throws, the catch falls back to the plain
												// rectangle.
												int cornerDelta = evaluationbar.CornerDelta.Value;

												Rectangle r = new Rectangle(beginXValue, minValue, endXValue - beginXValue, maxValue - minValue);
												int deflateBy = Convert.ToInt32(Math.Ceiling(pen.Width));

												r = Rectangle.Inflate(r, -deflateBy, -deflateBy);

												pen.EndCap = pen.StartCap = LineCap.Round;

												GraphicsPath gp = new GraphicsPath();
												gp.AddArc(r.X, r.Y, cornerDelta, cornerDelta, 180, 90);
												gp.AddArc(r.X + r.Width - cornerDelta, r.Y, cornerDelta, cornerDelta, 270, 90);
												gp.AddArc(r.X + r.Width - cornerDelta, r.Y + r.Height - cornerDelta, cornerDelta, cornerDelta, 0, 90);
												gp.AddArc(r.X, r.Y + r.Height - cornerDelta, cornerDelta, cornerDelta, 90, 90);
												gp.CloseAllFigures();

												graphics.DrawPath(pen, gp);
											}
											catch
											{
												graphics.DrawRectangle(pen, beginXValue, minValue, endXValue - beginXValue, maxValue - minValue);
											}
									}

									if (evaluationbar.DrawText)
									{
										int textoffset = minValue;

										// Unlike the single-line case, an empty name never moves
										// the anchor below the box.
										if (!String.IsNullOrEmpty(evaluationbar.Name) && (!negativeClipped && evaluationbar.TextAtBottom || positiveClipped))
										{
											SizeF textsize = graphics.MeasureString(evaluationbar.Name, font);
											textoffset = (int)(maxValue + textsize.Height);
										}

										// The label is centred over the widened box.
										graphics.DrawString(evaluationbar.Name != null ? evaluationbar.Name : "", font, brush, (beginXValue + endXValue) / 2, textoffset, format);
									}
								}
							}
						}
					}
				}
				catch (Exception ex)
				{
					string message = "failure rendering evaluations: " + ex.Message;
				}
			}

			/// <summary>
			/// Renders the horizontal and vertical lines.
			/// </summary>
			private void RenderLines(Graphics graphics, Font font, Brush brush, Rectangle chart, Rectangle canvas, StringFormat format, bool background)
			{
				try
				{
					// Labels of vertical lines hang to the right of and below their anchor point.
					StringFormat horzformat = new StringFormat();
					horzformat.LineAlignment = StringAlignment.Near;
					horzformat.Alignment = StringAlignment.Near;

					// Labels of horizontal lines sit on top of the line, starting at the left edge
					// of the chart.
					StringFormat verticalInnerformat = new StringFormat();
					verticalInnerformat.LineAlignment = StringAlignment.Far;
					verticalInnerformat.Alignment = StringAlignment.Near;

					// The brush parameter is replaced so labels share the pen colour, which is the
					// channel colour.
					using (Pen pen = new Pen(Color, linewidth))
					{
						using (Brush sbrush = new SolidBrush(pen.Color))
						{
							brush = sbrush;

							// draw all lines
							foreach (Line line in lines.Values)
							{
                                // RenderChannel calls this method twice: once for background lines
                                // before the curve, and once for the rest after it. In each
                                // render, every line therefore matches exactly one of the two
                                // passes.
                                if (background != line.IsBackground)
                                    continue;

								// A line without its own width uses the channel width. The pen is
								// reused across lines, so its width is set again for each one.
								pen.Width = line.LineWidth != null ? line.LineWidth.Value : linewidth;
								switch (line.Dimension)
								{
									case Dimension.Horizontal:
										{
											int left = chart.Left;
											// Lines outside the visible y range are skipped, and
											// the continue moves on to the next line.
											int y = chart.Bottom - (int)Math.Round((line.Value - Axis.MinLevel) * Axis.Scale);
											int right = chart.Right;
											if (y > chart.Bottom || y < chart.Top)
												continue;
											else
											{
												graphics.DrawLine(pen, left, y, right, y);
												graphics.DrawString(line.Name != null ? line.Name : "", font, brush, left, y, verticalInnerformat);
											}
											break;
										}
									case Dimension.Vertical:
										{
											int left = 20;
											int vDelta = 90;
											// Vertical lines use the x axis and are skipped when
											// they fall outside the chart horizontally.
											int x = chart.Left + (int)Math.Round((line.Value - Chart.XAxis.MinLevel) * Chart.XAxis.Scale);
											
											if (x > chart.Right || x < chart.Left)
												continue;
											else
											{
												graphics.DrawLine(pen, x, chart.Bottom, x, chart.Top);
												// The label row is fixed at half the chart top plus
												// 110 pixels. With chart.Top at 10 that is row 115.
												graphics.DrawString(line.Name != null ? line.Name : "", font, brush, x, chart.Top / 2 + left + vDelta, horzformat);
											}
											left += 25;
											break;
										}
								}
							}
						}
					}
				}
				catch (Exception ex)
				{
					string message = "failure rendering lines: " + ex.Message;
				}
			}

			/// <summary>
			/// Renders the vertical flanks.
			/// </summary>
			private void RenderMilestones(Graphics graphics, Font font, Brush brush, Rectangle chart, Rectangle canvas, StringFormat format)
			{
				try
				{
					// Dots and texts are both painted in the milestone colour; the brush argument
					// is not used here.
					using (Brush pointBrush = new SolidBrush(MilestoneColor))
					{
						IList<DataPoint> data = milestones.Values;

						// draw points (vertical lines)
						for (int i = 0; i < data.Count; i++)
						{
							// Without clipping, infinite y values are skipped. With clipping they
							// are pinned to the bottom row (negative infinity) or the top row
							// (positive infinity).
							bool negativeInfinity = double.IsNegativeInfinity(data[i].YValue);
							bool positiveInfinity = double.IsPositiveInfinity(data[i].YValue);

							int x = chart.Left + (int)Math.Round((data[i].XValue - Chart.XAxis.MinLevel) * Chart.XAxis.Scale);
							int y = chart.Bottom - (int)Math.Round((data[i].YValue - Axis.MinLevel) * Axis.Scale);

							if (negativeInfinity || positiveInfinity)
							{
								if (!Chart.EnableClipping)
								{
									continue;
								}

								y = negativeInfinity ? (chart.Bottom - 1) : chart.Top;
							}

							if (Chart.EnableClipping)
							{
								// Clipping clamps y into the range from Top to Bottom - 1, the
								// last row inside the chart rectangle.
								y = Math.Max(Math.Min(y, chart.Bottom - 1), chart.Top);
							}

							// we render the text first and then overdraw it with the point
							// so that the user don't get on the confusing idea that the
							// text refers to the previous point
							if (!String.IsNullOrEmpty(data[i].Text))
							{
								int textoffset = y;
								SizeF textsize = graphics.MeasureString(data[i].Text, font);

								// A text that would run past the bottom row is lifted by its own
								// height, so it ends at the point instead of starting there.
								if (y + textsize.Height > (chart.Bottom - 1))
								{
									textoffset = (int)(y - textsize.Height);
								}

								graphics.DrawString(data[i].Text, font, pointBrush, x, textoffset);
							}

							// A 6 by 6 dot centred on the point, drawn after the text so it stays
							// on top.
							graphics.FillEllipse(pointBrush, x - 3, y - 3, 6, 6);
						}
					}
				}
				catch (Exception ex)
				{
					string message = "failure rendering milestone points: " + ex.Message;
				}
			}

			/// <summary>
			/// Renders the value curve.
			/// </summary>
			private void RenderPoints(Graphics graphics, Font font, Brush brush, Rectangle chart, Rectangle canvas, StringFormat format)
			{
				try
				{
					// reset the last recorded data point (see smart renderer in AddPoint)
					int x = 0, y = 0;

					double _LastX = double.MinValue;

					IList<DataPoint> data = points.Values;

					// draw curve
					if (data.Count > 1)
					{
						// Pixel positions are collected in ascending key order and joined by one
						// DrawLines call. With fewer than two points nothing is drawn, and
						// newestX/newestY keep the zero reset from RenderChannel, so the next
						// AddPoint draws no joining segment.
						List<Point> drawlines = new List<Point>();

						for (int i = 0; i < data.Count; i++)
						{
							bool negativeInfinity = double.IsNegativeInfinity(data[i].YValue);
							bool positiveInfinity = double.IsPositiveInfinity(data[i].YValue);

							int xValue = chart.Left + (int)Math.Round((data[i].XValue - Chart.XAxis.MinLevel) * Chart.XAxis.Scale);
							int yValue = chart.Bottom - (int)Math.Round((data[i].YValue - Axis.MinLevel) * Axis.Scale);

							// Infinity follows the same rule as milestones: skipped without
							// clipping, pinned to the bottom or top row with it.
							if (negativeInfinity || positiveInfinity)
							{
								if (!Chart.EnableClipping)
								{
									continue;
								}

								yValue = negativeInfinity ? (chart.Bottom - 1) : chart.Top;
							}

							if (Chart.EnableClipping)
							{
								yValue = Math.Max(Math.Min(yValue, chart.Bottom - 1), chart.Top);
							}

							drawlines.Add(new Point(xValue, yValue));

							// The last kept point becomes the start of the next incremental
							// segment in AddPoint, and newest records the largest x value drawn.
							x = xValue;
							y = yValue;
							_LastX = data[i].XValue;

							if (_LastX > newest)
								newest = _LastX;
						}

						newestX = x;
						newestY = y;

						// Skipped infinities can leave fewer than two points, and DrawLines needs
						// at least two.
						if (drawlines.Count > 1)
						{
							using (Pen pen = new Pen(this.Color, linewidth))
							{
								graphics.DrawLines(pen, drawlines.ToArray());
							}
						}
					}
				}
				catch (Exception ex)
				{
					string message = "failure rendering data points: " + ex.Message;
				}
			}

			/// <summary>
			/// Draws one channel, clipped to the chart area, in a fixed stacking order: background
			/// lines, curve, remaining lines, evaluation boxes, and milestones on top. It then
			/// restores the clip to the canvas.
			/// </summary>
			internal void RenderChannel(Graphics graphics, Font font, Brush brush, Rectangle chart, Rectangle canvas, StringFormat format, bool includePoints)
			{
				graphics.SetClip(chart);

				// greyed lines
				RenderLines(graphics, font, brush, chart, canvas, format, true);

				if (includePoints)
				{
					// reset highest newest point for smart renderer
					newest = double.MinValue;
					// The smart-renderer state is rebuilt on every full render, so it describes
					// only what the fresh bitmap contains.
					newestX = 0;
					newestY = 0;

					RenderPoints(graphics, font, brush, chart, canvas, format);
				}

				// colored lines
				RenderLines(graphics, font, brush, chart, canvas, format, false);

				// render evaluations due to the lines should been overdrawn
				RenderEvaluations(graphics, font, brush, chart, canvas, format);

				RenderMilestones(graphics, font, brush, chart, canvas, format);

				graphics.SetClip(canvas);
			}

            /// <summary>
            /// Draws a 20 pixel legend stub in the channel colour at row y, but only when the
            /// channel's axis is the chart's current left or right axis. The shared xleft or xright
            /// position moves 25 pixels inward after each stub, so stubs of successive channels sit
            /// side by side. Example: with chart.Left at 60, the first left stub spans 50 to 70 and
            /// the next one 75 to 95. Channels on any other axis draw nothing.
            /// </summary>
            internal void RenderChannelColor(Graphics graphics, Axis axisLeft, Axis axisRight, Rectangle chart, Rectangle canvas, ref int y, ref int xleft, ref int xright)
			{
				Axis owner = Axis;

				using (Pen pen = new Pen(color, linewidth))
				{
					switch (owner.Alignment)
					{
						case Alignment.Left:
							if (owner != axisLeft)
								break;
							graphics.DrawLine(pen, xleft, y, xleft + 20, y);
							xleft += 25;
							break;
						case Alignment.Right:
							if (owner != axisRight)
								break;
							graphics.DrawLine(pen, xright, y, xright - 20, y);
							xright -= 25;
							break;
					}
				}
			}

			/// <summary>
			/// Needs an exact double key match and returns null when there is none.
			/// </summary>
			public DataPoint GetPoint(double xValue)
			{
				if (points.ContainsKey(xValue))
					return points[xValue];
				return null;
			}

            /// <summary>
            /// Adds all points, then redraws once. PointF coordinates are widened to double keys. A
            /// duplicate x, whether already present or repeated in the array, throws from
            /// SortedList.Add after the earlier points were added and before the redraw.
            /// </summary>
            public void AddPoints(PointF[] points)
            {
                if (points == null || points.Length == 0)
                    return;

                foreach (var point in points)
                {
                    this.points.Add(point.X, new DataPoint(Chart, Id, point.X, point.Y, null));
                }
                RedrawChart();
            }

			/// <summary>
			/// Adds one point and refreshes cheaply when it can. A duplicate x throws before
			/// anything is drawn. The incremental path runs only when a rendered bitmap exists,
			/// drawing and channels are enabled, and the new x lies to the right of every x drawn
			/// so far. Otherwise a full redraw drops the cached bitmap.
			/// </summary>
			public DataPoint AddPoint(double xValue, double yValue)
			{
				DataPoint point = new DataPoint(Chart, Id, xValue, yValue, null);
				points.Add(xValue, point);

				// in case we are on a step with smart rendering, we actually render it
				// because this approximation is fast.
				if (Chart.SmartRenderingEnabled
					&& Chart.Bitmap != null
					&& Chart.DrawEnabled
					&& Chart.DrawChannels
					&& xValue > newest)
				{
					try
					{
						// The new segment starts where the last drawn one ended.
						int lastX = newestX;
						int lastY = newestY;

						newest = xValue;
						// Uses the same mapping as RenderPoints. The bitmap covers the canvas,
						// which starts at the control origin, so chart coordinates are also bitmap
						// coordinates.
						int x = Chart.ChartRegion.Left + (int)Math.Round((xValue - Chart.XAxis.MinLevel) * Chart.XAxis.Scale);
						int y = Chart.ChartRegion.Bottom - (int)Math.Round((yValue - Axis.MinLevel) * Axis.Scale);
						if (Chart.EnableClipping)
						{
						    y = Math.Max(Math.Min(y, Chart.ChartRegion.Bottom - 1), Chart.ChartRegion.Top);
						}
						// Draws straight into the cached bitmap, so the next paint shows the
						// segment without rendering again.
						using (Graphics g = Graphics.FromImage(Chart.Bitmap))
						{
						g.SmoothingMode = SmoothingMode.AntiAlias;
						g.PageUnit = GraphicsUnit.Pixel;
						g.SetClip(Chart.ChartRegion);

						int x0 = lastX;
						int y0 = lastY;
						int x1 = x;
						int y1 = y;

						// Zero coordinates mean there is no previous pixel, so the first point
						// after a reset only records its position.
						if (x0 != 0 && y0 != 0)
						{
							// The segment is drawn when either end lies in the chart area; the
							// clip trims the part outside it.
							if (Chart.ChartRegion.Contains(x0, y0) || Chart.ChartRegion.Contains(x1, y1))
							{
								using (Pen pen = new Pen(Color, linewidth))
								{
									g.DrawLine(pen, x0, y0, x1, y1);
								}

								bool invalidateChart = true;

								// The text and message boxes are repainted over the new segment so
								// it does not cross them. Because those boxes change as well, the
								// whole control is invalidated.
								if (Chart.DrawText && Chart.TextSet)
								{
									invalidateChart = false;

									using (Pen textpen = new Pen(Chart.ForeColor, 2f))
									{
										using (Brush textbrush = new SolidBrush(Chart.TextForeColor))
										{
											using (Brush textbackbrush = new SolidBrush(Chart.TextBackColor))
											{
												Chart.RenderText(g, Chart.Text, Chart.TextFont, textpen, textbrush, textbackbrush, Chart.TextRegion, Chart.ChartRegion, Chart.CanvasRegion);
											}
										}
									}
								}

								if (Chart.DrawMessage && Chart.MessageSet)
								{
									invalidateChart = false;

									using (Pen messagepen = new Pen(Chart.ForeColor, 2f))
									{
										using (Brush messagetextbrush = new SolidBrush(Chart.MessageForeColor))
										{
											using (Brush messagebackbrush = new SolidBrush(Chart.MessageBackColor))
											{
												Chart.RenderMessage(g, Chart.Message, Chart.MessageFont, messagepen, messagetextbrush, messagebackbrush, Chart.MessageRegion, Chart.ChartRegion, Chart.CanvasRegion);
											}
										}
									}
								}

								// Otherwise only the segment's bounding box, plus 2 pixels on each
								// side, is invalidated. Example: a segment from (100, 50) to (104,
								// 60) gives the rectangle at (98, 48) of size 8 by 14.
								if (invalidateChart)
								{
									// invalidate only the smallest region needed, the step.
									Chart.Invalidate(new Region(new Rectangle(new Point(Math.Min(x0, x1) - 2, Math.Min(y0, y1) - 2), new Size(Math.Abs(x1 - x0) + 4, Math.Abs(y1 - y0) + 4))));
								}
								else
								{
									Chart.Invalidate();
								}
							}
						}
						}
						// Recorded even when no segment was drawn, so the following point connects
						// to this one.
						newestX = x;
						newestY = y;
					}
					catch
					{
						// Any failure falls back to a full redraw.
						RedrawChart();
					}
				}
				else
				{
					RedrawChart();
				}
				return point;
			}

			/// <summary>
			/// Returns false without redrawing when no point has exactly that x.
			/// </summary>
			public bool RemovePoint(double xValue)
			{
				if (points.ContainsKey(xValue))
				{
					points.Remove(xValue);
					RedrawChart();
					return true;
				}
				return false;
			}

			public bool ContainsPoint(double xValue)
			{
				return points.ContainsKey(xValue);
			}

			/// <summary>
			/// Redraws even when the list was already empty.
			/// </summary>
			public void ClearPoints()
			{
				points.Clear();
				RedrawChart();
			}

			public DataPoint GetMilestone(double xValue)
			{
				if (milestones.ContainsKey(xValue))
					return milestones[xValue];
				return null;
			}

			public DataPoint AddMilestone(double xValue, double yValue)
			{
				return AddMilestone(xValue, yValue, null);
			}

			/// <summary>
			/// Milestones have their own key space, so a milestone may share an x value with a
			/// curve point. A duplicate milestone x throws.
			/// </summary>
			public DataPoint AddMilestone(double xValue, double yValue, string text)
			{
				DataPoint point = new DataPoint(Chart, Id, xValue, yValue, text);
				milestones.Add(xValue, point);
				RedrawChart();
				return point;
			}

			public bool RemoveMilestone(double xValue)
			{
				if (milestones.ContainsKey(xValue))
				{
					milestones.Remove(xValue);
					RedrawChart();
					return true;
				}
				return false;
			}

			public bool ContainsMilestone(double xValue)
			{
				return milestones.ContainsKey(xValue);
			}

			public void ClearMilestones()
			{
				milestones.Clear();
				RedrawChart();
			}

			public Line GetLine(int id)
			{
				if (lines.ContainsKey(id))
					return lines[id];
				return null;
			}

			public Line AddLine(int id, string name, double value, Dimension dimension)
			{
				return AddLine(id, name, value, dimension, null, false);
			}

			/// <summary>
			/// The line records this channel's id. A duplicate line id throws.
			/// </summary>
			public Line AddLine(int id, string name, double value, Dimension dimension, int? linewidth, bool isBackground)
			{
                Line line = new Line(Chart, id, name, Id, value, dimension, linewidth, isBackground);
				lines.Add(id, line);
				RedrawChart();
				return line;
			}

			public bool RemoveLine(int id)
			{
				if (lines.ContainsKey(id))
				{
					lines.Remove(id);
					RedrawChart();
					return true;
				}
				return false;
			}

			public bool ContainsLine(int id)
			{
				return lines.ContainsKey(id);
			}

			public void ClearLines()
			{
				lines.Clear();
				RedrawChart();
			}

			public Evaluation GetEvaluation(int id)
			{
				if (evaluations.ContainsKey(id))
					return evaluations[id];
				return null;
			}

			public Evaluation AddEvaluation(int id, string name, double begin, double end)
			{
				return AddEvaluation(id, name, begin, end, null);
			}

			public Evaluation AddEvaluation(int id, string name, double begin, double end, Color? color)
			{
				return AddEvaluation(id, name, begin, end, color, null, null, false);
			}

			public Evaluation AddEvaluation(int id, string name, double begin, double end, Color? color, int? thickness, int? cornerdelta)
			{
				return AddEvaluation(id, name, begin, end, color, thickness, cornerdelta, false);
			}

			public Evaluation AddEvaluation(int id, string name, double begin, double end, Color? color, int? thickness, int? cornerdelta, bool textAtBottom)
			{
				return AddEvaluation(id, name, begin, end, color, thickness, cornerdelta, textAtBottom, true, true);
			}

			/// <summary>
			/// The shorter overloads chain here with textAtBottom false and both drawText and
			/// drawBorder true. A duplicate id throws.
			/// </summary>
			public Evaluation AddEvaluation(int id, string name, double begin, double end, Color? color, int? thickness, int? cornerdelta, bool textAtBottom, bool drawText, bool drawBorder)
			{
				Evaluation evaluation = new Evaluation(Chart, id, Id, name, begin, end, color, thickness, cornerdelta, textAtBottom, drawText, drawBorder);
				evaluations.Add(id, evaluation);
				RedrawChart();
				return evaluation;
			}

			public bool RemoveEvaluation(int id)
			{
				if (evaluations.ContainsKey(id))
				{
					evaluations.Remove(id);
					RedrawChart();
					return true;
				}
				return false;
			}

			public bool ContainsEvaluation(int id)
			{
				return evaluations.ContainsKey(id);
			}

			public void ClearEvaluations()
			{
				evaluations.Clear();
				RedrawChart();
			}

			/// <summary>
			/// The batch turns the four redraws into a single repaint when it ends.
			/// </summary>
			public void Clear()
			{
				using (new BatchUpdater(Chart))
				{
					ClearPoints();
					ClearMilestones();
					ClearLines();
					ClearEvaluations();
				}
			}

			public int LineWidth
			{
				[DebuggerHidden]
				get
				{
					return linewidth;
				}
				set
				{
					linewidth = value;
					RedrawChart();
				}
			}

			public int AxisId
			{
				[DebuggerHidden]
				get
				{
					return axisId;
				}
				set
				{
					axisId = value;
					RedrawChart();
				}
			}

			/// <summary>
			/// Returns a copy, so callers can enumerate while points are added or removed.
			/// </summary>
			public IEnumerable<DataPoint> Points
			{
				[DebuggerHidden]
				get
				{
					return new List<DataPoint>(points.Values);
				}
			}

			public IEnumerable<DataPoint> Milestones
			{
				[DebuggerHidden]
				get
				{
					return new List<DataPoint>(milestones.Values);
				}
			}

			public IEnumerable<Line> Lines
			{
				[DebuggerHidden]
				get
				{
					return new List<Line>(lines.Values);
				}
			}

			public IEnumerable<Evaluation> Evaluations
			{
				[DebuggerHidden]
				get
				{
					return new List<Evaluation>(evaluations.Values);
				}
			}

			/// <summary>
			/// Looked up by id each time; null when the chart has no y axis with this AxisId.
			/// </summary>
			public Axis Axis
			{
				[DebuggerHidden]
				get
				{
					return Chart.GetAxis(AxisId);
				}
			}

			public Color Color
			{
				[DebuggerHidden]
				get
				{
					return color;
				}
				set
				{
					color = value;
					RedrawChart();
				}
			}

			public Color MilestoneColor
			{
				[DebuggerHidden]
				get
				{
					return milestoneColor;
				}
				set
				{
					milestoneColor = value;
					// Redraws only when there are milestones, since nothing else uses this colour.
					if (milestones.Count > 0)
					{
						RedrawChart();
					}
				}
			}
		}

		/// <summary>
		/// One chart axis: Left and Right are y axes, and Bottom is the x axis. CalculateScales
		/// derives the pixels-per-unit scale and the main and minor tick spacing from the current
		/// range and the label sizes. RenderGrid turns these into grid lines, ticks and labels.
		/// Grow, Shrink, Up, Down and Default shift or resize the range by stepoffset and keep zoom
		/// snapshots on _offsetStack.
		/// </summary>
		public class Axis : ComponentBase
		{
			#region nested types

			/// <summary>
			/// Snapshot of the owner's step and stepoffset at one zoom level.
			/// </summary>
			private class StepValue
			{
				public double Step;
				public double StepOffset;
				
				internal StepValue(Axis owner)
				{
					Step = owner.step;
					StepOffset = owner.stepoffset;
				}
			}

			#endregion

			#region fields

			private Alignment alignment;
			private string name;
			private string unit;
			private string format;
			private IFormatProvider formatprovider;
			/// <summary>
			/// The visible range; minlevel maps to the chart's bottom or left edge.
			/// </summary>
			private double minlevel;
			private double maxlevel;
			private int zoomlevel;
			/// <summary>
			/// The range Default restores. It starts as the initial range and changes only through
			/// the DefaultMinLevel and DefaultMaxLevel setters.
			/// </summary>
			private double defaultminlevel;
			private double defaultmaxlevel;
			/// <summary>
			/// Pixels per axis unit.
			/// </summary>
			private double scale;
			/// <summary>
			/// Main tick spacing in axis units, taken from the 1, 2, 5 series.
			/// </summary>
			private double step;
			/// <summary>
			/// Minor tick spacing, chosen so it divides step a whole number of times.
			/// </summary>
			private double substep;
			/// <summary>
			/// The distance used by panning and zooming; CalculateScales sets it to step.
			/// </summary>
			private double stepoffset;
			private Color color;
			/// <summary>
			/// Zoom history: Shrink pushes snapshots, Grow pops them, and Default unwinds them all.
			/// </summary>
			private Stack<StepValue> _offsetStack = new Stack<StepValue>();
			/// <summary>
			/// When set, formats every label in place of Format and FormatProvider.
			/// </summary>
			private Func<double, string> valueToStringConverter = null;

			#endregion

			#region construction

			/// <summary>
			/// The range and the default range start out equal. Until CalculateScales runs, a scale
			/// of 1 is what Channel pixel mapping uses.
			/// </summary>
			internal Axis(Chart chart, int id, Alignment alignment, string name, string unit, string format, IFormatProvider formatprovider, double minlevel, double maxlevel, Color color)
				: base(chart, id)
			{
				this.alignment = alignment;
				this.name = name;
				this.unit = unit;
				this.format = format;
				this.formatprovider = formatprovider;
				this.minlevel = minlevel;
				this.maxlevel = maxlevel;
				this.color = color;

				// Recalculate has to be called.
				zoomlevel = 0;
				defaultminlevel = minlevel;
				defaultmaxlevel = maxlevel;
				scale = 1;
				step = 1;
				substep = 1;
				valueToStringConverter = null;
			}

			#endregion

			#region data access

			/// <summary>
			/// Returns the pixels needed beside the chart for this axis's labels: the wider (or
			/// taller) of the MinLevel and MaxLevel labels, plus def. Example: labels 28 and 21
			/// pixels wide with def 20 give 48. Any exception while measuring returns def alone.
			/// </summary>
			internal int CalculateOffset(Graphics graphics, SizeRange offset, int def, Font font)
			{
				Axis axis = this;

				try
				{
					SizeF max = graphics.MeasureString(axis.MaxLevel.ToString(axis.Format, axis.FormatProvider), font);
					SizeF min = graphics.MeasureString(axis.MinLevel.ToString(axis.Format, axis.FormatProvider), font);

					switch (offset)
					{
						case SizeRange.Width:
							return (int)((max.Width > min.Width ? max.Width : min.Width) + def);
						case SizeRange.Height:
							return (int)((max.Height > min.Height ? max.Height : min.Height) + def);
					}
				}
				catch (Exception)
				{
				}

				return def;
			}

			/// <summary>
			/// Fills scale, step, substep and stepoffset for the given chart rectangle. Vertical
			/// axes space their labels two label heights apart, and the bottom axis one label width
			/// apart. Example: a left axis from 0 to 20 on 400 pixels with 16 pixel labels gets
			/// scale 20. Up to 12.5 labels fit, so step is 2, and CalculateStep(2, 4) gives a minor
			/// candidate of 0.5, which 2 / floor(4) keeps. Exceptions leave the previous values in
			/// place.
			/// </summary>
			internal void CalculateScales(Graphics graphics, Font font, Brush brush, Rectangle rectangle)
			{
				try
				{
					SizeF max = graphics.MeasureString(MaxLevel.ToString(Format, FormatProvider), font);
					SizeF min = graphics.MeasureString(MinLevel.ToString(Format, FormatProvider), font);

					// note: as the grid alignment is changed, this calculation has to be different for both one of both grids.
					switch (Alignment)
					{
						case Alignment.Left:
						case Alignment.Right:
							{
								double levels = Math.Abs(MaxLevel - MinLevel);

								scale = rectangle.Height / (MaxLevel - MinLevel);
								step = CalculateStep(levels, rectangle.Height / (((max.Height > min.Height) ? max.Height : min.Height) * 2.0));
								substep = CalculateStep(Step, Step * Scale / (10.0));
								// Forces substep to divide step evenly. Example: step 5 with a
								// candidate of 2 gives floor(2.5) = 2 and a substep of 2.5.
								substep = step / Math.Floor(step / substep);
								break;
							}
						case Alignment.Bottom:
							{
								double levels = MaxLevel - MinLevel;

								// note: this does not apply for oscilloscopes, because a value is emitted per step, not per x-position
								scale = rectangle.Width / (double)levels;
								step = CalculateStep(levels, rectangle.Width / (((max.Width > min.Width) ? max.Width : min.Width) * 1.0));
								substep = CalculateStep(Step, Step * Scale / (10.0));
								substep = step / Math.Floor(step / substep);
								break;
							}
					}

					// Every recalculation thus resets the pan and zoom increment to the new main
					// step, including one that Grow restored.
					stepoffset = step;
				}
				catch (Exception)
				{
				}
			}

			/// <summary>
			/// Walks the series 1, 2, 5 times powers of ten from 10^-12 up to 5·10^12 and returns
			/// the first value for which size divided by it is at most steps. That is the finest
			/// spacing leaving no more than steps intervals. Example: size 20 with steps 12.5
			/// rejects 1 (20 intervals) and returns 2 (10 intervals). Falls back to 1 when nothing
			/// matches, for example when steps is NaN.
			/// </summary>
			private double CalculateStep(double size, double steps)
			{
				const int maxdiv = 12;

				for (int i = -maxdiv; i <= maxdiv; i++)
				{
					double fdiv = Math.Pow(10, i);

					double fvalue;
					fvalue = fdiv;
					if (size / fvalue <= steps)
						return fvalue;

					fvalue = fdiv * 2;
					if (size / fvalue <= steps)
						return fvalue;

					fvalue = fdiv * 5;
					if (size / fvalue <= steps)
						return fvalue;
				}
				return 1;
			}

			/// <summary>
			/// Draws one axis according to drawset: grid lines across the chart, minor grid lines,
			/// and, with Scale, the ticks and value labels outside the chart. Left and Right axes
			/// produce horizontal lines, and the Bottom axis vertical ones. At the end it draws the
			/// x, left and right border lines for the whole chart. isSecondaryRightAxis shifts
			/// right-side labels 40 pixels further out.
			/// </summary>
			internal void RenderGrid(Graphics graphics, Font font, Brush brush, Rectangle chart, Rectangle canvas, DrawSet drawset, bool  isSecondaryRightAxis = false)
			{
				try
				{
					Axis axis = this;
					// A shared format. Its alignments are changed inside the loop and stay changed
					// for later iterations.
					StringFormat format = new StringFormat();
					format.LineAlignment = StringAlignment.Center;
					format.Alignment = StringAlignment.Center;

					SizeF max = graphics.MeasureString(axis.MaxLevel.ToString(axis.Format, axis.FormatProvider), font);
					SizeF min = graphics.MeasureString(axis.MinLevel.ToString(axis.Format, axis.FormatProvider), font);

					// Tolerance for the decimal remainder that decides whether a value lies on a
					// main step.
					double surroundEpsilon = 0.0001;

					using (Brush axisBrush = new SolidBrush(Chart.AxisForeColor))
					{

						using (Pen gridPen = new Pen(Chart.HorizontalGridColor))
						{
							using (Pen verticalGridPen = new Pen(Chart.VerticalGridColor))
							{
								using (Pen subgridPen = new Pen(Chart.HorizontalSubgridColor))
								{
									using (Pen verticalSubgridPen = new Pen(Chart.VerticalSubgridColor))
									{
										using (Pen scalePen = new Pen(Chart.ScaleColor))
										{
											using (Pen subscalePen = new Pen(Chart.SubscaleColor))
											{

												// note: as the grid alignment is changed, this calculation has to be different for both one of both grids.
												switch (axis.Alignment)
												{
													case Alignment.Left:
													case Alignment.Right:
														#region left/right axis

														// render the unit above the axis
														if ((drawset & DrawSet.Scale) > 0 && this.Chart.DrawUnits)
														{
															// The unit label is centred over the axis line, two
															// fifths of the way down from the canvas top to the
															// chart top. With chart.Top at 30 that is row 12.
															switch (axis.Alignment)
															{
																case Alignment.Left:
																	if (axis.Color == Color.Transparent)
																	{
																		graphics.DrawString(axis.Unit, font, brush, chart.Left, chart.Top * 2 / 5, format);
																	}
																	else
																	{
																		using (Brush unitBrush = new SolidBrush(axis.Color))
																		{
																			graphics.DrawString(axis.Unit, font, unitBrush, chart.Left, chart.Top * 2 / 5, format);
																		}
																	}
																	break;
																case Alignment.Right:
																	if (axis.Color == Color.Transparent)
																	{
																		graphics.DrawString(axis.Unit, font, brush, chart.Right, chart.Top * 2 / 5, format);
																	}
																	else
																	{
																		using (Brush unitBrush = new SolidBrush(axis.Color))
																		{
																			graphics.DrawString(axis.Unit, font, unitBrush, chart.Right, chart.Top * 2 / 5, format);
																		}
																	}
																	break;
															}
														}

														// max and min amount of the grid, show regardless of the steps.
														double maxpos = Math.Max(axis.MinLevel, axis.MaxLevel);
														// Ordering the bounds lets an axis whose MinLevel is
														// above its MaxLevel still iterate upward.
														double minpos = Math.Min(axis.MinLevel, axis.MaxLevel);

														// The range is widened outward to whole main steps
														// so the minor positions line up with them. Example:
														// 0.3 to 19.7 with step 2 becomes 0 to 20, which
														// with substep 0.5 gives 40 minor intervals.
														double steppedMaxPos = Math.Ceiling(maxpos / axis.Step) * axis.Step;
														double steppedMinPos = Math.Floor(minpos / axis.Step) * axis.Step;

														int steps = (int)Math.Round((steppedMaxPos - steppedMinPos) / axis.SubStep);
														// True when the widened range spans at most two main
														// steps. Only then are extra marks drawn at the
														// exact MinLevel and MaxLevel, and main marks that
														// would collide with them suppressed.
														bool hasEnoughSpaceForMarks = (int)Math.Round((steppedMaxPos - steppedMinPos) / axis.Step) <= 2;

														if (steps >= 0)
														{
															// i = -2 and i = -1 stand for the exact minimum and
															// maximum. From i = 0 the loop walks the minor
															// positions, computed in decimal so that, for
															// example, three substeps of 0.1 give exactly 0.3.
															for (int i = -2; i <= steps; i++)
															{
																double p = (i == -2) ? minpos : i == -1 ? maxpos : Convert.ToDouble(Convert.ToDecimal(steppedMinPos) + Convert.ToDecimal(axis.SubStep) * i);

																// Positions from the widened range that lie outside
																// the real range are dropped.
																if (p < minpos || p > maxpos)
																	continue;

																// Despite its name, width is a pixel row: the chart
																// bottom minus the offset from MinLevel times Scale.
																int width = chart.Bottom - Math.Abs((int)Math.Round((p - axis.MinLevel) * axis.Scale));

																// note: the modulo value correlates with the less than zero next statement
																bool isMainScale =
																		Convert.ToDouble((Convert.ToDecimal(p) - Convert.ToDecimal(steppedMinPos)) %
																		Convert.ToDecimal(step)) <= surroundEpsilon;

																// Main-mark branch. It takes the exact min and max
																// marks when hasEnoughSpaceForMarks is set, and
																// every main step position. With
																// hasEnoughSpaceForMarks, a main position equal to
																// the min or max is left to the i < 0 pass so it is
																// not drawn twice. Example with step 2 and substep
																// 0.5: 4 is a main position, while 4.5 goes to the
																// minor branch below.
																if (i < 0 && hasEnoughSpaceForMarks || (isMainScale && (	// the condition "&& hasEnoughSpaceForMarks" leads to ignoring the main marks when there is not space, which is needed to prevent overlapping marks
                                                                    !hasEnoughSpaceForMarks || (p != minpos && p != maxpos)))	)// the condition "!hasEnoughSpaceForMarks" prevents to skip the main marks which are not required for rendering the min- and max marks)
																{
																	// A main position gets the grid pen if Grid is set,
																	// otherwise the subgrid pen if SubGrid is set.
																	if ((drawset & DrawSet.Grid) > 0)
																		graphics.DrawLine(gridPen, chart.Left, width, chart.Right, width);
																	else if ((drawset & DrawSet.SubGrid) > 0)
																		graphics.DrawLine(subgridPen, chart.Left, width, chart.Right, width);

																	// Without Scale, no ticks or labels are drawn, only
																	// the lines above.
																	if ((drawset & DrawSet.Scale) <= 0)
																		continue;

                                                                    switch (axis.Alignment)
																	{
																		case Alignment.Left:
																			// Main ticks are 10 pixels long, outside the chart.
																			// A Transparent axis colour means ScaleColor for
																			// ticks and AxisForeColor for labels.
																			if (this.Chart.DrawScaleIndicators)
																			{
																				if (axis.Color == Color.Transparent)
																				{
																					graphics.DrawLine(scalePen, chart.Left, width, chart.Left - 10, width);
																				}
																				else
																				{
																					using (Pen dims = new Pen(axis.Color))
																					{
																						graphics.DrawLine(dims, chart.Left, width, chart.Left - 10, width);
																					}
																				}
																			}

																			// when the max- or min value collides with the horizontal axis description (y-axis)
																			// then we want to skip the new added scales (from outside) because they might overdraw
																			// the description. if the scales were added in the canvas by the layout engine behind
																			// the description, we don't have to worry about it and it could not be delete the
																			// description, because for e.g. a bottom-shifted axis, the engine would have to
																			// been reserved space for scales + the description + some spacing. this is simply not
																			// done and therefore i check if the added scales are going to collide, if so, don't
																			// show them.

																			if (i >= 0 && hasEnoughSpaceForMarks && (width + min.Height / 2 >= chart.Bottom - 10 || width - max.Height / 2 <= chart.Top + 10))
																				continue;

																			// Labels are right-aligned so they end 15 pixels
																			// left of the chart.
																			format.Alignment = StringAlignment.Far;

																			string leftValue = String.Empty;
																			try
																			{
																				// The converter takes precedence over Format. A
																				// converter or format that throws leaves the label
																				// empty.
																				if (valueToStringConverter != null)
																				{
																					leftValue = valueToStringConverter(p);
																				}
																				else
																				{
																					leftValue = p.ToString(axis.Format, axis.FormatProvider);
																				}
																			}
																			catch (Exception)
																			{
																			}

																			if (axis.Color == Color.Transparent)
																			{
																				graphics.DrawString(leftValue, font, axisBrush, chart.Left - 15, width, format);
																			}
																			else
																			{
																				using (Brush dcb = new SolidBrush(axis.Color))
																				{
																					graphics.DrawString(leftValue, font, dcb, chart.Left - 15, width, format);
																				}
																			}
																			// Skips the minor-position code below.
																			continue;
																		case Alignment.Right:
																			if (this.Chart.DrawScaleIndicators)
																			{
																				if (axis.Color == Color.Transparent)
																				{
																					graphics.DrawLine(scalePen, chart.Right, width, chart.Right + 10, width);
																				}
																				else
																				{
																					using (Pen dims = new Pen(axis.Color))
																					{
																						graphics.DrawLine(dims, chart.Right, width, chart.Right + 10, width);
																					}
																				}
																			}

																			if (i >= 0 && hasEnoughSpaceForMarks && (width + min.Height / 2 >= chart.Bottom - 10 || width - max.Height / 2 <= chart.Top + 10))
																				continue;

																			format.Alignment = StringAlignment.Near;

																			string rightValue = String.Empty;
																			try
																			{
																				if (valueToStringConverter != null)
																				{
																					rightValue = valueToStringConverter(p);
																				}
																				else
																				{
																					rightValue = p.ToString(axis.Format, axis.FormatProvider);
																				}
																			}
																			catch (Exception)
																			{
																			}

																			// the secondary right axis is shifted to the right of the primary one
																			int secondaryOffset = 0;
																			if (isSecondaryRightAxis)
																				secondaryOffset = 40;

																			if (axis.Color == Color.Transparent)
																			{
																				graphics.DrawString(rightValue, font, axisBrush, chart.Right + 15 + secondaryOffset, width, format);
																			}
																			else
																			{
																				using (Brush dcb = new SolidBrush(axis.Color))
																				{
																					graphics.DrawString(rightValue, font, dcb, chart.Right + 15 + secondaryOffset, width, format);
																				}
																			}
																			continue;
																	}
																	continue;
																}

																// Minor positions get a subgrid line when SubGrid is
																// set, then a 5 pixel tick when subscale indicators
																// are enabled.
																if ((drawset & DrawSet.SubGrid) > 0)
																	graphics.DrawLine(subgridPen, chart.Left, width, chart.Right, width);

																if ((drawset & DrawSet.Scale) <= 0)
																	continue;

                                                                switch (axis.Alignment)
																{
																	case Alignment.Left:
																		if (this.Chart.DrawSubscaleIndicators)
																		{
																			if (axis.Color == Color.Transparent)
																			{
																				graphics.DrawLine(subscalePen, chart.Left, width, chart.Left - 5, width);
																			}
																			else
																			{
																				using (Pen subs = new Pen(axis.Color))
																				{
																					graphics.DrawLine(subs, chart.Left, width, chart.Left - 5, width);
																				}
																			}
																		}
																		break;
																	case Alignment.Right:
																		if (this.Chart.DrawSubscaleIndicators)
																		{
																			if (axis.Color == Color.Transparent)
																			{
																				graphics.DrawLine(subscalePen, chart.Right, width, chart.Right + 5, width);
																			}
																			else
																			{
																				using (Pen subs = new Pen(axis.Color))
																				{
																					graphics.DrawLine(subs, chart.Right, width, chart.Right + 5, width);
																				}
																			}
																		}
																		break;
																}
															}
														}
														break;
														#endregion
													case Alignment.Bottom:
														#region bottom axis
														// The bottom axis neither orders the bounds nor
														// tests hasEnoughSpaceForMarks. The exact MinLevel
														// and MaxLevel get main marks whenever MinLevel does
														// not exceed MaxLevel.
														maxpos = Math.Ceiling(axis.MaxLevel / axis.Step) * axis.Step;
														minpos = Math.Floor(axis.MinLevel / axis.Step) * axis.Step;

														steps = (int)Math.Round((maxpos - minpos) / axis.SubStep);

														if (steps >= 0)
														{
															for (int i = -2; i <= steps; i++)
															{
																double p = (i == -2) ? axis.MinLevel : i == -1 ? axis.MaxLevel : Convert.ToDouble(Convert.ToDecimal(minpos) + Convert.ToDecimal(axis.SubStep) * i);

																if (p < axis.MinLevel || p > axis.MaxLevel)
																	continue;

																int width = chart.Left + (int)Math.Round((p - axis.MinLevel) * axis.Scale);

																// Main positions on the x axis must also be whole
																// numbers, so with step 0.5 the value 2.5 is treated
																// as a minor position. Positions equal to MinLevel
																// or MaxLevel are excluded here because the i < 0
																// pass already drew them.
																if (i < 0 || ((int)p == p && (Convert.ToDouble((Convert.ToDecimal(p) - Convert.ToDecimal(minpos)) % Convert.ToDecimal(step)) <= surroundEpsilon && p != axis.minlevel && p != axis.MaxLevel)))
																{
																	if ((drawset & DrawSet.Grid) > 0)
																	{
                                                                        // render vertical gridline over the datapoints which are not rendered in full steps (short marks in scale)
																		graphics.DrawLine(verticalGridPen, width, chart.Top, width, chart.Bottom);
																	}
																	else if ((drawset & DrawSet.SubGrid) > 0)
																	{
                                                                        // render vertical sub-gridline over the datapoints which are not rendered in full steps (long marks in scale)
																		graphics.DrawLine(verticalSubgridPen, width, chart.Top, width, chart.Bottom);
																	}

																	if ((drawset & DrawSet.Scale) <= 0)
																		continue;

																	switch (axis.Alignment)
																	{
																		case Alignment.Bottom:
																			if (this.Chart.DrawScaleIndicators)
																			{
																				if (axis.Color == Color.Transparent)
																				{
																					graphics.DrawLine(scalePen, width, chart.Bottom, width, chart.Bottom + 10);
																				}
																				else
																				{
																					using (Pen dims = new Pen(axis.Color))
																					{
																						graphics.DrawLine(dims, width, chart.Bottom, width, chart.Bottom + 10);
																					}
																				}
																			}
																			// The label's top sits 15 pixels below the chart,
																			// horizontally centred on the mark.
																			format.LineAlignment = StringAlignment.Near;

                                                                            string sPosition = String.Empty;
                                                                            try
                                                                            {
                                                                                if (valueToStringConverter != null)
                                                                                {
                                                                                    sPosition = valueToStringConverter(p);
                                                                                }
                                                                                else
                                                                                {
                                                                                    sPosition = p.ToString(axis.Format, axis.FormatProvider);
                                                                                }
                                                                            }
                                                                            catch (Exception)
                                                                            {
                                                                            }

                                                                            // render the x-axis value, below the datapoint on the time axis
                                                                            if (axis.Color == Color.Transparent)
                                                                            {
                                                                                graphics.DrawString
                                                                                (
                                                                                    sPosition,
                                                                                    font, axisBrush, width, chart.Bottom + 15, format
                                                                                );
                                                                            }
                                                                            else
                                                                            {
                                                                                using (Brush dcb = new SolidBrush(axis.Color))
                                                                                {
                                                                                    graphics.DrawString(sPosition, font, dcb, width, chart.Bottom + 15, format);
                                                                                }
                                                                            }

                                                                            break;
																	}
																}
																else
																{
																	// Unlike main lines, minor vertical lines take the
																	// axis colour unless it is Transparent.
																	if ((drawset & DrawSet.SubGrid) > 0)
																	{
                                                                        // render datapoints (only on the time axis)
                                                                        if (axis.Color == Color.Transparent)
                                                                        {
                                                                            graphics.DrawLine(verticalSubgridPen, width, chart.Top, width, chart.Bottom);
                                                                        }
                                                                        else
                                                                        {
                                                                            using (Pen vertSubPen = new Pen(axis.Color))
                                                                            {
                                                                                graphics.DrawLine(vertSubPen, width, chart.Top, width, chart.Bottom);
                                                                            }
                                                                        }

                                                                    }

																	if ((drawset & DrawSet.Scale) <= 0)
																		continue;

																	switch (axis.Alignment)
																	{
																		case Alignment.Bottom:
																			if (this.Chart.DrawSubscaleIndicators)
																			{
																				if (axis.Color == Color.Transparent)
																				{
																					graphics.DrawLine(subscalePen, width, chart.Bottom, width, chart.Bottom + 5);
																				}
																				else
																				{
																					using (Pen dims = new Pen(axis.Color))
																					{
																						graphics.DrawLine(dims, width, chart.Bottom, width, chart.Bottom + 5);
																					}
																				}
																			}
																			break;
																	}
																}
															}
														}
														break;
														#endregion 
												}
												// render axis border
												// Note: x- an Y-Axis could be Transparent. This means that the lines could have the color Color.Transparent. In this case, the line
												// would not be rendered. We don't want to render a line in every case. So we have to check this case.
												if (Chart.XAxis != null
													&& Chart.XAxis.Color != Color.Transparent)
												{
													// Each RenderGrid call redraws all three border
													// lines, not only its own. An axis whose colour is
													// Transparent adds no border line.
													using (Pen xPen = new Pen(Chart.XAxis.Color))
													{
														Rectangle rect = chart;
														graphics.DrawLine(xPen, rect.X, rect.Y + rect.Height, rect.X + rect.Width, rect.Y + rect.Height);
													}
												}
												if (Chart.LeftYAxis != null
													&& Chart.LeftYAxis.Color != Color.Transparent)
												{
													using (Pen leftYPen = new Pen(Chart.LeftYAxis.Color))
													{
														Rectangle rect = chart;
														graphics.DrawLine(leftYPen, rect.X, rect.Y, rect.X, rect.Y + rect.Height);
													}
												}
												if (Chart.RightYAxis != null
													&& Chart.RightYAxis.Color != Color.Transparent)
												{
													using (Pen rightYPen = new Pen(Chart.RightYAxis.Color))
													{
														Rectangle rect = chart;
														graphics.DrawLine(rightYPen, rect.X + rect.Width, rect.Y, rect.X + rect.Width, rect.Y + rect.Height);
													}
												}

											}
										}
									}
								}
							}
						}
					}
				}
				catch (Exception ex)
				{
					string message = "failure rendering axis: " + ex.Message;
				}
			}

            #endregion

            #region axis traversation

            /// <summary>
            /// Zooms out one level. It discards the snapshot of the current level, takes the step
            /// and stepoffset of the level below if one remains, widens the range by stepoffset on
            /// each side, and recalculates. Example: 0 to 20 with stepoffset 2 becomes -2 to 22,
            /// and ZoomLevel rises by one.
            /// </summary>
            public void Grow()
			{
				{
					if (_offsetStack.Count > 0)
						_offsetStack.Pop();

					if (_offsetStack.Count > 0)
					{
						StepValue sValue = _offsetStack.Peek();
						stepoffset = sValue.StepOffset;
						step = sValue.Step;
					}

					maxlevel += stepoffset;
					minlevel -= stepoffset;

					zoomlevel++;

					RecalculateChart();
				}
			}

			/// <summary>
			/// Zooms in one level. The first call stores the unzoomed step state. Then stepoffset
			/// and step are halved until narrowing keeps a positive range, that state is pushed,
			/// and the range shrinks by stepoffset on each side. Example: 0 to 3 with stepoffset 2
			/// halves once to 1 and becomes 1 to 2.
			/// </summary>
			public void Shrink()
			{
				if (_offsetStack.Count == 0)
				{
					_offsetStack.Push(new StepValue(this));
				}

				// Does nothing for an empty range. The halving loop ends only once the range
				// exceeds twice stepoffset, so it expects maxlevel to lie above minlevel.
				if (maxlevel != minlevel)
				{
					while((maxlevel - minlevel) - (2 * stepoffset) <= 0)
					{
						stepoffset /= 2;
						step /= 2;
					}

					_offsetStack.Push(new StepValue(this));
					

					maxlevel -= stepoffset;
					minlevel += stepoffset;

					zoomlevel--;

					RecalculateChart();
				}
			}

			/// <summary>
			/// Pans the range up by one stepoffset without changing its width; Down is the mirror
			/// image.
			/// </summary>
			public void Up()
			{
				maxlevel += stepoffset;
				minlevel += stepoffset;
				RecalculateChart();
			}

			public void Down()
			{
				maxlevel -= stepoffset;
				minlevel -= stepoffset;
				RecalculateChart();
			}

			/// <summary>
			/// Returns to the default range only when the current range differs from it. Popping
			/// the whole stack leaves step and stepoffset from the oldest snapshot, which is the
			/// state before the first Shrink.
			/// </summary>
			public void Default()
			{
				if ((maxlevel != defaultmaxlevel) || (minlevel != defaultminlevel))
				{
					while (_offsetStack.Count > 0)
					{
						StepValue sValue = _offsetStack.Pop();
						stepoffset = sValue.StepOffset;
						step = sValue.Step;
					}
					maxlevel = defaultmaxlevel;
					minlevel = defaultminlevel;
					zoomlevel = 0;

					RecalculateChart();
				}
			}

			#endregion

			#region designer access

			[DebuggerHidden]
			public Alignment Alignment
			{
				get
				{
					return alignment;
				}
			}

			/// <summary>
			/// The Name, Unit, Format and FormatProvider setters recalculate because the label text
			/// drives the space reserved beside the chart.
			/// </summary>
			public string Name
			{
				[DebuggerHidden]
				get
				{
					return name;
				}
				set
				{
					name = value;
					RecalculateChart();
				}
			}

			public string Unit
			{
				[DebuggerHidden]
				get
				{
					return unit;
				}
				set
				{
					unit = value;
					RecalculateChart();
				}
			}

			public string Format
			{
				[DebuggerHidden]
				get
				{
					return format;
				}
				set
				{
					format = value;
					RecalculateChart();
				}
			}

			public IFormatProvider FormatProvider
			{
				[DebuggerHidden]
				get
				{
					return formatprovider;
				}
				set
				{
					formatprovider = value;
					RecalculateChart();
				}
			}

			public Func<double, string> ValueToStringConverter
			{
				[DebuggerHidden]
				get
				{
					return valueToStringConverter;
				}
				set
				{
					valueToStringConverter = value;
					RecalculateChart();
				}
			}

			/// <summary>
			/// Changing either level triggers a Recalculate, which rescales every axis.
			/// </summary>
			public double MinLevel
			{
				[DebuggerHidden]
				get
				{
					return minlevel;
				}
				set
				{
					
					minlevel = value;
					RecalculateChart();
				}
			}

			public double MaxLevel
			{
				[DebuggerHidden]
				get
				{
					return maxlevel;
				}
				set
				{
					maxlevel = value;
					RecalculateChart();
				}
			}

			[DebuggerHidden]
			public int ZoomLevel
			{
				get
				{
					return zoomlevel;
				}
			}

			/// <summary>
			/// These setters trigger no redraw; their values matter only to Default.
			/// </summary>
			[DebuggerHidden]
			public double DefaultMinLevel
			{
				get
				{
					return defaultminlevel;
				}
				set
				{
					defaultminlevel = value;
				}
			}

			[DebuggerHidden]
			public double DefaultMaxLevel
			{
				get
				{
					return defaultmaxlevel;
				}
				set
				{
					defaultmaxlevel = value;
				}
			}

			[DebuggerHidden]
			public double Scale
			{
				get
				{
					return scale;
				}
			}

			[DebuggerHidden]
			public double Step
			{
				get
				{
					return step;
				}
			}

			[DebuggerHidden]
			internal double StepOffset
			{
				get
				{
					return stepoffset;
				}
			}

			[DebuggerHidden]
			public double SubStep
			{
				get
				{
					return substep;
				}
			}

			public Color Color
			{
				[DebuggerHidden]
				get
				{
					return color;
				}
				set
				{
					color = value;
					RedrawChart();
				}
			}

			#endregion
		}

		/// <summary>
		/// Base class for chart parts. It holds the owning chart and an id and forwards to the
		/// chart's Recalculate, Redraw and Repaint. After Dispose the chart reference is null, so
		/// those forwarding methods throw NullReferenceException.
		/// </summary>
		public abstract class ComponentBase : IDisposable
		{
			#region construction

			private Chart chart;
			private int id = -1;

			protected ComponentBase(Chart chart, int id)
			{
				this.chart = chart;
				this.id = id;
			}

			#endregion

			#region data access

			public virtual void Dispose()
			{
				chart = null;
			}

			/// <summary>
			/// Calls to this method disappear unless DIAGNOSTICS is defined.
			/// </summary>
			[Conditional("DIAGNOSTICS")]
			internal void RaiseDiagnosticsPublished(DiagnosticsEventArgs e)
			{
				chart.RaiseDiagnosticsPublished(e);
			}

			public void RecalculateChart()
			{
				chart.Recalculate();
			}

			public void RedrawChart()
			{
				chart.Redraw();
			}

			public void RepaintChart()
			{
				chart.Repaint();
			}

			[DebuggerHidden]
			public Chart Chart
			{
				get
				{
					return chart;
				}
			}

			[DebuggerHidden]
			public int Id
			{
				get
				{
					return id;
				}
			}

			#endregion
		}
		
		/// <summary>
		/// Usage:
		/// 
		/// using(BatchUpdater updater = new BatchUpdater(Chart1))
		/// {
		///		... manipulate several channels and axis
		/// }
		/// </summary>
		public sealed class BatchUpdater : IDisposable
		{
			private Chart chart;

			/// <summary>
			/// Batches nest: each instance adds one to the chart's update counter, and only the
			/// disposal that brings the counter back to zero repaints. A null chart makes both ends
			/// do nothing.
			/// </summary>
			public BatchUpdater(Chart chart)
			{
				this.chart = chart;

				// first call initializes stitching.
				if (chart != null)
				{
					chart.BeginUpdate();
				}
			}

			public void Dispose()
			{
				// last call ends stitching.
				if (chart != null)
				{
					chart.EndUpdate();
				}
			}
		}

		public enum Alignment
		{
			Left,
			Right,
			Bottom,
		}

		public delegate void CrossXChangedEventHandler(object sender, CrossXChangedEventArgs e);

		public enum Dimension
		{
			Horizontal,
			Vertical,
		}

		/// <summary>
		/// Combined by GetDrawSet; RenderGrid tests each bit separately.
		/// </summary>
		[Flags]
		public enum DrawSet
		{
			Scale = 0x1,
			Grid = 0x2,
			SubGrid = 0x4,
		}

		/// <summary>
		/// Chooses which y axis, left or right, supplies the horizontal grid lines.
		/// </summary>
		public enum GridOrientation
		{
			Left,
			Right,
		}

		/// <summary>
		/// Chooses whether CalculateOffset measures label width or label height.
		/// </summary>
		public enum SizeRange
		{
			Width,
			Height,
		}

		#endregion

		#region fields related to stitching

		/// <summary>
		/// Is 0 if stitching is inactive.
		/// </summary>
		private long update = 0;

		#endregion

		#region other fields

		private IContainer components;
		/// <summary>
		/// (-1, -1) means the mouse is outside the control, so RenderCursor draws nothing.
		/// </summary>
		private Point mouse = new Point(-1, -1);

		/// <summary>
		/// Backing store for most designer properties. Every key that GetProperty reads must be
		/// seeded in InitializeProperties.
		/// </summary>
		private PropertyCollection properties;
		/// <summary>
		/// The rendered scene. It is null after Redraw until the next paint rebuilds it.
		/// </summary>
		private Bitmap visualBuffer;
		private SortedList<int, Channel> channels;
		/// <summary>
		/// Y axes by id; channels refer to them through AxisId.
		/// </summary>
		private SortedList<int, Axis> axesy;
		/// <summary>
		/// The x axis, kept apart from axesy. Its id is 0, the same as the first y axis.
		/// </summary>
		private Axis axisx;
		/// <summary>
		/// axisL, axisR, axisR2 and axisY are resolved from the id properties on each Recalculate
		/// and may be null.
		/// </summary>
		private Axis axisL;
		private Axis axisR;
        private Axis axisR2;
		private Axis axisY;
		/// <summary>
		/// All four regions hold this sentinel until Recalculate fills them. The text and message
		/// regions go back to it whenever they have no content.
		/// </summary>
		private Rectangle canvasRegion = new Rectangle(-1, -1, -1, -1);
		private Rectangle chartRegion = new Rectangle(-1, -1, -1, -1);
		private Rectangle textRegion = new Rectangle(-1, -1, -1, -1);
		private Rectangle messageRegion = new Rectangle(-1, -1, -1, -1);
		/// <summary>
		/// False when the chart area does not fit in the control; OnRender then only clears the
		/// background.
		/// </summary>
		private volatile bool shouldrender = true;
		/// <summary>
		/// Prevents painting from starting again while a render is in progress.
		/// </summary>
		private volatile bool painting = false;
		private ContextMenuStrip ContextMenu;
		private ToolStripMenuItem captureBitmapToolStripMenuItem;

		#endregion

        #region WindowForms-Designer relevant properties

        /// <summary>
        /// The colour and font overrides only redraw, because they affect rendering but not layout.
        /// </summary>
        [Category("Chart")]
        [Browsable(true)]
        [DefaultValue("")]
        [Description("The foreground color of the component")]
        public override Color ForeColor
        {
            get
            {
                return base.ForeColor;
            }
            set
            {
                base.ForeColor = value;
                Redraw();
            }
        }

        [Category("Chart")]
        [Browsable(true)]
        [DefaultValue("")]
        [Description("The background color of the component")]
        public override Color BackColor
        {
            get
            {
                return base.BackColor;
            }
            set
            {
                base.BackColor = value;
                Redraw();
            }
        }

        [Category("Chart")]
        [Browsable(true)]
        [DefaultValue("")]
        [Description("The font of the component")]
        public override Font Font
        {
            get
            {
                return base.Font;
            }
            set
            {
                base.Font = value;
                Redraw();
            }
        }

		/// <summary>
		/// The cached render. It may be null between a Redraw and the next paint; then the
		/// incremental path in Channel.AddPoint is not taken and the capture menu item copies
		/// nothing.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DebuggerHidden]
		public virtual Bitmap Bitmap
		{
			get
			{
				return visualBuffer;
			}
		}

		[Category("Chart")]
		[TypeConverter(typeof(ColorConverter))]
		[Description("The color of the cursor and its cross")]
		public virtual Color CursorColor
		{
			get
			{
				return (Color)GetProperty("CursorColor");
			}
			set
			{
				SetProperty("CursorColor", value);
				Redraw();
			}
		}

		/// <summary>
		/// Recalculates because the master y axis is chosen there.
		/// </summary>
		[Category("Chart")]
		[TypeConverter(typeof(EnumConverter))]
		[Description("The y-orientation of the grid")]
		public virtual GridOrientation Orientation
		{
			get
			{
				return (GridOrientation)GetProperty("Orientation");
			}
			set
			{
				SetProperty("Orientation", value);
				Recalculate();
			}
		}

		/// <summary>
		/// The setter pushes the provider to the x axis and every y axis inside one batch, then
		/// recalculates once more.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual IFormatProvider FormatProvider
		{
			get
			{
				return (IFormatProvider)GetProperty("FormatProvider");
			}
			set
			{
				SetProperty("FormatProvider", value);
				using (new BatchUpdater(this))
				{
					axisx.FormatProvider = value;

					foreach (Axis axis in axesy.Values)
					{
						axis.FormatProvider = value;
					}
				}

				Recalculate();
			}
		}

		[Category("Chart")]
		[TypeConverter(typeof(ColorConverter))]
		[Description("The fore-color of axis.")]
		public virtual Color AxisForeColor
		{
			get
			{
				return (Color)GetProperty("AxisForeColor");
			}
			set
			{
				SetProperty("AxisForeColor", value);
				Redraw();
			}
		}

		/// <summary>
		/// Writes both grid colour entries; reading returns the horizontal one.
		/// </summary>
		[Category("Chart")]
		[Obsolete("Use HorizontalGridColor or VerticalGridColor instead.")]
		[TypeConverter(typeof(ColorConverter))]
		[Description("The color of the grid lines. If the horizontal and vertical grid colors are not equal, the color of the horizontal grid lines is used in the accessor.")]
		public virtual Color GridColor
		{
			get
			{
				return (Color)GetProperty("HorizontalGridColor");
			}
			set
			{
				SetProperty("HorizontalGridColor", value);
				SetProperty("VerticalGridColor", value);
				Redraw();
			}
		}

		[Category("Chart")]
		[TypeConverter(typeof(ColorConverter))]
		[Description("The color of the horizontal grid lines.")]
		public virtual Color HorizontalGridColor
		{
			get
			{
				return (Color)GetProperty("HorizontalGridColor");
			}
			set
			{
				SetProperty("HorizontalGridColor", value);
				Redraw();
			}
		}

		[Category("Chart")]
		[TypeConverter(typeof(ColorConverter))]
		[Description("The color of the vertical grid lines.")]
		public virtual Color VerticalGridColor
		{
			get
			{
				return (Color)GetProperty("VerticalGridColor");
			}
			set
			{
				SetProperty("VerticalGridColor", value);
				Redraw();
			}
		}

		[Category("Chart")]
		[Obsolete("Use HorizontalSubgridColor or VerticalSubgridColor instead.")]
		[TypeConverter(typeof(ColorConverter))]
		[Description("The color of the sub-grid lines. If the horizontal and vertical sub-grid colors are not equal, the color of the horizontal sub-grid lines is used in the accessor.")]
		public virtual Color SubgridColor
		{
			get
			{
				return (Color)GetProperty("HorizontalSubgridColor");
			}
			set
			{
				SetProperty("HorizontalSubgridColor", value);
				SetProperty("VerticalSubgridColor", value);
				Redraw();
			}
		}

		[Category("Chart")]
		[TypeConverter(typeof(ColorConverter))]
		[Description("The color of the horizontal sub-grid lines.")]
		public virtual Color HorizontalSubgridColor
		{
			get
			{
				return (Color)GetProperty("HorizontalSubgridColor");
			}
			set
			{
				SetProperty("HorizontalSubgridColor", value);
				Redraw();
			}
		}

		[Category("Chart")]
		[TypeConverter(typeof(ColorConverter))]
		[Description("The color of the vertical sub-grid lines.")]
		public virtual Color VerticalSubgridColor
		{
			get
			{
				return (Color)GetProperty("VerticalSubgridColor");
			}
			set
			{
				SetProperty("VerticalSubgridColor", value);
				Redraw();
			}
		}

		[Category("Chart")]
		[TypeConverter(typeof(ColorConverter))]
		[Description("The color of the scale lines")]
		public virtual Color ScaleColor
		{
			get
			{
				return (Color)GetProperty("ScaleColor");
			}
			set
			{
				SetProperty("ScaleColor", value);
				Redraw();
			}
		}

		[Category("Chart")]
		[TypeConverter(typeof(ColorConverter))]
		[Description("The color of the sub-scale lines")]
		public virtual Color SubscaleColor
		{
			get
			{
				return (Color)GetProperty("SubscaleColor");
			}
			set
			{
				SetProperty("SubscaleColor", value);
				Redraw();
			}
		}

		/// <summary>
		/// The setter adds no redraw of its own; OnTextChanged recalculates the text box when text
		/// drawing is enabled.
		/// </summary>
		[Category("Chart")]
		[DebuggerHidden]
		[Browsable(true)]
		[DefaultValue("")]
		[Description("The text displayed in the center of the chart")]
		public override string Text
		{
			get
			{
				return base.Text;
			}
			set
			{
				base.Text = value;
			}
		}

		[Category("Chart")]
		[TypeConverter(typeof(ColorConverter))]
		[Description("The foreground color of the text")]
		public virtual Color TextForeColor
		{
			get
			{
				return (Color)GetProperty("TextForeColor");
			}
			set
			{
				SetProperty("TextForeColor", value);
				Redraw();
			}
		}

		[Category("Chart")]
		[TypeConverter(typeof(ColorConverter))]
		[Description("The background color of the text")]
		public virtual Color TextBackColor
		{
			get
			{
				return (Color)GetProperty("TextBackColor");
			}
			set
			{
				SetProperty("TextBackColor", value);
				Redraw();
			}
		}

		[Category("Chart")]
		[TypeConverter(typeof(FontConverter))]
		[Description("The font of the text")]
		public virtual Font TextFont
		{
			get
			{
				return (Font)GetProperty("TextFont");
			}
			set
			{
				SetProperty("TextFont", value);
				Redraw();
			}
		}

		/// <summary>
		/// Recalculates rather than redraws, because the message box is sized from the text.
		/// </summary>
		[Category("Chart")]
		[DefaultValue("")]
		[Description("The message displayed at the top left corner of the chart")]
		public virtual string Message
		{
			get
			{
				return (string)GetProperty("Message");
			}
			set
			{
				SetProperty("Message", value);
				Recalculate();
			}
		}

		[Category("Chart")]
		[TypeConverter(typeof(ColorConverter))]
		[Description("The foreground color of the message")]
		public virtual Color MessageForeColor
		{
			get
			{
				return (Color)GetProperty("MessageForeColor");
			}
			set
			{
				SetProperty("MessageForeColor", value);
				Redraw();
			}
		}

		[Category("Chart")]
		[TypeConverter(typeof(ColorConverter))]
		[Description("The background color of the message")]
		public virtual Color MessageBackColor
		{
			get
			{
				return (Color)GetProperty("MessageBackColor");
			}
			set
			{
				SetProperty("MessageBackColor", value);
				Redraw();
			}
		}

		[Category("Chart")]
		[TypeConverter(typeof(FontConverter))]
		[Description("The font of the message")]
		public virtual Font MessageFont
		{
			get
			{
				return (Font)GetProperty("MessageFont");
			}
			set
			{
				SetProperty("MessageFont", value);
				Recalculate();
			}
		}

		[Category("Chart")]
		[TypeConverter(typeof(FontConverter))]
		[Description("The font of the axes")]
		public virtual Font AxesFont
		{
			get
			{
				return (Font)GetProperty("AxesFont");
			}
			set
			{
				SetProperty("AxesFont", value);
				Recalculate();
			}
		}

		/// <summary>
		/// Read by Channel.AddPoint to choose between drawing a single segment and a full redraw.
		/// </summary>
		[Category("Chart")]
		[Description("When enabled, renders only an additional line when a datapoint is added to a channel. This brings down CPU significantly, however, at a cost of quality loss in the way the curve is rendered.")]
		public bool SmartRenderingEnabled
		{
			get
			{
				return (bool)GetProperty("SmartRenderingEnabled");
			}
			set
			{
				SetProperty("SmartRenderingEnabled", value);
				Redraw();
			}
		}

		/// <summary>
		/// When enabled, curve and milestone values beyond the y range are pinned to the chart
		/// edges instead of being drawn outside and clipped away. Evaluation boxes lying off the
		/// chart are pulled halfway onto it.
		/// </summary>
		[Category("Chart")]
		[DefaultValue(false)]
		[Description("Enables clipping of data.")]
		public bool EnableClipping
		{
			get
			{
				return (bool)GetProperty("EnableClipping");
			}
			set
			{
				SetProperty("EnableClipping", value);
				Redraw();
			}
		}

		#region X-Axis connection

		/// <summary>
		/// These pass straight through to the x axis, whose setters trigger the redraw or
		/// recalculation.
		/// </summary>
		[Category("Chart X Axis")]
		[DisplayName("Name X")]
		[Description("The name of the x axis")]
		public string XAxisName
		{
			get { return axisx.Name; }
			set { axisx.Name = value; }
		}

		[Category("Chart X Axis")]
		[DisplayName("Unit X")]
		[Description("The unit of the x axis")]
		public string XAxisUnit
		{
			get { return axisx.Unit; }
			set { axisx.Unit = value; }
		}

		[Category("Chart X Axis")]
		[DisplayName("Format X")]
		[Description("The format of the x axis")]
		public string XAxisFormat
		{
			get { return axisx.Format; }
			set { axisx.Format = value; }
		}

		[Category("Chart X Axis")]
		[DisplayName("MinLevel X")]
		[Description("The minimum level of the x axis")]
		public double XAxisMinLevel
		{
			get { return axisx.MinLevel; }
			set { axisx.MinLevel = value; }
		}

		[Category("Chart X Axis")]
		[DisplayName("MaxLevel X")]
		[Description("The maximum level of the x axis")]
		public double XAxisMaxLevel
		{
			get { return axisx.MaxLevel; }
			set { axisx.MaxLevel = value; }
		}

		[Category("Chart X Axis")]
		[DisplayName("DefaultMinLevel X")]
		[Description("The default minimum level of the x axis")]
		public double XAxisDefaultMinLevel
		{
			get { return axisx.DefaultMinLevel; }
			set { axisx.DefaultMinLevel = value; }
		}

		[Category("Chart X Axis")]
		[DisplayName("DefaultMaxLevel X")]
		[Description("The default maximum level of the x axis")]
		public double XAxisDefaultMaxLevel
		{
			get { return axisx.DefaultMaxLevel; }
			set { axisx.DefaultMaxLevel = value; }
		}

		[Category("Chart X Axis")]
		[DisplayName("Color X")]
		[Description("The color of the x axis")]
		public Color XAxisColor
		{
			get { return axisx.Color; }
			set { axisx.Color = value; }
		}
		#endregion

		#region Left Y Axis connection

		/// <summary>
		/// A key into the y axes. An id with no axis, such as -1, leaves the left side without an
		/// axis.
		/// </summary>
		[Category("Chart Y Axis Left")]
		[DisplayName("Id Y Left")]
		[Description("The id of the axis to display at the left of the chart")]
		public int AxisLeft
		{
			get
			{
				return (int)GetProperty("AxisLeft");
			}
			set
			{
				SetProperty("AxisLeft", value);
				Recalculate();
			}
		}

		[Category("Chart Y Axis Left")]
		[DisplayName("Name Y Left")]
		[Description("The name of the left y axis")]
		public string LeftYAxisName
		{
			get
			{
				// Each accessor first recalculates, because axisL is resolved only there. Reading
				// one of these properties therefore costs a full layout and redraw.
				Recalculate();
				return axisL != null ? axisL.Name : "";
			}
			set
			{
				Recalculate();
				if (axisL != null)
					axisL.Name = value;
			}
		}

		[Category("Chart Y Axis Left")]
		[DisplayName("Unit Y Left")]
		[Description("The unit of the left y axis")]
		public string LeftYAxisUnit
		{
			get
			{
				Recalculate();
				return axisL != null ? axisL.Unit : "";
			}
			set
			{
				Recalculate();
				if (axisL != null)
					axisL.Unit = value;
			}
		}

		[Category("Chart Y Axis Left")]
		[DisplayName("Format Y Left")]
		[Description("The format of the left y axis")]
		public string LeftYAxisFormat
		{
			get
			{
				Recalculate();
				return axisL != null ? axisL.Format : "";
			}
			set
			{
				Recalculate();
				if (axisL != null)
					axisL.Format = value;
			}
		}

		[Category("Chart Y Axis Left")]
		[DisplayName("MinLevel Y Left")]
		[Description("The minimum level of the left y axis")]
		public double LeftYAxisMinLevel
		{
			get
			{
				Recalculate();
				return axisL != null ? axisL.MinLevel : default(double);
			}
			set
			{
				Recalculate();
				if (axisL != null)
					axisL.MinLevel = value;
			}
		}

		[Category("Chart Y Axis Left")]
		[DisplayName("MaxLevel Y Left")]
		[Description("The maximum level of the left y axis")]
		public double LeftYAxisMaxLevel
		{
			get
			{
				Recalculate();
				return axisL != null ? axisL.MaxLevel : default(double);
			}
			set
			{
				Recalculate();
				if (axisL != null)
					axisL.MaxLevel = value;
			}
		}

		[Category("Chart Y Axis Left")]
		[DisplayName("DefaultMinLevel Y Left")]
		[Description("The default minimum level of the left y axis")]
		public double LeftYAxisDefaultMinLevel
		{
			get
			{
				Recalculate();
				return axisL != null ? axisL.DefaultMinLevel : default(double);
			}
			set
			{
				Recalculate();
				if (axisL != null)
					axisL.DefaultMinLevel = value;
			}
		}

		[Category("Chart Y Axis Left")]
		[DisplayName("DefaultMaxLevel Y Left")]
		[Description("The default maximum level of the left y axis")]
		public double LeftYAxisDefaultMaxLevel
		{
			get
			{
				Recalculate();
				return axisL != null ? axisL.DefaultMaxLevel : default(double);
			}
			set
			{
				Recalculate();
				if (axisL != null)
					axisL.DefaultMaxLevel = value;
			}
		}

		[Category("Chart Y Axis Left")]
		[DisplayName("Color Y Left")]
		[Description("The color of the left y axis")]
		public Color LeftYAxisColor
		{
			get
			{
				Recalculate();
				return axisL != null ? axisL.Color : Color.Transparent;
			}
			set
			{
				Recalculate();
				if (axisL != null)
					axisL.Color = value;
			}
		}

		#endregion

		#region Right Y Axis connection

		[Category("Chart Y Axis Right")]
		[DisplayName("Id Y Right")]
		[Description("The id of the axis to display at the right of the chart")]
		public int AxisRight
		{
			get
			{
				return (int)GetProperty("AxisRight");
			}
			set
			{
				SetProperty("AxisRight", value);
				Recalculate();
			}
		}

		/// <summary>
		/// Shares DrawYAxisRight with the primary right axis; RenderGrid shifts its labels outward.
		/// </summary>
		[Category("Chart Y Axis Right")]
		[DisplayName("Id Y Right")]
		[Description("The id of the axis to display at the right of the chart")]
		public int AxisRight2
		{
			get
			{
				return (int)GetProperty("AxisRight2");
			}
			set
			{
				SetProperty("AxisRight2", value);
				Recalculate();
			}
		}

		[Category("Chart Y Axis Right")]
		[DisplayName("Name Y Right")]
		[Description("The name of the right y axis")]
		public string RightYAxisName
		{
			get
			{
				Recalculate();
				return axisR != null ? axisR.Name : "";
			}
			set
			{
				Recalculate();
				if (axisR != null)
					axisR.Name = value;
			}
		}

		[Category("Chart Y Axis Right")]
		[DisplayName("Unit Y Right")]
		[Description("The unit of the right y axis")]
		public string RightYAxisUnit
		{
			get
			{
				Recalculate();
				return axisR != null ? axisR.Unit : "";
			}
			set
			{
				Recalculate();
				if (axisR != null)
					axisR.Unit = value;
			}
		}

		[Category("Chart Y Axis Right")]
		[DisplayName("Format Y Right")]
		[Description("The format of the right y axis")]
		public string RightYAxisFormat
		{
			get
			{
				Recalculate();
				return axisR != null ? axisR.Format : "";
			}
			set
			{
				Recalculate();
				if (axisR != null)
					axisR.Format = value;
			}
		}

		[Category("Chart Y Axis Right")]
		[DisplayName("MinLevel Y Right")]
		[Description("The minimum level of the right y axis")]
		public double RightYAxisMinLevel
		{
			get
			{
				Recalculate();
				return axisR != null ? axisR.MinLevel : default(double);
			}
			set
			{
				Recalculate();
				if (axisR != null)
					axisR.MinLevel = value;
			}
		}

		[Category("Chart Y Axis Right")]
		[DisplayName("MaxLevel Y Right")]
		[Description("The maximum level of the right y axis")]
		public double RightYAxisMaxLevel
		{
			get
			{
				Recalculate();
				return axisR != null ? axisR.MaxLevel : default(double);
			}
			set
			{
				Recalculate();
				if (axisR != null)
					axisR.MaxLevel = value;
			}
		}

		[Category("Chart Y Axis Right")]
		[DisplayName("DefaultMinLevel Y Right")]
		[Description("The default minimum level of the right y axis")]
		public double RightYAxisDefaultMinLevel
		{
			get
			{
				Recalculate();
				return axisR != null ? axisR.DefaultMinLevel : default(double);
			}
			set
			{
				Recalculate();
				if (axisR != null)
					axisR.DefaultMinLevel = value;
			}
		}

		[Category("Chart Y Axis Right")]
		[DisplayName("DefaultMaxLevel Y Right")]
		[Description("The default maximum level of the right y axis")]
		public double RightYAxisDefaultMaxLevel
		{
			get
			{
				Recalculate();
				return axisR != null ? axisR.DefaultMaxLevel : default(double);
			}
			set
			{
				Recalculate();
				if (axisR != null)
					axisR.DefaultMaxLevel = value;
			}
		}

		[Category("Chart Y Axis Right")]
		[DisplayName("Color Y Right")]
		[Description("The color of the right y axis")]
		public Color RightYAxisColor
		{
			get
			{
				Recalculate();
				return axisR != null ? axisR.Color : Color.Transparent;
			}
			set
			{
				Recalculate();
				if (axisR != null)
					axisR.Color = value;
			}
		}

		#endregion

		/// <summary>
		/// Turning this off stops all painting, because Repaint and OnPaint both check it.
		/// </summary>
		[Category("Chart")]
		[DefaultValue(true)]
		[Description("Displays the visual styles")]
		public bool DrawEnabled
		{
			get
			{
				return (bool)GetProperty("DrawEnabled");
			}
			set
			{
				SetProperty("DrawEnabled", value);
				Recalculate();
			}
		}

		[Category("Chart")]
		[DefaultValue(true)]
		[Description("Displays the box around the chart region")]
		public bool DrawChartBox
		{
			get
			{
				return (bool)GetProperty("DrawChartBox");
			}
			set
			{
				SetProperty("DrawChartBox", value);
				Recalculate();
			}
		}

		[Category("Chart")]
		[DefaultValue(true)]
		[Description("Displays the cursor and its cross")]
		public bool DrawCursor
		{
			get
			{
				return (bool)GetProperty("DrawCursor");
			}
			set
			{
				SetProperty("DrawCursor", value);
				Recalculate();
			}
		}

		[Category("Chart")]
		[DefaultValue(true)]
		[Description("Displays the message")]
		public bool DrawMessage
		{
			get
			{
				return (bool)GetProperty("DrawMessage");
			}
			set
			{
				SetProperty("DrawMessage", value);
				Recalculate();
			}
		}

		[Category("Chart")]
		[DefaultValue(true)]
		[Description("Displays the text")]
		public bool DrawText
		{
			get
			{
				return (bool)GetProperty("DrawText");
			}
			set
			{
				SetProperty("DrawText", value);
				Recalculate();
			}
		}

		/// <summary>
		/// A redraw is enough, because channels do not change the layout.
		/// </summary>
		[Category("Chart")]
		[DefaultValue(true)]
		[Description("Displays the channels")]
		public bool DrawChannels
		{
			get
			{
				return (bool)GetProperty("DrawChannels");
			}
			set
			{
				SetProperty("DrawChannels", value);
				Redraw();
			}
		}

		[Category("Chart")]
		[DefaultValue(true)]
		[Description("Displays small marks indicating a channel")]
		public bool DrawChannelsMark
		{
			get
			{
				return (bool)GetProperty("DrawChannelsMark");
			}
			set
			{
				SetProperty("DrawChannelsMark", value);
				Redraw();
			}
		}

		[Category("Chart")]
		[DefaultValue(true)]
		[Description("Displays the unit of the y axes")]
		public bool DrawUnits
		{
			get
			{
				return (bool)GetProperty("DrawUnits");
			}
			set
			{
				SetProperty("DrawUnits", value);
				Recalculate();
			}
		}

		[Category("Chart")]
		[DefaultValue(true)]
		[Description("Displays the axes grids")]
		public bool DrawGrid
		{
			get
			{
				return (bool)GetProperty("DrawGrid");
			}
			set
			{
				SetProperty("DrawGrid", value);
				Recalculate();
			}
		}

		[Category("Chart")]
		[DefaultValue(true)]
		[Description("Displays the axes subgrid")]
		public bool DrawSubGrid
		{
			get
			{
				return (bool)GetProperty("DrawSubGrid");
			}
			set
			{
				SetProperty("DrawSubGrid", value);
				Recalculate();
			}
		}

		[Category("Chart")]
		[DefaultValue(true)]
		[Description("Displays the axes scale")]
		public bool DrawScale
		{
			get
			{
				return (bool)GetProperty("DrawScale");
			}
			set
			{
				SetProperty("DrawScale", value);
				Recalculate();
			}
		}

		[Category("Chart")]
		[DefaultValue(true)]
		[Description("Displays the scale indicators")]
		public bool DrawScaleIndicators
		{
			get
			{
				return (bool)GetProperty("DrawScaleIndicators");
			}
			set
			{
				SetProperty("DrawScaleIndicators", value);
				Recalculate();
			}
		}

		[Category("Chart")]
		[DefaultValue(true)]
		[Description("Displays the sub-scale indicators")]
		public bool DrawSubscaleIndicators
		{
			get
			{
				return (bool)GetProperty("DrawSubscaleIndicators");
			}
			set
			{
				SetProperty("DrawSubscaleIndicators", value);
				Recalculate();
			}
		}

		[Category("Chart")]
		[DefaultValue(true)]
		[Description("Displays a shade at the right bottom corner")]
		public bool DrawShade
		{
			get
			{
				return (bool)GetProperty("DrawShade");
			}
			set
			{
				SetProperty("DrawShade", value);
				Recalculate();
			}
		}

		#region X-Axis drawing

		[Category("Chart X Axis")]
		[DefaultValue(true)]
		[DisplayName("Draw X")]
		[Description("Displays the x axis")]
		public bool DrawXAxis
		{
			get
			{
				return (bool)GetProperty("DrawXAxis");
			}
			set
			{
				SetProperty("DrawXAxis", value);
				Recalculate();
			}
		}
		#endregion

		#region Draw Y Left Axis

		[Category("Chart Y Axis Left")]
		[DefaultValue(true)]
		[DisplayName("Draw Y Left")]
		[Description("Displays the left y axis")]
		public bool DrawYAxisLeft
		{
			get
			{
				return (bool)GetProperty("DrawYAxisLeft");
			}
			set
			{
				SetProperty("DrawYAxisLeft", value);
				Recalculate();
			}
		}

		#endregion

		#region Draw Y Right Axis

		[Category("Chart Y Axis Right")]
		[DefaultValue(true)]
		[DisplayName("Draw Y Right")]
		[Description("Displays the right y axis")]
		public bool DrawYAxisRight
		{
			get
			{
				return (bool)GetProperty("DrawYAxisRight");
			}
			set
			{
				SetProperty("DrawYAxisRight", value);
				Recalculate();
			}
		}

		#endregion

		/// <summary>
		/// Only the y axes; the x axis is held separately.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IEnumerable<Axis> Axes
		{
			get
			{
				return new List<Axis>(axesy.Values);
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IEnumerable<Channel> Channels
		{
			get
			{
				return new List<Channel>(channels.Values);
			}
		}

		/// <summary>
		/// The y axis chosen by Orientation in the last Recalculate; its grid lines cover the
		/// chart.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DebuggerHidden]
		public Axis MasterYAxis
		{
			get
			{
				return axisY;
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DebuggerHidden]
		public Axis XAxis
		{
			get
			{
				return axisx;
			}
		}

		/// <summary>
		/// The setter stores only the id. The axis takes effect through the recalculation that
		/// AxisRight triggers.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DebuggerHidden]
		public Axis RightYAxis
		{
			get
			{
				return axisR;
			}
			set
			{
				int id = -1;
				if (value != null)
				{
					id = value.Id;
				}
				AxisRight = id;
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DebuggerHidden]
		public Axis LeftYAxis
		{
			get
			{
				return axisL;
			}
			set
			{
				int id = -1;
				if (value != null)
				{
					id = value.Id;
				}
				AxisLeft = id;
			}
		}

		/// <summary>
		/// Copies of the layout rectangles from the last Recalculate.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DebuggerHidden]
		protected internal virtual Rectangle ChartRegion
		{
			get
			{
				return new Rectangle(chartRegion.Location, chartRegion.Size);
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DebuggerHidden]
		protected internal virtual Rectangle CanvasRegion
		{
			get
			{
				return new Rectangle(canvasRegion.Location, canvasRegion.Size);
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DebuggerHidden]
		protected internal virtual Rectangle MessageRegion
		{
			get
			{
				return new Rectangle(messageRegion.Location, messageRegion.Size);
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DebuggerHidden]
		protected internal virtual Rectangle TextRegion
		{
			get
			{
				return new Rectangle(textRegion.Location, textRegion.Size);
			}
		}

		/// <summary>
		/// True for a non-null, non-empty message; TextSet follows the same rule for Text.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DebuggerHidden]
		public bool MessageSet
		{
			get
			{
				string value = Message;
				return value != null && value.Length > 0;
			}
		}

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DebuggerHidden]
		public bool TextSet
		{
			get
			{
				string value = Text;
				return value != null && value.Length > 0;
			}
		}

		#endregion

		#region construction

		public Chart()
		{
			// Raises the update counter so the property and layout work below does not paint a
			// half-built control.
			BeginInit();

			// The property bag must exist before InitializeAxes, which reads FormatProvider from
			// it, and the axes must exist before Recalculate.
			InitializeProperties();
			InitializeComponent();
			InitializeAxes();

			// Channels must exist before EndInit, whose repaint renders them.
			channels = new SortedList<int, Channel>();

			SetStyle(ControlStyles.SupportsTransparentBackColor, false);

			// With user painting, double buffering and Opaque set, OnPaint alone draws every pixel
			// and no separate background pass is needed.
			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.ResizeRedraw, true);
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.Opaque, true);

			// Any layout pass, such as a resize, recalculates the regions.
			Layout += new LayoutEventHandler(OnLayoutChanged);
			PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);

			Recalculate();

			// Brings the counter back to zero, which triggers the first repaint.
			EndInit();
		}

		/// <summary>
		/// Seeds every key the property accessors read. GetProperty throws KeyNotFoundException for
		/// any key left out.
		/// </summary>
		private void InitializeProperties()
		{
			properties = new PropertyCollection();
			properties["SmartRenderingEnabled"] = true;
			properties["DrawEnabled"] = true;

			// global charts fields initialization
			properties["DrawChartBox"] = true;
			properties["DrawCursor"] = true;
			properties["DrawMessage"] = true;
			properties["DrawText"] = true;

			// chart fields initialization
			properties["DrawChannels"] = true;
			properties["DrawChannelsMark"] = true;
			properties["DrawUnits"] = true;
			properties["DrawGrid"] = true;
			properties["DrawSubGrid"] = true;
			properties["DrawScale"] = true;
			properties["DrawScaleIndicators"] = true;
			properties["DrawSubscaleIndicators"] = true;

			properties["DrawYAxisLeft"] = true;
			properties["DrawYAxisRight"] = true;

			properties["DrawXAxis"] = true;
			properties["DrawShade"] = true;

			properties["AxesFont"] = new Font("Arial Unicode MS", 10f);

			properties["Message"] = null;
			properties["MessageForeColor"] = Color.Black;
			properties["MessageBackColor"] = Color.White;
			properties["MessageFont"] = new Font("Arial Unicode MS", 32f, FontStyle.Bold);
			
			properties["TextForeColor"] = Color.Black;
			properties["TextBackColor"] = Color.White;
			// TextFont starts as the control's font at construction time.
			properties["TextFont"] = Font;

			properties["CursorColor"] = Color.Turquoise;

			properties["Orientation"] = GridOrientation.Left;

			// The initial format provider for all axes, handed to them in InitializeAxes.
			properties["FormatProvider"] = new CultureInfo("en-US");

			// axes fileds initializtation
			properties["AxisForeColor"] = Color.Black;
			properties["HorizontalGridColor"] = Color.Gray;
			properties["VerticalGridColor"] = Color.Gray;
			properties["HorizontalSubgridColor"] = Color.LightGray;
			properties["VerticalSubgridColor"] = Color.LightGray;
			properties["ScaleColor"] = Color.Black;
			properties["SubscaleColor"] = Color.Black;

			// Default selection: y axis 0 on the left, 1 on the right, 3 as the second right axis.
			properties["AxisLeft"] = 0;
			// Axis 2 exists but is not shown until one of these ids is changed.
			properties["AxisRight"] = 1;
			properties["AxisRight2"] = 3;

			properties["EnableClipping"] = false;
		}

		/// <summary>
		/// Creates the default y axes 0 to 3 with ranges 0 to 20, 500 to 1000, -50 to 50 and 0 to
		/// 100. All are Transparent, so their labels use AxisForeColor and they add no border
		/// lines.
		/// </summary>
		private void InitializeAxes()
		{
			axesy = new SortedList<int, Axis>();
			axesy.Add(0, new Axis(this, 0, Alignment.Left, "Y0", "<unit>", "0.0", FormatProvider, 0, 20, Color.Transparent));
			axesy.Add(1, new Axis(this, 1, Alignment.Right, "Y1", "<unit>", "0.00", FormatProvider, 500, 1000, Color.Transparent));
			axesy.Add(2, new Axis(this, 2, Alignment.Left, "Y2", "<unit>", "0", FormatProvider, -50, 50, Color.Transparent));
			axesy.Add(3, new Axis(this, 3, Alignment.Right, "Y3", "<unit>", "0.000", FormatProvider, 0, 100, Color.Transparent));

			// The x axis spans 0 to 10 by default.
			axisx = new Axis(this, 0, Alignment.Bottom, "Time", "s", "0.0", FormatProvider, 0, 10, Color.Transparent);
		}

		private void OnLayoutChanged(object sender, LayoutEventArgs e)
		{
			Recalculate();
		}

		private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
		}

		/// <summary>
		/// Copies the cached render to the clipboard. Failures, including a missing bitmap, are
		/// swallowed.
		/// </summary>
		private void captureBitmapToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				Clipboard.SetDataObject(Bitmap, true);
			}
			catch (Exception ex)
			{
				string message = ex.Message;
			}
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter(e);
			Cursor = Cursors.Cross;
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			Cursor = Cursors.Default;

			// The sentinel makes RenderCursor skip the crosshair on the redraw below.
			mouse = new Point(-1, -1);
			if (DrawEnabled && DrawCursor)
			{
				Redraw();
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);

			Point oldmouse = mouse;
			mouse = new Point(e.X, e.Y);

			// Redraws when the pointer is inside the chart now or was inside before, so leaving
			// the chart area once removes the crosshair. Each such move renders the whole bitmap
			// again, because the cursor is part of it.
			bool oldhasbeenset = chartRegion.Contains(oldmouse);
			bool newhasbeenset = chartRegion.Contains(mouse);

			if (DrawEnabled && DrawCursor && (newhasbeenset || oldhasbeenset))
			{
				Redraw();
			}
		}
		
		/// <summary>
		/// Recalculates to size the text box for the new text.
		/// </summary>
		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			if (DrawEnabled && DrawText)
			{
				Recalculate();
			}
		}

		#region notifications

		protected virtual void RaisePropertyChanged(PropertyChangedEventArgs e)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, e);
		}

		/// <summary>
		/// Called from RenderCursor during rendering, so handlers run inside the paint.
		/// </summary>
		protected virtual void RaiseCrossXChanged(CrossXChangedEventArgs e)
		{
			if (CrossXChanged != null)
				CrossXChanged(this, e);
		}

		[Conditional("DIAGNOSTICS")]
		internal void RaiseDiagnosticsPublished(DiagnosticsEventArgs e)
		{
		}

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Fired when the mouse is above a axis. Provides the x-value of the axis.
		/// </summary>
		public event CrossXChangedEventHandler CrossXChanged;

		#endregion

		#region dynamic properties handling for designer-controllability as well as sharing with mapping systems

		/// <summary>
		/// Stores value under key and raises PropertyChanged only if it differs from the current
		/// entry. Two nulls count as equal; otherwise Equals decides. A new key is always added and
		/// reported. Returns whether anything changed, though the property setters redraw or
		/// recalculate either way.
		/// </summary>
		protected virtual bool SetProperty(string key, object value)
		{
			if (key == null)
			{
				throw new System.ArgumentNullException();
			}
			bool changed = false;
			if (properties.ContainsKey(key))
			{
				object oldValue = properties[key];
				if (((oldValue == null) || !oldValue.Equals(value)) && ((oldValue != null) || (null != value)))
				{
					properties[key] = value;
					changed = true;
				}
			}
			else
			{
				properties.Add(key, value);
				changed = true;
			}
			if (changed)
			{
				RaisePropertyChanged(new PropertyChangedEventArgs(key));
			}
			return changed;
		}

		/// <summary>
		/// Throws for a null key and for any key that was never stored.
		/// </summary>
		protected virtual object GetProperty(string key)
		{
			if (key == null)
			{
				throw new System.ArgumentNullException();
			}
			if (!properties.ContainsKey(key))
			{
				throw new System.Collections.Generic.KeyNotFoundException(key);
			}
			return properties[key];
		}

		#endregion

		#region ISupportInitalize implementation

		/// <summary>
		/// BeginInit and EndInit map onto the update counter, so designer initialization is batched
		/// into a single repaint.
		/// </summary>
		public void BeginInit()
		{
			BeginUpdate();
		}

		public void EndInit()
		{
			EndUpdate();
		}

		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
				components = null;
			}

			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.ContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.captureBitmapToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.ContextMenu.SuspendLayout();
			this.SuspendLayout();
			// 
			// ContextMenu
			// 
			this.ContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.captureBitmapToolStripMenuItem});
			this.ContextMenu.Name = "ContextMenu";
			this.ContextMenu.Size = new System.Drawing.Size(158, 48);
			// 
			// captureBitmapToolStripMenuItem
			// 
			this.captureBitmapToolStripMenuItem.Name = "captureBitmapToolStripMenuItem";
			this.captureBitmapToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
			this.captureBitmapToolStripMenuItem.Text = "Capture Bitmap";
			this.captureBitmapToolStripMenuItem.Click += new System.EventHandler(this.captureBitmapToolStripMenuItem_Click);
			// 
			// Chart
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ContextMenuStrip = this.ContextMenu;
			this.Name = "Chart";
			this.Size = new System.Drawing.Size(608, 510);
			this.ContextMenu.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion

		#endregion

		#region calculation routine

		/// <summary>
		/// Lays out the control, rescales the axes, then redraws. It computes the canvas, resolves
		/// the axes from their ids, reserves label space on each side, and derives the chart area.
		/// It then picks the master y axis, runs CalculateScales on the x axis and every y axis,
		/// and sizes the text and message boxes.
		/// </summary>
		protected virtual void Recalculate()
		{
            // Stays false if the chart area does not fit, in which case OnRender only clears.
            shouldrender = false;
			// This graphics object is used only to measure strings; nothing is drawn with it.
			using (Graphics graphics = CreateGraphics())
			{
				// calculate available area
				int shadeoff = 0;
				// DrawShade keeps one pixel free at the right and bottom of the canvas.
				if (this.DrawShade)
					shadeoff = 1;
				canvasRegion = new Rectangle(new Point(0, 0), new Size(ClientSize.Width - shadeoff, ClientSize.Height - shadeoff));

				// available y alignment axis
				axisL = null;
				axisR = null;
                axisR2 = null;
				axisY = null;

				// determine offset from canvas area to chart area
				int left = 10, right = 10, right2 = 10, top = 10, bottom = 10;

				// A side without a drawn axis keeps a 10 pixel margin. The second right axis adds
				// its own margin, which is 10 when that axis is absent.
				if (axesy.ContainsKey(AxisLeft))
				{
					axisL = axesy[AxisLeft];
					if (this.DrawYAxisLeft)
					{
						left = axisL.CalculateOffset(graphics, Chart.SizeRange.Width, 20, AxesFont);
					}
				}
				if (axesy.ContainsKey(AxisRight))
				{
					axisR = axesy[AxisRight];
					if (this.DrawYAxisRight)
					{
						right = axisR.CalculateOffset(graphics, Chart.SizeRange.Width, 20, AxesFont);
					}
				}

                if (axesy.ContainsKey(AxisRight2))
                {
                    axisR2 = axesy[AxisRight2];
                    if (this.DrawYAxisRight)
                    {
                        right2 = axisR2.CalculateOffset(graphics, Chart.SizeRange.Width, 20, AxesFont);
                    }
                }

				// The bottom margin always comes from the x axis labels, even when DrawXAxis is
				// off.
				bottom = axisx.CalculateOffset(graphics, Chart.SizeRange.Height, 20, AxesFont);

				// calculate chart area
				chartRegion = new Rectangle(canvasRegion.Location, canvasRegion.Size);
				if ((left + right + right2 < chartRegion.Width) && (top + bottom < chartRegion.Height))
				{
                    shouldrender = true;

                    chartRegion.X += left;
					// The canvas starts at 0, so X equals left and the width becomes the canvas
					// width minus all three side margins. Example: a 600 by 400 canvas with left
					// 48, right 52, right2 58, top 10 and bottom 35 gives a chart at (48, 10)
					// sized 442 by 355.
					chartRegion.Width -= (chartRegion.X  + right + right2);
				    chartRegion.Y += top;
					chartRegion.Height -= (chartRegion.Y  + bottom);

                    // store master axis
                    switch (Orientation)
					{
						case GridOrientation.Left:
							axisY = axisL;
							break;
						case GridOrientation.Right:
							axisY = axisR;
							break;
					}

	                // Without scales no labels need room, so the chart fills the canvas minus 5
	                // pixels on every side.
	                if (!DrawScale)
	                {
	                    chartRegion = new Rectangle(canvasRegion.Left + 5, canvasRegion.Top + 5, canvasRegion.Width - 10, canvasRegion.Height - 10);
	                }

	                // calculate scales
					using (Brush brush = new SolidBrush(ForeColor))
					{
						// All y axes are scaled, not only the displayed ones, so channels on any
						// axis map to pixels.
						axisx.CalculateScales(graphics, AxesFont, brush, chartRegion);
                        foreach (var axis in axesy.Values)
                        {
                            axis.CalculateScales(graphics, AxesFont, brush, chartRegion);
                        }
					}
				}

				// calculate text region
				textRegion = new Rectangle(-1, -1, -1, -1);
				if (TextSet)
				{
					SizeF textsize = graphics.MeasureString(Text, TextFont);
					// The text box gets 100 pixels of horizontal and 50 of vertical padding, is
					// capped at 80 percent of the chart, and is centred. Example: text measuring
					// 200 by 20 in a 442 by 355 chart gives a 300 by 70 box at (119, 152), because
					// Math.Round rounds 142.5 to the even 142.
					textsize.Width += 100;
					float maxwidth = chartRegion.Width * 0.8f;	// because of the text-to-width ratio
					if (textsize.Width > maxwidth)
						textsize.Width = maxwidth;
					textsize.Height += 50;
					float maxheight = chartRegion.Height * 0.8f;	// because of the text-to-height ratio
					if (textsize.Height > maxheight)
						textsize.Height = maxheight;

					int x = chartRegion.Left + Convert.ToInt32(Math.Round((chartRegion.Width - textsize.Width) / 2));
					int y = chartRegion.Top + Convert.ToInt32(Math.Round((chartRegion.Height - textsize.Height) / 2));

					textRegion = new Rectangle(new Point(x, y), textsize.ToSize());
				}

				// calculate message region
				messageRegion = new Rectangle(-1, -1, -1, -1);
				// The message box sits 10 pixels inside the chart's top left corner, with 10
				// pixels of padding on each side of the text.
				if (MessageSet)
				{
					int x = chartRegion.X + 10;
					int y = chartRegion.Y + 10;

					SizeF size = graphics.MeasureString(Message, MessageFont);
					int width = Convert.ToInt32(size.Width) + 20;
					int height = Convert.ToInt32(size.Height) + 20;

					messageRegion = new Rectangle(x, y, width, height);
				}

				// redraw
				Redraw();
			}
		}

		/// <summary>
		/// Throws away the cached render and invalidates the control. Repaint then paints at once,
		/// unless a batch is open or a paint is already running.
		/// </summary>
		public virtual void Redraw()
		{
			if (visualBuffer != null)
				visualBuffer.Dispose();
			visualBuffer = null;
			Invalidate();
			Repaint();
		}

		#endregion
		
		#region rendering routine

		/// <summary>
		/// Renders the whole scene into the cached bitmap, in stacking order: x axis, master y
		/// grid, side scales, channels and their legend stubs, text, message, cursor, and chart
		/// box.
		/// </summary>
		protected virtual void OnRender(Graphics graphics)
		{
			graphics.SmoothingMode = SmoothingMode.AntiAlias;
			graphics.PageUnit = GraphicsUnit.Pixel;

			// The bitmap is cleared to BackColor first, because it is later drawn opaquely over
			// the control.
			graphics.Clear(BackColor);

			if (shouldrender)
			{
				using (Pen pen = new Pen(ForeColor))
				{
					using (Pen cursorPen = new Pen(CursorColor))
					{
						using (Pen textpen = new Pen(ForeColor, 2f))
						{
							using (Pen messagepen = new Pen(ForeColor, 2f))
							{
								using (Brush chartbackbrush = new SolidBrush(BackColor))
								{
									using (Brush textbrush = new SolidBrush(TextForeColor))
									{
										using (Brush textbackbrush = new SolidBrush(TextBackColor))
										{
											using (Brush messagetextbrush = new SolidBrush(MessageForeColor))
											{
												using (Brush messagebackbrush = new SolidBrush(MessageBackColor))
												{
													using (Brush brush = new SolidBrush(ForeColor))
													{
														// The x axis gets every enabled part, the master y
														// axis only its grid lines, and the left and right
														// axes only their scales. Each horizontal grid line
														// is therefore drawn once.
														DrawSet? drawset = GetDrawSet(DrawGrid, DrawSubGrid, DrawScale);

														// draw x-axis values and grids
														if (DrawXAxis && drawset != null)
														{
															axisx.RenderGrid(graphics, AxesFont, brush, chartRegion, canvasRegion, drawset.Value);
														}

														// draw grids of the master y-axis
														drawset = GetDrawSet(DrawGrid, DrawSubGrid, false);
														if (axisY != null && drawset != null)
														{
															axisY.RenderGrid(graphics, AxesFont, brush, chartRegion, canvasRegion, drawset.Value);
														}

														// draw left y-axis
														drawset = GetDrawSet(false, false, DrawScale);
														if (axisL != null && drawset != null && DrawYAxisLeft)
														{
															axisL.RenderGrid(graphics, AxesFont, brush, chartRegion, canvasRegion, drawset.Value);
														}

														// draw right y-axis
														if (axisR != null && drawset != null && DrawYAxisRight)
														{
															axisR.RenderGrid(graphics, AxesFont, brush, chartRegion, canvasRegion, drawset.Value);
														}

                                                        // draw second right y-axis
                                                        if (axisR2 != null && drawset != null && DrawYAxisRight)
                                                        {
                                                            // The last argument is always true here, which
                                                            // shifts the second right axis labels 40 pixels out.
                                                            axisR2.RenderGrid(graphics, AxesFont, brush, chartRegion, canvasRegion, drawset.Value, axisR2 != null);
                                                        }

                                                        // draw content
                                                        if (DrawChannels)
														{
															RenderChannels(graphics, AxesFont, brush, chartRegion, canvasRegion, true);
															// Legend stubs appear only for channels on axisL or
															// axisR.
															if (DrawChannelsMark)
																RenderChannelsColor(graphics, axisL, axisR, chartRegion, canvasRegion);
														}

														// draw text
														if (DrawText)
															RenderText(graphics, Text, TextFont, textpen, textbrush, textbackbrush, textRegion, chartRegion, canvasRegion);

														// draw message
														if (DrawMessage)
															RenderMessage(graphics, Message, MessageFont, messagepen, messagetextbrush, messagebackbrush, messageRegion, chartRegion, canvasRegion);

														// draw cursor
														if (DrawCursor)
															RenderCursor(graphics, cursorPen, AxesFont, brush, chartRegion, canvasRegion, mouse, axisL, axisR);

														// draw chart region
														if (DrawChartBox)
															RenderRegion(graphics, pen, chartRegion, canvasRegion);
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Legend stubs start 8 pixels above the chart and 10 pixels outside each side. A failure
		/// stops the remaining stubs.
		/// </summary>
		private void RenderChannelsColor(Graphics graphics, Axis axisLeft, Axis axisRight, Rectangle chart, Rectangle canvas)
		{
			try
			{
				int y = chart.Top - 8;
				int xleft = chart.Left - 10;
				int xright = chart.Right + 10;

				foreach (Channel channel in channels.Values)
				{
					channel.RenderChannelColor(graphics, axisLeft, axisRight, chart, canvas, ref y, ref xleft, ref xright);
				}
			}
			catch (Exception ex)
			{
				string message = "failure rendering channel colors: " + ex.Message;
			}
		}

		private void RenderChannels(Graphics graphics, Font font, Brush brush, Rectangle chart, Rectangle canvas, bool includePoints)
		{
			try
			{
				graphics.SetClip(chart);

				// A bottom-centred text format; RenderEvaluations places its labels with it.
				StringFormat format = new StringFormat();	// center aligned format
				format.LineAlignment = StringAlignment.Far;
				format.Alignment = StringAlignment.Center;
				foreach (Channel channel in channels.Values)
				{
					channel.RenderChannel(graphics, font, brush, chart, canvas, format, includePoints);
				}

				graphics.SetClip(canvas);
			}
			catch (Exception ex)
			{
				string message = "failure rendering channels: " + ex.Message;
			}
		}

		/// <summary>
		/// While the mouse is inside the chart area, draws the crosshair and a readout of the
		/// values under the mouse, and raises CrossXChanged.
		/// </summary>
		private void RenderCursor(Graphics graphics, Pen pen, Font font, Brush brush, Rectangle region, Rectangle canvas, Point cursor, Axis axisL, Axis axisR)
		{
			try
			{
				if (region.Contains(cursor))
				{
					int left = cursor.X - region.Left;
					int bottom = region.Bottom - cursor.Y;

					string text = string.Empty;

					try
					{
						StringFormat format = new StringFormat();
						format.LineAlignment = StringAlignment.Center;
						format.Alignment = StringAlignment.Center;

						if (axisL != null)
						{
							// The value is the pixels above the bottom divided by Scale, plus
							// MinLevel. Example: with Scale 20 and MinLevel 0, a point 100 pixels
							// up reads 5.0.
							double y = (bottom / axisL.Scale + axisL.MinLevel);
							text +=
								String.Format("[ {0} {1} ]",
									y.ToString(axisL.Format, axisL.FormatProvider),
									axisL.Unit);
						}

						double x = (left / axisx.Scale + axisx.MinLevel);
						string s = x.ToString(axisx.Format, axisx.FormatProvider);
						text +=
							String.Format("[ {0} {1} ]",
								s,
								axisx.Unit);

						if (axisR != null)
						{
							double y = (bottom / axisR.Scale + axisR.MinLevel);
							text +=
								String.Format("[ {0} {1} ]",
									y.ToString(axisR.Format, axisR.FormatProvider),
									axisR.Unit);
						}

						// Raised on every render while the cursor is inside the chart, not only
						// when x changes.
						RaiseCrossXChanged(new CrossXChangedEventArgs(cursor.X, cursor.Y, x));

						// The readout is centred over the chart, halfway between the canvas top
						// and the chart top.
						graphics.DrawString
						(text,
							font,
							brush,
							region.Left + region.Width / 2,
							region.Top / 2,
							format
						);
					}
					catch (Exception ex)
					{
						string message = "failure rendering cursor info: " + ex.Message;
					}

					graphics.SetClip(region);

					// Full-height and full-width lines through the cursor, plus a 6 pixel square,
					// all clipped to the chart.
					graphics.DrawLine(pen, cursor.X, region.Top, cursor.X, region.Bottom);
					graphics.DrawLine(pen, region.Left, cursor.Y, region.Right, cursor.Y);
					graphics.DrawRectangle(pen, cursor.X - 3, cursor.Y - 3, 6, 6);

					graphics.SetClip(canvas);
				}
			}
			catch (Exception ex)
			{
				string message = "failure rendering cursor: " + ex.Message;
			}
		}

		/// <summary>
		/// Draws a filled box, a border and centred text, clipped to the chart, and nothing for
		/// empty text. RenderText works the same way and is also called from Channel.AddPoint.
		/// </summary>
		private void RenderMessage(Graphics graphics, string message, Font font, Pen pen, Brush textBrush, Brush bgBrush, Rectangle region, Rectangle chart, Rectangle canvas)
		{
			try
			{
				if (message != null && message.Length > 0)
				{
					graphics.SetClip(chart);

					StringFormat format = new StringFormat();
					format.LineAlignment = StringAlignment.Center;
					format.Alignment = StringAlignment.Center;

					graphics.FillRectangle(bgBrush, region);
					graphics.DrawRectangle(pen, region);
					graphics.DrawString(message, font, textBrush, region, format);

					graphics.SetClip(canvas);
				}
			}
			catch (Exception ex)
			{
				string content = "failure rendering message: " + ex.Message;
			}
		}

		private void RenderRegion(Graphics graphics, Pen pen, Rectangle region, Rectangle canvas)
		{
			try
			{
				// note: we draw the chartregion outside the clipped region. this is to ensure the colored chartregion is overdrawn when the
				// chart needs refreshing, wich it will do.
				graphics.SetClip(new Rectangle(region.X - 1, region.Y - 1, region.Width + 2, region.Height + 2));
				// DrawRectangle puts the right and bottom edges at X + Width and Y + Height, one
				// pixel outside region, and the enlarged clip keeps those edges visible.
				graphics.DrawRectangle(pen, region);

				graphics.SetClip(canvas);
			}
			catch (Exception ex)
			{
				string content = "failure rendering region: " + ex.Message;
			}
		}

		private void RenderText(Graphics graphics, string text, Font font, Pen pen, Brush textBrush, Brush bgBrush, Rectangle region, Rectangle chart, Rectangle canvas)
		{
			try
			{
				if (text != null && text.Length > 0)
				{
					graphics.SetClip(chart);

					StringFormat format = new StringFormat();
					format.LineAlignment = StringAlignment.Center;
					format.Alignment = StringAlignment.Center;

					graphics.FillRectangle(bgBrush, region);
					graphics.DrawRectangle(pen, region);
					graphics.DrawString(text, font, textBrush, region, format);

					graphics.SetClip(canvas);
				}
			}
			catch (Exception ex)
			{
				string content = "failure rendering text: " + ex.Message;
			}
		}

		/// <summary>
		/// Returns null when nothing is enabled, otherwise the OR of the enabled flags. Example:
		/// (false, true, true) gives SubGrid | Scale.
		/// </summary>
		private static DrawSet? GetDrawSet(bool grid, bool subgrid, bool scale)
		{
			DrawSet? set = null;

			if (grid || subgrid || scale)
			{
				DrawSet flags = DrawSet.Grid;
				
				if (grid)
					flags = DrawSet.Grid;
				else if (subgrid)
					flags = DrawSet.SubGrid;
				else if (scale)
					flags = DrawSet.Scale;

				if (grid)
					flags |= DrawSet.Grid;

				if (subgrid)
					flags |= DrawSet.SubGrid;

				if (scale)
					flags |= DrawSet.Scale;

				set = flags;
			}

			return set;
		}		

		/// <summary>
		/// Control.Update paints pending invalid areas synchronously. It is skipped while drawing
		/// is off, a batch is open, or a paint is running.
		/// </summary>
		public virtual void Repaint()
		{
			if (DrawEnabled && update == 0 && !painting)
			{
				Update();
			}
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			// do nothing, so that we don't blind the rendering with gray from winforms-base-class
		}

		/// <summary>
		/// Paints nothing while a batch is open; EndUpdate repaints once the batch closes. Failures
		/// are swallowed and the painting flag is reset afterwards.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			if (DrawEnabled && update == 0 && !painting)
			{
				try
				{
					painting = true;
					RenderCanvas(e.Graphics, e.ClipRectangle);
				}
				catch (Exception ex)
				{
					string message = "failure OnPaint: " + ex.Message;
				}
				painting = false;
			}
		}

		private void RenderCanvas(Graphics graphics, Rectangle clip)
		{
			// Clips to the invalid area, so a partial invalidation from AddPoint copies only that
			// part of the bitmap.
			graphics.SetClip(clip);

			if (visualBuffer == null)
			{
				// Renders the scene once per Redraw into a 24 bit bitmap the size of the canvas.
				// Bitmap throws for a zero or negative size, as for a control shrunk to nothing,
				// and OnPaint's catch absorbs the exception.
				visualBuffer = new Bitmap(canvasRegion.Width, canvasRegion.Height, PixelFormat.Format24bppRgb);
				using (Graphics newgraphics = Graphics.FromImage(visualBuffer))
				{
					OnRender(newgraphics);
				}
			}

			// The bitmap is drawn at the canvas position, so canvas and control coordinates are
			// the same.
			graphics.DrawImage(visualBuffer, canvasRegion);
		}

		#endregion

		#region stitching

		/// <summary>
		/// The counter saturates at long.MaxValue instead of overflowing.
		/// </summary>
		public void BeginUpdate()
		{
			if (update < long.MaxValue)
				update++;
		}

		/// <summary>
		/// The counter never goes below zero. Any call that leaves it at zero repaints, including
		/// an unmatched one.
		/// </summary>
		public void EndUpdate()
		{
			if (update > 0)
				update--;
			if (update == 0)
				Repaint();
		}

		#endregion

		#region channel data handling

		public Channel GetChannel(int id)
		{
			if (channels.ContainsKey(id))
				return channels[id];
			return null;
		}

		public Channel AddChannel(int id, int axisId, Color color)
		{
			return AddChannel(id, axisId, color, Color.Black, 2);
		}

		/// <summary>
		/// Adding a channel does not redraw; a duplicate id throws.
		/// </summary>
		public Channel AddChannel(int id, int axisId, Color color, Color milestoneColor, int linewidth)
		{
			Channel c = new Channel(this, id, axisId, color, milestoneColor, linewidth);
			channels.Add(id, c);
			return c;
		}

		public bool RemoveChannel(int id)
		{
			if (channels.ContainsKey(id))
			{
				channels.Remove(id);
				Redraw();
				return true;
			}
			return false;
		}

		public bool ContainsChannel(int id)
		{
			return channels.ContainsKey(id);
		}
		
		/// <summary>
		/// Each channel's Clear redraws inside its own batch before the list itself is emptied.
		/// </summary>
		public void ClearChannels()
		{
			foreach (Channel channel in channels.Values)
			{
				channel.Clear();
			}

			channels.Clear();
			Redraw();
		}

		#endregion

		#region axis data handling

		/// <summary>
		/// Searches only the y axes, in id order, and returns the first whose name matches exactly.
		/// </summary>
		public Axis GetAxis(string name)
		{
			foreach (Axis axis in Axes)
			{
				if (string.Equals(axis.Name, name, StringComparison.InvariantCulture))
					return axis;
			}
			return null;
		}

		public Axis GetAxis(int id)
		{
			if (axesy.ContainsKey(id))
				return axesy[id];
			return null;
		}

		public Axis AddAxis(int id, Alignment alignment, string name, string unit, string format, double minlevel, double maxlevel)
		{
			return AddAxis(id, alignment, name, unit, format, minlevel, maxlevel, Color.Transparent);
		}

		/// <summary>
		/// The new axis is not scaled until the next Recalculate, so channels on it map with a
		/// scale of 1 until then. A duplicate id throws.
		/// </summary>
		public Axis AddAxis(int id, Alignment alignment, string name, string unit, string format, double minlevel, double maxlevel, Color color)
		{
			Axis c = new Axis(this, id, alignment, name, unit, format, FormatProvider, minlevel, maxlevel, color);
			axesy.Add(id, c);
			return c;
		}

		/// <summary>
		/// Clearing AxisLeft or AxisRight recalculates through their setters and once more here,
		/// all within one batch. A channel still pointing at the removed id gets a null Axis.
		/// </summary>
		public bool RemoveAxis(int id)
		{
			if (axesy.ContainsKey(id))
			{
				axesy.Remove(id);
				using (new BatchUpdater(this))
				{
					bool changed = false;
					if (AxisLeft == id)
					{
						AxisLeft = -1;
						changed = true;
					}
					if (AxisRight == id)
					{
						AxisRight = -1;
						changed = true;
					}

					if (changed)
						Recalculate();
				}
				return true;
			}
			return false;
		}

		public bool ContainsAxis(string name)
		{
			foreach (Axis axis in Axes)
			{
				if (string.Equals(axis.Name, name, StringComparison.InvariantCulture))
					return true;
			}
			return false;
		}

		public bool ContainsAxis(int id)
		{
			return axesy.ContainsKey(id);
		}

		/// <summary>
		/// Removes every y axis; the x axis remains.
		/// </summary>
		public void ClearAxes()
		{
			axesy.Clear();
			using (new BatchUpdater(this))
			{
				AxisLeft = -1;
				AxisRight = -1;
				Recalculate();
			}
		}

		#endregion

		#region cleaning

		/// <summary>
		/// Empties every channel and removes the message and text, while keeping the channels and
		/// axes themselves.
		/// </summary>
		public void ClearData()
		{
			using (new BatchUpdater(this))
			{
				foreach (Channel channel in Channels)
					channel.Clear();
				Message = null;
				Text = null;
			}
		}

		/// <summary>
		/// Removes all channels and y axes, leaving an empty chart with only the x axis.
		/// </summary>
		public void Clear()
		{
			using (new BatchUpdater(this))
			{
				ClearChannels();
				ClearAxes();
			}
		}

		#endregion

		#region compatibility

		/// <summary>
		/// Formats "title = value" with the invariant culture and stores it in Message.
		/// </summary>
		[Obsolete("Backward-compatible method. Use property Message instead.")]
		public void SetMessage(string title, string value)
		{
			Message = String.Format(CultureInfo.InvariantCulture, "{0} = {1}", title, value);
		}

		#endregion
	}
}
