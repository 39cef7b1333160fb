using Cynerix.iM2.General.Utils;

namespace Cynerix.iM2.General
{
	/// <summary>
	/// The line y = Derivative * x + Offset.
	/// </summary>
	public class Line
	{
		public double Derivative { get; private set; }
		public double Offset { get; private set; }

		public Line(PointD point1, PointD point2)
			: this(MathFunctions.CalculateDerivative(point1, point2), MathFunctions.CalculateOffset(point1, point2))
		{
		}

		public Line(double derivative, double offset)
		{
			Derivative = derivative;
			Offset = offset;
		}

		public double GetY(double x)
		{
			return Derivative * x + Offset;
		}
	}
}
