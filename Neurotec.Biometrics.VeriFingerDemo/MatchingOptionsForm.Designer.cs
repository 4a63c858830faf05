namespace Neurotec.Biometrics.VeriFingerDemo
{
	partial class MatchingOptionsForm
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
			this.matchAtMostLabel = new System.Windows.Forms.Label();
			this.gPercentNumericUpDown = new System.Windows.Forms.NumericUpDown();
			this.gPercentLabel = new System.Windows.Forms.Label();
			this.vfmMaximalRotationNumericUpDown = new System.Windows.Forms.NumericUpDown();
			this.vfmMaximalRotationDegreeLabel = new System.Windows.Forms.Label();
			this.vfmMaximalRotationLabel = new System.Windows.Forms.Label();
			this.vfmFarComboBox = new System.Windows.Forms.ComboBox();
			this.vfmFarLabel = new System.Windows.Forms.Label();
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.defaultButton = new System.Windows.Forms.Button();
			this.useGCheckBox = new System.Windows.Forms.CheckBox();
			this.showAllResultsCheckBox = new System.Windows.Forms.CheckBox();
			this.matchAllDatabaseCheckBox = new System.Windows.Forms.CheckBox();
			this.vfmModeComboBox = new System.Windows.Forms.ComboBox();
			this.vfmModeLabel = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.gPercentNumericUpDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.vfmMaximalRotationNumericUpDown)).BeginInit();
			this.SuspendLayout();
			// 
			// matchAtMostLabel
			// 
			this.matchAtMostLabel.AutoSize = true;
			this.matchAtMostLabel.Location = new System.Drawing.Point(27, 78);
			this.matchAtMostLabel.Name = "matchAtMostLabel";
			this.matchAtMostLabel.Size = new System.Drawing.Size(74, 13);
			this.matchAtMostLabel.TabIndex = 3;
			this.matchAtMostLabel.Text = "&Match at most";
			// 
			// gPercentNumericUpDown
			// 
			this.gPercentNumericUpDown.Location = new System.Drawing.Point(107, 76);
			this.gPercentNumericUpDown.Name = "gPercentNumericUpDown";
			this.gPercentNumericUpDown.Size = new System.Drawing.Size(51, 20);
			this.gPercentNumericUpDown.TabIndex = 4;
			// 
			// gPercentLabel
			// 
			this.gPercentLabel.AutoSize = true;
			this.gPercentLabel.Location = new System.Drawing.Point(164, 78);
			this.gPercentLabel.Name = "gPercentLabel";
			this.gPercentLabel.Size = new System.Drawing.Size(74, 13);
			this.gPercentLabel.TabIndex = 5;
			this.gPercentLabel.Text = "% of database";
			// 
			// vfmMaximalRotationNumericUpDown
			// 
			this.vfmMaximalRotationNumericUpDown.Location = new System.Drawing.Point(105, 167);
			this.vfmMaximalRotationNumericUpDown.Maximum = new decimal(new int[] {
            180,
            0,
            0,
            0});
			this.vfmMaximalRotationNumericUpDown.Name = "vfmMaximalRotationNumericUpDown";
			this.vfmMaximalRotationNumericUpDown.Size = new System.Drawing.Size(58, 20);
			this.vfmMaximalRotationNumericUpDown.TabIndex = 11;
			this.vfmMaximalRotationNumericUpDown.Value = new decimal(new int[] {
            180,
            0,
            0,
            0});
			// 
			// vfmMaximalRotationDegreeLabel
			// 
			this.vfmMaximalRotationDegreeLabel.AutoSize = true;
			this.vfmMaximalRotationDegreeLabel.Location = new System.Drawing.Point(169, 169);
			this.vfmMaximalRotationDegreeLabel.Name = "vfmMaximalRotationDegreeLabel";
			this.vfmMaximalRotationDegreeLabel.Size = new System.Drawing.Size(11, 13);
			this.vfmMaximalRotationDegreeLabel.TabIndex = 12;
			this.vfmMaximalRotationDegreeLabel.Text = "°";
			// 
			// vfmMaximalRotationLabel
			// 
			this.vfmMaximalRotationLabel.AutoSize = true;
			this.vfmMaximalRotationLabel.Location = new System.Drawing.Point(102, 151);
			this.vfmMaximalRotationLabel.Name = "vfmMaximalRotationLabel";
			this.vfmMaximalRotationLabel.Size = new System.Drawing.Size(86, 13);
			this.vfmMaximalRotationLabel.TabIndex = 10;
			this.vfmMaximalRotationLabel.Text = "Maximal &rotation:";
			// 
			// vfmFarComboBox
			// 
			this.vfmFarComboBox.FormattingEnabled = true;
			this.vfmFarComboBox.Location = new System.Drawing.Point(12, 167);
			this.vfmFarComboBox.Name = "vfmFarComboBox";
			this.vfmFarComboBox.Size = new System.Drawing.Size(73, 21);
			this.vfmFarComboBox.TabIndex = 9;
			// 
			// vfmFarLabel
			// 
			this.vfmFarLabel.AutoSize = true;
			this.vfmFarLabel.Location = new System.Drawing.Point(9, 151);
			this.vfmFarLabel.Name = "vfmFarLabel";
			this.vfmFarLabel.Size = new System.Drawing.Size(31, 13);
			this.vfmFarLabel.TabIndex = 8;
			this.vfmFarLabel.Text = "&FAR:";
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(183, 205);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 23);
			this.cancelButton.TabIndex = 15;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(102, 205);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(75, 23);
			this.okButton.TabIndex = 14;
			this.okButton.Text = "OK";
			this.okButton.UseVisualStyleBackColor = true;
			// 
			// defaultButton
			// 
			this.defaultButton.Location = new System.Drawing.Point(21, 205);
			this.defaultButton.Name = "defaultButton";
			this.defaultButton.Size = new System.Drawing.Size(75, 23);
			this.defaultButton.TabIndex = 13;
			this.defaultButton.Text = "&Default";
			this.defaultButton.UseVisualStyleBackColor = true;
			this.defaultButton.Click += new System.EventHandler(this.defaultButton_Click);
			// 
			// useGCheckBox
			// 
			this.useGCheckBox.AutoSize = true;
			this.useGCheckBox.Checked = global::Neurotec.Biometrics.VeriFingerDemo.Properties.Settings.Default.FPUseG;
			this.useGCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
			this.useGCheckBox.DataBindings.Add(new System.Windows.Forms.Binding("Checked", global::Neurotec.Biometrics.VeriFingerDemo.Properties.Settings.Default, "FPUseG", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
			this.useGCheckBox.Location = new System.Drawing.Point(12, 58);
			this.useGCheckBox.Name = "useGCheckBox";
			this.useGCheckBox.Size = new System.Drawing.Size(56, 17);
			this.useGCheckBox.TabIndex = 2;
			this.useGCheckBox.Text = "Use &G";
			this.useGCheckBox.UseVisualStyleBackColor = true;
			// 
			// showAllResultsCheckBox
			// 
			this.showAllResultsCheckBox.AutoSize = true;
			this.showAllResultsCheckBox.Checked = global::Neurotec.Biometrics.VeriFingerDemo.Properties.Settings.Default.ShowAllMatchingResults;
			this.showAllResultsCheckBox.DataBindings.Add(new System.Windows.Forms.Binding("Checked", global::Neurotec.Biometrics.VeriFingerDemo.Properties.Settings.Default, "ShowAllMatchingResults", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
			this.showAllResultsCheckBox.Location = new System.Drawing.Point(12, 35);
			this.showAllResultsCheckBox.Name = "showAllResultsCheckBox";
			this.showAllResultsCheckBox.Size = new System.Drawing.Size(99, 17);
			this.showAllResultsCheckBox.TabIndex = 1;
			this.showAllResultsCheckBox.Text = "&Show all results";
			this.showAllResultsCheckBox.UseVisualStyleBackColor = true;
			// 
			// matchAllDatabaseCheckBox
			// 
			this.matchAllDatabaseCheckBox.AutoSize = true;
			this.matchAllDatabaseCheckBox.Checked = global::Neurotec.Biometrics.VeriFingerDemo.Properties.Settings.Default.MatchAllDatabase;
			this.matchAllDatabaseCheckBox.DataBindings.Add(new System.Windows.Forms.Binding("Checked", global::Neurotec.Biometrics.VeriFingerDemo.Properties.Settings.Default, "MatchAllDatabase", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
			this.matchAllDatabaseCheckBox.Location = new System.Drawing.Point(12, 12);
			this.matchAllDatabaseCheckBox.Name = "matchAllDatabaseCheckBox";
			this.matchAllDatabaseCheckBox.Size = new System.Drawing.Size(116, 17);
			this.matchAllDatabaseCheckBox.TabIndex = 0;
			this.matchAllDatabaseCheckBox.Text = "M&atch all database";
			this.matchAllDatabaseCheckBox.UseVisualStyleBackColor = true;
			// 
			// vfmModeComboBox
			// 
			this.vfmModeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.vfmModeComboBox.FormattingEnabled = true;
			this.vfmModeComboBox.Location = new System.Drawing.Point(12, 118);
			this.vfmModeComboBox.Name = "vfmModeComboBox";
			this.vfmModeComboBox.Size = new System.Drawing.Size(247, 21);
			this.vfmModeComboBox.TabIndex = 7;
			// 
			// vfmModeLabel
			// 
			this.vfmModeLabel.AutoSize = true;
			this.vfmModeLabel.Location = new System.Drawing.Point(9, 102);
			this.vfmModeLabel.Name = "vfmModeLabel";
			this.vfmModeLabel.Size = new System.Drawing.Size(37, 13);
			this.vfmModeLabel.TabIndex = 6;
			this.vfmModeLabel.Text = "&Mode:";
			// 
			// MatchingOptionsForm
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(272, 245);
			this.Controls.Add(this.vfmModeComboBox);
			this.Controls.Add(this.vfmModeLabel);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.defaultButton);
			this.Controls.Add(this.vfmMaximalRotationNumericUpDown);
			this.Controls.Add(this.vfmMaximalRotationDegreeLabel);
			this.Controls.Add(this.vfmMaximalRotationLabel);
			this.Controls.Add(this.vfmFarComboBox);
			this.Controls.Add(this.vfmFarLabel);
			this.Controls.Add(this.gPercentLabel);
			this.Controls.Add(this.gPercentNumericUpDown);
			this.Controls.Add(this.matchAtMostLabel);
			this.Controls.Add(this.useGCheckBox);
			this.Controls.Add(this.showAllResultsCheckBox);
			this.Controls.Add(this.matchAllDatabaseCheckBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MatchingOptionsForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Matching Options";
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MatchingOptionsForm_FormClosed);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MatchingOptionsForm_FormClosing);
			((System.ComponentModel.ISupportInitialize)(this.gPercentNumericUpDown)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.vfmMaximalRotationNumericUpDown)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.CheckBox matchAllDatabaseCheckBox;
		private System.Windows.Forms.CheckBox showAllResultsCheckBox;
		private System.Windows.Forms.CheckBox useGCheckBox;
		private System.Windows.Forms.Label matchAtMostLabel;
		private System.Windows.Forms.NumericUpDown gPercentNumericUpDown;
		private System.Windows.Forms.Label gPercentLabel;
		private System.Windows.Forms.NumericUpDown vfmMaximalRotationNumericUpDown;
		private System.Windows.Forms.Label vfmMaximalRotationDegreeLabel;
		private System.Windows.Forms.Label vfmMaximalRotationLabel;
		private System.Windows.Forms.ComboBox vfmFarComboBox;
		private System.Windows.Forms.Label vfmFarLabel;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button defaultButton;
		private System.Windows.Forms.ComboBox vfmModeComboBox;
		private System.Windows.Forms.Label vfmModeLabel;
	}
}
