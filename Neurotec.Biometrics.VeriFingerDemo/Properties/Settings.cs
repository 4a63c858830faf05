/*
 * Keeps the program's options for each user as typed properties on ApplicationSettingsBase,
 * reached through the shared instance in Default. Each property reads and writes the base class's
 * indexer under a key spelled like the property itself, and the getter unboxes the stored object
 * back to the declared type. When nothing is stored yet, the settings provider converts the
 * DefaultSettingValue text to that type. UserScopedSetting makes every value writable at run time,
 * separately for each user.
 */
namespace Neurotec.Biometrics.VeriFingerDemo.Properties
{
	/// <summary>
	/// The program's user settings, kept across starts.
	/// </summary>
	internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase
	{
		/// <summary>
		/// Built once during type initialization. Synchronized wraps it so that reads and writes
		/// from several threads are serialized. The cast is needed because Synchronized returns the
		/// base SettingsBase type.
		/// </summary>
		private static Settings defaultInstance = (Settings)Synchronized(new Settings());

		public static Settings Default
		{
			get { return defaultInstance; }
		}

		[global::System.Configuration.UserScopedSetting]
		[global::System.Configuration.DefaultSettingValue("10")]
		public int FPGPercent
		{
			// The key must spell the property name exactly, here and in every other accessor. A
			// mismatch makes the indexer throw SettingsPropertyNotFoundException on first use, not
			// at startup.
			get { return (int)this["FPGPercent"]; }
			set { this["FPGPercent"] = value; }
		}

		[global::System.Configuration.UserScopedSetting]
		[global::System.Configuration.DefaultSettingValue("3")]
		public int FPGeneralizationTemplates
		{
			get { return (int)this["FPGeneralizationTemplates"]; }
			set { this["FPGeneralizationTemplates"] = value; }
		}

		[global::System.Configuration.UserScopedSetting]
		[global::System.Configuration.DefaultSettingValue("10")]
		public int FPMinimalMinutiaCount
		{
			get { return (int)this["FPMinimalMinutiaCount"]; }
			set { this["FPMinimalMinutiaCount"] = value; }
		}

		[global::System.Configuration.UserScopedSetting]
		[global::System.Configuration.DefaultSettingValue("True")]
		public bool FPShowMinutiae
		{
			get { return (bool)this["FPShowMinutiae"]; }
			set { this["FPShowMinutiae"] = value; }
		}

		/// <summary>
		/// The default text is converted by member name, so it must stay the name of a ShownImage
		/// member.
		/// </summary>
		[global::System.Configuration.UserScopedSetting]
		[global::System.Configuration.DefaultSettingValue("ResultImage")]
		public global::Neurotec.Biometrics.Gui.ShownImage FPShownImage
		{
			get { return (global::Neurotec.Biometrics.Gui.ShownImage)this["FPShownImage"]; }
			set { this["FPShownImage"] = value; }
		}

		[global::System.Configuration.UserScopedSetting]
		[global::System.Configuration.DefaultSettingValue("False")]
		public bool FPUseG
		{
			get { return (bool)this["FPUseG"]; }
			set { this["FPUseG"] = value; }
		}

		[global::System.Configuration.UserScopedSetting]
		[global::System.Configuration.DefaultSettingValue("False")]
		public bool FPUseGeneralization
		{
			get { return (bool)this["FPUseGeneralization"]; }
			set { this["FPUseGeneralization"] = value; }
		}

		/// <summary>
		/// This flag is a separate key from FPMinimalMinutiaCount, so switching it off leaves the
		/// stored count as it was. The same holds for the other Use flags and the values they name.
		/// </summary>
		[global::System.Configuration.UserScopedSetting]
		[global::System.Configuration.DefaultSettingValue("False")]
		public bool FPUseMinimalMinutiaCount
		{
			get { return (bool)this["FPUseMinimalMinutiaCount"]; }
			set { this["FPUseMinimalMinutiaCount"] = value; }
		}

		[global::System.Configuration.UserScopedSetting]
		[global::System.Configuration.DefaultSettingValue("False")]
		public bool MatchAllDatabase
		{
			get { return (bool)this["MatchAllDatabase"]; }
			set { this["MatchAllDatabase"] = value; }
		}

		[global::System.Configuration.UserScopedSetting]
		[global::System.Configuration.DefaultSettingValue("False")]
		public bool NFRecordFormMaximized
		{
			get { return (bool)this["NFRecordFormMaximized"]; }
			set { this["NFRecordFormMaximized"] = value; }
		}

		/// <summary>
		/// The default text gives width then height, so the size starts 724 wide and 560 high. The
		/// key keeps the property's spelling NFRecordFromSize, so renaming one without the other
		/// breaks the lookup.
		/// </summary>
		[global::System.Configuration.UserScopedSetting]
		[global::System.Configuration.DefaultSettingValue("724, 560")]
		public global::System.Drawing.Size NFRecordFromSize
		{
			get { return (global::System.Drawing.Size)this["NFRecordFromSize"]; }
			set { this["NFRecordFromSize"] = value; }
		}

		[global::System.Configuration.UserScopedSetting]
		[global::System.Configuration.DefaultSettingValue("False")]
		public bool PromptForImageResolution
		{
			get { return (bool)this["PromptForImageResolution"]; }
			set { this["PromptForImageResolution"] = value; }
		}

		[global::System.Configuration.UserScopedSetting]
		[global::System.Configuration.DefaultSettingValue("False")]
		public bool SearchForDuplicates
		{
			get { return (bool)this["SearchForDuplicates"]; }
			set { this["SearchForDuplicates"] = value; }
		}

		[global::System.Configuration.UserScopedSetting]
		[global::System.Configuration.DefaultSettingValue("")]
		public string SelectedFPScanners
		{
			get { return (string)this["SelectedFPScanners"]; }
			set { this["SelectedFPScanners"] = value; }
		}

		[global::System.Configuration.UserScopedSetting]
		[global::System.Configuration.DefaultSettingValue("False")]
		public bool ShowAllMatchingResults
		{
			get { return (bool)this["ShowAllMatchingResults"]; }
			set { this["ShowAllMatchingResults"] = value; }
		}

		[global::System.Configuration.UserScopedSetting]
		[global::System.Configuration.DefaultSettingValue("False")]
		public bool UseFPScannerMan
		{
			get { return (bool)this["UseFPScannerMan"]; }
			set { this["UseFPScannerMan"] = value; }
		}

		[global::System.Configuration.UserScopedSetting]
		[global::System.Configuration.DefaultSettingValue("False")]
		public bool UseSelectedFPScanners
		{
			get { return (bool)this["UseSelectedFPScanners"]; }
			set { this["UseSelectedFPScanners"] = value; }
		}

		[global::System.Configuration.UserScopedSetting]
		[global::System.Configuration.DefaultSettingValue("256")]
		public int VfeTemplateSize
		{
			get { return (int)this["VfeTemplateSize"]; }
			set { this["VfeTemplateSize"] = value; }
		}

		[global::System.Configuration.UserScopedSetting]
		[global::System.Configuration.DefaultSettingValue("1")]
		public int VfeReturnedImage
		{
			get { return (int)this["VfeReturnedImage"]; }
			set { this["VfeReturnedImage"] = value; }
		}

		[global::System.Configuration.UserScopedSetting]
		[global::System.Configuration.DefaultSettingValue("0")]
		public uint VfeMode
		{
			// Unboxing needs the exact type. The stored object is a uint because the provider
			// converts to the declared type, so casting it to int here would throw
			// InvalidCastException.
			get { return (uint)this["VfeMode"]; }
			set { this["VfeMode"] = value; }
		}

		[global::System.Configuration.UserScopedSetting]
		[global::System.Configuration.DefaultSettingValue("True")]
		public bool VfeUseQuality
		{
			get { return (bool)this["VfeUseQuality"]; }
			set { this["VfeUseQuality"] = value; }
		}

		/// <summary>
		/// As a byte, this setting holds only 0 to 255, so no value outside that range can reach
		/// the store through this setter.
		/// </summary>
		[global::System.Configuration.UserScopedSetting]
		[global::System.Configuration.DefaultSettingValue("40")]
		public byte VfeQualityThreshold
		{
			get { return (byte)this["VfeQualityThreshold"]; }
			set { this["VfeQualityThreshold"] = value; }
		}

		/// <summary>
		/// This is a separate key from VfmMatchingThreshold, although both default to 48, so
		/// changing one threshold leaves the other unchanged.
		/// </summary>
		[global::System.Configuration.UserScopedSetting]
		[global::System.Configuration.DefaultSettingValue("48")]
		public int VfeGeneralizationThreshold
		{
			get { return (int)this["VfeGeneralizationThreshold"]; }
			set { this["VfeGeneralizationThreshold"] = value; }
		}

		[global::System.Configuration.UserScopedSetting]
		[global::System.Configuration.DefaultSettingValue("32")]
		public byte VfeGeneralizationMaximalRotation
		{
			get { return (byte)this["VfeGeneralizationMaximalRotation"]; }
			set { this["VfeGeneralizationMaximalRotation"] = value; }
		}

		/// <summary>
		/// On the scale that Data.MatchingThresholdToString applies, the default 48 shows as a
		/// false acceptance rate of 0.0001, and 36 would show as 0.001.
		/// </summary>
		[global::System.Configuration.UserScopedSetting]
		[global::System.Configuration.DefaultSettingValue("48")]
		public int VfmMatchingThreshold
		{
			get { return (int)this["VfmMatchingThreshold"]; }
			set { this["VfmMatchingThreshold"] = value; }
		}

		[global::System.Configuration.UserScopedSetting]
		[global::System.Configuration.DefaultSettingValue("32")]
		public byte VfmMaximalRotation
		{
			get { return (byte)this["VfmMaximalRotation"]; }
			set { this["VfmMaximalRotation"] = value; }
		}

		[global::System.Configuration.UserScopedSetting]
		[global::System.Configuration.DefaultSettingValue("0")]
		public uint VfmMode
		{
			get { return (uint)this["VfmMode"]; }
			set { this["VfmMode"] = value; }
		}
	}
}
