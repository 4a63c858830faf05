/*
 * Enrols a batch of image files in the background: for each file, a template is extracted with the
 * shared extractor and added to the shared database under the ID at the same index. Each file's
 * outcome is sent as a progress report, which the UI thread shows in the bar and the log. The two
 * counters are written only by the worker and are read after it completes. A close while the
 * worker runs becomes a cancel request, and the form closes only once the worker has finished.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Neurotec.Images;

namespace Neurotec.Biometrics.VeriFingerDemo
{
	/// <summary>
	/// Extracts a template from each file in the background and enrols it with its ID, logging
	/// each file's result. The worker is the only user of the extractor and the database while
	/// this modal dialog is open.
	/// </summary>
	public class BatchEnrollForm : Form
	{
		/// <summary>
		/// Set only in the completion handler; until then FormClosing turns every close into a stop
		/// request.
		/// </summary>
		private bool finished;
		private int enrolledCount;
		private int processedCount;

		#region Designer fields

		private ProgressBar progressBar;
		private RichTextBox logRichTextBox;
		private Button closeButton;
		private BackgroundWorker backgroundWorker;

		#endregion

		public BatchEnrollForm()
		{
			InitializeComponent();
		}

		public string[] FileNames { get; set; }

		/// <summary>
		/// Ids[i] is read for file i, so it needs at least as many entries as FileNames.
		/// </summary>
		public string[] Ids { get; set; }

		/// <summary>
		/// The file's template, or null when the image's quality is too low.
		/// </summary>
		private static byte[] Extract(string fileName)
		{
			using (NImage image = NImage.FromFile(fileName))
			{
				// As for an opened file in NFRecordForm: resolutions below 250 dpi are read as 500.
				float hr = image.HorzResolution;
				float vr = image.VertResolution;
				// For example, a 72 dpi scan is treated as 500 dpi, while 300 dpi is kept.
				if (hr < 250) hr = 500;
				if (vr < 250) vr = 500;
				using (NGrayscaleImage grayscaleImage = (NGrayscaleImage)NImage.FromImage(NPixelFormat.Grayscale, 0, hr, vr, image))
				{
					return Data.VFExtractor.Extract(grayscaleImage, NFPosition.Unknown, NFImpressionType.LiveScanPlain);
				}
			}
		}

		private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			// Cancellation is checked before each file, so the file in progress still finishes and
			// is logged.
			for (int i = 0; i < FileNames.Length && !backgroundWorker.CancellationPending; i++)
			{
				string result;
				try
				{
					byte[] template = Extract(FileNames[i]);
					if (template == null)
					{
						result = "failed: low quality";
					}
					else
					{
						// Each Add rewrites the whole database file.
						Data.Database.Records.Add(Ids[i], template);
						enrolledCount++;
						result = string.Format("enrolled as \"{0}\", template size {1}", Ids[i], Data.SizeToString(template.Length));
					}
				}
				catch (Exception ex)
				{
					// A failure is logged and counted as processed, and the loop moves on to the
					// next file.
					result = "failed: " + ex.Message;
				}
				processedCount++;
				// Integer percent: 3 of 8 files gives 37, and the last file gives 100; with no
				// files the loop never runs.
				backgroundWorker.ReportProgress(processedCount * 100 / FileNames.Length,
					string.Format("{0}: {1}", Path.GetFileName(FileNames[i]), result));
			}
		}

		private void backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			progressBar.Value = e.ProgressPercentage;
			logRichTextBox.AppendText(e.UserState + Environment.NewLine);
		}

		private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			finished = true;
			closeButton.Text = "Close";
			closeButton.Enabled = true;
			// "Stopped" appears only when a cancel ended the loop early.
			logRichTextBox.AppendText(string.Format("{0}. {1} of {2} file(s) enrolled",
				processedCount == FileNames.Length ? "Done" : "Stopped", enrolledCount, FileNames.Length));
		}

		private void BatchEnrollForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// As in RocCalculationForm: a close while running only stops the worker; once it has
			// finished, the form can be closed.
			if (!finished)
			{
				// The Stop button closes the dialog through its Cancel result, so clicking it also
				// comes here.
				closeButton.Enabled = false;
				backgroundWorker.CancelAsync();
				e.Cancel = true;
			}
		}

		private void BatchEnrollForm_Shown(object sender, EventArgs e)
		{
			backgroundWorker.RunWorkerAsync();
		}

		#region Designer

		private void InitializeComponent()
		{
			this.progressBar = new ProgressBar();
			this.logRichTextBox = new RichTextBox();
			this.closeButton = new Button();
			this.backgroundWorker = new BackgroundWorker();
			this.SuspendLayout();
			// 
			// progressBar
			// 
			this.progressBar.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.progressBar.Location = new Point(12, 12);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new Size(379, 23);
			this.progressBar.TabIndex = 0;
			// 
			// closeButton
			// 
			this.closeButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.closeButton.DialogResult = DialogResult.Cancel;
			this.closeButton.Location = new Point(397, 12);
			this.closeButton.Name = "closeButton";
			this.closeButton.Size = new Size(75, 23);
			this.closeButton.TabIndex = 1;
			this.closeButton.Text = "Stop";
			this.closeButton.UseVisualStyleBackColor = true;
			// 
			// logRichTextBox
			// 
			this.logRichTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.logRichTextBox.Location = new Point(12, 41);
			this.logRichTextBox.Name = "logRichTextBox";
			this.logRichTextBox.ReadOnly = true;
			this.logRichTextBox.Size = new Size(460, 259);
			this.logRichTextBox.TabIndex = 2;
			this.logRichTextBox.WordWrap = false;
			// 
			// backgroundWorker
			// 
			this.backgroundWorker.WorkerReportsProgress = true;
			this.backgroundWorker.WorkerSupportsCancellation = true;
			this.backgroundWorker.DoWork += new DoWorkEventHandler(this.backgroundWorker_DoWork);
			this.backgroundWorker.ProgressChanged += new ProgressChangedEventHandler(this.backgroundWorker_ProgressChanged);
			this.backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.backgroundWorker_RunWorkerCompleted);
			// 
			// BatchEnrollForm
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.closeButton;
			this.ClientSize = new Size(484, 312);
			this.Controls.Add(this.progressBar);
			this.Controls.Add(this.closeButton);
			this.Controls.Add(this.logRichTextBox);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "BatchEnrollForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Batch Enroll";
			this.FormClosing += new FormClosingEventHandler(this.BatchEnrollForm_FormClosing);
			this.Shown += new EventHandler(this.BatchEnrollForm_Shown);
			this.ResumeLayout(false);
		}

		#endregion
	}
}
