/*
 * Builds an ID for each file name by running one user-edited macro whose only variable is fileName
 * and whose functions are the public static methods of StringUtils and PathUtils plus four Path
 * methods. Every change to the macro text or to FileNames reruns UpdateIds, which reparses the
 * macro, refills the list and enables OK only when no error was found. OK copies the array from
 * the last run into Ids.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Neurotec.Biometrics.VeriFingerDemo
{
	/// <summary>
	/// Makes one ID for each file with a macro over its file name (the variable fileName), shown
	/// beside each file as the macro is edited. OK is refused (disabled) while the macro fails.
	/// </summary>
	public class IdsForm : Form
	{
		private Macro macro = new Macro();
		private MacroVariable fileNameVariable = new MacroVariable("fileName", typeof(string));
		/// <summary>
		/// Starts empty so UpdateIds works before FileNames is set; with no files there is no error
		/// and OK gives an empty array.
		/// </summary>
		private string[] fileNames = new string[0];
		private string[] ids;

		#region Designer fields

		private Label macroLabel;
		private TextBox macroTextBox;
		private Label errorLabel;
		private ListView idsListView;
		private ColumnHeader fileNameColumnHeader;
		private ColumnHeader idColumnHeader;
		private Button okButton;
		private Button cancelButton;

		#endregion

		public IdsForm()
		{
			InitializeComponent();

			macro.Variables.Add(fileNameVariable);
			// One overload for each name: the one with the most parameters, leaving out those that
			// take an Assembly, which a macro can not give.
			foreach (MethodInfo method in typeof(StringUtils).GetMethods(BindingFlags.Public | BindingFlags.Static)
				.Concat(typeof(PathUtils).GetMethods(BindingFlags.Public | BindingFlags.Static))
				.Where(m => !m.GetParameters().Any(p => p.ParameterType == typeof(Assembly)))
				.OrderByDescending(m => m.GetParameters().Length))
			{
				if (macro.Items[method.Name] == null) macro.Functions.Add(new MacroFunction(method.Name, method));
			}
			foreach (string name in new string[] { "GetFileName", "GetFileNameWithoutExtension", "GetExtension", "GetDirectoryName" })
			{
				// Each is looked up by its overload that takes one string.
				macro.Functions.Add(new MacroFunction(name, typeof(Path).GetMethod(name, new Type[] { typeof(string) })));
			}
		}

		public string[] FileNames
		{
			get { return fileNames; }
			set
			{
				// Must not be null, since UpdateIds reads its Length.
				fileNames = value;
				UpdateIds();
			}
		}

		/// <summary>
		/// The IDs, one for each of FileNames; set by OK.
		/// </summary>
		public string[] Ids { get; private set; }

		private void UpdateIds()
		{
			// Assigned on each run so the current text is the one executed.
			macro.Code = macroTextBox.Text;
			ids = new string[fileNames.Length];
			string error = null;
			idsListView.BeginUpdate();
			idsListView.Items.Clear();
			for (int i = 0; i < fileNames.Length; i++)
			{
				// After the first failure the other files are not tried; that failure is shown.
				if (error == null)
				{
					fileNameVariable.Value = fileNames[i];
					try
					{
						ids[i] = macro.Execute();
						if (ids[i].Length == 0) error = string.Format("The ID of \"{0}\" is empty", fileNames[i]);
					}
					catch (MacroException ex)
					{
						error = GetErrorText(ex);
					}
				}
				// Files after the first failure keep a null ID, shown as an empty cell.
				idsListView.Items.Add(new ListViewItem(new string[] { fileNames[i], ids[i] }));
			}
			idsListView.EndUpdate();
			errorLabel.Text = error;
			okButton.Enabled = error == null;
		}

		/// <summary>
		/// The messages of the exception and its inner ones, and the place the innermost one names
		/// (the outer ones point where parsing stopped).
		/// </summary>
		private static string GetErrorText(MacroException ex)
		{
			string message = null;
			int index = ex.Index;
			// TargetInvocationException is skipped because it only wraps what an invoked function
			// threw. An outer error at index 4 with message "x" and an inner one at index 10 with
			// message "y" give "Error at character 11: x: y"; an inner Index below 0 keeps the
			// outer one.
			for (Exception e = ex; e != null; e = e.InnerException)
			{
				if (e is TargetInvocationException) continue;
				message = message == null ? e.Message : message + ": " + e.Message;
				MacroException macroException = e as MacroException;
				if (macroException != null && macroException.Index >= 0) index = macroException.Index;
			}
			return string.Format("Error at character {0}: {1}", index + 1, message);
		}

		private void macroTextBox_TextChanged(object sender, EventArgs e)
		{
			UpdateIds();
		}

		private void okButton_Click(object sender, EventArgs e)
		{
			// ids is always from the last run, which matches the current text, because every text
			// change reruns UpdateIds.
			Ids = ids;
		}

		#region Designer

		private void InitializeComponent()
		{
			this.macroLabel = new Label();
			this.macroTextBox = new TextBox();
			this.errorLabel = new Label();
			this.idsListView = new ListView();
			this.fileNameColumnHeader = new ColumnHeader();
			this.idColumnHeader = new ColumnHeader();
			this.okButton = new Button();
			this.cancelButton = new Button();
			this.SuspendLayout();
			// 
			// macroLabel
			// 
			this.macroLabel.AutoSize = true;
			this.macroLabel.Location = new Point(9, 15);
			this.macroLabel.Name = "macroLabel";
			this.macroLabel.Size = new Size(40, 13);
			this.macroLabel.TabIndex = 0;
			this.macroLabel.Text = "&Macro:";
			// 
			// macroTextBox
			// 
			this.macroTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.macroTextBox.Location = new Point(55, 12);
			this.macroTextBox.Name = "macroTextBox";
			this.macroTextBox.Size = new Size(417, 20);
			this.macroTextBox.TabIndex = 1;
			this.macroTextBox.Text = "$(GetFileNameWithoutExtension(fileName))";
			this.macroTextBox.TextChanged += new EventHandler(this.macroTextBox_TextChanged);
			// 
			// errorLabel
			// 
			this.errorLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.errorLabel.ForeColor = Color.Red;
			this.errorLabel.Location = new Point(52, 36);
			this.errorLabel.Name = "errorLabel";
			this.errorLabel.Size = new Size(420, 30);
			this.errorLabel.TabIndex = 2;
			// 
			// idsListView
			// 
			this.idsListView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.idsListView.Columns.AddRange(new ColumnHeader[] { this.fileNameColumnHeader, this.idColumnHeader });
			this.idsListView.FullRowSelect = true;
			this.idsListView.HeaderStyle = ColumnHeaderStyle.Nonclickable;
			this.idsListView.Location = new Point(12, 69);
			this.idsListView.Name = "idsListView";
			this.idsListView.Size = new Size(460, 250);
			this.idsListView.TabIndex = 3;
			this.idsListView.UseCompatibleStateImageBehavior = false;
			this.idsListView.View = View.Details;
			// 
			// fileNameColumnHeader
			// 
			this.fileNameColumnHeader.Text = "File name";
			this.fileNameColumnHeader.Width = 300;
			// 
			// idColumnHeader
			// 
			this.idColumnHeader.Text = "ID";
			this.idColumnHeader.Width = 140;
			// 
			// okButton
			// 
			this.okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.okButton.DialogResult = DialogResult.OK;
			this.okButton.Location = new Point(316, 325);
			this.okButton.Name = "okButton";
			this.okButton.Size = new Size(75, 23);
			this.okButton.TabIndex = 4;
			this.okButton.Text = "OK";
			this.okButton.UseVisualStyleBackColor = true;
			this.okButton.Click += new EventHandler(this.okButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Location = new Point(397, 325);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new Size(75, 23);
			this.cancelButton.TabIndex = 5;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// IdsForm
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new Size(484, 360);
			this.Controls.Add(this.macroLabel);
			this.Controls.Add(this.macroTextBox);
			this.Controls.Add(this.errorLabel);
			this.Controls.Add(this.idsListView);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "IdsForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "IDs";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
