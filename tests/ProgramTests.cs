/*
 * Drives the program end to end through its forms. Ui runs an action while a timer answers each
 * modal dialog it opens with a scripted step, and adds helpers to wait, read private fields, click
 * controls, fill file dialogs and feed images into the record dialog. ProgramFixture keeps one
 * MainForm on a temporary database that all ProgramTests share; the test constructor resets
 * settings and clears records, so every test starts alike. ProgramCloseTests builds its own
 * MainForm to check closing and then puts back the shared Data objects.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Neurotec.Biometrics;
using Neurotec.Biometrics.Gui;
using Neurotec.Biometrics.VeriFingerDemo;
using Neurotec.Biometrics.VeriFingerDemo.Properties;
using Neurotec.Images;
using Xunit;

namespace Neurotec.Tests
{
	// Drives the program's modal dialogs: a timer on the UI thread hands the newest shown form to
	// the current step until the step says it is done, while the action that opens them runs.
	internal static class Ui
	{
		public static void Run(Action action, params Func<Form, bool>[] steps)
		{
			// next indexes the step to run, and queued stops later ticks from posting again while
			// a step is still pending.
			int next = 0;
			bool queued = false;
			Exception error = null;
			// Once the 60-second deadline passes, no more steps run, so each further dialog is
			// cancelled and the action can return.
			DateTime deadline = DateTime.Now.AddSeconds(60);
			// A Windows Forms timer ticks on the UI thread, even while action is blocked inside a
			// dialog's ShowDialog loop.
			using (var timer = new Timer { Interval = 50 })
			{
				timer.Tick += (s, e) =>
				{
					// The last visible modal form in OpenForms is the newest dialog, the one
					// blocking the action.
					Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.Modal);
					// Nothing is posted when no dialog is open or when a step is already waiting
					// to run.
					if (top == null || queued) return;
					queued = true;
					// The step runs outside the tick, so that the dialogs it opens get ticks too.
					top.BeginInvoke((MethodInvoker)delegate
					{
						queued = false;
						// When the steps are used up, a step has failed or time is out, control
						// falls through and the dialog is cancelled.
						if (error == null && next < steps.Length && DateTime.Now < deadline)
						{
							try
							{
								// A step that is not done yet opens no dialog and is run again.
								if (!steps[next++](top)) next--;
								// Returning leaves the dialog open: either the step closed it
								// itself, or a later tick offers the same form to the same step
								// again.
								return;
							}
							catch (Exception ex)
							{
								// The exception is kept and rethrown after action has returned, on
								// the test's own call path.
								error = ex;
							}
						}
						// A failed or unexpected dialog is closed, so that the action returns.
						top.DialogResult = DialogResult.Cancel;
						top.Close();
					});
				};
				timer.Start();
				// action runs on this thread, and the message loops of its dialogs are what let
				// the timer and the posted steps run.
				action();
			}
			// Wrapping keeps the step's exception as InnerException.
			if (error != null) throw new Exception("Dialog step failed", error);
			// A dialog that never appeared leaves next short of the step count, which fails here.
			Assert.Equal(steps.Length, next);
		}

		// Waits, handling events, until the condition holds.
		public static void Wait(Func<bool> condition)
		{
			// After 30 seconds the assertion below fails the test.
			DateTime deadline = DateTime.Now.AddSeconds(30);
			while (!condition())
			{
				Assert.True(DateTime.Now < deadline, "Timed out");
				// DoEvents lets work posted to the UI thread run while this loop occupies it.
				Application.DoEvents();
				System.Threading.Thread.Sleep(20);
			}
		}

		public static T Get<T>(object owner, string field)
		{
			// Reads a private instance field by name; a wrong name makes GetField return null, and
			// the call then throws NullReferenceException.
			return (T)owner.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
		}

		public static void Click(Form form, string control)
		{
			// A check box has no PerformClick.
			Control target = form.Controls.Find(control, true)[0];
			// Searches the whole control tree and uses the first match, then raises Click through
			// the protected OnClick.
			typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, new object[] { EventArgs.Empty });
		}

		// A message box's step: its text must contain the expected text; then a button is pressed.
		public static Func<Form, bool> Message(string expected, string button = "OK")
		{
			return form =>
			{
				// msgbox_text is a private field of the message-box form. An empty expected text
				// matches any message.
				Assert.Contains(expected, Get<string>(form, "msgbox_text"));
				form.Controls.OfType<Button>().Single(b => b.Text == button).PerformClick();
				return true;
			};
		}

		// A file dialog's step: the file name (several as "a" "b") and, from 0, the file type.
		public static Func<Form, bool> File(string fileName, int type = -1)
		{
			return form =>
			{
				// Only exact ComboBox instances count, sorted top to bottom: the upper one takes
				// the file name and the lower one the file type index.
				ComboBox[] combos = form.Controls.OfType<ComboBox>().Where(c => c.GetType() == typeof(ComboBox)).OrderBy(c => c.Top).ToArray();
				if (type >= 0) combos[1].SelectedIndex = type;
				combos[0].Text = fileName;
				// The accept button reads Open or Save, depending on the dialog.
				form.Controls.OfType<Button>().Single(b => b.Text == "Open" || b.Text == "Save").PerformClick();
				return true;
			};
		}

		public static Func<Form, bool> Ok(string id)
		{
			return form =>
			{
				// A null id leaves the ID box as it is, for example empty to bring up the
				// missing-ID message.
				if (id != null) form.Controls.Find("idTextBox", true)[0].Text = id;
				Click(form, "okButton");
				return true;
			};
		}

		// NFRecordForm's step: an image file as the Open button gives it, then an ID, then OK.
		public static Func<Form, bool> Record(string file, string id)
		{
			return form =>
			{
				Feed(form, file);
				return Ok(id)(form);
			};
		}

		public static void Feed(Form form, string file)
		{
			// The image is converted to grayscale at a fixed 500x500 dpi and passed to the form's
			// private OnImage, so no file dialog is involved.
			using (NImage image = NImage.FromFile(Data(file), null))
			{
				NImage gray = NImage.FromImage(NPixelFormat.Grayscale, 0, 500, 500, image);
				form.GetType().GetMethod("OnImage", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { gray, "Image loaded from file" });
			}
		}

		public static string Data(string file)
		{
			return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", file);
		}
	}

	// One main window for the jobs, as the program starts it, with a database of its own.
	public sealed class ProgramFixture : IDisposable
	{
		public readonly MainForm Main;
		/// <summary>
		/// GetTempFileName creates the file as well as naming it, so Dispose deletes it.
		/// </summary>
		public readonly string DatabaseFile = Path.GetTempFileName();

		public ProgramFixture()
		{
			// Settings are reset before MainForm is built so that the window starts from defaults.
			Settings.Default.Reset();
			Main = new MainForm();
			// Whatever database Data holds once MainForm exists is disposed and replaced with one
			// on the temporary file, so the tests' records go there.
			Data.Database.Dispose();
			Data.Database = new Database(DatabaseFile);
			Main.Show();
		}

		public void Dispose()
		{
			Main.Close();
			File.Delete(DatabaseFile);
			// The .db file named after the executable is removed as well.
			File.Delete(Path.ChangeExtension(Application.ExecutablePath, ".db"));
		}
	}

	public class ProgramTests : IClassFixture<ProgramFixture>
	{
		private readonly MainForm main;

		public ProgramTests(ProgramFixture fixture)
		{
			main = fixture.Main;
			// xUnit creates a new instance for each test while the fixture's window is shared, so
			// this runs before every test.
			Settings.Default.Reset();
			Data.Database.Records.Clear();
		}

		private void Click(string button, params Func<Form, bool>[] steps)
		{
			// Presses a MainForm control and answers the dialogs it opens with the given steps in
			// order.
			Ui.Run(() => Ui.Click(main, button), steps);
		}

		private void Enroll(string file, string id)
		{
			// One record dialog: feed the file, enter the id and press OK.
			Click("enrollButton", Ui.Record(file, id));
		}

		[Fact]
		public void StartShowsComponentsWithNativeRows()
		{
			// The components button toggles the list, showing &- while it is open, and the last
			// line clicks it again to close the list.
			Ui.Click(main, "componentsButton");
			Assert.Equal("&-", main.Controls["componentsButton"].Text);
			ListView list = (ListView)main.Controls["componentsListView"];
			string[] rows = list.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
			int extractor = Array.IndexOf(rows, "Neurotec.Biometrics");
			// The row after Neurotec.Biometrics must be indented, as one listed beneath it.
			Assert.True(extractor >= 0 && rows[extractor + 1].StartsWith("    "));
			Assert.Contains("Fingerprint scanner manager (stand-in)", rows);
			Ui.Click(main, "refreshComponentsButton");
			Assert.Equal("No", list.Items.Cast<ListViewItem>().Last(i => i.Text == "Neurotec.Biometrics").SubItems[2].Text);
			Ui.Click(main, "componentsButton");
		}

		[Fact]
		public void EnrollAddsTheRecordAndRefusesAnEmptyIdOrADuplicate()
		{
			// The first step presses the record dialog's toolbar Open, which opens the file
			// dialog. OK with an empty ID then brings up the message, after which the still-open
			// record dialog gets OK with an ID.
			Click("enrollButton", form => { ((ToolStrip)form.Controls.Find("mainToolStrip", true)[0]).Items["openToolStripButton"].PerformClick(); return true; },
				Ui.File(Ui.Data("finger.bmp")), Ui.Ok(null), Ui.Message("ID is not specified"), Ui.Ok("alice"));
			Assert.Equal("alice", Data.Database.Records[0].ID);

			// With duplicate search on, finger1.bmp matches the record just enrolled, so nothing
			// is added.
			Settings.Default.SearchForDuplicates = true;
			Click("enrollButton", Ui.Record("finger1.bmp", "bob"), Ui.Message("Duplicate found: \"alice\""));
			Assert.Equal(1, Data.Database.Records.Count);
		}

		[Fact]
		public void EnrollRefusesLowQualityAndTooFewMinutiae()
		{
			// 200 is more minutiae than finger.bmp yields, per the expected message. blank.bmp
			// fails on quality first, then the real finger fails on count, and the dialog is
			// cancelled.
			Settings.Default.FPUseMinimalMinutiaCount = true;
			Settings.Default.FPMinimalMinutiaCount = 200;
			Func<Form, bool> cancel = form => { Ui.Click(form, "cancelButton"); return true; };
			Click("enrollButton", form => { Ui.Feed(form, "blank.bmp"); return true; }, Ui.Message("Fingerprint image is of low quality"),
				form => { Ui.Feed(form, "finger.bmp"); return true; }, Ui.Message("is less than minimal value 200"), cancel);
			Assert.Equal(0, Data.Database.Records.Count);
		}

		[Fact]
		public void EnrollWithGeneralizationJoinsTheImages()
		{
			// With generalization on, one template is built from three images. All three are fed
			// in a single step because no dialog opens between them.
			Settings.Default.FPUseGeneralization = true;
			Click("enrollButton", form =>
			{
				Ui.Feed(form, "finger.bmp");
				Ui.Feed(form, "finger1.bmp");
				Ui.Feed(form, "finger2.bmp");
				Assert.Contains("Template generalized", form.Controls.Find("richTextBox", true)[0].Text);
				form.Controls.Find("idTextBox", true)[0].Text = "alice";
				Ui.Click(form, "okButton");
				return true;
			});
			Assert.Equal(1, Data.Database.Records.Count);
		}

		[Fact]
		public void VerifyReportsScoreFailureAndUnknownId()
		{
			// finger1.bmp matches the enrolled finger.bmp, other.bmp does not, and an id that is
			// not enrolled gets its own message.
			Enroll("finger.bmp", "alice");
			Click("verifyButton", Ui.Record("finger1.bmp", "alice"), Ui.Message("Verification succeeded. Score: "));
			Click("verifyButton", Ui.Record("other.bmp", "alice"), Ui.Message("Verification failed"));
			Click("verifyButton", Ui.Record("finger1.bmp", "carol"), Ui.Message("No template is enrolled with id \"carol\""));
		}

		[Fact]
		public void IdentifyNamesTheRecordAndShowsDetails()
		{
			Enroll("other.bmp", "bob");
			Enroll("finger.bmp", "alice");
			Settings.Default.MatchAllDatabase = true;
			// With MatchAllDatabase both records are matched. Yes on the message opens the details
			// form, which lists the identified record alone.
			Click("identifyButton", Ui.Record("finger2.bmp", null), Ui.Message("Identified: \"alice\". 2 record(s) matched", "Yes"), form =>
			{
				ListView results = (ListView)form.Controls.Find("resultsListView", true)[0];
				Assert.Equal("alice", results.Items.Cast<ListViewItem>().Single().Text);
				Ui.Click(form, "closeButton");
				return true;
			});
		}

		[Fact]
		public void IdentifyWithGMatchesTheClosestShareFirst()
		{
			Enroll("other.bmp", "bob");
			Enroll("finger.bmp", "alice");
			// With G matching at 50 percent, one record is matched according to the message, and
			// No skips the details form.
			Settings.Default.FPUseG = true;
			Settings.Default.FPGPercent = 50;
			Click("identifyButton", Ui.Record("finger2.bmp", null), Ui.Message("Identified: \"alice\". 1 record(s) matched", "No"));
		}

		private static T Find<T>(Form form, string name) where T : Control
		{
			// Takes the first match anywhere in the tree; a missing name throws
			// IndexOutOfRangeException.
			return (T)form.Controls.Find(name, true)[0];
		}

		private static ToolStripItem Tool(Form form, string name)
		{
			return Tool(Find<ToolStrip>(form, "mainToolStrip").Items, name);
		}

		private static ToolStripItem Tool(ToolStripItemCollection items, string name)
		{
			foreach (ToolStripItem item in items)
			{
				// Searches depth first through drop-down items, so entries under split buttons and
				// menus are found too.
				ToolStripItem found = item.Name == name ? item : item is ToolStripDropDownItem ? Tool(((ToolStripDropDownItem)item).DropDownItems, name) : null;
				if (found != null) return found;
			}
			return null;
		}

		private static string TempFile(string extension)
		{
			return Path.Combine(Path.GetTempPath(), Guid.NewGuid() + extension);
		}

		[Fact]
		public void RecordDialogSavesAsksResolutionSetsViewAndClears()
		{
			string tif = TempFile(".tif"), png = TempFile(".png");
			using (var form = new NFRecordForm())
			{
				form.Show();
				Ui.Feed(form, "finger.bmp");
				// PerformButtonClick presses the split button's main part. Each save dialog gets a
				// type index to match its extension, and both files must reopen 320 pixels across,
				// the size of finger.bmp.
				Ui.Run(() => ((ToolStripSplitButton)Tool(form, "saveToolStripSplitButton")).PerformButtonClick(), Ui.File(tif, 1));
				Ui.Run(() => Tool(form, "saveResultImageToolStripMenuItem").PerformClick(), Ui.File(png, 4));
				using (NImage image = NImage.FromFile(tif))
					Assert.Equal(320u, image.Width);
				using (NImage image = NImage.FromFile(png))
					Assert.Equal(320u, image.Height);

				// With the prompt on, the next open shows a resolution dialog after the file
				// dialog. It offers the file's 500 dpi, and changing only the horizontal value to
				// 1000 gives 1000x500 dpi.
				Tool(form, "promptForResolutionToolStripButton").PerformClick();
				Assert.True(Settings.Default.PromptForImageResolution);
				Ui.Run(() => Tool(form, "openToolStripButton").PerformClick(), Ui.File(Ui.Data("finger1.bmp")), resolution =>
				{
					Assert.Equal(500m, Find<NumericUpDown>(resolution, "horzResolutionNumericUpDown").Value);
					Find<NumericUpDown>(resolution, "horzResolutionNumericUpDown").Value = 1000;
					Ui.Click(resolution, "okButton");
					return true;
				});
				RichTextBox log = Find<RichTextBox>(form, "richTextBox");
				Assert.Contains("Resolution: 1000x500 dpi", log.Text);

				NFView result = Ui.Get<NFView>(form, "nfView2");
				// Choosing no shown image changes both the result view and the saved setting; the
				// minutiae item toggles them off.
				Tool(form, "shownImageNoneToolStripMenuItem").PerformClick();
				Tool(form, "showMinutiaeToolStripMenuItem").PerformClick();
				Assert.Equal(ShownImage.None, result.ShownImage);
				Assert.Equal(ShownImage.None, Settings.Default.FPShownImage);
				Assert.False(result.ShowMinutiae);

				Tool(form, "clearToolStripButton").PerformClick();
				Assert.Null(result.Template);
				Assert.Equal("Waiting for image", log.Text.Trim());
				form.Close();
			}
			File.Delete(tif);
			File.Delete(png);
		}

		[Fact]
		public void EnrollmentOptionsApplyOnOkAndNotOnCancelAndKeepDefaults()
		{
			Click("enrollmentOptionsButton", form =>
			{
				Find<CheckBox>(form, "useGeneralizationCheckBox").Checked = true;
				Find<NumericUpDown>(form, "vfeQualityThresholdNumericUpDown").Value = 70;
				Ui.Click(form, "okButton");
				return true;
			});
			// Reload rereads the stored settings, which shows that OK saved them and did not only
			// change them in memory.
			Settings.Default.Reload();
			Assert.True(Settings.Default.FPUseGeneralization);
			Assert.Equal(70, Settings.Default.VfeQualityThreshold);
			Assert.Equal(70, Data.VFExtractor.QualityThreshold);

			Click("enrollmentOptionsButton", form =>
			{
				Find<CheckBox>(form, "useGeneralizationCheckBox").Checked = false;
				Find<NumericUpDown>(form, "vfeQualityThresholdNumericUpDown").Value = 10;
				Ui.Click(form, "cancelButton");
				return true;
			});
			// Cancel leaves both the settings and the extractor as the earlier OK left them.
			Assert.True(Settings.Default.FPUseGeneralization);
			Assert.Equal(70, Data.VFExtractor.QualityThreshold);

			// The default button restores the defaults, and OK applies them: generalization off
			// and a quality threshold of 40.
			Click("enrollmentOptionsButton", form => { Ui.Click(form, "defaultButton"); Ui.Click(form, "okButton"); return true; });
			Assert.False(Settings.Default.FPUseGeneralization);
			Assert.Equal(40, Data.VFExtractor.QualityThreshold);
		}

		[Fact]
		public void MatchingOptionsApplyAValidFarOnly()
		{
			Click("matchingOptionsButton", form =>
			{
				// An unparsable FAR brings up a message, and the options dialog stays open for the
				// next step.
				Find<ComboBox>(form, "vfmFarComboBox").Text = "abc";
				Ui.Click(form, "okButton");
				return true;
			}, Ui.Message("FAR is not valid"), form =>
			{
				// 0.001 is entered in the current culture's one-decimal percent form. The matcher
				// then reads a threshold of 36, and the rotation entered as 90 reads back as 64.
				Find<ComboBox>(form, "vfmFarComboBox").Text = 0.001.ToString("P1");
				Find<NumericUpDown>(form, "vfmMaximalRotationNumericUpDown").Value = 90;
				Ui.Click(form, "okButton");
				return true;
			});
			Assert.Equal(36, Data.VFMatcher.MatchingThreshold);
			Assert.Equal(64, Data.VFMatcher.MaximalRotation);
			Settings.Default.Reload();
			Assert.Equal(36, Settings.Default.VfmMatchingThreshold);
			Click("matchingOptionsButton", form => { Ui.Click(form, "defaultButton"); Ui.Click(form, "okButton"); return true; });
			// The defaults bring the threshold back to 48.
			Assert.Equal(48, Data.VFMatcher.MatchingThreshold);
		}

		[Fact]
		public void ScannerDeliversImagesToTheRecordDialog()
		{
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			Directory.CreateDirectory(folder);
			File.Copy(Ui.Data("finger.bmp"), Path.Combine(folder, "finger.bmp"));
			// The environment variable points the folder scanner at a new directory that holds a
			// copy of finger.bmp; the finally block clears it and deletes the directory.
			Environment.SetEnvironmentVariable(FPScanner.FolderVariable, folder);
			try
			{
				// The scanner manager starts in the background, and its options button becomes
				// enabled once it is ready.
				Ui.Click(main, "useFPScannerManCheckBox");
				Ui.Wait(() => main.Controls["fpScannersOptionsButton"].Enabled);
				Click("fpScannersOptionsButton", form =>
				{
					Find<CheckBox>(form, "useSelectedScannersCheckBox").Checked = true;
					Find<CheckedListBox>(form, "scannersCheckedListBox").SetItemChecked(0, true);
					Ui.Click(form, "okButton");
					return true;
				});
				Assert.Equal("Image folder", Settings.Default.SelectedFPScanners);
				Click("enrollButton", form =>
				{
					// Returning false until OK is enabled makes Ui.Run offer this dialog again on
					// later ticks while the scanned image arrives.
					if (!Find<Button>(form, "okButton").Enabled) return false;
					Assert.Contains("Image scanned from scanner Image folder", Find<RichTextBox>(form, "richTextBox").Text);
					return Ui.Ok("alice")(form);
				});
				Assert.Equal("alice", Data.Database.Records[0].ID);
			}
			finally
			{
				Environment.SetEnvironmentVariable(FPScanner.FolderVariable, null);
				Directory.Delete(folder, true);
				// A second click turns the manager off, and the wait lasts until the check box is
				// enabled again.
				Ui.Click(main, "useFPScannerManCheckBox");
				Ui.Wait(() => main.Controls["useFPScannerManCheckBox"].Enabled);
			}
			Assert.False(main.Controls["fpScannersOptionsButton"].Enabled);
		}

		[Fact]
		public void BatchEnrollEnrolsEachFileUnderItsIdAndReportsFailures()
		{
			// Two files in the quoted multi-name form. Each is enrolled under its file name
			// without the extension, and blank.bmp fails on quality, so only one record remains.
			Click("batchEnrollButton", Ui.File(string.Format("\"{0}\" \"{1}\"", Ui.Data("finger.bmp"), Ui.Data("blank.bmp"))),
				form => { Ui.Click(form, "okButton"); return true; }, form =>
				{
					// The batch is still running until the button reads Close, so the step is
					// retried on later ticks.
					if (Find<Button>(form, "closeButton").Text != "Close") return false;
					Assert.Contains("blank.bmp", Find<RichTextBox>(form, "logRichTextBox").Text);
					Assert.Contains("low quality", Find<RichTextBox>(form, "logRichTextBox").Text);
					Ui.Click(form, "closeButton");
					return true;
				});
			Assert.Equal("finger", Data.Database.Records.Single().ID);
		}

		[Fact]
		public void DatabaseDialogRemovesAndClears()
		{
			Enroll("finger.bmp", "alice");
			Enroll("other.bmp", "bob");
			Click("databaseButton", form =>
			{
				ListView records = Find<ListView>(form, "recordsListView");
				// Records are listed in the order they were enrolled.
				Assert.Equal(new[] { "alice", "bob" }, records.Items.Cast<ListViewItem>().Select(i => i.Text));
				records.Items[0].Selected = true;
				Ui.Click(form, "removeButton");
				Assert.Equal("bob", Data.Database.Records.Single().ID);
				Ui.Click(form, "clearButton");
				return true;
			}, Ui.Message("", "Yes"), form => { Ui.Click(form, "closeButton"); return true; });
			Assert.Equal(0, Data.Database.Records.Count);
		}

		[Fact]
		public void RocMatchesTheListsPairsAndDrawsTheDistribution()
		{
			Enroll("finger.bmp", "alice");
			Enroll("finger1.bmp", "alice");
			Enroll("other.bmp", "bob");
			Func<Form, bool> close = form =>
			{
				Assert.Equal(1, Ui.Get<GIDistributionsView>(form, "giDistributionsView").Items.Count);
				Ui.Click(form, "closeButton");
				return true;
			};
			// The ROC command sits in the button's context menu. The first step only takes up the
			// first dialog shown, so the completion message is matched by the second step. With
			// three records, three pairs are matched, and the distribution view must hold one
			// item.
			Ui.Run(() => ((ContextMenuStrip)main.Controls["calculateRocButton"].ContextMenuStrip).Items["calculateRocHalfToolStripMenuItem"].PerformClick(),
				form => true, Ui.Message("ROC calculation complete. 3 template pair(s) matched"), close);
			// Running ROC leaves the matcher's threshold at its default of 48.
			Assert.Equal(48, Data.VFMatcher.MatchingThreshold);
		}
	}

	public class ProgramCloseTests
	{
		[Fact]
		public void CloseStopsTheScannersFirstThenReleasesAndKeepsSettings()
		{
			// The shared Data objects are kept so that the finally block can restore them for the
			// other test classes.
			VFExtractor extractor = Data.VFExtractor;
			VFMatcher matcher = Data.VFMatcher;
			Database database = Data.Database;
			Settings.Default.Reset();
			// With the scanner manager on, closing has to wait for the scanners to stop.
			Settings.Default.UseFPScannerMan = true;
			try
			{
				var main = new MainForm();
				main.Show();
				Ui.Wait(() => main.Controls["fpScannersOptionsButton"].Enabled);
				main.Close();
				// Close does not dispose the form at once; the wait below covers its later
				// disposal once the scanners have stopped.
				Assert.False(main.IsDisposed);
				Ui.Wait(() => main.IsDisposed);
				// After disposal, the extractor and matcher in Data are disposed too, so Reset
				// throws.
				Assert.Throws<ObjectDisposedException>(() => Data.VFExtractor.Reset());
				Assert.Throws<ObjectDisposedException>(() => Data.VFMatcher.Reset());
				// Reload shows that the setting in force at close was saved.
				Settings.Default.Reload();
				Assert.True(Settings.Default.UseFPScannerMan);
			}
			finally
			{
				// Restores the database file, the shared objects and the settings so that later
				// tests find things as before.
				File.Delete(Path.ChangeExtension(Application.ExecutablePath, ".db"));
				Data.VFExtractor = extractor;
				Data.VFMatcher = matcher;
				Data.Database = database;
				Settings.Default.Reset();
			}
		}
	}
}
