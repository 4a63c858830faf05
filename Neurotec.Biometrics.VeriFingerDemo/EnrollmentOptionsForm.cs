using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Neurotec.Biometrics.VeriFingerDemo.Properties;

namespace Neurotec.Biometrics.VeriFingerDemo
{
	public partial class EnrollmentOptionsForm : Form
	{
		#region Construction

		public EnrollmentOptionsForm()
		{
			InitializeComponent();

			vfeModeComboBox.BeginUpdate();
			// The extractor has the matcher's modes.
			foreach (KeyValuePair<uint, string> pair in MatchingOptionsForm.vfmModes)
			{
				vfeModeComboBox.Items.Add(pair.Value);
			}
			vfeModeComboBox.EndUpdate();

			// The items are the enum values themselves, shown by name and read back by a cast.
			vfeTemplateSizeComboBox.Items.AddRange(new object[] { VfeTemplateSize.Small, VfeTemplateSize.Large });
			vfeReturnedImageComboBox.Items.AddRange(new object[] { VfeReturnedImage.None, VfeReturnedImage.Binarized, VfeReturnedImage.Skeletonized });

			vfeGeneralizationFarComboBox.BeginUpdate();
			vfeGeneralizationFarComboBox.Items.Add(0.001.ToString("P1"));
			vfeGeneralizationFarComboBox.Items.Add(0.0001.ToString("P2"));
			vfeGeneralizationFarComboBox.Items.Add(0.00001.ToString("P3"));
			vfeGeneralizationFarComboBox.EndUpdate();

			UpdateSettings();
		}

		#endregion

		#region Private functions

		private void UpdateSettings()
		{
			Settings settings = Settings.Default;

			// The numeric boxes are not data-bound, so their values are copied in here and copied
			// back on OK.
			generalizationTemplatesNumericUpDown.Value = settings.FPGeneralizationTemplates;
			minimalMinutiaCountNumericUpDown.Value = settings.FPMinimalMinutiaCount;

			VFExtractor extractor = Data.VFExtractor;
			// Throws KeyNotFoundException if the extractor holds a mode code not listed in vfmModes.
			vfeModeComboBox.SelectedIndex = MatchingOptionsForm.vfmModesToIndexes[extractor.Mode];
			vfeTemplateSizeComboBox.SelectedItem = extractor.TemplateSize;
			vfeReturnedImageComboBox.SelectedItem = extractor.ReturnedImage;
			vfeUseQualityCheckBox.Checked = extractor.UseQuality;
			vfeQualityThresholdNumericUpDown.Value = extractor.QualityThreshold;
			vfeGeneralizationFarComboBox.Text = Data.MatchingThresholdToString(extractor.GeneralizationThreshold);
			vfeGeneralizationMaximalRotationNumericUpDown.Value = Data.MaximalRotationToDegrees(extractor.GeneralizationMaximalRotation);
		}

		private void EnrollmentOptionsForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (DialogResult == DialogResult.OK)
			{
				try
				{
					// Parsed only to validate the editable text; FormClosed parses it again.
					Data.MatchingThresholdFromString(vfeGeneralizationFarComboBox.Text);
				}
				catch
				{
					vfeGeneralizationFarComboBox.Select();
					MessageBox.Show("Generalization FAR is not valid", Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
					e.Cancel = true;
				}
			}
		}

		private void EnrollmentOptionsForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			Settings settings = Settings.Default;
			if (DialogResult == DialogResult.OK)
			{
				settings.FPGeneralizationTemplates = (int)generalizationTemplatesNumericUpDown.Value;
				settings.FPMinimalMinutiaCount = (int)minimalMinutiaCountNumericUpDown.Value;

				VFExtractor extractor = Data.VFExtractor;
				extractor.Mode = MatchingOptionsForm.vfmModes[vfeModeComboBox.SelectedIndex].Key;
				extractor.TemplateSize = (VfeTemplateSize)vfeTemplateSizeComboBox.SelectedItem;
				extractor.ReturnedImage = (VfeReturnedImage)vfeReturnedImageComboBox.SelectedItem;
				extractor.UseQuality = vfeUseQualityCheckBox.Checked;
				extractor.QualityThreshold = (byte)vfeQualityThresholdNumericUpDown.Value;
				extractor.GeneralizationThreshold = Data.MatchingThresholdFromString(vfeGeneralizationFarComboBox.Text);
				extractor.GeneralizationMaximalRotation = Data.MaximalRotationFromDegrees((int)vfeGeneralizationMaximalRotationNumericUpDown.Value);
			}
			else
			{
				// The bound check boxes write into Settings.Default as soon as they are clicked, and
				// Default resets the extractor; Reload and the saved settings undo both.
				settings.Reload();
				Data.VFExtractor.Reset();
				Data.UpdateVfe();
			}

			Data.UpdateVfeSettings();

			settings.Save();
		}

		private void defaultButton_Click(object sender, EventArgs e)
		{
			Data.ResetSetting("FPUseGeneralization");
			Data.ResetSetting("FPGeneralizationTemplates");
			Data.ResetSetting("FPUseMinimalMinutiaCount");
			Data.ResetSetting("FPMinimalMinutiaCount");
			Data.ResetSetting("SearchForDuplicates");

			// Defaults only show in the controls; they are kept on OK and undone on cancel.
			Data.VFExtractor.Reset();

			UpdateSettings();
		}

		#endregion
	}
}
