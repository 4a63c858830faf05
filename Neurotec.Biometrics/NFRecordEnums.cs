/*
 * Declares the enumerations used to describe fingerprint records: impression kind, minutia format
 * flags, minutia type, pattern class and ridge-count layout.
 */
using System;
using System.Runtime.CompilerServices;
namespace Neurotec.Biometrics
{
	public enum NFImpressionType
	{
		LiveScanPlain = 0,
		LiveScanRolled = 1,
		NonliveScanPlain = 2,
		NonliveScanRolled = 3,
		LatentImpression = 4,
		LatentTracing = 5,
		LatentPhoto = 6,
		LatentLift = 7,
		Swipe = 8,
		LiveScanContactless = 9,
	}
	/// <summary>
	/// Each member is a distinct bit, so formats combine bitwise; for example, HasQuality |
	/// HasCurvature gives 3.
	/// </summary>
	[Flags()]
	public enum NFMinutiaFormat
	{
		HasQuality = 1,
		HasCurvature = 2,
		HasG = 4,
	}
	public enum NFMinutiaType
	{
		Unknown = 0,
		End = 1,
		Bifurcation = 2,
	}
	public enum NFPatternClass
	{
		Unknown = 0,
		PlainArch = 1,
		TentedArch = 2,
		RadialLoop = 3,
		UlnarLoop = 4,
		PlainWhorl = 5,
		CentralPocketLoop = 6,
		DoubleLoop = 7,
		AccidentalWhorl = 8,
		Whorl = 9,
		RightSlantLoop = 10,
		LeftSlantLoop = 11,
		Scar = 12,
		Amputation = 15,
	}
	public enum NFRidgeCountsType
	{
		None = 0,
		FourNeighbours = 1,
		EightNeighbours = 2,
		/// <summary>
		/// Each WithIndexes value equals its plain counterpart plus 4: 1 becomes 5, and 2 becomes
		/// 6.
		/// </summary>
		FourNeighboursWithIndexes = 5,
		EightNeighboursWithIndexes = 6,
		Unspecified = 132,
	}
}
