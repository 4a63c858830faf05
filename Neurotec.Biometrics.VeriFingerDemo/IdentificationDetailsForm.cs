/*
 * Shows a list of matching results, one row each with the record ID and the score; setting Results
 * clears the rows and adds them again, and null leaves the list empty.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Neurotec.Biometrics.VeriFingerDemo
{
	/// <summary>
	/// Lists the matching results of an identification: record ID and score.
	/// </summary>
	public class IdentificationDetailsForm : Form
	{
		private List<MatchingResult> results;

		#region Designer fields

		private ListView resultsListView;
		private ColumnHeader idColumnHeader;
		private ColumnHeader scoreColumnHeader;
		private Button closeButton;

		#endregion

		public IdentificationDetailsForm()
		{
			InitializeComponent();
		}

		public List<MatchingResult> Results
		{
			get { return results; }
			set
			{
				// The list is kept by reference; rows are built only in this setter, so later
				// edits to the list do not show.
				results = value;
				resultsListView.BeginUpdate();
				resultsListView.Items.Clear();
				if (value != null)
				{
					foreach (MatchingResult result in value)
					{
						resultsListView.Items.Add(new ListViewItem(new string[] { result.RecordID, result.Score.ToString() }));
					}
				}
				resultsListView.EndUpdate();
			}
		}

		#region Designer

		private void InitializeComponent()
		{
			this.resultsListView = new ListView();
			this.idColumnHeader = new ColumnHeader();
			this.scoreColumnHeader = new ColumnHeader();
			this.closeButton = new Button();
			this.SuspendLayout();
			// 
			// resultsListView
			// 
			this.resultsListView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.resultsListView.Columns.AddRange(new ColumnHeader[] { this.idColumnHeader, this.scoreColumnHeader });
			this.resultsListView.FullRowSelect = true;
			this.resultsListView.HeaderStyle = ColumnHeaderStyle.Nonclickable;
			this.resultsListView.Location = new Point(12, 12);
			this.resultsListView.Name = "resultsListView";
			this.resultsListView.Size = new Size(310, 209);
			this.resultsListView.TabIndex = 0;
			this.resultsListView.UseCompatibleStateImageBehavior = false;
			this.resultsListView.View = View.Details;
			// 
			// idColumnHeader
			// 
			this.idColumnHeader.Text = "ID";
			this.idColumnHeader.Width = 200;
			// 
			// scoreColumnHeader
			// 
			this.scoreColumnHeader.Text = "Score";
			this.scoreColumnHeader.TextAlign = HorizontalAlignment.Right;
			this.scoreColumnHeader.Width = 80;
			// 
			// closeButton
			// 
			this.closeButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.closeButton.DialogResult = DialogResult.Cancel;
			this.closeButton.Location = new Point(247, 227);
			this.closeButton.Name = "closeButton";
			this.closeButton.Size = new Size(75, 23);
			this.closeButton.TabIndex = 1;
			this.closeButton.Text = "Close";
			this.closeButton.UseVisualStyleBackColor = true;
			// 
			// IdentificationDetailsForm
			// 
			this.AcceptButton = this.closeButton;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.closeButton;
			this.ClientSize = new Size(334, 262);
			this.Controls.Add(this.resultsListView);
			this.Controls.Add(this.closeButton);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "IdentificationDetailsForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Identification Details";
			this.ResumeLayout(false);
		}

		#endregion
	}
}
