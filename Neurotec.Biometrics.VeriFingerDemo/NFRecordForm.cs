/*
 * A modal form that collects one fingerprint image, or a set of them, from file or from live
 * scanners, extracts a template from each and keeps the final template for its caller. Every image
 * goes through OnImage, which fills the next free slot of parallel per-slot arrays, shows the
 * original and the extracted result in two NFView controls, and logs progress to the text box.
 * Clear sizes those arrays to the number of images needed: the generalization count from settings
 * in enroll mode with generalization on, otherwise one. Once every slot holds a template, enroll
 * mode may generalize them into one template; the OK button is enabled only after that point.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Neurotec.Biometrics.Gui;
using Neurotec.Images;

namespace Neurotec.Biometrics.VeriFingerDemo
{
	public class NFRecordForm : Form
	{
		private FPScannerMan scannerMan;
		private NFView nfView1;
		private NFView nfView2;
		private bool enrollMode = true;
		private bool showID = true;
		/// <summary>
		/// Number of images one round needs; set only by Clear, so the slot arrays are always this
		/// long.
		/// </summary>
		private int count;
		/// <summary>
		/// Slots filled with an accepted template so far; it is also the index the next image is
		/// written to, and a round is complete when it equals count.
		/// </summary>
		private int availableCount;
		/// <summary>
		/// Points into images for the slot shown now; it does not own the object, which the array
		/// disposes.
		/// </summary>
		private NGrayscaleImage image;
		private NGrayscaleImage resultImage;
		/// <summary>
		/// Final template, null until a round completes; Template exposes it to the caller once OK
		/// is enabled.
		/// </summary>
		private byte[] template;
		/// <summary>
		/// The five arrays below are parallel and indexed by slot; they start empty, so Clear must
		/// run before any image arrives.
		/// </summary>
		private NGrayscaleImage[] images = new NGrayscaleImage[0];
		private NGrayscaleImage[] resultImages = new NGrayscaleImage[0];
		private Bitmap [] bitmaps = new Bitmap[0];
		private Bitmap [] resultBitmaps = new Bitmap[0];
		private byte[][] templates = new byte[0][];

		private System.ComponentModel.IContainer components;
		private ToolStrip mainToolStrip;
		private ToolStripButton openToolStripButton;
		private ToolStripSplitButton saveToolStripSplitButton;
		private ToolStripMenuItem saveImageToolStripMenuItem;
		private ToolStripMenuItem saveResultImageToolStripMenuItem;
		private ToolStripSeparator toolStripSeparator1;
		private Panel panel1;
		private Button cancelButton;
		private Button okButton;
		private TextBox idTextBox;
		private Label idLabel;
		private OpenFileDialog openFileDialog;
		private SaveFileDialog saveFileDialog;
		private ToolStripButton promptForResolutionToolStripButton;
		private ToolStripDropDownButton viewToolStripDropDownButton;
		private ToolStripButton clearToolStripButton;
		private SplitContainer mainSplitContainer;
		private SplitContainer nfViewSplitContainer;
		private RichTextBox richTextBox;
		private ToolStripMenuItem shownImageToolStripMenuItem;
		private ToolStripMenuItem shownImageNoneToolStripMenuItem;
		private ToolStripMenuItem shownImageOriginalToolStripMenuItem;
		private ToolStripMenuItem shownImageResultToolStripMenuItem;
		private ToolStripMenuItem showMinutiaeToolStripMenuItem;

		public bool EnrollMode
		{
			get { return enrollMode; }
			set
			{
				// A change calls Clear, because the number of images needed depends on enroll mode
				// and anything collected so far is discarded.
				if (enrollMode != value)
				{
					enrollMode = value;
					OnEnrollModeChanged();
				}
			}
		}

		public bool ShowID
		{
			get { return showID; }
			set
			{
				if (showID != value)
				{
					showID = value;
					OnShowIDChanged();
				}
			}
		}

		public byte[] Template
		{
			get { return template; }
		}

		public string ID
		{
			// Trimmed, so an ID of only spaces counts as empty in the checks on OK.
			get { return idTextBox.Text.Trim(); }
			set { idTextBox.Text = value; }
		}

		public NFRecordForm()
		{
			InitializeComponent();
			Properties.Settings settings = Properties.Settings.Default;

			Size = settings.NFRecordFromSize;

			nfView1 = new NFView();
			nfView1.Dock = DockStyle.Fill;
			nfView1.BorderStyle = BorderStyle.Fixed3D;
			nfViewSplitContainer.Panel1.Controls.Add(nfView1);

			nfView2 = new NFView();
			nfView2.Dock = DockStyle.Fill;
			nfView2.BorderStyle = BorderStyle.Fixed3D;
			// The ShownImageChanged handler is attached only after this line, and the saved
			// setting below then replaces this value.
			nfView2.ShownImage = ShownImage.ResultImage;
			nfView2.AllowSelection = false;
			nfView2.AllowHover = false;
			nfView2.ShownImageChanged += new EventHandler(nfView2_ShownImageChanged);
			nfView2.ShowMinutiaeChanged += new EventHandler(nfView2_ShowMinutiaeChanged);
			nfViewSplitContainer.Panel2.Controls.Add(nfView2);

			nfView2.ShownImage = settings.FPShownImage;
			nfView2.ShowMinutiae = settings.FPShowMinutiae;
			// Called directly so the menu checks are right even if the assignments above raised no
			// change event.
			UpdateShownImage();
			UpdateShowMinutiae();

			String formats, resultFormats;
			Data.GetImageFileFilters(out formats, out resultFormats);
			openFileDialog.Filter = formats;
			saveFileDialog.Filter = resultFormats;

			// The EnrollMode setter only acts on a change, so the constructor calls this itself to
			// run Clear and size the slot arrays for the first image.
			OnEnrollModeChanged();
			OnShowIDChanged();

			if (settings.UseFPScannerMan)
			{
				bool useSelected = settings.UseSelectedFPScanners;
				// Scanner IDs are stored as one string split on Path.PathSeparator; when
				// UseSelectedFPScanners is off the list is null and every scanner is used.
				string[] scannersToUse = useSelected ? settings.SelectedFPScanners == null ? null : settings.SelectedFPScanners.Split(Path.PathSeparator) : null;

				scannerMan = new FPScannerMan(this);
				scannerMan.ScannerAdded += new FPScannerManScannerEventHandler(scannerMan_ScannerAdded);
				scannerMan.ScannerRemoved += new FPScannerManScannerEventHandler(scannerMan_ScannerRemoved);
				foreach (FPScanner scanner in scannerMan.Scanners)
				{
					// Only scanners passing this filter get event handlers and start capturing;
					// the same test runs again for scanners plugged in later.
					if (!useSelected || Array.IndexOf(scannersToUse, scanner.ID) != -1)
						OnNewScanner(scanner);
				}
			}
		}

		private void UpdateShownImage()
		{
			shownImageNoneToolStripMenuItem.Checked = nfView2.ShownImage == ShownImage.None;
			shownImageOriginalToolStripMenuItem.Checked = nfView2.ShownImage == ShownImage.Original;
			shownImageResultToolStripMenuItem.Checked = nfView2.ShownImage == ShownImage.ResultImage;
		}

		private void UpdateShowMinutiae()
		{
			showMinutiaeToolStripMenuItem.Checked = nfView2.ShowMinutiae;
		}

		private void nfView2_ShownImageChanged(object sender, EventArgs e)
		{
			UpdateShownImage();
		}

		private void nfView2_ShowMinutiaeChanged(object sender, EventArgs e)
		{
			UpdateShowMinutiae();
		}


		#region FPScannerMan

		private void scannerMan_ScannerAdded(object sender, FPScannerManScannerEventArgs e)
		{
			LogLine("Scanner plugged: {0}", e.Scanner.ID);

			Properties.Settings settings = Properties.Settings.Default;
			bool useSelected = settings.UseSelectedFPScanners;
			// The selection is read from settings again on each plug-in, so a scanner is filtered
			// against the current settings, not those seen when the form opened.
			string[] scannersToUse = useSelected ? settings.SelectedFPScanners == null ? null : settings.SelectedFPScanners.Split(Path.PathSeparator) : null;

			if (!useSelected || Array.IndexOf(scannersToUse, e.Scanner.ID) != -1)
				OnNewScanner(e.Scanner);
		}

		private void scannerMan_ScannerRemoved(object sender, FPScannerManScannerEventArgs e)
		{
			LogLine("Scanner unplugged: {0}", e.Scanner.ID);
		}

		#endregion

		#region FPScanner

		private void OnNewScanner(FPScanner scanner)
		{
			scanner.IsCapturingChanged += new EventHandler(scanner_IsCapturingChanged);
			scanner.FingerPlaced += new EventHandler(scanner_FingerPlaced);
			scanner.FingerRemoved += new EventHandler(scanner_FingerRemoved);
			scanner.ImageScanned += new FPScannerImageScannedEventHandler(scanner_ImageScanned);
			// A scanner that fails to start keeps its handlers, and the error is both logged and
			// shown to the user.
			try
			{
				scanner.StartCapturing();
			}
			catch (Exception ex)
			{
				string message = string.Format("Error starting capturing on scanner {0}: {1}", scanner.ID, ex.Message);
				LogLine(message);
				MessageBox.Show(message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void scanner_IsCapturingChanged(object sender, EventArgs e)
		{
			FPScanner scanner = (FPScanner)sender;
			if (scanner.IsCapturing)
				LogLine("Scanner {0} started capturing", scanner.ID);
			else
				LogLine("Scanner {0} stopped capturing", scanner.ID);
		}

		private void scanner_FingerPlaced(object sender, EventArgs e)
		{
			FPScanner scanner = (FPScanner)sender;
			LogLine("Finger placed onto scanner {0}", scanner.ID);
		}

		private void scanner_FingerRemoved(object sender, EventArgs e)
		{
			FPScanner scanner = (FPScanner)sender;
			LogLine("Finger removed from scanner {0}", scanner.ID);
		}

		private void scanner_ImageScanned(object sender, FPScannerImageScannedEventArgs ea)
		{
			FPScanner scanner = (FPScanner)sender;
			// The scanned image is cloned because OnImage stores it in a slot and disposes it
			// later, so the form needs its own copy.
			OnImage((NGrayscaleImage)ea.Image.Clone(), string.Format("Image scanned from scanner {0}", scanner.ID));
		}

		#endregion

		#region Internals

		private void OnImageChanged()
		{
			// Save and Save Image both act on the shown original, so they are enabled only when
			// one is present; Save Result Image is handled separately.
			saveToolStripSplitButton.Enabled = saveImageToolStripMenuItem.Enabled = image != null;
		}

		private void OnResultImageChanged()
		{
			saveResultImageToolStripMenuItem.Enabled = resultImage != null;
		}

		private void ClearView()
		{
			// Only references are dropped here: images and bitmaps belong to the slot arrays, and
			// only the NFRecord held by nfView2 is disposed, as this form created it.
			nfView1.Image = null;
			if (nfView2.Template != null)
			{
				nfView2.Template.Dispose();
				nfView2.Template = null;
			}
			nfView2.Image = null;
			nfView2.ResultImage = null;
			image = null;
			resultImage = null;
			OnImageChanged();
			OnResultImageChanged();
		}

		private void Clear()
		{
			ClearView();
			Properties.Settings settings = Properties.Settings.Default;
			// Example: enroll mode with generalization on and FPGeneralizationTemplates at 3 gives
			// three slots; identify mode, or generalization off, gives one.
			count = enrollMode && settings.FPUseGeneralization ? settings.FPGeneralizationTemplates : 1;
			// Every slot object is disposed before the arrays are replaced, since the new arrays
			// hold no references to them.
			foreach (NGrayscaleImage image in images)
				if (image != null) image.Dispose();
			foreach (NGrayscaleImage image in resultImages)
				if (image != null) image.Dispose();
			foreach (Bitmap bitmap in bitmaps)
				if (bitmap != null) bitmap.Dispose();
			foreach (Bitmap bitmap in resultBitmaps)
				if (bitmap != null) bitmap.Dispose();
			this.images = new NGrayscaleImage[count];
			this.resultImages = new NGrayscaleImage[count];
			this.bitmaps = new Bitmap[count];
			this.resultBitmaps = new Bitmap[count];
			this.templates = new byte[count][];
			availableCount = 0;
			this.template = null;
			richTextBox.Clear();
			okButton.Enabled = false;
			LogWait();
		}

		private void OnEnrollModeChanged()
		{
			Clear();
		}

		private void OnShowIDChanged()
		{
			idLabel.Visible = idTextBox.Visible = showID;
		}

		#endregion

		#region Logging

		/// <summary>
		/// Scrolling is optional so LogLine can append text and scroll only once, when it adds the
		/// newline.
		/// </summary>
		private void Log(string text, bool scroll)
		{
			richTextBox.AppendText(text);
			if (scroll) richTextBox.ScrollToCaret();
		}

		private void LogLine()
		{
			Log(Environment.NewLine, true);
		}

		private void Log(string text)
		{
			Log(text, true);
		}

		private void LogLine(string text)
		{
			Log(text, false);
			LogLine();
		}

		private void Log(string format, params object[] args)
		{
			Log(string.Format(format, args));
		}

		private void LogLine(string format, params object[] args)
		{
			LogLine(string.Format(format, args));
		}

		private void LogWait()
		{
			// Slots count from one in the log: with count 3 and availableCount 0 this prints
			// "Waiting for image 1 of 3".
			if (count == 1) LogLine("Waiting for image");
			else LogLine("Waiting for image {0} of {1}", availableCount + 1, count);
		}

		#endregion


		#region Processing

		private void OnImage(NGrayscaleImage image, string logText)
		{
			// A full round is started over with Clear; otherwise only the view is reset and slots
			// already filled are kept.
			if (availableCount == count) Clear();
			else ClearView();

			LogLine(logText);
			LogLine("Size: {0}x{1}. Resolution: {2}x{3} dpi", image.Width, image.Height, image.HorzResolution, image.VertResolution);

			// A slot may still hold an image from an attempt that was rejected, since rejections
			// return without advancing availableCount; that image is disposed and replaced.
			if (images[availableCount] != null) images[availableCount].Dispose();
			images[availableCount] = image;
			this.image = image;
			if (bitmaps[availableCount] != null) bitmaps[availableCount].Dispose();
			bitmaps[availableCount] = image.ToBitmap();
			nfView1.Image = bitmaps[availableCount];
			nfView2.Image = bitmaps[availableCount];
			OnImageChanged();

			this.UseWaitCursor = true;

			// The extractor gets a clone; that clone, not the original, is later stored and shown
			// as the result image.
			NGrayscaleImage resultImage = (NGrayscaleImage)image.Clone();

			Stopwatch stopWatch = Stopwatch.StartNew();
			byte[] template;
			try
			{
				template = Data.VFExtractor.Extract(resultImage, NFPosition.Unknown, NFImpressionType.LiveScanPlain);
			}
			catch (Exception ex)
			{
				string message = string.Format("Extraction error: {0}", ex.Message);
				LogLine(message);
				MessageBox.Show(message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				resultImage.Dispose();
				// On an extraction exception the clone is disposed and nothing is stored for the
				// result; the original stays in its slot and the next image overwrites it.
				return;
			}
			finally
			{
				// Runs on success and on failure, so the wait cursor never stays on and the
				// elapsed time covers only extraction.
				stopWatch.Stop();
				this.UseWaitCursor = false;
			}

			NFRecord record = template == null ? null : new NFRecord(template);

			if (resultImages[availableCount] != null) resultImages[availableCount].Dispose();
			resultImages[availableCount] = resultImage;
			this.resultImage = resultImage;

			// The wrapper maps the grayscale result onto the range from the min color to the max
			// color for display; it is needed only to build the bitmap and is disposed right
			// after.
			NImage wrapper = NImages.GetGrayscaleColorWrapper(resultImage, resultImageMinColor, resultImageMaxColor);
			try
			{
				if (resultBitmaps[availableCount] != null) resultBitmaps[availableCount].Dispose();
				resultBitmaps[availableCount] = wrapper.ToBitmap();
			}
			finally
			{
				if (wrapper != null) wrapper.Dispose();
			}

			templates[availableCount] = template;
			nfView2.ResultImage = resultBitmaps[availableCount];
			if (nfView2.Template != null) nfView2.Template.Dispose();
			nfView2.Template = record;
			OnResultImageChanged();

			// A null template is treated as low quality: the result image and empty record stay on
			// view, but the slot is not accepted.
			if (template == null)
			{
				string message = "Fingerprint image is of low quality";
				LogLine(message);
				MessageBox.Show(message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			Properties.Settings settings = Properties.Settings.Default;

			// The minutia check runs only if enabled in settings; a record below the minimum is
			// rejected the same way, leaving availableCount unchanged.
			if (settings.FPUseMinimalMinutiaCount && record.Minutiae.Count < settings.FPMinimalMinutiaCount)
			{
				string message = string.Format("Fingerprint minutia count ({0}) is less than minimal value {1}", record.Minutiae.Count, settings.FPMinimalMinutiaCount);
				LogLine(message);
				MessageBox.Show(message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			// Quality is shown only when the extractor uses it; a percent of 75 becomes 0.75 and
			// P0 prints it as a whole percentage, while a null argument prints as nothing.
			LogLine("Template extracted{0}. G: {1}. Size: {2}. Time: {3}", Data.VFExtractor.UseQuality ? string.Format(". Quality: {0:P0}", Data.QualityToPercent(record.Quality) / 100.0) : null, record.G, Data.SizeToString(template.Length), Data.TimeToString(stopWatch.Elapsed));
			// Only here is a slot accepted, after every check above has passed.
			availableCount++;
			if (availableCount == count)
			{
				if (enrollMode && settings.FPUseGeneralization)
				{
					Stopwatch generalizationStopWatch = Stopwatch.StartNew();
					byte[] generalizedTemplate;
					int generalizedImageIndex;
					try
					{
						// Every slot holds a template at this point; Generalize also returns which
						// slot it built on, and that index picks the images shown below.
						generalizedTemplate = Data.VFExtractor.Generalize(templates, out generalizedImageIndex);
					}
					catch (Exception ex)
					{
						string message = string.Format("Generalization error: {0}", ex.Message);
						LogLine(message);
						MessageBox.Show(message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
						return;
					}
					finally
					{
						generalizationStopWatch.Stop();
					}

					if (generalizedTemplate == null)
					{
						string message = "Generalization failed";
						LogLine(message);
						MessageBox.Show(message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
						return;
					}

					template = generalizedTemplate;
					record = new NFRecord(generalizedTemplate);

					LogLine("Template generalized, based on image #{0}{1}. G: {2}. Size: {3}. Time {4}", generalizedImageIndex + 1, Data.VFExtractor.UseQuality ? string.Format(". Quality: {0:P0}", Data.QualityToPercent(record.Quality) / 100.0) : null, record.G, Data.SizeToString(generalizedTemplate.Length), Data.TimeToString(generalizationStopWatch.Elapsed));
					nfView1.Image = bitmaps[generalizedImageIndex];
					nfView2.Image = bitmaps[generalizedImageIndex];
					nfView2.ResultImage = resultBitmaps[generalizedImageIndex];
					// The record disposed here was set for the last slot above and is replaced by
					// the generalized one.
					nfView2.Template.Dispose();
					nfView2.Template = record;
					// The saved image references move to the chosen slot so Save actions write the
					// image the generalized template came from.
					this.image = images[generalizedImageIndex];
					this.resultImage = resultImages[generalizedImageIndex];
					OnImageChanged();
					OnResultImageChanged();
				}

				// Either the single extracted template or the generalized one becomes the form's
				// result.
				this.template = template;
				okButton.Enabled = true;
				// Focus goes to the ID box when an ID is still needed, otherwise to OK so Enter
				// accepts.
				if (showID && ID == string.Empty) idTextBox.Select();
				else okButton.Select();
			}
			else
			{
				LogWait();
			}
		}

		#endregion

		#region GUI

		/// <summary>
		/// Result images are drawn from this green to white.
		/// </summary>
		private static readonly NRgb resultImageMinColor = new NRgb(0, 230, 0);
		private static readonly NRgb resultImageMaxColor = new NRgb(255, 255, 255);

		private void openToolStripButton_Click(object sender, EventArgs e)
		{
			openFileDialog.FileName = null;
			if (openFileDialog.ShowDialog() == DialogResult.OK)
			{
				// Filter entries map to formats by offset: entry 1 gives -1 and the entry after
				// the last format gives Formats.Count, both passing a null format; entry 3 gives
				// Formats[1].
				int index = openFileDialog.FilterIndex - 2;
				NImageFormat format = index != -1 && index != NImageFormat.Formats.Count ? NImageFormat.Formats[index] : null;
				string fileName = openFileDialog.FileName;
				NImage image;
				try
				{
					image = NImage.FromFile(fileName, format);
				}
				catch (Exception ex)
				{
					MessageBox.Show(string.Format("Error opening file \"{0}\": {1}", fileName, ex.Message), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}

				Properties.Settings settings = Properties.Settings.Default;

				float hr = image.HorzResolution;
				float vr = image.VertResolution;
				// Without a prompt, any resolution under 250 dpi is replaced by 500: an image
				// reporting 96 dpi is taken as 500, while 300 dpi is kept.
				if (!settings.PromptForImageResolution)
				{
					if (hr < 250) hr = 500;
					if (vr < 250) vr = 500;
				}
				else
				{
					ImageResolutionForm imageResolutionForm = new ImageResolutionForm();
					imageResolutionForm.HorzResolution = hr;
					imageResolutionForm.VertResolution = vr;
					// Cancelling the prompt disposes the loaded image and processes nothing.
					if (imageResolutionForm.ShowDialog() != DialogResult.OK)
					{
						image.Dispose();
						return;
					}
					hr = imageResolutionForm.HorzResolution;
					vr = imageResolutionForm.VertResolution;
				}

				// The loaded image is converted to grayscale with the chosen resolution; the
				// source is then disposed, and OnImage takes ownership of the copy.
				NGrayscaleImage grayscaleImage = (NGrayscaleImage)NImage.FromImage(NPixelFormat.Grayscale, 0, hr, vr, image);
				image.Dispose();
				OnImage(grayscaleImage, string.Format("Image loaded from file \"{0}\"", fileName));
			}
		}

		private void promptForResolutionToolStripButton_Click(object sender, EventArgs e)
		{
			Properties.Settings settings = Properties.Settings.Default;
			// Flips the setting, mirrors it on the button's check and saves it at once, so the
			// next file open reads the new value.
			promptForResolutionToolStripButton.Checked = settings.PromptForImageResolution = !settings.PromptForImageResolution;
			settings.Save();
		}

		private void clearToolStripButton_Click(object sender, EventArgs e)
		{
			Clear();
		}

		private void NFRecordForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			if (scannerMan != null)
			{
				// Each scanner is stopped before the manager is disposed.
				foreach (FPScanner scanner in scannerMan.Scanners)
					scanner.StopCapturing();
				scannerMan.Dispose();
			}

			Properties.Settings settings = Properties.Settings.Default;
			// When maximized or minimized, Size is not the normal size, so RestoreBounds is stored
			// instead.
			settings.NFRecordFromSize = (this.WindowState == FormWindowState.Normal) ? Size : RestoreBounds.Size;
			settings.NFRecordFormMaximized = (this.WindowState == FormWindowState.Maximized);
			Properties.Settings.Default.Save();
		}

		private void NFRecordForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Closing with OK while the ID is shown but blank is cancelled and focus goes to the
			// ID box; Cancel always closes.
			if (DialogResult == DialogResult.OK && showID)
			{
				if (ID == string.Empty)
				{
					idTextBox.Select();
					MessageBox.Show("ID is not specified", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
					e.Cancel = true;
				}
			}
		}

		private void saveToolStripSplitButton_ButtonClick(object sender, EventArgs e)
		{
			SaveImage(image);
		}

		private void saveImageToolStripMenuItem_Click(object sender, EventArgs e)
		{
			SaveImage(image);
		}

		private void saveResultImageToolStripMenuItem_Click(object sender, EventArgs e)
		{
			SaveImage(resultImage);
		}

		private void SaveImage(NGrayscaleImage image)
		{
			saveFileDialog.FileName = null;
			if (saveFileDialog.ShowDialog() == DialogResult.OK)
			{
				// Save filter entries map straight to formats with no leading entry: FilterIndex 1
				// picks Formats[0].
				NImageFormat format = NImageFormat.Formats[saveFileDialog.FilterIndex - 1];
				string fileName = saveFileDialog.FileName;
				// A name without an extension gets the format's default one, so "scan" is saved as
				// "scan." plus that extension.
				if (string.IsNullOrEmpty(Path.GetExtension(fileName))) fileName = string.Concat(fileName, '.', format.DefaultFileExtension);
				try
				{
					format.SaveImage(image, fileName);
				}
				catch (Exception ex)
				{
					MessageBox.Show(string.Format("Error saving to file \"{0}\": {1}", fileName, ex.Message), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		private void shownImageNoneToolStripMenuItem_Click(object sender, EventArgs e)
		{
			SetShownImage(ShownImage.None);
		}

		private void shownImageOriginalToolStripMenuItem_Click(object sender, EventArgs e)
		{
			SetShownImage(ShownImage.Original);
		}

		private void shownImageResultToolStripMenuItem_Click(object sender, EventArgs e)
		{
			SetShownImage(ShownImage.ResultImage);
		}

		private void SetShownImage(ShownImage value)
		{
			// The choice is applied to the view and stored in settings in one step; the view's
			// change event then updates the menu checks.
			Properties.Settings.Default.FPShownImage = nfView2.ShownImage = value;
		}

		private void showMinutiaeToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Toggles minutiae display and stores the new value; the change event refreshes the
			// menu check.
			Properties.Settings.Default.FPShowMinutiae = nfView2.ShowMinutiae = !nfView2.ShowMinutiae;
		}

		#endregion

		private void NFRecordForm_Shown(object sender, EventArgs e)
		{
			// The maximized state is restored only once the form is shown, while the stored size
			// was applied in the constructor.
			if (Properties.Settings.Default.NFRecordFormMaximized)
			{
				this.WindowState = FormWindowState.Maximized;
			}
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NFRecordForm));
			this.mainToolStrip = new System.Windows.Forms.ToolStrip();
			this.clearToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.openToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.saveToolStripSplitButton = new System.Windows.Forms.ToolStripSplitButton();
			this.saveImageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.saveResultImageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.viewToolStripDropDownButton = new System.Windows.Forms.ToolStripDropDownButton();
			this.shownImageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.shownImageNoneToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.shownImageOriginalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.shownImageResultToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.showMinutiaeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.panel1 = new System.Windows.Forms.Panel();
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.idTextBox = new System.Windows.Forms.TextBox();
			this.idLabel = new System.Windows.Forms.Label();
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
			this.mainSplitContainer = new System.Windows.Forms.SplitContainer();
			this.nfViewSplitContainer = new System.Windows.Forms.SplitContainer();
			this.richTextBox = new System.Windows.Forms.RichTextBox();
			this.promptForResolutionToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.mainToolStrip.SuspendLayout();
			this.panel1.SuspendLayout();
			this.mainSplitContainer.Panel1.SuspendLayout();
			this.mainSplitContainer.Panel2.SuspendLayout();
			this.mainSplitContainer.SuspendLayout();
			this.nfViewSplitContainer.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainToolStrip
			// 
			this.mainToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.clearToolStripButton,
            this.openToolStripButton,
            this.saveToolStripSplitButton,
            this.promptForResolutionToolStripButton,
            this.toolStripSeparator1,
            this.viewToolStripDropDownButton});
			this.mainToolStrip.Location = new System.Drawing.Point(0, 0);
			this.mainToolStrip.Name = "mainToolStrip";
			this.mainToolStrip.Size = new System.Drawing.Size(716, 25);
			this.mainToolStrip.TabIndex = 0;
			this.mainToolStrip.Text = "Main";
			// 
			// clearToolStripButton
			// 
			this.clearToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.clearToolStripButton.Image = global::Neurotec.Biometrics.VeriFingerDemo.Properties.Resources.NewDocumentHS;
			this.clearToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.clearToolStripButton.Name = "clearToolStripButton";
			this.clearToolStripButton.Size = new System.Drawing.Size(23, 22);
			this.clearToolStripButton.Text = "Clear";
			this.clearToolStripButton.Click += new System.EventHandler(this.clearToolStripButton_Click);
			// 
			// openToolStripButton
			// 
			this.openToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.openToolStripButton.Image = global::Neurotec.Biometrics.VeriFingerDemo.Properties.Resources.openHS;
			this.openToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.openToolStripButton.Name = "openToolStripButton";
			this.openToolStripButton.Size = new System.Drawing.Size(23, 22);
			this.openToolStripButton.Text = "Open...";
			this.openToolStripButton.Click += new System.EventHandler(this.openToolStripButton_Click);
			// 
			// saveToolStripSplitButton
			// 
			this.saveToolStripSplitButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.saveToolStripSplitButton.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.saveImageToolStripMenuItem,
            this.saveResultImageToolStripMenuItem});
			this.saveToolStripSplitButton.Image = global::Neurotec.Biometrics.VeriFingerDemo.Properties.Resources.saveHS;
			this.saveToolStripSplitButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.saveToolStripSplitButton.Name = "saveToolStripSplitButton";
			this.saveToolStripSplitButton.Size = new System.Drawing.Size(32, 22);
			this.saveToolStripSplitButton.Text = "Save...";
			this.saveToolStripSplitButton.ButtonClick += new System.EventHandler(this.saveToolStripSplitButton_ButtonClick);
			// 
			// saveImageToolStripMenuItem
			// 
			this.saveImageToolStripMenuItem.Name = "saveImageToolStripMenuItem";
			this.saveImageToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
			this.saveImageToolStripMenuItem.Text = "Save Image...";
			this.saveImageToolStripMenuItem.Click += new System.EventHandler(this.saveImageToolStripMenuItem_Click);
			// 
			// saveResultImageToolStripMenuItem
			// 
			this.saveResultImageToolStripMenuItem.Name = "saveResultImageToolStripMenuItem";
			this.saveResultImageToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
			this.saveResultImageToolStripMenuItem.Text = "Save Result Image...";
			this.saveResultImageToolStripMenuItem.Click += new System.EventHandler(this.saveResultImageToolStripMenuItem_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
			// 
			// viewToolStripDropDownButton
			// 
			this.viewToolStripDropDownButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.viewToolStripDropDownButton.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.shownImageToolStripMenuItem,
            this.showMinutiaeToolStripMenuItem});
			this.viewToolStripDropDownButton.Image = ((System.Drawing.Image)(resources.GetObject("viewToolStripDropDownButton.Image")));
			this.viewToolStripDropDownButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.viewToolStripDropDownButton.Name = "viewToolStripDropDownButton";
			this.viewToolStripDropDownButton.Size = new System.Drawing.Size(42, 22);
			this.viewToolStripDropDownButton.Text = "View";
			// 
			// shownImageToolStripMenuItem
			// 
			this.shownImageToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.shownImageNoneToolStripMenuItem,
            this.shownImageOriginalToolStripMenuItem,
            this.shownImageResultToolStripMenuItem});
			this.shownImageToolStripMenuItem.Name = "shownImageToolStripMenuItem";
			this.shownImageToolStripMenuItem.Size = new System.Drawing.Size(154, 22);
			this.shownImageToolStripMenuItem.Text = "Shown Image";
			// 
			// shownImageNoneToolStripMenuItem
			// 
			this.shownImageNoneToolStripMenuItem.Name = "shownImageNoneToolStripMenuItem";
			this.shownImageNoneToolStripMenuItem.Size = new System.Drawing.Size(121, 22);
			this.shownImageNoneToolStripMenuItem.Text = "None";
			this.shownImageNoneToolStripMenuItem.Click += new System.EventHandler(this.shownImageNoneToolStripMenuItem_Click);
			// 
			// shownImageOriginalToolStripMenuItem
			// 
			this.shownImageOriginalToolStripMenuItem.Name = "shownImageOriginalToolStripMenuItem";
			this.shownImageOriginalToolStripMenuItem.Size = new System.Drawing.Size(121, 22);
			this.shownImageOriginalToolStripMenuItem.Text = "Original";
			this.shownImageOriginalToolStripMenuItem.Click += new System.EventHandler(this.shownImageOriginalToolStripMenuItem_Click);
			// 
			// shownImageResultToolStripMenuItem
			// 
			this.shownImageResultToolStripMenuItem.Name = "shownImageResultToolStripMenuItem";
			this.shownImageResultToolStripMenuItem.Size = new System.Drawing.Size(121, 22);
			this.shownImageResultToolStripMenuItem.Text = "Result";
			this.shownImageResultToolStripMenuItem.Click += new System.EventHandler(this.shownImageResultToolStripMenuItem_Click);
			// 
			// showMinutiaeToolStripMenuItem
			// 
			this.showMinutiaeToolStripMenuItem.Name = "showMinutiaeToolStripMenuItem";
			this.showMinutiaeToolStripMenuItem.Size = new System.Drawing.Size(154, 22);
			this.showMinutiaeToolStripMenuItem.Text = "Show Minutiae";
			this.showMinutiaeToolStripMenuItem.Click += new System.EventHandler(this.showMinutiaeToolStripMenuItem_Click);
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.cancelButton);
			this.panel1.Controls.Add(this.okButton);
			this.panel1.Controls.Add(this.idTextBox);
			this.panel1.Controls.Add(this.idLabel);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel1.Location = new System.Drawing.Point(0, 451);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(716, 52);
			this.panel1.TabIndex = 1;
			// 
			// cancelButton
			// 
			this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(629, 15);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 23);
			this.cancelButton.TabIndex = 5;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// okButton
			// 
			this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(548, 15);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(75, 23);
			this.okButton.TabIndex = 4;
			this.okButton.Text = "OK";
			this.okButton.UseVisualStyleBackColor = true;
			// 
			// idTextBox
			// 
			this.idTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.idTextBox.Location = new System.Drawing.Point(39, 17);
			this.idTextBox.Name = "idTextBox";
			this.idTextBox.Size = new System.Drawing.Size(465, 20);
			this.idTextBox.TabIndex = 3;
			// 
			// idLabel
			// 
			this.idLabel.AutoSize = true;
			this.idLabel.Location = new System.Drawing.Point(12, 20);
			this.idLabel.Name = "idLabel";
			this.idLabel.Size = new System.Drawing.Size(21, 13);
			this.idLabel.TabIndex = 2;
			this.idLabel.Text = "ID:";
			// 
			// openFileDialog
			// 
			this.openFileDialog.RestoreDirectory = true;
			// 
			// saveFileDialog
			// 
			this.saveFileDialog.RestoreDirectory = true;
			// 
			// mainSplitContainer
			// 
			this.mainSplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mainSplitContainer.Location = new System.Drawing.Point(0, 25);
			this.mainSplitContainer.Name = "mainSplitContainer";
			this.mainSplitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// mainSplitContainer.Panel1
			// 
			this.mainSplitContainer.Panel1.Controls.Add(this.nfViewSplitContainer);
			// 
			// mainSplitContainer.Panel2
			// 
			this.mainSplitContainer.Panel2.Controls.Add(this.richTextBox);
			this.mainSplitContainer.Size = new System.Drawing.Size(716, 426);
			this.mainSplitContainer.SplitterDistance = 320;
			this.mainSplitContainer.TabIndex = 3;
			// 
			// nfViewSplitContainer
			// 
			this.nfViewSplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.nfViewSplitContainer.Location = new System.Drawing.Point(0, 0);
			this.nfViewSplitContainer.Name = "nfViewSplitContainer";
			this.nfViewSplitContainer.Size = new System.Drawing.Size(716, 320);
			this.nfViewSplitContainer.SplitterDistance = 355;
			this.nfViewSplitContainer.TabIndex = 4;
			// 
			// richTextBox
			// 
			this.richTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.richTextBox.Location = new System.Drawing.Point(0, 0);
			this.richTextBox.Name = "richTextBox";
			this.richTextBox.ReadOnly = true;
			this.richTextBox.Size = new System.Drawing.Size(716, 102);
			this.richTextBox.TabIndex = 1;
			this.richTextBox.Text = "";
			this.richTextBox.WordWrap = false;
			// 
			// promptForResolutionToolStripButton
			// 
			this.promptForResolutionToolStripButton.Checked = global::Neurotec.Biometrics.VeriFingerDemo.Properties.Settings.Default.PromptForImageResolution;
			this.promptForResolutionToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.promptForResolutionToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("promptForResolutionToolStripButton.Image")));
			this.promptForResolutionToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.promptForResolutionToolStripButton.Name = "promptForResolutionToolStripButton";
			this.promptForResolutionToolStripButton.Size = new System.Drawing.Size(117, 22);
			this.promptForResolutionToolStripButton.Text = "Prompt For Resolution";
			this.promptForResolutionToolStripButton.Click += new System.EventHandler(this.promptForResolutionToolStripButton_Click);
			// 
			// NFRecordForm
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(716, 503);
			this.Controls.Add(this.mainSplitContainer);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.mainToolStrip);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(500, 400);
			this.Name = "NFRecordForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "NFRecordForm";
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.NFRecordForm_FormClosed);
			this.Shown += new System.EventHandler(this.NFRecordForm_Shown);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.NFRecordForm_FormClosing);
			this.mainToolStrip.ResumeLayout(false);
			this.mainToolStrip.PerformLayout();
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.mainSplitContainer.Panel1.ResumeLayout(false);
			this.mainSplitContainer.Panel2.ResumeLayout(false);
			this.mainSplitContainer.ResumeLayout(false);
			this.nfViewSplitContainer.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
	}
}
