/*
 * Fills the controls in the constructor from the saved flag and scanner ID list, listing each
 * scanner that a new FPScannerMan reports and checking those whose ID is in the saved list. On
 * close the manager is disposed whatever the result, and only on OK are the check box and the
 * checked IDs written back and saved. Saved IDs with no listed scanner are dropped on OK, because
 * only listed scanners can be checked.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Neurotec.Biometrics.VeriFingerDemo.Properties;

namespace Neurotec.Biometrics.VeriFingerDemo
{
	/// <summary>
	/// Picks the scanners that NFRecordForm captures from; the choice is saved on OK only.
	/// </summary>
	public class FPScannersOptionsForm : Form
	{
		private FPScannerMan scannerMan;

		#region Designer fields

		private CheckBox useSelectedScannersCheckBox;
		private CheckedListBox scannersCheckedListBox;
		private Button okButton;
		private Button cancelButton;

		#endregion

		public FPScannersOptionsForm()
		{
			InitializeComponent();

			Settings settings = Settings.Default;
			useSelectedScannersCheckBox.Checked = settings.UseSelectedFPScanners;
			// Stored as NFRecordForm reads it: scanner IDs joined with Path.PathSeparator.
			string[] selected = settings.SelectedFPScanners.Split(Path.PathSeparator);
			scannerMan = new FPScannerMan(this);
			foreach (FPScanner scanner in scannerMan.Scanners)
				scannersCheckedListBox.Items.Add(scanner.ID, Array.IndexOf(selected, scanner.ID) != -1);
		}

		private void FPScannersOptionsForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			// Disposed before the result check, so Cancel and closing the window release it too.
			scannerMan.Dispose();
			if (DialogResult == DialogResult.OK)
			{
				Settings settings = Settings.Default;
				settings.UseSelectedFPScanners = useSelectedScannersCheckBox.Checked;
				// CheckedItems holds the ID strings added in the constructor, so CopyTo into a
				// string array works; with "A" and "B" checked on Windows the setting becomes
				// "A;B".
				string[] ids = new string[scannersCheckedListBox.CheckedItems.Count];
				scannersCheckedListBox.CheckedItems.CopyTo(ids, 0);
				settings.SelectedFPScanners = string.Join(Path.PathSeparator.ToString(), ids);
				settings.Save();
			}
		}

		#region Designer

		private void InitializeComponent()
		{
			this.useSelectedScannersCheckBox = new CheckBox();
			this.scannersCheckedListBox = new CheckedListBox();
			this.okButton = new Button();
			this.cancelButton = new Button();
			this.SuspendLayout();
			// 
			// useSelectedScannersCheckBox
			// 
			this.useSelectedScannersCheckBox.AutoSize = true;
			this.useSelectedScannersCheckBox.Location = new Point(12, 12);
			this.useSelectedScannersCheckBox.Name = "useSelectedScannersCheckBox";
			this.useSelectedScannersCheckBox.TabIndex = 0;
			this.useSelectedScannersCheckBox.Text = "&Use selected scanners";
			this.useSelectedScannersCheckBox.UseVisualStyleBackColor = true;
			// 
			// scannersCheckedListBox
			// 
			this.scannersCheckedListBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.scannersCheckedListBox.CheckOnClick = true;
			this.scannersCheckedListBox.FormattingEnabled = true;
			this.scannersCheckedListBox.IntegralHeight = false;
			this.scannersCheckedListBox.Location = new Point(12, 35);
			this.scannersCheckedListBox.Name = "scannersCheckedListBox";
			this.scannersCheckedListBox.Size = new Size(248, 150);
			this.scannersCheckedListBox.TabIndex = 1;
			// 
			// okButton
			// 
			this.okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.okButton.DialogResult = DialogResult.OK;
			this.okButton.Location = new Point(104, 197);
			this.okButton.Name = "okButton";
			this.okButton.Size = new Size(75, 23);
			this.okButton.TabIndex = 2;
			this.okButton.Text = "OK";
			this.okButton.UseVisualStyleBackColor = true;
			// 
			// cancelButton
			// 
			this.cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Location = new Point(185, 197);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new Size(75, 23);
			this.cancelButton.TabIndex = 3;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// FPScannersOptionsForm
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new Size(272, 232);
			this.Controls.Add(this.useSelectedScannersCheckBox);
			this.Controls.Add(this.scannersCheckedListBox);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new Size(240, 180);
			this.Name = "FPScannersOptionsForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Fingerprint Scanners Options";
			this.FormClosed += new FormClosedEventHandler(this.FPScannersOptionsForm_FormClosed);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
