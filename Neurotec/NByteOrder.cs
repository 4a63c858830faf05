/*
 * Names the two byte orders: least significant byte first, or most significant first.
 */
namespace Neurotec
{
	public enum NByteOrder
	{
		LittleEndian,
		BigEndian,
	}
}
