/*
 * Shows and edits the matching options. The three check boxes are bound to Settings.Default, and
 * their edits are written there as soon as they change. The G percent is kept in Settings. The
 * mode, FAR and maximal rotation are read from and written to Data.VFMatcher. The constructor
 * fills the combo boxes and then loads the current values. When the dialog closes with OK, the FAR
 * text is validated first, then every value is written back; any other close reloads the settings
 * and resets the matcher.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Neurotec.Biometrics.VeriFingerDemo.Properties;

namespace Neurotec.Biometrics.VeriFingerDemo
{
	public partial class MatchingOptionsForm : Form
	{
		#region Private fields

		/// <summary>
		/// The order of this array sets the combo box indexes: vfmModeComboBox item i is
		/// vfmModes[i].
		/// </summary>
		internal static readonly KeyValuePair<uint, string>[] vfmModes =
			new KeyValuePair<uint, string>[]
			{
				new KeyValuePair<uint, string>(VFMatcher.ModeGeneral, "General"),
				new KeyValuePair<uint, string>(VFMatcher.ModeDigitalPersonaUareU, "DigitalPersona U.are.U"),
				new KeyValuePair<uint, string>(VFMatcher.ModeBiometrikaFX2000, "BiometriKa FX2000"),
				new KeyValuePair<uint, string>(VFMatcher.ModeBiometrikaFX3000, "BiometriKa FX3000"),
				new KeyValuePair<uint, string>(VFMatcher.ModeKeytronicSecureDesktop, "Keytronic SecureDesktop"),
				new KeyValuePair<uint, string>(VFMatcher.ModeIdentixTouchView, "Identix TouchView"),
				new KeyValuePair<uint, string>(VFMatcher.ModeIdentixDfr2090, "Identix DFR2090"),

				new KeyValuePair<uint, string>(VFMatcher.ModePreciseBiometrics100CS, "PreciseBiometrics 100CS"),

				new KeyValuePair<uint, string>(VFMatcher.ModeUpekTouchChip, "Upek TouchChip"),
				new KeyValuePair<uint, string>(VFMatcher.ModeIdenticatorTechnologyDF90, "IdenticatorTechnology DF90"),
				new KeyValuePair<uint, string>(VFMatcher.ModeAuthentecAFS2, "Authentec AF-S2"),
				new KeyValuePair<uint, string>(VFMatcher.ModeAuthentecAes4000, "Authentec AES4000"),
				new KeyValuePair<uint, string>(VFMatcher.ModeAuthentecAes2501B, "Authentec AES2501B"),

				new KeyValuePair<uint, string>(VFMatcher.ModeAtmelFingerchip, "Atmel FingerChip"),
				new KeyValuePair<uint, string>(VFMatcher.ModeBmfBlp100, "BMF BLP100"),
				new KeyValuePair<uint, string>(VFMatcher.ModeSecugenHamster, "Secugen Hamster"),
				new KeyValuePair<uint, string>(VFMatcher.ModeEthentica, "Ethentica"),
				new KeyValuePair<uint, string>(VFMatcher.ModeCrossmatchVerifier300, "CrossMatch Verifier 300"),
				new KeyValuePair<uint, string>(VFMatcher.ModeNitgenFingkeyHamster, "Nitgen Fingkey Hamster"),
				new KeyValuePair<uint, string>(VFMatcher.ModeTestechBioI, "Testech Bio-i"),
				new KeyValuePair<uint, string>(VFMatcher.ModeDigentIzzix, "Digent Izzix"),
				new KeyValuePair<uint, string>(VFMatcher.ModeStartekFM200, "Startek FM200"),
				new KeyValuePair<uint, string>(VFMatcher.ModeFujitsuMBF200, "Fujitsu MBF200" ),
				new KeyValuePair<uint, string>(VFMatcher.ModeFutronicFS80, "Futronic FS80"),
				new KeyValuePair<uint, string>(VFMatcher.ModeLighTuningLttC500, "LighTuning LTT-C500"),
				new KeyValuePair<uint, string>(VFMatcher.ModeTacomaCmos, "Tacoma CMOS"),
			};
		
		/// <summary>
		/// Maps each mode value to its position in vfmModes, so a stored mode can be turned back
		/// into a combo box index.
		/// </summary>
		internal static readonly Dictionary<uint, int> vfmModesToIndexes = 
			new Dictionary<uint, int>();

		#endregion

		#region Static initialization

		static MatchingOptionsForm()
		{
			int idx = 0;
			foreach (KeyValuePair<uint, string> pair in vfmModes)
			{
				// Dictionary.Add throws if two entries share a mode value, which would make type
				// initialization fail. Post-increment gives the first pair 0, the second 1, and so
				// on.
				vfmModesToIndexes.Add(pair.Key, idx++);
			}
		}

		#endregion

		#region Construction

		public MatchingOptionsForm()
		{
			InitializeComponent();

			vfmModeComboBox.BeginUpdate();
			foreach (KeyValuePair<uint, string> pair in vfmModes)
			{
				vfmModeComboBox.Items.Add(pair.Value);
			}
			vfmModeComboBox.EndUpdate();

			vfmFarComboBox.BeginUpdate();
			// The format precision matches each value's magnitude; for example, 0.001 with "P1"
			// shows one decimal of percent, 0.1 (symbol and spacing follow the current culture).
			vfmFarComboBox.Items.Add(0.001.ToString("P1"));
			vfmFarComboBox.Items.Add(0.0001.ToString("P2"));
			vfmFarComboBox.Items.Add(0.00001.ToString("P3"));
			vfmFarComboBox.EndUpdate();

			// This must run after the combo boxes are filled, because setting SelectedIndex needs
			// the items to exist.
			UpdateSettings();
		}

		#endregion

		#region Private functions

		private void UpdateSettings()
		{
			#region Load settings

			Settings settings = Settings.Default;

			gPercentNumericUpDown.Value = settings.FPGPercent;

			// The indexer throws KeyNotFoundException if the matcher's mode is not listed in
			// vfmModes.
			vfmModeComboBox.SelectedIndex = vfmModesToIndexes[Data.VFMatcher.Mode];
			// The FAR combo box is editable, so its Text may hold a value that is not in the list;
			// it is checked on close.
			vfmFarComboBox.Text = Data.MatchingThresholdToString(Data.VFMatcher.MatchingThreshold);
			vfmMaximalRotationNumericUpDown.Value = Data.MaximalRotationToDegrees(Data.VFMatcher.MaximalRotation);

			#endregion
		}

		/// <summary>
		/// Only an OK close is validated. Any exception from parsing counts as invalid: the FAR box
		/// gets focus and e.Cancel keeps the dialog open.
		/// </summary>
		private void MatchingOptionsForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (DialogResult == DialogResult.OK)
			{
				string msg = null;

				try
				{
					Data.MatchingThresholdFromString(vfmFarComboBox.Text);
				}
				catch
				{
					vfmFarComboBox.Select();
					msg = "FAR is not valid";
				}

				if (msg != null)
				{
					MessageBox.Show(msg, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
					e.Cancel = true;
				}
			}
		}

		/// <summary>
		/// This runs only when closing was not cancelled, so on OK the FAR text has already parsed
		/// once.
		/// </summary>
		private void MatchingOptionsForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			Settings settings = Settings.Default;
			if (DialogResult == DialogResult.OK)
			{
				settings.FPGPercent = (int)gPercentNumericUpDown.Value;

				Data.VFMatcher.Mode = vfmModes[vfmModeComboBox.SelectedIndex].Key;
				Data.VFMatcher.MatchingThreshold = Data.MatchingThresholdFromString(vfmFarComboBox.Text);
				Data.VFMatcher.MaximalRotation = Data.MaximalRotationFromDegrees((int)vfmMaximalRotationNumericUpDown.Value);
			}
			else
			{
				// The bound check boxes have already written into Settings.Default, so Reload
				// discards those edits on cancel.
				settings.Reload();
				Data.VFMatcher.Reset();
				Data.UpdateVfm();
			}

			Data.UpdateVfmSettings();

			settings.Save();
		}

		/// <summary>
		/// Resets the four setting names and the matcher, then reloads the unbound controls from
		/// the new values; nothing is saved until the form closes.
		/// </summary>
		private void defaultButton_Click(object sender, EventArgs e)
		{
			Data.ResetSetting("MatchAllDatabase");
			Data.ResetSetting("ShowAllMatchingResults");

			Data.ResetSetting("FPUseG");
			Data.ResetSetting("FPGPercent");

			Data.VFMatcher.Reset();

			UpdateSettings();
		}

		#endregion
	}
}
