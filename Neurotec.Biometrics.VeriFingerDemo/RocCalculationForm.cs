/*
 * Scores every database template against every other on a background worker and shows the
 * resulting score distribution. Shown builds the MatchList and starts the worker. DoWork calls
 * IdentifyStart, IdentifyNext and IdentifyEnd and records results in fields that
 * RunWorkerCompleted reads after DoWork returns. ProgressChanged turns the reported pair counts
 * into a progress bar and time estimates. A close request during the run cancels the worker
 * instead, and the matcher threshold stays zero until the form closes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;

namespace Neurotec.Biometrics.VeriFingerDemo
{
	public class RocCalculationForm : Form
	{
		#region Private fields

		private GIDistributionsView giDistributionsView;
		private int lastMT;
		private MatchListType rocType;
		private MatchList matchList;
		private DateTime timeStarted;
		private bool finished;
		/// <summary>
		/// Written by DoWork on the worker thread and read by RunWorkerCompleted, which runs only
		/// after DoWork has returned.
		/// </summary>
		private GIDistribution giDistribution;
		private int matchedCount;
		private int seCount;
		private int matchSpeed;
		private TimeSpan seAveTime;

		#endregion

		#region Designer fields

		private IContainer components;
		private Panel panel;
		private ProgressBar progressBar;
		private Label label3;
		private Label label1;
		private Button closeButton;
		private BackgroundWorker backgroundWorker;
		private Label timeRemainingLabel;
		private Label timeElapsedLabel;

		#endregion

		public RocCalculationForm()
		{
			InitializeComponent();

			// Brought to front so its Fill docking takes only the space left below the top-docked
			// panel.
			giDistributionsView = new GIDistributionsView();
			giDistributionsView.Dock = DockStyle.Fill;
			this.Controls.Add(giDistributionsView);
			giDistributionsView.BringToFront();

			lastMT = Data.VFMatcher.MatchingThreshold;
			// Matching runs with a zero threshold; the previous value is kept in lastMT and put
			// back in FormClosed.
			Data.VFMatcher.MatchingThreshold = 0;
		}

		#region Public interface

		/// <summary>
		/// Must be set before the form is shown, because Shown passes it to MatchList.
		/// </summary>
		public MatchListType RocType
		{
			get { return rocType; }
			set { rocType = value; }
		}

		#endregion

		#region Private methods

		/// <summary>
		/// For each record i it opens an identification with i's template and scores it against
		/// every record j the list does not exclude, including j == i. The builder therefore gets
		/// one score per non-excluded ordered pair.
		/// </summary>
		private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			int databaseSize = Data.Database.Records.Count;
			GIDistributionBuilder builder = new GIDistributionBuilder();
			DateTime lastProgressReport = DateTime.Now;
			int identifyCount = 0;
			int seIterations = 0;
			// The stopwatches run only around matcher calls, so the speed and average figures
			// leave out loop bookkeeping and progress reports.
			Stopwatch seStopwatch = new Stopwatch();
			Stopwatch matchStopwatch = new Stopwatch();

			for (int i = 0; i != databaseSize; i++)
			{
				// Checked between identifications, so breaking here never leaves one open.
				if (backgroundWorker.CancellationPending) break;

				// starting identification
				seStopwatch.Start();
				Data.VFMatcher.IdentifyStart(
					Data.Database.Records[i].Template);
				seStopwatch.Stop();

				for (int j = 0; j != databaseSize; j++)
				{
					if (backgroundWorker.CancellationPending)
					{
						// Forces the outer loop's i++ to end it, so IdentifyEnd still runs for the
						// identification already started.
						i = databaseSize - 1;
						break;
					}

					MatchPair pair = matchList.GetMatchPair(i, j);
					if (pair == MatchPair.Excluded) continue;

					// matching
					matchStopwatch.Start();
					int score = Data.VFMatcher.IdentifyNext(
						Data.Database.Records[j].Template);
					matchStopwatch.Stop();
					// Added as genuine when the list marks the pair Genuine, and as not genuine
					// otherwise.
					builder.Add(score, pair == MatchPair.Genuine);
					identifyCount++;

					DateTime now = DateTime.Now;
					TimeSpan lpDuration = now - lastProgressReport;
                    // Throttles progress reports to about one every 0.3 s instead of one per pair.
                    if (lpDuration.TotalSeconds >= 0.3)
					{
						backgroundWorker.ReportProgress(identifyCount);
						lastProgressReport = now;
					}
				}

				// finishing identification
				seStopwatch.Start();
				Data.VFMatcher.IdentifyEnd();
				seStopwatch.Stop();
				seIterations++;
			}

			// Stored even after cancellation, so a stopped run can still report its counts.
			giDistribution = builder.ToGIDistribution(false);
			matchedCount = identifyCount;
			seCount = seIterations;
			// Skipped when nothing matched, which leaves matchSpeed unchanged.
			if (identifyCount != 0)
			{
				// Pairs per second over IdentifyNext time only, e.g. 6000 pairs in 2 s gives 3000.
				matchSpeed = (int)Math.Round(identifyCount / matchStopwatch.Elapsed.TotalSeconds);
			}
			if (seIterations != 0)
			{
				// seStopwatch accumulates both IdentifyStart and IdentifyEnd, so this is their combined
				// average per outer iteration.
				seAveTime = TimeSpan.FromTicks((long)Math.Round((double)seStopwatch.Elapsed.Ticks / seIterations));
			}
		}

		private void backgroundWorker_ProgressChanged(
			object sender, ProgressChangedEventArgs e)
		{
			// ProgressPercentage carries the pair count, not a percent. It is at least 1 when
			// reported, so percent is never zero below. E.g. 30 s elapsed at 0.25 gives 30 × 0.75
			// / 0.25 = 90 s remaining.
			double percent = (double)e.ProgressPercentage / matchList.Count;
			// Scaled to 0–100, the bar's default range, since the designer sets no Maximum.
			progressBar.Value = (int)Math.Round(percent * 100);

			TimeSpan elapsed = DateTime.Now - timeStarted;
			timeElapsedLabel.Text = Data.TimeToString(elapsed);
			TimeSpan remaining = TimeSpan.FromTicks((long)Math.Round(
				elapsed.Ticks * (1 - percent) / percent));
			timeRemainingLabel.Text = Data.TimeToString(remaining);
		}

		private void backgroundWorker_RunWorkerCompleted(
			object sender, RunWorkerCompletedEventArgs e)
		{
			finished = true;
			// Stop becomes Close, and with finished now true the next close request is no longer
			// cancelled.
			closeButton.Text = "Close";
			closeButton.Enabled = true;
			timeElapsedLabel.Text = Data.TimeToString(DateTime.Now - timeStarted);
			timeRemainingLabel.Text = null;
			progressBar.Visible = false;

			if (e.Error != null)
			{
				MessageBox.Show(
					String.Format("Error: {0}", e.Error.Message), Text,
					MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			// The run counts as complete only when the matched count equals the list's count. For
			// example, cancelling after 500 of 600 pairs reports it as stopped.
			String msg = String.Format("ROC calculation {0}",
				matchedCount == matchList.Count ? "complete" : "stopped");
			if (matchedCount == 0)
			{
				msg += ". Nothing matched";
			}
			else
			{
				msg += String.Format(". {0} template pair(s) matched. " +
					"Matching speed: {1} template pair(s) per second. " +
					"Average start/end time: {2}", matchedCount, matchSpeed, Data.TimeToString(seAveTime));
				// Only a run that matched every pair is plotted; a stopped run just reports its
				// counts.
				if (matchedCount == matchList.Count)
				{
					giDistributionsView.Items.Add(
						new GIDistributionsViewItem(giDistribution));
				}
			}

			MessageBox.Show(msg, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		private void RocCalculationForm_FormClosing(
			object sender, FormClosingEventArgs e)
		{
			// The first close request only cancels the worker and keeps the form open;
			// RunWorkerCompleted sets finished, so a later close goes through.
			if (!finished)
			{
				closeButton.Enabled = false;
				backgroundWorker.CancelAsync();
				e.Cancel = true;
			}
		}

		private void RocCalculationForm_Shown(object sender, EventArgs e)
		{
			// Built here before the worker starts, because DoWork and ProgressChanged both read
			// matchList.
			matchList = new MatchList(Data.Database, rocType);

			finished = false;
			// Set just before the worker starts, so the elapsed and remaining times cover only the
			// run.
			timeStarted = DateTime.Now;
			backgroundWorker.RunWorkerAsync();
		}

		/// <summary>
		/// Restores the threshold saved in the constructor. This runs only once closing was
		/// allowed, that is, after the worker finished.
		/// </summary>
		private void RocCalculationForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			Data.VFMatcher.MatchingThreshold = lastMT;
		}

		#endregion

		#region Designer

		/// <summary>
		/// Base form disposal also disposes the child controls, including giDistributionsView.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// closeButton is the form's CancelButton, so Escape clicks it. Its DialogResult Cancel
		/// turns a click into a close request, which FormClosing converts into cancellation while
		/// the run lasts.
		/// </summary>
		private void InitializeComponent()
		{
			this.panel = new Panel();
			this.closeButton = new Button();
			this.progressBar = new ProgressBar();
			this.label3 = new Label();
			this.label1 = new Label();
			this.backgroundWorker = new BackgroundWorker();
			this.timeRemainingLabel = new Label();
			this.timeElapsedLabel = new Label();
			this.panel.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel
			// 
			this.panel.Controls.Add(this.timeRemainingLabel);
			this.panel.Controls.Add(this.timeElapsedLabel);
			this.panel.Controls.Add(this.closeButton);
			this.panel.Controls.Add(this.progressBar);
			this.panel.Controls.Add(this.label3);
			this.panel.Controls.Add(this.label1);
			this.panel.Dock = DockStyle.Top;
			this.panel.Location = new Point(0, 0);
			this.panel.Name = "panel";
			this.panel.Size = new Size(564, 97);
			this.panel.TabIndex = 0;
			// 
			// closeButton
			// 
			this.closeButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.closeButton.DialogResult = DialogResult.Cancel;
			this.closeButton.Location = new Point(477, 21);
			this.closeButton.Name = "closeButton";
			this.closeButton.Size = new Size(75, 23);
			this.closeButton.TabIndex = 8;
			this.closeButton.Text = "Stop";
			this.closeButton.UseVisualStyleBackColor = true;
			// 
			// progressBar
			// 
			this.progressBar.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.progressBar.Location = new Point(15, 58);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new Size(537, 24);
			this.progressBar.TabIndex = 7;
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new Point(12, 31);
			this.label3.Name = "label3";
			this.label3.Size = new Size(81, 13);
			this.label3.TabIndex = 6;
			this.label3.Text = "Time remaining:";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new Point(12, 9);
			this.label1.Name = "label1";
			this.label1.Size = new Size(73, 13);
			this.label1.TabIndex = 5;
			this.label1.Text = "Time elapsed:";
			// 
			// backgroundWorker
			// 
			this.backgroundWorker.WorkerReportsProgress = true;
			this.backgroundWorker.WorkerSupportsCancellation = true;
			this.backgroundWorker.DoWork += new DoWorkEventHandler(this.backgroundWorker_DoWork);
			this.backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.backgroundWorker_RunWorkerCompleted);
			this.backgroundWorker.ProgressChanged += new ProgressChangedEventHandler(this.backgroundWorker_ProgressChanged);
			// 
			// timeRemainingLabel
			// 
			this.timeRemainingLabel.AutoSize = true;
			this.timeRemainingLabel.Location = new Point(98, 31);
			this.timeRemainingLabel.Name = "timeRemainingLabel";
			this.timeRemainingLabel.Size = new Size(0, 13);
			this.timeRemainingLabel.TabIndex = 10;
			// 
			// timeElapsedLabel
			// 
			this.timeElapsedLabel.AutoSize = true;
			this.timeElapsedLabel.Location = new Point(98, 9);
			this.timeElapsedLabel.Name = "timeElapsedLabel";
			this.timeElapsedLabel.Size = new Size(0, 13);
			this.timeElapsedLabel.TabIndex = 9;
			// 
			// RocCalculationForm
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.closeButton;
			this.ClientSize = new Size(564, 367);
			this.Controls.Add(this.panel);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RocCalculationForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Calculate ROC";
			this.FormClosed += new FormClosedEventHandler(this.RocCalculationForm_FormClosed);
			this.Shown += new EventHandler(this.RocCalculationForm_Shown);
			this.FormClosing += new FormClosingEventHandler(this.RocCalculationForm_FormClosing);
			this.panel.ResumeLayout(false);
			this.panel.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion
	}
}
