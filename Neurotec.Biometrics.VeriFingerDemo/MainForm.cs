/*
 * Builds the main window of a fingerprint demo and runs its enroll, verify and identify actions.
 * The constructor fills a components list with assembly and native DLL versions found by
 * reflection, creates the extractor and matcher kept in the shared Data class, and opens the
 * database. Enroll and identify both call Identify, which runs the matcher's start, next and end
 * calls over the database records. The scanner manager is created and disposed on two background
 * workers, and the closing and fpScannerManInitWork flags, applied by UpdateStatus, lock the
 * conflicting buttons meanwhile. A close asked for during scanner work is cancelled and retried by
 * the worker completion handlers, so disposal happens only once the work has finished.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Neurotec.Biometrics;
using Neurotec.Images;
using Neurotec.Biometrics.VeriFingerDemo.Properties;

namespace Neurotec.Biometrics.VeriFingerDemo
{
	public class MainForm : Form
	{
		#region Private fields

		/// <summary>
		/// Used as the window title and as the message box caption; UpdateStatus adds the current
		/// status in parentheses after it.
		/// </summary>
		private const string appName = "VeriFinger Demo";

		/// <summary>
		/// Starts false, so the components list is hidden until the components button is clicked.
		/// </summary>
		private bool showComponents;
		/// <summary>
		/// Text shown in parentheses in the title bar; null shows the application name alone.
		/// </summary>
		private string status;
		/// <summary>
		/// Set only by RequestClose and never cleared. It disables every button and makes the
		/// worker completion handlers call Close again.
		/// </summary>
		private bool closing;
		/// <summary>
		/// True only after the init worker finished without error; the uninit completion handler
		/// sets it back to false.
		/// </summary>
		private bool fpScannerManInitialized;
		/// <summary>
		/// True while either scanner worker runs, from the moment it is queued until its completion
		/// handler.
		/// </summary>
		private bool fpScannerManInitWork;
		/// <summary>
		/// Created on the init worker thread and disposed and set to null on the uninit worker
		/// thread.
		/// </summary>
		private FPScannerMan fpScannerMan;

		#endregion
		#region Private methods

		/// <summary>
		/// Used only by AddComponentInfo to load a component's native DLL by name before its file
		/// version is read; the returned handle is ignored.
		/// </summary>
		[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
		static extern IntPtr LoadLibrary(string fileName);

		#endregion

		/// <summary>
		/// The extractor and matcher are created and configured before the database is opened. The
		/// database file is the executable path with its extension changed to .db, so
		/// VeriFingerDemo.exe uses VeriFingerDemo.db.
		/// </summary>
		public MainForm()
		{
			InitializeComponent();

			// Called before any rows exist, so the form starts at the collapsed height with the
			// list hidden.
			UpdateShowComponents();

			// Add component information
			componentsListView.BeginUpdate();
			// The first row describes the demo's own assembly.
			AddComponentInfo(this.GetType());
			componentsListView.Items.Add(new ListViewItem(new string[] {
				"Microsoft .NET Framework",
				Environment.Version.ToString(),
				null,
				null}));
			componentsListView.Items.Add(new ListViewItem(new string[] {
				"    " + Environment.OSVersion.VersionString,
				Environment.OSVersion.Version.ToString(),
				null,
				null}));
			AddComponentInfo(typeof(NCore));
			AddComponentInfo(typeof(Neurotec.Images.NImages));
			AddComponentInfo(typeof(FPScannerMan));
			AddComponentInfo(typeof(NFRecord));
			AddComponentInfo(typeof(Neurotec.Biometrics.Gui.NFView));
			AddComponentInfo(typeof(VFExtractor));
			AddComponentInfo(typeof(VFMatcher));
			// Columns are fitted only after every row has been added, so each width matches the
			// widest entry.
			componentColumnHeader.AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
			versionColumnHeader.AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
			copyrightColumnHeader.AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
			componentsListView.EndUpdate();

			// The dialog allows several files at once, which batch enroll relies on.
			openFileDialog.Filter = Data.GetOpenImageFileFilter();

			// Kept to save once the configuration calls below have run.
			Settings settings = Settings.Default;

			// Create VFExtractor
			Data.VFExtractor = new VFExtractor();
			// Update it's settings
			Data.UpdateVfe();
			Data.UpdateVfeSettings();

			// Create VFMatcher
			Data.VFMatcher = new VFMatcher();
			// Update it's settings
			Data.UpdateVfm();
			Data.UpdateVfmSettings();

			// Persists the settings once the extractor and matcher have been configured.
			settings.Save();

			// Create database
			Data.Database = new Database(System.IO.Path.ChangeExtension(Application.ExecutablePath, ".db"));
		}

		#region Private functions

		/// <summary>
		/// The button shows "-" while the list is expanded and "+" while it is collapsed.
		/// </summary>
		private void UpdateShowComponents()
		{
			componentsButton.Text = showComponents ? "&-" : "&+";
			refreshComponentsButton.Visible = componentsListView.Visible = showComponents;
			// The form height is fitted to the last visible control plus a 12-pixel margin.
			ClientSize = new System.Drawing.Size(ClientSize.Width,
				(showComponents ? componentsListView.Bottom : componentsButton.Bottom) + 12);
		}

		/// <summary>
		/// Reads the PropertyInfo that AddComponentInfo stored in the row's Tag and writes Yes or
		/// No into the registration column.
		/// </summary>
		private void RefreshComponentInfo(ListViewItem listViewItem)
		{
			System.Reflection.PropertyInfo propertyInfo = (System.Reflection.PropertyInfo)listViewItem.Tag;
			// The .NET Framework, OS and DLL rows have no Tag, so they are never refreshed.
			if (propertyInfo != null)
			{
				// Read again on each refresh, so the column follows the current value and not the
				// value seen at startup.
				bool isRegistered = (bool)propertyInfo.GetValue(null, null);
				listViewItem.SubItems[isRegisteredColumnHeader.Index].Text = isRegistered ? "Yes" : "No";
			}
		}

		/// <summary>
		/// Adds one row for the type's assembly and, when the type has a static string field named
		/// DllName, a second indented row for that native DLL.
		/// </summary>
		private void AddComponentInfo(Type type)
		{
			// The registration flag is shown only when the type has a readable bool IsRegistered
			// property. It is read with a null target, so the property must be static.
			System.Reflection.PropertyInfo isRegisteredPropertyInfo = type.GetProperty("IsRegistered");
			if (isRegisteredPropertyInfo == null || isRegisteredPropertyInfo.PropertyType != typeof(bool) ||
				!isRegisteredPropertyInfo.CanRead)
			{
				isRegisteredPropertyInfo = null;
			}

			// Get dll file name via reflection
			string dllFileName = null;
			System.Reflection.FieldInfo dllNameFieldInfo = type.GetField("DllName");
			// The field must be static because it is read with a null target.
			if (dllNameFieldInfo != null && dllNameFieldInfo.FieldType == typeof(string) && dllNameFieldInfo.IsStatic)
			{
				dllFileName = (string)dllNameFieldInfo.GetValue(null);
			}

			System.Reflection.Assembly assembly = type.Assembly;
			System.Reflection.AssemblyTitleAttribute assemblyTitleAttribute =
				(System.Reflection.AssemblyTitleAttribute)assembly.
				GetCustomAttributes(typeof(System.Reflection.AssemblyTitleAttribute), false)[0];
			Version version = assembly.GetName().Version;
			// The informational version is shown when present; otherwise the assembly version is
			// used.
			System.Reflection.AssemblyInformationalVersionAttribute[] assemblyInformationalVersionAttributes =
				(System.Reflection.AssemblyInformationalVersionAttribute[])assembly.
				GetCustomAttributes(typeof(System.Reflection.AssemblyInformationalVersionAttribute), false);
			System.Reflection.AssemblyCopyrightAttribute assemblyCopyrightAttribute =
				(System.Reflection.AssemblyCopyrightAttribute)assembly.
				GetCustomAttributes(typeof(System.Reflection.AssemblyCopyrightAttribute), false)[0];

			FileVersionInfo dllVersionInfo = null;
			if (dllFileName != null)
			{
				// Load DLL
				LoadLibrary(dllFileName);
				// Retrieve DLL version
				dllVersionInfo = FileVersionInfo.GetVersionInfo(dllFileName);
			}

			ListViewItem listViewItem = new ListViewItem(new string[] {
				assemblyTitleAttribute.Title,
				assemblyInformationalVersionAttributes.Length == 0 ? version.ToString() :
				assemblyInformationalVersionAttributes[0].InformationalVersion,
				null,
				assemblyCopyrightAttribute.Copyright});
			// A null Tag marks a row with no registration flag; RefreshComponentInfo skips such
			// rows.
			listViewItem.Tag = isRegisteredPropertyInfo;
			// The flag is filled in before the row is added, so the row appears complete.
			RefreshComponentInfo(listViewItem);
			componentsListView.Items.Add(listViewItem);

			if (dllVersionInfo != null)
			{
				// The four-space indent shows the native DLL as a sub-row under its assembly.
				componentsListView.Items.Add(new ListViewItem(new string[] {
					"    " + dllVersionInfo.FileDescription,
					new Version(dllVersionInfo.FileMajorPart, dllVersionInfo.FileMinorPart,
					dllVersionInfo.FileBuildPart, dllVersionInfo.FilePrivatePart).ToString(),
					null,
					dllVersionInfo.LegalCopyright}));
			}
		}

		/// <summary>
		/// Recomputes every button from the closing, fpScannerManInitWork and
		/// fpScannerManInitialized flags and rebuilds the title, so any change to those flags is
		/// shown only after this call.
		/// </summary>
		private void UpdateStatus()
		{
			// Scanner start/stop runs on one background worker at a time. Keeping these buttons
			// and the checkbox disabled meanwhile stops a second RunWorkerAsync on a busy worker.
			enrollButton.Enabled = verifyButton.Enabled = identifyButton.Enabled = useFPScannerManCheckBox.Enabled =
				batchEnrollButton.Enabled = !closing && !fpScannerManInitWork;
			// Scanner options need an initialized scanner manager.
			fpScannersOptionsButton.Enabled = !closing && !fpScannerManInitWork && fpScannerManInitialized;
			// Options, database and ROC depend only on closing, so they stay usable while scanner
			// work runs.
			enrollmentOptionsButton.Enabled = matchingOptionsButton.Enabled = databaseButton.Enabled =
				calculateRocButton.Enabled = !closing;

			// For example, status "Initializing fingerprint scanners" gives the title "VeriFinger
			// Demo (Initializing fingerprint scanners)".
			Text = status == null ? appName : string.Format("{0} ({1})", appName, status);
		}

		/// <summary>
		/// Stores the status before refreshing, so the new text appears in the title.
		/// </summary>
		private void UpdateStatus(string status)
		{
			this.status = status;
			UpdateStatus();
		}

		/// <summary>
		/// Repeated calls do nothing, so the title and buttons are updated once.
		/// </summary>
		private void RequestClose()
		{
			if (!closing)
			{
				closing = true;
				UpdateStatus();
			}
		}

		/// <summary>
		/// Close runs FormClosing again, which now sees the cleared flags and takes the next step
		/// of shutdown.
		/// </summary>
		private void CheckCloseRequest()
		{
			if (closing)
			{
				Close();
			}
		}

		/// <summary>
		/// The flag and status are set before RunWorkerAsync, so the buttons are already locked
		/// when the worker starts; the completion handler undoes them.
		/// </summary>
		private void InitFPScannerMan()
		{
			UseWaitCursor = true;
			fpScannerManInitWork = true;
			UpdateStatus("Initializing fingerprint scanners");
			fpScannerManInitBackgroundWorker.RunWorkerAsync();
		}

		/// <summary>
		/// Mirrors InitFPScannerMan on the uninit worker.
		/// </summary>
		private void UninitFPScannerMan()
		{
			UseWaitCursor = true;
			fpScannerManInitWork = true;
			UpdateStatus("Uninitializing fingerprint scanners");
			fpScannerManUninitBackgroundWorker.RunWorkerAsync();
		}

		/// <summary>
		/// Matches the template against the database and returns the best-scoring result, or null
		/// if no record scored above zero. A score of zero means no match. When matchAll is false,
		/// the loop stops at the first nonzero score. Start and end time is measured apart from
		/// per-record matching time.
		/// </summary>
		private MatchingResult? Identify(byte[] template, bool matchAll, bool showAllResults, out int matchedCount,
			out int countThreshold, out List<MatchingResult> results,
			out TimeSpan matchTime, out TimeSpan seTime)
		{
			// With the gallery on, countThreshold is a rounded-up percentage of the record count:
			// 250 records at FPGPercent 10 gives (2500 + 99) / 100 = 25, and 251 records gives
			// (2510 + 99) / 100 = 26. With it off, every record may be matched. The gallery
			// enumerator is built from the template, so its order comes from Records.
			Settings settings = Settings.Default;
			bool useGallery = settings.FPUseG;

			// Get database record count
			int databaseRecordCount = Data.Database.Records.Count;
			// Calculate maximal number of records that could match
			countThreshold = useGallery ?
				((databaseRecordCount * settings.FPGPercent + 99) / 100) : // ceil
				databaseRecordCount;

			// Get enumerator and returned records count to enough to identify
			IEnumerable<Record> enumerable = useGallery ?
				Data.Database.Records.GetEnumerator(template) :
				(IEnumerable<Record>)Data.Database.Records;

			// Gets every result with a nonzero score, and every result at all when showAllResults
			// is true.
			results = new List<MatchingResult>();
			// Starting at zero means only a positive score can become the best result.
			int maxMatchingScore = 0;
			MatchingResult? bestResult = null;
			matchedCount = 0;

			// The match stopwatch is left stopped here; it runs only inside the loop. The second
			// stopwatch times only the start and end calls.
			Stopwatch matchStopwatch = new Stopwatch();
			// Initialize and perform identification
			Stopwatch seStopwatch = Stopwatch.StartNew();
			// Matcher errors are rewrapped with only their message, which the callers show in a
			// message box.
			try
			{
				// Must come before any IdentifyNext call and be paired with IdentifyEnd.
				Data.VFMatcher.IdentifyStart(template);
			}
			catch (Exception ex)
			{
				throw new ApplicationException(string.Format("Error starting identification: {0}", ex.Message));
			}
			// Stopped before the loop so per-record matching is not added to start/end time; it is
			// restarted for the end call.
			seStopwatch.Stop();

			// Match tested template with database templates
			foreach (Record record in enumerable)
			{
				// If we are matching using gallery, match until count threshold does not reached
				if (matchedCount >= countThreshold)
					break;

				// The stopwatch is started and stopped around each record, so Elapsed adds up
				// matching time only.
				matchStopwatch.Start();
				int score;
				try
				{
					score = Data.VFMatcher.IdentifyNext(record.Template);
				}
				catch (Exception ex)
				{
					throw new ApplicationException(string.Format("Error identifying: {0}", ex.Message));
				}
				matchStopwatch.Stop();

				// Counts every record compared, including records that scored zero.
				matchedCount++;

				MatchingResult? result = null;
				// Whenever score is nonzero, result is set here, so bestResult below is never null
				// for a match.
				if (score != 0 || showAllResults)
				{
					// Create matching result
					result = new MatchingResult(record, score);
					results.Add(result.Value); // Add results to list
				}

				// The comparison is strict, so on equal scores the earlier record stays the best.
				if (score != 0)
				{
					// If matches, check if matching score of this record is highest
					if (maxMatchingScore < score)
					{
						maxMatchingScore = score;
						// When matchAll is false, the first positive score ends the loop, since
						// anything beats the starting zero.
						bestResult = result;
						// If not match all, break
						if (!matchAll)
							break;
					}
				}
			}

			// End identification
			seStopwatch.Start();
			// Reached only when the loop ends without an exception; an error from IdentifyNext
			// leaves the method before this call.
			try
			{
				Data.VFMatcher.IdentifyEnd();
			}
			catch (Exception ex)
			{
				throw new ApplicationException(string.Format("Error ending identification: {0}", ex.Message));
			}
			seStopwatch.Stop();

			// The outputs are written only on this path; a thrown exception leaves them unassigned
			// for the caller.
			matchTime = matchStopwatch.Elapsed;
			seTime = seStopwatch.Elapsed;

			return bestResult;
		}

		/// <summary>
		/// Opens the ROC form modally with the list type picked from the context menu.
		/// </summary>
		private void CalculateRoc(MatchListType rocType)
		{
			RocCalculationForm form = new RocCalculationForm();
			form.RocType = rocType;
			form.ShowDialog();
		}

		#endregion

		/// <summary>
		/// Goes through up to three passes: wait for running scanner work, uninitialize the scanner
		/// manager, then dispose the extractor and matcher.
		/// </summary>
		private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Work is in progress, so the close is postponed; the worker completion handler calls
			// CheckCloseRequest to retry it.
			if (fpScannerManInitWork)
			{
				e.Cancel = true;
				RequestClose();
				return;
			}

			// The retry after uninit finishes finds fpScannerManInitialized false and falls
			// through to disposal.
			if (fpScannerManInitialized)
			{
				e.Cancel = true;
				RequestClose();
				// Dispose fingerprint scanners library first, so we are not using records until we are closed
				UninitFPScannerMan();
				return;
			}
			// Reached only when no scanner work runs and no manager is initialized; FormClosed
			// then disposes the database.
			Data.VFExtractor.Dispose();
			Data.VFMatcher.Dispose();
		}

		#region InitFPScannerMan background worker event handlers

		private void fpScannerManInitBackgroundWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
		{
			// The manager is created on the worker thread. Any exception reaches the completion
			// handler through e.Error.
			fpScannerMan = new FPScannerMan(this);
		}

		/// <summary>
		/// BackgroundWorker raises this on the UI thread, so the flags and controls can be changed
		/// directly.
		/// </summary>
		private void fpScannerManInitBackgroundWorker_RunWorkerCompleted(object sender,
			System.ComponentModel.RunWorkerCompletedEventArgs e)
		{
			UseWaitCursor = false;
			// On failure the initialized flag stays false, so the scanner options remain disabled.
			if (e.Error != null)
			{
				MessageBox.Show(string.Format("Fingerprint scanners initialization failed: {0}", e.Error.Message),
					appName, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			else
			{
				fpScannerManInitialized = true;
			}

			// Cleared before UpdateStatus so the buttons are enabled again.
			fpScannerManInitWork = false;
			UpdateStatus(null);
			// If a close was requested while this work ran, closing is retried now.
			CheckCloseRequest();
		}

		#endregion

		#region UninitFPScannerMan background worker event handlers

		/// <summary>
		/// Runs only after a successful init, since uninit is started only when
		/// fpScannerManInitialized is true.
		/// </summary>
		private void fpScannerManUninitBackgroundWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
		{
			fpScannerMan.Dispose();
			fpScannerMan = null;
		}

		/// <summary>
		/// e.Error is not read here, so the manager is marked uninitialized whether or not Dispose
		/// threw.
		/// </summary>
		private void fpScannerManUninitBackgroundWorker_RunWorkerCompleted(object sender,
			System.ComponentModel.RunWorkerCompletedEventArgs e)
		{
			UseWaitCursor = false;
			fpScannerManInitialized = false;
			// Clearing the flags before retrying the close lets FormClosing go on to dispose the
			// extractor and matcher.
			fpScannerManInitWork = false;
			UpdateStatus(null);
			CheckCloseRequest();
		}

		#endregion

		#region Enroll
		/// <summary>
		/// Runs the record dialog, optionally searches the database for an existing match, and adds
		/// the template under the chosen ID.
		/// </summary>
		private void enrollButton_Click(object sender, EventArgs e)
		{
			NFRecordForm nfRecordForm = new NFRecordForm();
			nfRecordForm.Text = "Enroll";

			if (nfRecordForm.ShowDialog() == DialogResult.OK)
			{
				Settings settings = Settings.Default;
				if (settings.SearchForDuplicates)
				{
					List<MatchingResult> results;
					TimeSpan matchTime;
					TimeSpan seTime;
					int matchedCount;
					int countThreshold;
					// The duplicate search stops at the first matching record and ignores
					// ShowAllMatchingResults.
					MatchingResult? result;
					try
					{
						// matchAll false stops at the first positive score, which is enough to
						// reject the enrollment.
						result = Identify(nfRecordForm.Template, false, false, out matchedCount, out countThreshold, out results, out matchTime, out seTime);
					}
					catch (Exception ex)
					{
						MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
						return;
					}
					// A non-null result means some record scored above zero, so the new template
					// is refused.
					if (result != null)
					{
						MessageBox.Show(string.Format("Duplicate found: \"{0}\"", result.Value.RecordID), Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
						return;
					}
				}
				// Reached only when duplicate search is off or found no match.
				Data.Database.Records.Add(nfRecordForm.ID, nfRecordForm.Template);
			}
		}
		#endregion

		#region Verify
		/// <summary>
		/// Compares the captured template with the one stored under the entered ID.
		/// </summary>
		private void verifyButton_Click(object sender, EventArgs e)
		{
			NFRecordForm nfRecordForm = new NFRecordForm();
			nfRecordForm.Text = "Verify";
			nfRecordForm.EnrollMode = false;

			if (nfRecordForm.ShowDialog() == DialogResult.OK)
			{
				// The null check below handles an ID that has no stored record.
				Record record = Data.Database.Records[nfRecordForm.ID];
				if (record == null)
				{
					MessageBox.Show(string.Format("No template is enrolled with id \"{0}\" into the database",
						nfRecordForm.ID), Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}

				// The timing covers only the Verify call.
				Stopwatch stopwatch = Stopwatch.StartNew();
				int score;
				try
				{
					score = Data.VFMatcher.Verify(nfRecordForm.Template, record.Template);
				}
				catch (Exception ex)
				{
					MessageBox.Show(string.Format("Error verifying templates: {0}", ex.Message), Text,
						MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}
				stopwatch.Stop();

				// A score of zero is reported as failure; any other score counts as success.
				MessageBox.Show(string.Format("Verification {0}. Time: {1}",
					score == 0 ? "failed" : string.Format("succeeded. Score: {0}", score), Data.TimeToString(stopwatch.Elapsed)),
					Text, MessageBoxButtons.OK, score == 0 ? MessageBoxIcon.Error : MessageBoxIcon.Information);
			}
		}
		#endregion
		#region Identify
		/// <summary>
		/// Captures a template without an ID and searches the whole database, or a gallery part of
		/// it, using the matching settings.
		/// </summary>
		private void identifyButton_Click(object sender, EventArgs e)
		{
			NFRecordForm nfRecordForm = new NFRecordForm();
			nfRecordForm.Text = "Identify";
			nfRecordForm.EnrollMode = false;
			nfRecordForm.ShowID = false;

			if (nfRecordForm.ShowDialog() == DialogResult.OK)
			{
				Settings settings = Settings.Default;
				List<MatchingResult> results;
				TimeSpan matchTime;
				TimeSpan seTime;

				// Total record count used for the effective speed.
				int count = Data.Database.Records.Count;
				int matchedCount, countThreshold;
				bool fpUseG = settings.FPUseG;
				MatchingResult? result;

				try
				{
					result = Identify(nfRecordForm.Template, settings.MatchAllDatabase,
						settings.ShowAllMatchingResults, out matchedCount, out countThreshold, out results, out matchTime, out seTime);
				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}

				string message;
				// Zero matched records happens with an empty database or a zero threshold.
				// Matching time is then zero too, so this branch also keeps the speed division
				// below from running on zero.
				if (matchedCount == 0)
				{
					message = "Not identified. Nothing matched";
				}
				else
				{
					// With records matched but no positive score, the result is null and the
					// message reads "Not identified".
					message = result != null ? string.Format("Identified: \"{0}\"", result.Value.RecordID) : "Not identified";
					// Speed is records per second of matching time. For example, 500 records in
					// 250 ms gives 500 * 1000 / 250 = 2000. Effective speed counts the whole
					// database, to show the gain when the gallery or an early match cut the search
					// short.
					message += string.Format(". {0} record(s) matched. Speed: {1} record(s) per second{2}. Start/end time: {3}",
						matchedCount, Math.Round((double)matchedCount * 1000 / matchTime.TotalMilliseconds),
						fpUseG && (result != null || matchedCount != count) ? string.Format(". Effective speed: {0} record(s) per second",
						Math.Round((double)count * 1000 / matchTime.TotalMilliseconds)) : null, Data.TimeToString(seTime));
					// The question is added only with a match, matching the Yes/No buttons below.
					if (result != null)
					{
						message += "\r\nShow identification details?";
					}
				}

				// Details are offered only when a record was identified. Without a match, the
				// dialog has only an OK button.
				if (MessageBox.Show(message, Text, result != null ? MessageBoxButtons.YesNo : MessageBoxButtons.OK,
					result != null ? MessageBoxIcon.Information : MessageBoxIcon.Error) == DialogResult.Yes)
				{
					// With ShowAllMatchingResults on, the details list also holds zero-score
					// records.
					IdentificationDetailsForm identificationDetailsForm = new IdentificationDetailsForm();
					identificationDetailsForm.Results = results;
					identificationDetailsForm.ShowDialog();
				}
			}
		}
		#endregion

		private void enrollmentOptionsButton_Click(object sender, EventArgs e)
		{
			EnrollmentOptionsForm enrollmentOptionsForm = new EnrollmentOptionsForm();
			enrollmentOptionsForm.ShowDialog();
		}

		#region Use FPScannerMan
		/// <summary>
		/// The checkbox has AutoCheck off and is bound to the UseFPScannerMan setting. Toggling the
		/// setting here is what updates the check mark.
		/// </summary>
		private void useFPScannerManCheckBox_Click(object sender, EventArgs e)
		{
			Settings settings = Settings.Default;
			// Toggling the bound setting updates the check mark, and Save persists the choice.
			settings.UseFPScannerMan = !settings.UseFPScannerMan;
			settings.Save();

			// Init or uninit starts only when the scanner state differs from the new setting. The
			// checkbox is disabled while a worker runs, so neither worker is started twice.
			if (settings.UseFPScannerMan)
			{
				if (!fpScannerManInitialized)
				{
					InitFPScannerMan();
				}
			}
			else
			{
				if (fpScannerManInitialized)
				{
					UninitFPScannerMan();
				}
			}
		}
		#endregion

		/// <summary>
		/// Reachable only while the scanner manager is initialized and idle, as UpdateStatus sets.
		/// </summary>
		private void fpScannersOptionsButton_Click(object sender, EventArgs e)
		{
			FPScannersOptionsForm fpScannersOptionsForm = new FPScannersOptionsForm();
			fpScannersOptionsForm.ShowDialog();
		}

		private void matchingOptionsButton_Click(object sender, EventArgs e)
		{
			MatchingOptionsForm matchingOptionsForm = new MatchingOptionsForm();
			matchingOptionsForm.ShowDialog();
		}

		/// <summary>
		/// The selected files first go to the ID form; the batch form then gets the same file names
		/// and the IDs entered for them.
		/// </summary>
		private void batchEnrollButton_Click(object sender, EventArgs e)
		{
			// Clears the previous selection so the dialog opens with no file preselected.
			openFileDialog.FileName = null;
			if (openFileDialog.ShowDialog() == DialogResult.OK)
			{
				IdsForm idsForm = new IdsForm();
				idsForm.FileNames = openFileDialog.FileNames;
				if (idsForm.ShowDialog() == DialogResult.OK)
				{
					BatchEnrollForm batchEnrollForm = new BatchEnrollForm();
					batchEnrollForm.FileNames = openFileDialog.FileNames;
					batchEnrollForm.Ids = idsForm.Ids;
					batchEnrollForm.ShowDialog();
				}
			}
		}

		private void databaseButton_Click(object sender, EventArgs e)
		{
			DatabaseForm databaseForm = new DatabaseForm();
			databaseForm.ShowDialog();
		}

		private void calculateRocButton_Click(object sender, EventArgs e)
		{
			// Show context menu
			calculateRocContextMenuStrip.Show(calculateRocButton, 0, calculateRocButton.Height);
		}

		private void calculateRocFullToolStripMenuItem_Click(object sender, EventArgs e)
		{
			CalculateRoc(MatchListType.Full);
		}

		private void calculateRocHalfToolStripMenuItem_Click(object sender, EventArgs e)
		{
			CalculateRoc(MatchListType.Half);
		}

		private void calculateRocMinimalToolStripMenuItem_Click(object sender, EventArgs e)
		{
			CalculateRoc(MatchListType.Minimal);
		}

		/// <summary>
		/// Flips the state and resizes the form to show or hide the list.
		/// </summary>
		private void componentsButton_Click(object sender, EventArgs e)
		{
			showComponents = !showComponents;
			UpdateShowComponents();
		}

		/// <summary>
		/// Updates the registration column of every row; rows without a Tag are left as they are.
		/// </summary>
		private void refreshComponentsButton_Click(object sender, EventArgs e)
		{
			componentsListView.BeginUpdate();
			foreach (ListViewItem listViewItem in componentsListView.Items)
			{
				RefreshComponentInfo(listViewItem);
			}
			componentsListView.EndUpdate();
		}

		private void MainForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			// Runs after FormClosing has disposed the extractor and matcher, so the database is
			// the last thing released.
			Data.Database.Dispose();
		}

		/// <summary>
		/// Scanner init starts only once the window is visible, so the wait cursor and status
		/// appear on a shown form.
		/// </summary>
		private void MainForm_Shown(object sender, EventArgs e)
		{
			if (Settings.Default.UseFPScannerMan)
			{
				InitFPScannerMan();
			}
			else
			{
				// InitFPScannerMan sets the status itself. Otherwise the title and button states
				// must be set here.
				UpdateStatus();
			}
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Holds the ROC context menu strip, which Dispose frees with it.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private PictureBox logoPictureBox;
		private Button enrollButton;
		private Button verifyButton;
		private Button identifyButton;
		private Button enrollmentOptionsButton;
		private Button fpScannersOptionsButton;
		private Button matchingOptionsButton;
		private Button batchEnrollButton;
		private Button calculateRocButton;
		private ListView componentsListView;
		private ColumnHeader componentColumnHeader;
		private ColumnHeader versionColumnHeader;
		private ColumnHeader isRegisteredColumnHeader;
		private ColumnHeader copyrightColumnHeader;
		private Button databaseButton;
		private System.ComponentModel.BackgroundWorker fpScannerManInitBackgroundWorker;
		private System.ComponentModel.BackgroundWorker fpScannerManUninitBackgroundWorker;
		private Button componentsButton;
		private Label componentsLabel;
		private Button refreshComponentsButton;
		private Panel linePanel;
		private CheckBox useFPScannerManCheckBox;
		private OpenFileDialog openFileDialog;
		private ContextMenuStrip calculateRocContextMenuStrip;
		private ToolStripMenuItem calculateRocFullToolStripMenuItem;
		private ToolStripMenuItem calculateRocHalfToolStripMenuItem;
		private ToolStripMenuItem calculateRocMinimalToolStripMenuItem;

		/// <summary>
		/// Disposes the component container before the base form.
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
		/// Creates the controls, lays them out and wires the event handlers. The scanner checkbox
		/// has AutoCheck off and its Checked state bound to the UseFPScannerMan setting. The client
		/// height set here is replaced by UpdateShowComponents in the constructor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.enrollButton = new System.Windows.Forms.Button();
			this.verifyButton = new System.Windows.Forms.Button();
			this.identifyButton = new System.Windows.Forms.Button();
			this.enrollmentOptionsButton = new System.Windows.Forms.Button();
			this.fpScannersOptionsButton = new System.Windows.Forms.Button();
			this.matchingOptionsButton = new System.Windows.Forms.Button();
			this.batchEnrollButton = new System.Windows.Forms.Button();
			this.calculateRocButton = new System.Windows.Forms.Button();
			this.componentsListView = new System.Windows.Forms.ListView();
			this.componentColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.versionColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.isRegisteredColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.copyrightColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.databaseButton = new System.Windows.Forms.Button();
			this.fpScannerManInitBackgroundWorker = new System.ComponentModel.BackgroundWorker();
			this.fpScannerManUninitBackgroundWorker = new System.ComponentModel.BackgroundWorker();
			this.componentsButton = new System.Windows.Forms.Button();
			this.componentsLabel = new System.Windows.Forms.Label();
			this.linePanel = new System.Windows.Forms.Panel();
			this.useFPScannerManCheckBox = new System.Windows.Forms.CheckBox();
			this.refreshComponentsButton = new System.Windows.Forms.Button();
			this.logoPictureBox = new System.Windows.Forms.PictureBox();
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.calculateRocContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.calculateRocFullToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.calculateRocHalfToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.calculateRocMinimalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			((System.ComponentModel.ISupportInitialize)(this.logoPictureBox)).BeginInit();
			this.calculateRocContextMenuStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// enrollButton
			// 
			this.enrollButton.Location = new System.Drawing.Point(11, 97);
			this.enrollButton.Name = "enrollButton";
			this.enrollButton.Size = new System.Drawing.Size(150, 55);
			this.enrollButton.TabIndex = 2;
			this.enrollButton.Text = "&Enroll...";
			this.enrollButton.UseVisualStyleBackColor = true;
			this.enrollButton.Click += new System.EventHandler(this.enrollButton_Click);
			// 
			// verifyButton
			// 
			this.verifyButton.Location = new System.Drawing.Point(189, 97);
			this.verifyButton.Name = "verifyButton";
			this.verifyButton.Size = new System.Drawing.Size(150, 55);
			this.verifyButton.TabIndex = 3;
			this.verifyButton.Text = "&Verify...";
			this.verifyButton.UseVisualStyleBackColor = true;
			this.verifyButton.Click += new System.EventHandler(this.verifyButton_Click);
			// 
			// identifyButton
			// 
			this.identifyButton.Location = new System.Drawing.Point(370, 97);
			this.identifyButton.Name = "identifyButton";
			this.identifyButton.Size = new System.Drawing.Size(150, 55);
			this.identifyButton.TabIndex = 4;
			this.identifyButton.Text = "&Identify...";
			this.identifyButton.UseVisualStyleBackColor = true;
			this.identifyButton.Click += new System.EventHandler(this.identifyButton_Click);
			// 
			// enrollmentOptionsButton
			// 
			this.enrollmentOptionsButton.Location = new System.Drawing.Point(26, 163);
			this.enrollmentOptionsButton.Name = "enrollmentOptionsButton";
			this.enrollmentOptionsButton.Size = new System.Drawing.Size(120, 55);
			this.enrollmentOptionsButton.TabIndex = 5;
			this.enrollmentOptionsButton.Text = "E&nrollment Options...";
			this.enrollmentOptionsButton.UseVisualStyleBackColor = true;
			this.enrollmentOptionsButton.Click += new System.EventHandler(this.enrollmentOptionsButton_Click);
			// 
			// fpScannersOptionsButton
			// 
			this.fpScannersOptionsButton.Location = new System.Drawing.Point(210, 163);
			this.fpScannersOptionsButton.Name = "fpScannersOptionsButton";
			this.fpScannersOptionsButton.Size = new System.Drawing.Size(120, 55);
			this.fpScannersOptionsButton.TabIndex = 7;
			this.fpScannersOptionsButton.Text = "Fingerprint &Scanners Options...";
			this.fpScannersOptionsButton.UseVisualStyleBackColor = true;
			this.fpScannersOptionsButton.Click += new System.EventHandler(this.fpScannersOptionsButton_Click);
			// 
			// matchingOptionsButton
			// 
			this.matchingOptionsButton.Location = new System.Drawing.Point(384, 163);
			this.matchingOptionsButton.Name = "matchingOptionsButton";
			this.matchingOptionsButton.Size = new System.Drawing.Size(120, 55);
			this.matchingOptionsButton.TabIndex = 8;
			this.matchingOptionsButton.Text = "&Matching Options...";
			this.matchingOptionsButton.UseVisualStyleBackColor = true;
			this.matchingOptionsButton.Click += new System.EventHandler(this.matchingOptionsButton_Click);
			// 
			// batchEnrollButton
			// 
			this.batchEnrollButton.Location = new System.Drawing.Point(11, 233);
			this.batchEnrollButton.Name = "batchEnrollButton";
			this.batchEnrollButton.Size = new System.Drawing.Size(150, 55);
			this.batchEnrollButton.TabIndex = 9;
			this.batchEnrollButton.Text = "&Batch Enroll...";
			this.batchEnrollButton.UseVisualStyleBackColor = true;
			this.batchEnrollButton.Click += new System.EventHandler(this.batchEnrollButton_Click);
			// 
			// calculateRocButton
			// 
			this.calculateRocButton.ContextMenuStrip = this.calculateRocContextMenuStrip;
			this.calculateRocButton.Location = new System.Drawing.Point(370, 233);
			this.calculateRocButton.Name = "calculateRocButton";
			this.calculateRocButton.Size = new System.Drawing.Size(150, 55);
			this.calculateRocButton.TabIndex = 11;
			this.calculateRocButton.Text = "Calculate &ROC";
			this.calculateRocButton.UseVisualStyleBackColor = true;
			this.calculateRocButton.Click += new System.EventHandler(this.calculateRocButton_Click);
			// 
			// componentsListView
			// 
			this.componentsListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.componentColumnHeader,
				this.versionColumnHeader,
				this.isRegisteredColumnHeader,
				this.copyrightColumnHeader});
			this.componentsListView.FullRowSelect = true;
			this.componentsListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.componentsListView.Location = new System.Drawing.Point(11, 325);
			this.componentsListView.Name = "componentsListView";
			this.componentsListView.Size = new System.Drawing.Size(509, 186);
			this.componentsListView.TabIndex = 15;
			this.componentsListView.UseCompatibleStateImageBehavior = false;
			this.componentsListView.View = System.Windows.Forms.View.Details;
			// 
			// componentColumnHeader
			// 
			this.componentColumnHeader.Text = "Component";
			this.componentColumnHeader.Width = 300;
			// 
			// versionColumnHeader
			// 
			this.versionColumnHeader.Text = "Version";
			this.versionColumnHeader.Width = 100;
			// 
			// isRegisteredColumnHeader
			// 
			this.isRegisteredColumnHeader.Text = "Is Registered";
			this.isRegisteredColumnHeader.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.isRegisteredColumnHeader.Width = 80;
			// 
			// copyrightColumnHeader
			// 
			this.copyrightColumnHeader.Text = "Copyright";
			this.copyrightColumnHeader.Width = 200;
			// 
			// databaseButton
			// 
			this.databaseButton.Location = new System.Drawing.Point(189, 233);
			this.databaseButton.Name = "databaseButton";
			this.databaseButton.Size = new System.Drawing.Size(150, 55);
			this.databaseButton.TabIndex = 10;
			this.databaseButton.Text = "&Database...";
			this.databaseButton.UseVisualStyleBackColor = true;
			this.databaseButton.Click += new System.EventHandler(this.databaseButton_Click);
			// 
			// fpScannerManInitBackgroundWorker
			// 
			this.fpScannerManInitBackgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.fpScannerManInitBackgroundWorker_DoWork);
			this.fpScannerManInitBackgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.fpScannerManInitBackgroundWorker_RunWorkerCompleted);
			// 
			// fpScannerManUninitBackgroundWorker
			// 
			this.fpScannerManUninitBackgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.fpScannerManUninitBackgroundWorker_DoWork);
			this.fpScannerManUninitBackgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.fpScannerManUninitBackgroundWorker_RunWorkerCompleted);
			// 
			// componentsButton
			// 
			this.componentsButton.Location = new System.Drawing.Point(11, 298);
			this.componentsButton.Name = "componentsButton";
			this.componentsButton.Size = new System.Drawing.Size(27, 26);
			this.componentsButton.TabIndex = 12;
			this.componentsButton.UseVisualStyleBackColor = true;
			this.componentsButton.Click += new System.EventHandler(this.componentsButton_Click);
			// 
			// componentsLabel
			// 
			this.componentsLabel.AutoSize = true;
			this.componentsLabel.Location = new System.Drawing.Point(41, 306);
			this.componentsLabel.Name = "componentsLabel";
			this.componentsLabel.Size = new System.Drawing.Size(69, 13);
			this.componentsLabel.TabIndex = 13;
			this.componentsLabel.Text = "&Components:";
			// 
			// linePanel
			// 
			this.linePanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(62)))), ((int)(((byte)(125)))), ((int)(((byte)(123)))));
			this.linePanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.linePanel.Location = new System.Drawing.Point(0, 80);
			this.linePanel.Name = "linePanel";
			this.linePanel.Size = new System.Drawing.Size(534, 2);
			this.linePanel.TabIndex = 1;
			// 
			// useFPScannerManCheckBox
			// 
			this.useFPScannerManCheckBox.AutoCheck = false;
			this.useFPScannerManCheckBox.AutoSize = true;
			this.useFPScannerManCheckBox.Checked = global::Neurotec.Biometrics.VeriFingerDemo.Properties.Settings.Default.UseFPScannerMan;
			this.useFPScannerManCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
			this.useFPScannerManCheckBox.DataBindings.Add(new System.Windows.Forms.Binding("Checked", global::Neurotec.Biometrics.VeriFingerDemo.Properties.Settings.Default, "UseFPScannerMan", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
			this.useFPScannerManCheckBox.Location = new System.Drawing.Point(189, 184);
			this.useFPScannerManCheckBox.Name = "useFPScannerManCheckBox";
			this.useFPScannerManCheckBox.Size = new System.Drawing.Size(15, 14);
			this.useFPScannerManCheckBox.TabIndex = 6;
			this.useFPScannerManCheckBox.UseVisualStyleBackColor = true;
			this.useFPScannerManCheckBox.Click += new System.EventHandler(this.useFPScannerManCheckBox_Click);
			// 
			// refreshComponentsButton
			// 
			this.refreshComponentsButton.Image = global::Neurotec.Biometrics.VeriFingerDemo.Properties.Resources.RefreshDocViewHS;
			this.refreshComponentsButton.Location = new System.Drawing.Point(493, 298);
			this.refreshComponentsButton.Name = "refreshComponentsButton";
			this.refreshComponentsButton.Size = new System.Drawing.Size(27, 26);
			this.refreshComponentsButton.TabIndex = 14;
			this.refreshComponentsButton.UseVisualStyleBackColor = true;
			this.refreshComponentsButton.Click += new System.EventHandler(this.refreshComponentsButton_Click);
			// 
			// logoPictureBox
			// 
			this.logoPictureBox.BackColor = System.Drawing.Color.White;
			this.logoPictureBox.Dock = System.Windows.Forms.DockStyle.Top;
			this.logoPictureBox.Image = ((System.Drawing.Image)(resources.GetObject("logoPictureBox.Image")));
			this.logoPictureBox.Location = new System.Drawing.Point(0, 0);
			this.logoPictureBox.Name = "logoPictureBox";
			this.logoPictureBox.Size = new System.Drawing.Size(534, 80);
			this.logoPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.logoPictureBox.TabIndex = 0;
			this.logoPictureBox.TabStop = false;
			// 
			// openFileDialog
			// 
			this.openFileDialog.Multiselect = true;
			// 
			// calculateRocContextMenuStrip
			// 
			this.calculateRocContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.calculateRocFullToolStripMenuItem,
				this.calculateRocHalfToolStripMenuItem,
				this.calculateRocMinimalToolStripMenuItem});
			this.calculateRocContextMenuStrip.Name = "calculateRocContextMenuStrip";
			this.calculateRocContextMenuStrip.Size = new System.Drawing.Size(132, 70);
			// 
			// calculateRocFullToolStripMenuItem
			// 
			this.calculateRocFullToolStripMenuItem.Name = "calculateRocFullToolStripMenuItem";
			this.calculateRocFullToolStripMenuItem.Size = new System.Drawing.Size(131, 22);
			this.calculateRocFullToolStripMenuItem.Text = "&Full...";
			this.calculateRocFullToolStripMenuItem.Click += new System.EventHandler(this.calculateRocFullToolStripMenuItem_Click);
			// 
			// calculateRocHalfToolStripMenuItem
			// 
			this.calculateRocHalfToolStripMenuItem.Name = "calculateRocHalfToolStripMenuItem";
			this.calculateRocHalfToolStripMenuItem.Size = new System.Drawing.Size(131, 22);
			this.calculateRocHalfToolStripMenuItem.Text = "&Half...";
			this.calculateRocHalfToolStripMenuItem.Click += new System.EventHandler(this.calculateRocHalfToolStripMenuItem_Click);
			// 
			// calculateRocMinimalToolStripMenuItem
			// 
			this.calculateRocMinimalToolStripMenuItem.Name = "calculateRocMinimalToolStripMenuItem";
			this.calculateRocMinimalToolStripMenuItem.Size = new System.Drawing.Size(131, 22);
			this.calculateRocMinimalToolStripMenuItem.Text = "&Minimal...";
			this.calculateRocMinimalToolStripMenuItem.Click += new System.EventHandler(this.calculateRocMinimalToolStripMenuItem_Click);
			// 
			// MainForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(534, 498);
			this.Controls.Add(this.useFPScannerManCheckBox);
			this.Controls.Add(this.linePanel);
			this.Controls.Add(this.refreshComponentsButton);
			this.Controls.Add(this.componentsLabel);
			this.Controls.Add(this.componentsButton);
			this.Controls.Add(this.databaseButton);
			this.Controls.Add(this.componentsListView);
			this.Controls.Add(this.calculateRocButton);
			this.Controls.Add(this.batchEnrollButton);
			this.Controls.Add(this.matchingOptionsButton);
			this.Controls.Add(this.fpScannersOptionsButton);
			this.Controls.Add(this.enrollmentOptionsButton);
			this.Controls.Add(this.identifyButton);
			this.Controls.Add(this.verifyButton);
			this.Controls.Add(this.enrollButton);
			this.Controls.Add(this.logoPictureBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "MainForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = appName;
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MainForm_FormClosed);
			this.Shown += new System.EventHandler(this.MainForm_Shown);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
			((System.ComponentModel.ISupportInitialize)(this.logoPictureBox)).EndInit();
			this.calculateRocContextMenuStrip.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
