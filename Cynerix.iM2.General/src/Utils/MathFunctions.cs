/*
 * Straight-line helpers on PointD and Line: slope, intercept, the area under a segment,
 * interpolation and intersections. Each treats a line as y = derivative * x + offset.
 */
using System;

using Cynerix.iM2.General;

namespace Cynerix.iM2.General.Utils
{
	public static class MathFunctions
	{
		/// <summary>
		/// The division is on doubles, so equal X values give an infinity or NaN instead of
		/// throwing.
		/// </summary>
		public static double CalculateDerivative(PointD point1, PointD point2)
		{
			return (point2.Y - point1.Y) / (point2.X - point1.X);
		}

		public static double CalculateOffset(PointD point1, PointD point2)
		{
			var derivative = CalculateDerivative(point1, point2);
			return CalculateOffset(point1, point2, derivative);
		}

		/// <summary>
		/// Intercept from point1 and the given slope: (1, 3) with slope 2 gives 1.
		/// </summary>
		public static double CalculateOffset(PointD point1, PointD point2, double derivative)
		{
			return point1.Y - (derivative * point1.X);
		}

		/// <summary>
		/// Definite integral of the line from point1.X to point2.X, taken from the antiderivative
		/// d*x*x/2 + c*x. For (0,0) and (2,2): d=1, c=0, so 2 - 0 = 2. The result is negative when
		/// point2.X &lt; point1.X.
		/// </summary>
		public static double CalculateSurface(PointD point1, PointD point2)
		{
			var derivative = CalculateDerivative(point1, point2);
			var globalOffset = CalculateOffset(point1, point2);

			var p1 = derivative * point1.X * point1.X / 2 + globalOffset * point1.X;
			var p2 = derivative * point2.X * point2.X / 2 + globalOffset * point2.X;

			return p2 - p1;
		}

		public static double LinearInterpolate(PointD point1, PointD point2, double x)
		{
			var derivative = CalculateDerivative(point1, point2);
			return LinearInterpolate(point1, point2, x, derivative);
		}

		/// <summary>
		/// Equal X values are rejected only here; the slope overload above divides without this
		/// check.
		/// </summary>
		public static double LinearInterpolate(PointD point1, PointD point2, double x, double derivative)
		{
			if (point1.X == point2.X)
			{
				throw new ArgumentException("point1 and point2 should have different x values");
			}
			return point1.Y + (x - point1.X) * derivative;
		}

		public static PointD CrossPoint(PointD line1Point1, PointD line1Point2, PointD line2Point1, PointD line2Point2)
		{
			return CrossPoint(new Line(line1Point1, line1Point2), new Line(line2Point1, line2Point2));
		}

		/// <summary>
		/// Solves d1*x + o1 = d2*x + o2. For y=x and y=-x+2, x = (0-2)/(-1-1) = 1 and y = 1.
		/// Parallel lines throw, identical ones included.
		/// </summary>
		public static PointD CrossPoint(Line line1, Line line2)
		{
			if (line1.Derivative == line2.Derivative)
			{
				throw new ArgumentException("line1 and line2 should have different Derivative");
			}
			else
			{
				var resultX = (line1.Offset - line2.Offset) / (line2.Derivative - line1.Derivative);
				var resultY = line1.GetY(resultX);
				return new PointD(resultX, resultY);
			}
		}

		public static Double CrossPointXAxis(PointD point1, PointD point2)
		{
			return CrossPointXAxis(new Line(point1, point2));
		}
		
		/// <summary>
		/// A horizontal input returns PositiveInfinity instead of an intersection.
		/// </summary>
		public static double CrossPointXAxis(Line line)
		{
			if (line.Derivative == 0)
			{
				return double.PositiveInfinity;
			}
			return CrossPoint(line, new Line(0, 0)).X;
		}
	}
}
