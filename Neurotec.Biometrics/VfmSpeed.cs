/*
 * Names two speed levels with raw values 0 and 0x100.
 */
namespace Neurotec.Biometrics
{
	public enum VfmSpeed
	{
		Low = 0,
		High = 0x100
	}
}
