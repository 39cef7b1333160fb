namespace Cynerix.iM2.General
{
	/// <summary>
	/// A point with double coordinates.
	/// </summary>
	public struct PointD
	{
		public double X { get; set; }
		public double Y { get; set; }

		public PointD(double x, double y)
			: this()
		{
			X = x;
			Y = y;
		}
	}
}
