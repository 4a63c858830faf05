namespace Neurotec.Biometrics.VeriFingerDemo
{
	partial class EnrollmentOptionsForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.useGeneralizationCheckBox = new System.Windows.Forms.CheckBox();
			this.generalizationTemplatesNumericUpDown = new System.Windows.Forms.NumericUpDown();
			this.useMinimalMinutiaCountCheckBox = new System.Windows.Forms.CheckBox();
			this.minimalMinutiaCountNumericUpDown = new System.Windows.Forms.NumericUpDown();
			this.searchForDuplicatesCheckBox = new System.Windows.Forms.CheckBox();
			this.vfeModeLabel = new System.Windows.Forms.Label();
			this.vfeModeComboBox = new System.Windows.Forms.ComboBox();
			this.vfeTemplateSizeLabel = new System.Windows.Forms.Label();
			this.vfeTemplateSizeComboBox = new System.Windows.Forms.ComboBox();
			this.vfeReturnedImageLabel = new System.Windows.Forms.Label();
			this.vfeReturnedImageComboBox = new System.Windows.Forms.ComboBox();
			this.vfeUseQualityCheckBox = new System.Windows.Forms.CheckBox();
			this.vfeQualityThresholdNumericUpDown = new System.Windows.Forms.NumericUpDown();
			this.vfeGeneralizationFarLabel = new System.Windows.Forms.Label();
			this.vfeGeneralizationFarComboBox = new System.Windows.Forms.ComboBox();
			this.vfeGeneralizationMaximalRotationLabel = new System.Windows.Forms.Label();
			this.vfeGeneralizationMaximalRotationNumericUpDown = new System.Windows.Forms.NumericUpDown();
			this.vfeGeneralizationMaximalRotationDegreeLabel = new System.Windows.Forms.Label();
			this.defaultButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.generalizationTemplatesNumericUpDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.minimalMinutiaCountNumericUpDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.vfeQualityThresholdNumericUpDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.vfeGeneralizationMaximalRotationNumericUpDown)).BeginInit();
			this.SuspendLayout();
			// 
			// useGeneralizationCheckBox
			// 
			this.useGeneralizationCheckBox.AutoSize = true;
			this.useGeneralizationCheckBox.Checked = global::Neurotec.Biometrics.VeriFingerDemo.Properties.Settings.Default.FPUseGeneralization;
			this.useGeneralizationCheckBox.DataBindings.Add(new System.Windows.Forms.Binding("Checked", global::Neurotec.Biometrics.VeriFingerDemo.Properties.Settings.Default, "FPUseGeneralization", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
			this.useGeneralizationCheckBox.Location = new System.Drawing.Point(12, 12);
			this.useGeneralizationCheckBox.Name = "useGeneralizationCheckBox";
			this.useGeneralizationCheckBox.TabIndex = 0;
			this.useGeneralizationCheckBox.Text = "&Generalization templates:";
			this.useGeneralizationCheckBox.UseVisualStyleBackColor = true;
			// 
			// generalizationTemplatesNumericUpDown
			// 
			this.generalizationTemplatesNumericUpDown.Location = new System.Drawing.Point(190, 11);
			this.generalizationTemplatesNumericUpDown.Maximum = new decimal(new int[] { 10, 0, 0, 0 });
			this.generalizationTemplatesNumericUpDown.Minimum = new decimal(new int[] { 2, 0, 0, 0 });
			this.generalizationTemplatesNumericUpDown.Name = "generalizationTemplatesNumericUpDown";
			this.generalizationTemplatesNumericUpDown.Size = new System.Drawing.Size(58, 20);
			this.generalizationTemplatesNumericUpDown.TabIndex = 1;
			// 
			// useMinimalMinutiaCountCheckBox
			// 
			this.useMinimalMinutiaCountCheckBox.AutoSize = true;
			this.useMinimalMinutiaCountCheckBox.Checked = global::Neurotec.Biometrics.VeriFingerDemo.Properties.Settings.Default.FPUseMinimalMinutiaCount;
			this.useMinimalMinutiaCountCheckBox.DataBindings.Add(new System.Windows.Forms.Binding("Checked", global::Neurotec.Biometrics.VeriFingerDemo.Properties.Settings.Default, "FPUseMinimalMinutiaCount", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
			this.useMinimalMinutiaCountCheckBox.Location = new System.Drawing.Point(12, 38);
			this.useMinimalMinutiaCountCheckBox.Name = "useMinimalMinutiaCountCheckBox";
			this.useMinimalMinutiaCountCheckBox.TabIndex = 2;
			this.useMinimalMinutiaCountCheckBox.Text = "Minimal minutia &count:";
			this.useMinimalMinutiaCountCheckBox.UseVisualStyleBackColor = true;
			// 
			// minimalMinutiaCountNumericUpDown
			// 
			this.minimalMinutiaCountNumericUpDown.Location = new System.Drawing.Point(190, 37);
			this.minimalMinutiaCountNumericUpDown.Maximum = new decimal(new int[] { 255, 0, 0, 0 });
			this.minimalMinutiaCountNumericUpDown.Name = "minimalMinutiaCountNumericUpDown";
			this.minimalMinutiaCountNumericUpDown.Size = new System.Drawing.Size(58, 20);
			this.minimalMinutiaCountNumericUpDown.TabIndex = 3;
			// 
			// searchForDuplicatesCheckBox
			// 
			this.searchForDuplicatesCheckBox.AutoSize = true;
			this.searchForDuplicatesCheckBox.Checked = global::Neurotec.Biometrics.VeriFingerDemo.Properties.Settings.Default.SearchForDuplicates;
			this.searchForDuplicatesCheckBox.DataBindings.Add(new System.Windows.Forms.Binding("Checked", global::Neurotec.Biometrics.VeriFingerDemo.Properties.Settings.Default, "SearchForDuplicates", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
			this.searchForDuplicatesCheckBox.Location = new System.Drawing.Point(12, 64);
			this.searchForDuplicatesCheckBox.Name = "searchForDuplicatesCheckBox";
			this.searchForDuplicatesCheckBox.TabIndex = 4;
			this.searchForDuplicatesCheckBox.Text = "Search for d&uplicates";
			this.searchForDuplicatesCheckBox.UseVisualStyleBackColor = true;
			// 
			// vfeModeLabel
			// 
			this.vfeModeLabel.AutoSize = true;
			this.vfeModeLabel.Location = new System.Drawing.Point(9, 92);
			this.vfeModeLabel.Name = "vfeModeLabel";
			this.vfeModeLabel.TabIndex = 5;
			this.vfeModeLabel.Text = "&Mode:";
			// 
			// vfeModeComboBox
			// 
			this.vfeModeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.vfeModeComboBox.FormattingEnabled = true;
			this.vfeModeComboBox.Location = new System.Drawing.Point(12, 108);
			this.vfeModeComboBox.Name = "vfeModeComboBox";
			this.vfeModeComboBox.Size = new System.Drawing.Size(236, 21);
			this.vfeModeComboBox.TabIndex = 6;
			// 
			// vfeTemplateSizeLabel
			// 
			this.vfeTemplateSizeLabel.AutoSize = true;
			this.vfeTemplateSizeLabel.Location = new System.Drawing.Point(9, 138);
			this.vfeTemplateSizeLabel.Name = "vfeTemplateSizeLabel";
			this.vfeTemplateSizeLabel.TabIndex = 7;
			this.vfeTemplateSizeLabel.Text = "Template &size:";
			// 
			// vfeTemplateSizeComboBox
			// 
			this.vfeTemplateSizeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.vfeTemplateSizeComboBox.FormattingEnabled = true;
			this.vfeTemplateSizeComboBox.Location = new System.Drawing.Point(12, 154);
			this.vfeTemplateSizeComboBox.Name = "vfeTemplateSizeComboBox";
			this.vfeTemplateSizeComboBox.Size = new System.Drawing.Size(110, 21);
			this.vfeTemplateSizeComboBox.TabIndex = 8;
			// 
			// vfeReturnedImageLabel
			// 
			this.vfeReturnedImageLabel.AutoSize = true;
			this.vfeReturnedImageLabel.Location = new System.Drawing.Point(135, 138);
			this.vfeReturnedImageLabel.Name = "vfeReturnedImageLabel";
			this.vfeReturnedImageLabel.TabIndex = 9;
			this.vfeReturnedImageLabel.Text = "&Returned image:";
			// 
			// vfeReturnedImageComboBox
			// 
			this.vfeReturnedImageComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.vfeReturnedImageComboBox.FormattingEnabled = true;
			this.vfeReturnedImageComboBox.Location = new System.Drawing.Point(138, 154);
			this.vfeReturnedImageComboBox.Name = "vfeReturnedImageComboBox";
			this.vfeReturnedImageComboBox.Size = new System.Drawing.Size(110, 21);
			this.vfeReturnedImageComboBox.TabIndex = 10;
			// 
			// vfeUseQualityCheckBox
			// 
			this.vfeUseQualityCheckBox.AutoSize = true;
			this.vfeUseQualityCheckBox.Location = new System.Drawing.Point(12, 186);
			this.vfeUseQualityCheckBox.Name = "vfeUseQualityCheckBox";
			this.vfeUseQualityCheckBox.TabIndex = 11;
			this.vfeUseQualityCheckBox.Text = "Use &quality, threshold (%):";
			this.vfeUseQualityCheckBox.UseVisualStyleBackColor = true;
			// 
			// vfeQualityThresholdNumericUpDown
			// 
			this.vfeQualityThresholdNumericUpDown.Location = new System.Drawing.Point(190, 185);
			this.vfeQualityThresholdNumericUpDown.Maximum = new decimal(new int[] { 100, 0, 0, 0 });
			this.vfeQualityThresholdNumericUpDown.Name = "vfeQualityThresholdNumericUpDown";
			this.vfeQualityThresholdNumericUpDown.Size = new System.Drawing.Size(58, 20);
			this.vfeQualityThresholdNumericUpDown.TabIndex = 12;
			// 
			// vfeGeneralizationFarLabel
			// 
			this.vfeGeneralizationFarLabel.AutoSize = true;
			this.vfeGeneralizationFarLabel.Location = new System.Drawing.Point(9, 214);
			this.vfeGeneralizationFarLabel.Name = "vfeGeneralizationFarLabel";
			this.vfeGeneralizationFarLabel.TabIndex = 13;
			this.vfeGeneralizationFarLabel.Text = "Generalization &FAR:";
			// 
			// vfeGeneralizationFarComboBox
			// 
			this.vfeGeneralizationFarComboBox.FormattingEnabled = true;
			this.vfeGeneralizationFarComboBox.Location = new System.Drawing.Point(12, 230);
			this.vfeGeneralizationFarComboBox.Name = "vfeGeneralizationFarComboBox";
			this.vfeGeneralizationFarComboBox.Size = new System.Drawing.Size(110, 21);
			this.vfeGeneralizationFarComboBox.TabIndex = 14;
			// 
			// vfeGeneralizationMaximalRotationLabel
			// 
			this.vfeGeneralizationMaximalRotationLabel.AutoSize = true;
			this.vfeGeneralizationMaximalRotationLabel.Location = new System.Drawing.Point(135, 214);
			this.vfeGeneralizationMaximalRotationLabel.Name = "vfeGeneralizationMaximalRotationLabel";
			this.vfeGeneralizationMaximalRotationLabel.TabIndex = 15;
			this.vfeGeneralizationMaximalRotationLabel.Text = "Maximal r&otation:";
			// 
			// vfeGeneralizationMaximalRotationNumericUpDown
			// 
			this.vfeGeneralizationMaximalRotationNumericUpDown.Location = new System.Drawing.Point(138, 230);
			this.vfeGeneralizationMaximalRotationNumericUpDown.Maximum = new decimal(new int[] { 180, 0, 0, 0 });
			this.vfeGeneralizationMaximalRotationNumericUpDown.Name = "vfeGeneralizationMaximalRotationNumericUpDown";
			this.vfeGeneralizationMaximalRotationNumericUpDown.Size = new System.Drawing.Size(58, 20);
			this.vfeGeneralizationMaximalRotationNumericUpDown.TabIndex = 16;
			// 
			// vfeGeneralizationMaximalRotationDegreeLabel
			// 
			this.vfeGeneralizationMaximalRotationDegreeLabel.AutoSize = true;
			this.vfeGeneralizationMaximalRotationDegreeLabel.Location = new System.Drawing.Point(202, 232);
			this.vfeGeneralizationMaximalRotationDegreeLabel.Name = "vfeGeneralizationMaximalRotationDegreeLabel";
			this.vfeGeneralizationMaximalRotationDegreeLabel.TabIndex = 17;
			this.vfeGeneralizationMaximalRotationDegreeLabel.Text = "°";
			// 
			// defaultButton
			// 
			this.defaultButton.Location = new System.Drawing.Point(12, 268);
			this.defaultButton.Name = "defaultButton";
			this.defaultButton.Size = new System.Drawing.Size(75, 23);
			this.defaultButton.TabIndex = 18;
			this.defaultButton.Text = "&Default";
			this.defaultButton.UseVisualStyleBackColor = true;
			this.defaultButton.Click += new System.EventHandler(this.defaultButton_Click);
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(92, 268);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(75, 23);
			this.okButton.TabIndex = 19;
			this.okButton.Text = "OK";
			this.okButton.UseVisualStyleBackColor = true;
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(173, 268);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 23);
			this.cancelButton.TabIndex = 20;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// EnrollmentOptionsForm
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(260, 303);
			this.Controls.Add(this.useGeneralizationCheckBox);
			this.Controls.Add(this.generalizationTemplatesNumericUpDown);
			this.Controls.Add(this.useMinimalMinutiaCountCheckBox);
			this.Controls.Add(this.minimalMinutiaCountNumericUpDown);
			this.Controls.Add(this.searchForDuplicatesCheckBox);
			this.Controls.Add(this.vfeModeLabel);
			this.Controls.Add(this.vfeModeComboBox);
			this.Controls.Add(this.vfeTemplateSizeLabel);
			this.Controls.Add(this.vfeTemplateSizeComboBox);
			this.Controls.Add(this.vfeReturnedImageLabel);
			this.Controls.Add(this.vfeReturnedImageComboBox);
			this.Controls.Add(this.vfeUseQualityCheckBox);
			this.Controls.Add(this.vfeQualityThresholdNumericUpDown);
			this.Controls.Add(this.vfeGeneralizationFarLabel);
			this.Controls.Add(this.vfeGeneralizationFarComboBox);
			this.Controls.Add(this.vfeGeneralizationMaximalRotationLabel);
			this.Controls.Add(this.vfeGeneralizationMaximalRotationNumericUpDown);
			this.Controls.Add(this.vfeGeneralizationMaximalRotationDegreeLabel);
			this.Controls.Add(this.defaultButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EnrollmentOptionsForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Enrollment Options";
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.EnrollmentOptionsForm_FormClosed);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.EnrollmentOptionsForm_FormClosing);
			((System.ComponentModel.ISupportInitialize)(this.generalizationTemplatesNumericUpDown)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.minimalMinutiaCountNumericUpDown)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.vfeQualityThresholdNumericUpDown)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.vfeGeneralizationMaximalRotationNumericUpDown)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.CheckBox useGeneralizationCheckBox;
		private System.Windows.Forms.NumericUpDown generalizationTemplatesNumericUpDown;
		private System.Windows.Forms.CheckBox useMinimalMinutiaCountCheckBox;
		private System.Windows.Forms.NumericUpDown minimalMinutiaCountNumericUpDown;
		private System.Windows.Forms.CheckBox searchForDuplicatesCheckBox;
		private System.Windows.Forms.Label vfeModeLabel;
		private System.Windows.Forms.ComboBox vfeModeComboBox;
		private System.Windows.Forms.Label vfeTemplateSizeLabel;
		private System.Windows.Forms.ComboBox vfeTemplateSizeComboBox;
		private System.Windows.Forms.Label vfeReturnedImageLabel;
		private System.Windows.Forms.ComboBox vfeReturnedImageComboBox;
		private System.Windows.Forms.CheckBox vfeUseQualityCheckBox;
		private System.Windows.Forms.NumericUpDown vfeQualityThresholdNumericUpDown;
		private System.Windows.Forms.Label vfeGeneralizationFarLabel;
		private System.Windows.Forms.ComboBox vfeGeneralizationFarComboBox;
		private System.Windows.Forms.Label vfeGeneralizationMaximalRotationLabel;
		private System.Windows.Forms.NumericUpDown vfeGeneralizationMaximalRotationNumericUpDown;
		private System.Windows.Forms.Label vfeGeneralizationMaximalRotationDegreeLabel;
		private System.Windows.Forms.Button defaultButton;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
	}
}
