using System.Runtime.InteropServices;

namespace Neurotec
{
	/// <summary>
	/// A pair of indexes, as the native matcher reports mated minutiae.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct NIndexPair
	{
		public int Index1;
		public int Index2;
	}
}
