/*
 * Asks for a horizontal and a vertical resolution in two numeric boxes, each limited to 50 through
 * 10000 dpi and starting at 500. The properties read the boxes back as floats, and their setters
 * clamp the given value into the range through SetResolution.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Neurotec.Biometrics.VeriFingerDemo
{
	/// <summary>
	/// Asks the resolution of an opened image, in dpi.
	/// </summary>
	public class ImageResolutionForm : Form
	{
		#region Designer fields

		private Label horzResolutionLabel;
		private NumericUpDown horzResolutionNumericUpDown;
		private Label horzResolutionDpiLabel;
		private Label vertResolutionLabel;
		private NumericUpDown vertResolutionNumericUpDown;
		private Label vertResolutionDpiLabel;
		private Button okButton;
		private Button cancelButton;

		#endregion

		public ImageResolutionForm()
		{
			InitializeComponent();
		}

		public float HorzResolution
		{
			get { return (float)horzResolutionNumericUpDown.Value; }
			set { SetResolution(horzResolutionNumericUpDown, value); }
		}

		public float VertResolution
		{
			get { return (float)vertResolutionNumericUpDown.Value; }
			set { SetResolution(vertResolutionNumericUpDown, value); }
		}

		/// <summary>
		/// A file's resolution can be 0 (unknown) or outside the range, where Value would throw, so
		/// it is clamped.
		/// </summary>
		private static void SetResolution(NumericUpDown numericUpDown, float value)
		{
			// A value of 0 becomes 50, 12000 becomes 10000, and 300 is kept.
			numericUpDown.Value = Math.Max(numericUpDown.Minimum, Math.Min(numericUpDown.Maximum, (decimal)value));
		}

		#region Designer

		private void InitializeComponent()
		{
			this.horzResolutionLabel = new Label();
			this.horzResolutionNumericUpDown = new NumericUpDown();
			this.horzResolutionDpiLabel = new Label();
			this.vertResolutionLabel = new Label();
			this.vertResolutionNumericUpDown = new NumericUpDown();
			this.vertResolutionDpiLabel = new Label();
			this.okButton = new Button();
			this.cancelButton = new Button();
			((System.ComponentModel.ISupportInitialize)(this.horzResolutionNumericUpDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.vertResolutionNumericUpDown)).BeginInit();
			this.SuspendLayout();
			// 
			// horzResolutionLabel
			// 
			this.horzResolutionLabel.AutoSize = true;
			this.horzResolutionLabel.Location = new Point(12, 14);
			this.horzResolutionLabel.Name = "horzResolutionLabel";
			this.horzResolutionLabel.TabIndex = 0;
			this.horzResolutionLabel.Text = "&Horizontal resolution:";
			// 
			// horzResolutionNumericUpDown
			// 
			this.horzResolutionNumericUpDown.Location = new Point(130, 12);
			this.horzResolutionNumericUpDown.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
			this.horzResolutionNumericUpDown.Minimum = new decimal(new int[] { 50, 0, 0, 0 });
			this.horzResolutionNumericUpDown.Name = "horzResolutionNumericUpDown";
			this.horzResolutionNumericUpDown.Size = new Size(70, 20);
			this.horzResolutionNumericUpDown.TabIndex = 1;
			this.horzResolutionNumericUpDown.Value = new decimal(new int[] { 500, 0, 0, 0 });
			// 
			// horzResolutionDpiLabel
			// 
			this.horzResolutionDpiLabel.AutoSize = true;
			this.horzResolutionDpiLabel.Location = new Point(206, 14);
			this.horzResolutionDpiLabel.Name = "horzResolutionDpiLabel";
			this.horzResolutionDpiLabel.TabIndex = 2;
			this.horzResolutionDpiLabel.Text = "dpi";
			// 
			// vertResolutionLabel
			// 
			this.vertResolutionLabel.AutoSize = true;
			this.vertResolutionLabel.Location = new Point(12, 40);
			this.vertResolutionLabel.Name = "vertResolutionLabel";
			this.vertResolutionLabel.TabIndex = 3;
			this.vertResolutionLabel.Text = "&Vertical resolution:";
			// 
			// vertResolutionNumericUpDown
			// 
			this.vertResolutionNumericUpDown.Location = new Point(130, 38);
			this.vertResolutionNumericUpDown.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
			this.vertResolutionNumericUpDown.Minimum = new decimal(new int[] { 50, 0, 0, 0 });
			this.vertResolutionNumericUpDown.Name = "vertResolutionNumericUpDown";
			this.vertResolutionNumericUpDown.Size = new Size(70, 20);
			this.vertResolutionNumericUpDown.TabIndex = 4;
			this.vertResolutionNumericUpDown.Value = new decimal(new int[] { 500, 0, 0, 0 });
			// 
			// vertResolutionDpiLabel
			// 
			this.vertResolutionDpiLabel.AutoSize = true;
			this.vertResolutionDpiLabel.Location = new Point(206, 40);
			this.vertResolutionDpiLabel.Name = "vertResolutionDpiLabel";
			this.vertResolutionDpiLabel.TabIndex = 5;
			this.vertResolutionDpiLabel.Text = "dpi";
			// 
			// okButton
			// 
			this.okButton.DialogResult = DialogResult.OK;
			this.okButton.Location = new Point(76, 74);
			this.okButton.Name = "okButton";
			this.okButton.Size = new Size(75, 23);
			this.okButton.TabIndex = 6;
			this.okButton.Text = "OK";
			this.okButton.UseVisualStyleBackColor = true;
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Location = new Point(157, 74);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new Size(75, 23);
			this.cancelButton.TabIndex = 7;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// ImageResolutionForm
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new Size(244, 109);
			this.Controls.Add(this.horzResolutionLabel);
			this.Controls.Add(this.horzResolutionNumericUpDown);
			this.Controls.Add(this.horzResolutionDpiLabel);
			this.Controls.Add(this.vertResolutionLabel);
			this.Controls.Add(this.vertResolutionNumericUpDown);
			this.Controls.Add(this.vertResolutionDpiLabel);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ImageResolutionForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Image Resolution";
			((System.ComponentModel.ISupportInitialize)(this.horzResolutionNumericUpDown)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.vertResolutionNumericUpDown)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
