using System;
using System.ComponentModel;
using System.Configuration;
using System.Globalization;
using Neurotec.Images;
using Neurotec.Biometrics.VeriFingerDemo.Properties;

namespace Neurotec.Biometrics.VeriFingerDemo
{
	/// <summary>
	/// What the forms share: the extractor, the matcher and the database that MainForm creates, and
	/// the conversions between engine values and the texts the forms show.
	/// </summary>
	public static class Data
	{
		public static VFExtractor VFExtractor;
		public static VFMatcher VFMatcher;
		public static Database Database;

		/// <summary>
		/// Copies the saved extractor settings into the extractor.
		/// </summary>
		public static void UpdateVfe()
		{
			Settings settings = Settings.Default;
			VFExtractor.TemplateSize = (VfeTemplateSize)settings.VfeTemplateSize;
			VFExtractor.ReturnedImage = (VfeReturnedImage)settings.VfeReturnedImage;
			VFExtractor.Mode = settings.VfeMode;
			VFExtractor.UseQuality = settings.VfeUseQuality;
			VFExtractor.QualityThreshold = settings.VfeQualityThreshold;
			VFExtractor.GeneralizationThreshold = settings.VfeGeneralizationThreshold;
			VFExtractor.GeneralizationMaximalRotation = settings.VfeGeneralizationMaximalRotation;
		}

		/// <summary>
		/// Copies the extractor's parameters back into the settings.
		/// </summary>
		public static void UpdateVfeSettings()
		{
			Settings settings = Settings.Default;
			settings.VfeTemplateSize = (int)VFExtractor.TemplateSize;
			settings.VfeReturnedImage = (int)VFExtractor.ReturnedImage;
			settings.VfeMode = VFExtractor.Mode;
			settings.VfeUseQuality = VFExtractor.UseQuality;
			settings.VfeQualityThreshold = VFExtractor.QualityThreshold;
			settings.VfeGeneralizationThreshold = VFExtractor.GeneralizationThreshold;
			settings.VfeGeneralizationMaximalRotation = VFExtractor.GeneralizationMaximalRotation;
		}

		public static void UpdateVfm()
		{
			Settings settings = Settings.Default;
			VFMatcher.MatchingThreshold = settings.VfmMatchingThreshold;
			VFMatcher.MaximalRotation = settings.VfmMaximalRotation;
			VFMatcher.Mode = settings.VfmMode;
		}

		public static void UpdateVfmSettings()
		{
			Settings settings = Settings.Default;
			settings.VfmMatchingThreshold = VFMatcher.MatchingThreshold;
			settings.VfmMaximalRotation = VFMatcher.MaximalRotation;
			settings.VfmMode = VFMatcher.Mode;
		}

		/// <summary>
		/// Puts one setting back to its default value.
		/// </summary>
		public static void ResetSetting(string name)
		{
			SettingsProperty property = Settings.Default.Properties[name];
			Settings.Default[name] = TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString((string)property.DefaultValue);
		}

		/// <summary>
		/// All image files first, then one entry for each of NImageFormat.Formats, then all files.
		/// </summary>
		public static string GetOpenImageFileFilter()
		{
			return NImages.GetOpenFileFilterString(true, true);
		}

		/// <summary>
		/// The open filter, and the save filter with one entry for each of NImageFormat.Formats.
		/// </summary>
		public static void GetImageFileFilters(out string openFilter, out string saveFilter)
		{
			openFilter = GetOpenImageFileFilter();
			saveFilter = NImages.GetSaveFileFilterString();
		}

		public static string TimeToString(TimeSpan time)
		{
			return time.TotalSeconds < 1 ? string.Format("{0:0} ms", time.TotalMilliseconds) : string.Format("{0:0.###} s", time.TotalSeconds);
		}

		public static string SizeToString(int size)
		{
			return size < 1024 ? string.Format("{0} B", size) : string.Format("{0:0.##} KB", size / 1024.0);
		}

		/// <summary>
		/// A quality from 0 to 255 as a percent.
		/// </summary>
		public static int QualityToPercent(byte quality)
		{
			return (int)Math.Round(quality * 100.0 / 255);
		}

		/// <summary>
		/// The threshold as a FAR in percent, threshold = round(-12 * log10(FAR)); 48 gives 0.01 %
		/// formatted as 0.0001.ToString("P2").
		/// </summary>
		public static string MatchingThresholdToString(int threshold)
		{
			return Math.Pow(10, -threshold / 12.0).ToString("P" + Math.Max(0, threshold / 12 - (threshold % 12 == 0 ? 2 : 0)));
		}

		/// <summary>
		/// Reads a FAR in percent; text that is no FAR between 0 and 100 % throws.
		/// </summary>
		public static int MatchingThresholdFromString(string value)
		{
			NumberFormatInfo format = NumberFormatInfo.CurrentInfo;
			double far = double.Parse(value.Replace(format.PercentSymbol, string.Empty), NumberStyles.Float, format) / 100;
			if (!(far > 0 && far <= 1)) throw new FormatException("FAR is out of range");
			return (int)Math.Round(-12 * Math.Log10(far));
		}

		/// <summary>
		/// A rotation in π/128 units in degrees; 128 gives 180.
		/// </summary>
		public static int MaximalRotationToDegrees(byte value)
		{
			return (int)Math.Round(value * 180.0 / 128);
		}

		public static byte MaximalRotationFromDegrees(int value)
		{
			return (byte)Math.Round(value * 128.0 / 180);
		}
	}
}
