/*
 * Lists the shared database's records once, when the form is built. Each list item carries its own
 * Record, and removing or clearing goes through the record collection, which rewrites the database
 * file on every change.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Neurotec.Biometrics.VeriFingerDemo
{
	/// <summary>
	/// Lists the enrolled records; the selected ones can be removed, or all of them cleared.
	/// </summary>
	public class DatabaseForm : Form
	{
		#region Designer fields

		private ListView recordsListView;
		private ColumnHeader idColumnHeader;
		private ColumnHeader templateSizeColumnHeader;
		private Button removeButton;
		private Button clearButton;
		private Button closeButton;

		#endregion

		public DatabaseForm()
		{
			InitializeComponent();

			recordsListView.BeginUpdate();
			foreach (Record record in Data.Database.Records)
			{
				ListViewItem item = new ListViewItem(new string[] { record.ID, Data.SizeToString(record.Template.Length) });
				// Storing the Record rather than its ID lets Remove hit this exact entry when
				// several records share an ID.
				item.Tag = record;
				recordsListView.Items.Add(item);
			}
			recordsListView.EndUpdate();
		}

		private void removeButton_Click(object sender, EventArgs e)
		{
			// A copy, since removing an item changes SelectedItems.
			foreach (ListViewItem item in recordsListView.SelectedItems.Cast<ListViewItem>().ToArray())
			{
				// The file is rewritten once per removed record.
				Data.Database.Records.Remove((Record)item.Tag);
				item.Remove();
			}
		}

		private void clearButton_Click(object sender, EventArgs e)
		{
			if (MessageBox.Show("Remove all records from the database?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
			{
				// The database is cleared before the list, so the list is emptied only after the
				// records are gone.
				Data.Database.Records.Clear();
				recordsListView.Items.Clear();
			}
		}

		#region Designer

		private void InitializeComponent()
		{
			this.recordsListView = new ListView();
			this.idColumnHeader = new ColumnHeader();
			this.templateSizeColumnHeader = new ColumnHeader();
			this.removeButton = new Button();
			this.clearButton = new Button();
			this.closeButton = new Button();
			this.SuspendLayout();
			// 
			// recordsListView
			// 
			this.recordsListView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.recordsListView.Columns.AddRange(new ColumnHeader[] { this.idColumnHeader, this.templateSizeColumnHeader });
			this.recordsListView.FullRowSelect = true;
			this.recordsListView.HeaderStyle = ColumnHeaderStyle.Nonclickable;
			this.recordsListView.HideSelection = false;
			this.recordsListView.Location = new Point(12, 12);
			this.recordsListView.Name = "recordsListView";
			this.recordsListView.Size = new Size(310, 238);
			this.recordsListView.TabIndex = 0;
			this.recordsListView.UseCompatibleStateImageBehavior = false;
			this.recordsListView.View = View.Details;
			// 
			// idColumnHeader
			// 
			this.idColumnHeader.Text = "ID";
			this.idColumnHeader.Width = 190;
			// 
			// templateSizeColumnHeader
			// 
			this.templateSizeColumnHeader.Text = "Template size";
			this.templateSizeColumnHeader.TextAlign = HorizontalAlignment.Right;
			this.templateSizeColumnHeader.Width = 90;
			// 
			// removeButton
			// 
			this.removeButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.removeButton.Location = new Point(328, 12);
			this.removeButton.Name = "removeButton";
			this.removeButton.Size = new Size(75, 23);
			this.removeButton.TabIndex = 1;
			this.removeButton.Text = "&Remove";
			this.removeButton.UseVisualStyleBackColor = true;
			this.removeButton.Click += new EventHandler(this.removeButton_Click);
			// 
			// clearButton
			// 
			this.clearButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.clearButton.Location = new Point(328, 41);
			this.clearButton.Name = "clearButton";
			this.clearButton.Size = new Size(75, 23);
			this.clearButton.TabIndex = 2;
			this.clearButton.Text = "C&lear";
			this.clearButton.UseVisualStyleBackColor = true;
			this.clearButton.Click += new EventHandler(this.clearButton_Click);
			// 
			// closeButton
			// 
			this.closeButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.closeButton.DialogResult = DialogResult.Cancel;
			this.closeButton.Location = new Point(328, 227);
			this.closeButton.Name = "closeButton";
			this.closeButton.Size = new Size(75, 23);
			this.closeButton.TabIndex = 3;
			this.closeButton.Text = "Close";
			this.closeButton.UseVisualStyleBackColor = true;
			// 
			// DatabaseForm
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.closeButton;
			this.ClientSize = new Size(415, 262);
			this.Controls.Add(this.recordsListView);
			this.Controls.Add(this.removeButton);
			this.Controls.Add(this.clearButton);
			this.Controls.Add(this.closeButton);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DatabaseForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Database";
			this.ResumeLayout(false);
		}

		#endregion
	}
}
