/*
 * Checks Data's conversions in both directions: between matching thresholds and FAR text, and
 * between maximal rotation bytes and degrees.
 */
using System;
using Neurotec.Biometrics.VeriFingerDemo;
using Xunit;

namespace Neurotec.Tests
{
	public class DataTests
	{
		[Theory]
		[InlineData(36, 0.001, 1)]
		[InlineData(48, 0.0001, 2)]
		[InlineData(60, 0.00001, 3)]
		public void ThresholdIsShownAsItsFar(int threshold, double far, int decimals)
		{
			// The expected text uses the current culture's percent format, so the test expects
			// Data to format with that same culture.
			string text = far.ToString("P" + decimals);
			Assert.Equal(text, Data.MatchingThresholdToString(threshold));
			Assert.Equal(threshold, Data.MatchingThresholdFromString(text));
		}

		[Fact]
		public void EveryThresholdRoundTrips()
		{
			for (int threshold = 0; threshold <= 144; threshold++)
				Assert.Equal(threshold, Data.MatchingThresholdFromString(Data.MatchingThresholdToString(threshold)));
		}

		[Theory]
		[InlineData("abc")]
		[InlineData("0")]
		[InlineData("101")]
		public void TextThatIsNoFarThrows(string text)
		{
			// The failing inputs include numbers, so Data must reject text whose value is no FAR,
			// not only text that is no number.
			Assert.Throws<FormatException>(() => Data.MatchingThresholdFromString(text));
		}

		[Fact]
		public void RotationConvertsBothWays()
		{
			Assert.Equal(180, Data.MaximalRotationToDegrees(128));
			Assert.Equal(128, Data.MaximalRotationFromDegrees(180));
			for (int value = 0; value <= 255; value++)
				Assert.Equal(value, Data.MaximalRotationFromDegrees(Data.MaximalRotationToDegrees((byte)value)));
		}
	}
}
