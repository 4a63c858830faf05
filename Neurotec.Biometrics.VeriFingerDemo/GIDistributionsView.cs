/*
 * Paints a FAR-against-FRR chart from a list of items, each holding a fixed array of points and a
 * legend text built once from a GIDistribution. On every paint the FAR axis range is taken from
 * the smallest nonzero FAR over all items, then the grid, axis labels and titles are drawn, and
 * each item's points are drawn as a line in a colour chosen by its index. Adding an item through
 * Items rejects null and invalidates the control.
 */
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Neurotec.Biometrics.VeriFingerDemo
{
	/// <summary>
	/// Draws the ROC curve (FRR against FAR, FAR on a log scale) of each item and writes its EER.
	/// </summary>
	public class GIDistributionsView : Control
	{
		/// <summary>
		/// Colours repeat by index: the sixth item reuses blue.
		/// </summary>
		private static readonly Color[] colors = { Color.Blue, Color.Red, Color.Green, Color.DarkOrange, Color.Magenta };
		private readonly ItemCollection items;

		public GIDistributionsView()
		{
			items = new ItemCollection(this);
			// ResizeRedraw is needed because the plot rectangle is derived from the control's
			// size.
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
			BackColor = SystemColors.Window;
		}

		public Collection<GIDistributionsViewItem> Items
		{
			get { return items; }
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Graphics g = e.Graphics;
			int fontHeight = Font.Height;
			// The margins are five font heights on the left for FRR labels and the rotated title,
			// two on the right, one at the top and three at the bottom for FAR labels and the
			// title.
			Rectangle plot = new Rectangle(fontHeight * 5, fontHeight, Width - fontHeight * 7, Height - fontHeight * 4);
			if (plot.Width <= 0 || plot.Height <= 0) return;

			// The FAR axis spans whole decades from the smallest nonzero FAR, at least 0.1 %, to
			// 100 %; a FAR of 0 is drawn on its left edge.
			double minFar = 0.001;
			foreach (GIDistributionsViewItem item in items)
				foreach (GIProbabilityValueTriple point in item.Points)
					if (point.ImpostorProbability > 0) minFar = Math.Min(minFar, point.ImpostorProbability);
			// For a smallest FAR of 0.00037, Log10 is about -3.43, Floor gives -4, so the axis
			// spans 4 decades.
			int decades = -(int)Math.Floor(Math.Log10(minFar));
			// The fraction is 1 + log10(far) / decades; with 4 decades a FAR of 0.01 gives 1 - 2/4
			// = 0.5, the middle, and a FAR of 1 gives the right edge.
			Func<double, float> x = far => plot.Left + plot.Width * (float)(1 + Math.Log10(Math.Max(far, Math.Pow(10, -decades))) / decades);
			// An FRR of 0 is at the bottom and 1 at the top.
			Func<double, float> y = frr => plot.Bottom - plot.Height * (float)frr;

			using (StringFormat center = new StringFormat { Alignment = StringAlignment.Center })
			using (StringFormat right = new StringFormat { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Center })
			using (Brush textBrush = new SolidBrush(ForeColor))
			{
				for (int i = 0; i <= decades; i++)
				{
					float px = x(Math.Pow(10, -i));
					g.DrawLine(Pens.LightGray, px, plot.Top, px, plot.Bottom);
					// Decimal places grow after two decades, so 10^-3 is shown with one decimal
					// and 1 with none.
					g.DrawString(Math.Pow(10, -i).ToString("P" + Math.Max(0, i - 2)), Font, textBrush, px, plot.Bottom + 2, center);
				}
				// Six lines, at 0 %, 20 % and so on up to 100 %.
				for (int i = 0; i <= 5; i++)
				{
					float py = y(i / 5.0);
					g.DrawLine(Pens.LightGray, plot.Left, py, plot.Right, py);
					g.DrawString((i / 5.0).ToString("P0"), Font, textBrush, plot.Left - 2, py, right);
				}
				g.DrawRectangle(Pens.Black, plot);
				g.DrawString("FAR", Font, textBrush, plot.Left + plot.Width / 2, plot.Bottom + fontHeight + 4, center);
				// Moves to the middle of the left margin and turns by -90 degrees so "FRR" reads
				// from bottom to top.
				g.TranslateTransform(fontHeight / 2, plot.Top + plot.Height / 2);
				g.RotateTransform(-90);
				g.DrawString("FRR", Font, textBrush, 0, 0, center);
				g.ResetTransform();

				// The legend texts hang from their top edge, one font height apart per item.
				right.LineAlignment = StringAlignment.Near;
				for (int i = 0; i < items.Count; i++)
				{
					Color color = colors[i % colors.Length];
					PointF[] points = items[i].Points.Select(p => new PointF(x(p.ImpostorProbability), y(p.GenuineProbability))).ToArray();
					using (Pen pen = new Pen(color, 2))
						if (points.Length > 1) g.DrawLines(pen, points);
					using (Brush brush = new SolidBrush(color))
						g.DrawString(items[i].Text, Font, brush, plot.Right - 4, plot.Top + 4 + i * fontHeight, right);
				}
			}
		}

		private class ItemCollection : Collection<GIDistributionsViewItem>
		{
			private readonly Control owner;

			public ItemCollection(Control owner)
			{
				this.owner = owner;
			}

			protected override void InsertItem(int index, GIDistributionsViewItem item)
			{
				// Rejecting null here lets OnPaint read each item's Points without checks.
				if (item == null) throw new ArgumentNullException("item");
				base.InsertItem(index, item);
				owner.Invalidate();
			}
		}
	}

	public class GIDistributionsViewItem
	{
		/// <summary>
		/// GenuineProbability is the FRR and ImpostorProbability the FAR at each point.
		/// </summary>
		internal readonly GIProbabilityValueTriple[] Points;
		internal readonly string Text;

		public GIDistributionsViewItem(GIDistribution giDistribution)
		{
			if (giDistribution == null) throw new ArgumentNullException("giDistribution");
			// The points and text are computed once here; painting uses only these fields.
			Points = giDistribution.GetFarAgainstFrrPoints().ToArray();
			// IsEmpty chooses this message instead of calling GetEer and GetValueAtEer.
			Text = giDistribution.IsEmpty ? "EER: no genuine or no impostor scores"
				: string.Format("EER: {0:P2} at threshold {1}", giDistribution.GetEer(), giDistribution.GetValueAtEer());
		}
	}
}
