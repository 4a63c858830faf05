using System.Runtime.InteropServices;

namespace Neurotec.Biometrics
{
	public enum NFPosition
	{
		Unknown = 0,
	}

	/// <summary>
	/// A minutia as the native record library stores it; the angle is kept raw in π/128 units.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct NFMinutia
	{
		private ushort x;
		private ushort y;
		private NFMinutiaType type;
		private byte angle;
		private byte quality;
		private byte curvature;
		private byte g;

		public ushort X { get { return x; } set { x = value; } }
		public ushort Y { get { return y; } set { y = value; } }
		public NFMinutiaType Type { get { return type; } set { type = value; } }
		public double Angle { get { return NFRecord.AngleToDouble(angle); } set { angle = NFRecord.AngleFromDouble(value); } }
		public byte Quality { get { return quality; } set { quality = value; } }
		public byte Curvature { get { return curvature; } set { curvature = value; } }
		public byte G { get { return g; } set { g = value; } }
	}

	/// <summary>
	/// A core; its raw angle is −1 when absent, which reads as NaN.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct NFCore
	{
		private ushort x;
		private ushort y;
		private int angle;

		public ushort X { get { return x; } set { x = value; } }
		public ushort Y { get { return y; } set { y = value; } }
		public double Angle { get { return NFRecord.AngleToDoubleN(angle); } set { angle = NFRecord.AngleFromDoubleN(value); } }
	}

	/// <summary>
	/// A delta; its raw angle is −1 when absent, which reads as NaN.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct NFDelta
	{
		private ushort x;
		private ushort y;
		private int angle;

		public ushort X { get { return x; } set { x = value; } }
		public ushort Y { get { return y; } set { y = value; } }
		public double Angle { get { return NFRecord.AngleToDoubleN(angle); } set { angle = NFRecord.AngleFromDoubleN(value); } }
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct NFDoubleCore
	{
		private ushort x;
		private ushort y;

		public ushort X { get { return x; } set { x = value; } }
		public ushort Y { get { return y; } set { y = value; } }
	}

	/// <summary>
	/// A neighbour of a minutia: the neighbour's index (−1 for an empty slot) and the ridge count
	/// between the two.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct NFMinutiaNeighbour
	{
		private int index;
		private byte ridgeCount;

		public int Index { get { return index; } set { index = value; } }
		public byte RidgeCount { get { return ridgeCount; } set { ridgeCount = value; } }
	}
}
