/*
 * A scrollable, zoomable Windows Forms panel draws a minutiae record over either an original or a
 * result bitmap, and lets the user hover over and click minutiae. Assigning Image, ResultImage or
 * Template runs OnDataChanged. That method merges their resolutions and sizes into one common
 * canvas, using the highest resolution per axis and the largest extent, then updates the scroll
 * bounds. OnPaint scales the chosen bitmap and every minutia into that canvas. Mouse handlers map
 * screen points back to minutia indexes. The shared fields horzResolution, vertResolution and zoom
 * must agree between painting and hit testing. Hovering over a neighbour of the selected minutia
 * shows its ridge count in a tooltip.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;

namespace Neurotec.Biometrics.Gui
{
	// Defines shown images. Among them it can be only one or none.
	public enum ShownImage
	{
		// No image is shown
		None,
		// Original image is shown
		Original,
		// Result image is shown.
		ResultImage
	}

	// Control for displaying NFRecord, image and result image
	public class NFView : Panel
	{
		// Private consts
		private const int minutiaSelectRadius = 3;
		/// <summary>
		/// Diameter in pixels, at zoom 1, of each minutia's circle; DrawMinutia offsets by half of
		/// it to centre the circle on the minutia.
		/// </summary>
		private const int minutiaDrawRadius = 7;
		/// <summary>
		/// Hover ring diameter, 13 pixels at zoom 1, so the hovered minutia gets a second, larger
		/// circle around its normal one.
		/// </summary>
		private const int minutiaHoverDrawRadius = minutiaDrawRadius * 2 - 1;
		/// <summary>
		/// Length in pixels, at zoom 1, of the line drawn from a minutia's centre in the direction
		/// of its angle.
		/// </summary>
		private const int minutiaDrawLineLength = 10;

		private System.ComponentModel.IContainer components;

		// Private member variables

		// Contains the current image
		private Bitmap image;
		// Contains the result image
		private Bitmap resultImage;
		// Contains the current template
		private NFRecord template;

		/// <summary>
		/// Common horizontal resolution of the canvas, which is the highest among image, result
		/// image and template. Every drawn or hit-tested coordinate is scaled into it, and it stays
		/// 0 until OnDataChanged first runs.
		/// </summary>
		private float horzResolution;

		private float vertResolution;

		/// <summary>
		/// Canvas width in pixels at the common resolution and zoom 1, enlarged to fit the widest
		/// of the three sources.
		/// </summary>
		private float width;

		private float height;

		/// <summary>
		/// Picks which bitmap OnPaint draws; minutiae are drawn no matter which one is picked.
		/// </summary>
		private ShownImage shownImage = ShownImage.Original;

		private bool showMinutiae = true;

		private System.Drawing.Color minutiaColor = System.Drawing.Color.Red;

		private System.Drawing.Color selectedMinutiaColor = System.Drawing.Color.Magenta;

		private System.Drawing.Color neighbourMinutiaColor = System.Drawing.Color.Orange;

		private bool allowSelection = true;

		private bool allowHover = true;

		private float zoom = 1.0f;

		/// <summary>
		/// -1 means no selection; otherwise an index into both template.Minutiae and
		/// template.MinutiaeNeighbours.
		/// </summary>
		private int selectedMinutiaIndex = -1;

		private int hoveredMinutiaIndex = -1;

		/// <summary>
		/// Canvas size after zoom, rounded up; it becomes AutoScrollMinSize.
		/// </summary>
		private int viewWidth;

		private int viewHeight;

		private ToolTip toolTip;

		// Constructors
		public NFView()
		{
			// Creates the toolTip that ShowToolTip later fills.
			this.InitializeComponent();

			this.AutoScroll = true;
			// No data is set yet, so width and height are 0 and the scroll area starts empty.
			this.UpdateViewSize();

			// Double buffering plus user painting in WM_PAINT reduces flicker when hovering and
			// scrolling cause frequent repaints.
			this.SetStyle(ControlStyles.DoubleBuffer, true);
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			this.SetStyle(ControlStyles.UserPaint, true);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.BackColor = SystemColors.Control;
			this.Size = new System.Drawing.Size(284, 358);
		}

		// Sets hovered minutia index
		private void SetHoveredMinutiaIndex(int value)
		{
			// Raising the event only on a real change keeps mouse moves within one minutia from
			// re-invalidating and rebuilding the tooltip.
			if (this.hoveredMinutiaIndex != value)
			{
				this.hoveredMinutiaIndex = value;
				this.OnHoveredMinutiaIndexChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Clears selection and hover when minutia is true; with false it changes nothing.
		/// </summary>
		private void ResetSelectionIndexes(bool minutia)
		{
			bool minutiaSelectionIndexChanged = false;
			bool minutiaHoverIndexChanged = false;

			if (minutia)
			{
				if (this.selectedMinutiaIndex != -1)
				{
					this.selectedMinutiaIndex = -1;
					minutiaSelectionIndexChanged = true;
				}
				if (this.hoveredMinutiaIndex != -1)
				{
					this.hoveredMinutiaIndex = -1;
					minutiaHoverIndexChanged = true;
				}
			}

			// Events are raised only after both fields are cleared, so a handler reading either
			// index already sees -1 for both.
			if (minutia)
			{
				if (minutiaSelectionIndexChanged)
					this.OnSelectedMinutiaIndexChanged(EventArgs.Empty);
				if (minutiaHoverIndexChanged)
					this.OnHoveredMinutiaIndexChanged(EventArgs.Empty);
			}
		}

		private void ResetMinutiaSelectionIndexes()
		{
			this.ResetSelectionIndexes(true);
		}

		private void ResetSelectionIndexes()
		{
			this.ResetSelectionIndexes(true);
		}

		[SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
		private void DrawMinutia(NFMinutia minutia, int sx, int sy, Pen pen, Graphics g, bool isHovered)
		{
			// Minutia coordinates are in NFRecord.Resolution units and map to canvas pixels as X *
			// zoom * horzResolution / NFRecord.Resolution + sx. For example, X = 100, zoom 2,
			// equal resolutions and sx = -50 give x = 150.
			float r = minutiaDrawRadius * this.zoom;
			float r2 = r / 2.0f;
			float hr = minutiaHoverDrawRadius * this.zoom;
			float hr2 = hr / 2.0f;
			float dx = minutiaDrawLineLength * this.zoom;
			float x = (minutia.X * this.zoom) * this.horzResolution / NFRecord.Resolution + sx;
			float y = (minutia.Y * this.zoom) * this.vertResolution / NFRecord.Resolution + sy;
			g.DrawEllipse(pen, x - r2, y - r2, r, r);
			if (isHovered)
			{
				g.DrawEllipse(pen, x - hr2, y - hr2, hr, hr);
			}
			// Angle is used as radians; because screen y grows downward, positive angles turn
			// clockwise on screen.
			double a = minutia.Angle;
			float dx2 = (float)(dx * Math.Cos(a));
			float dy2 = (float)(dx * Math.Sin(a));
			g.DrawLine(pen, x, y, x + dx2, y + dy2);
		}


		// Returns minutia index of minutia at point (x, y)
		// -1 if none at point.
		public int GetMinutiaAtScreenPoint(int x, int y)
		{
			// AutoScrollPosition is zero or negative when scrolled, so subtracting it adds the
			// scrolled-away offset back.
			int sx = this.AutoScrollPosition.X;
			int sy = this.AutoScrollPosition.Y;

			// The point is converted to record units but not divided by zoom, because it is
			// compared against minutia positions that are also multiplied by zoom. With both
			// resolutions equal to NFRecord.Resolution and zoom 1, r2 is 9, so a hit means within
			// 3 units.
			float sDx = (x - sx) * NFRecord.Resolution / this.horzResolution;
			float sDy = (y - sy) * NFRecord.Resolution / this.vertResolution;
			float r = minutiaSelectRadius * NFRecord.Resolution * this.zoom;
			float r2 = (r / this.horzResolution) * (r / this.vertResolution);

			// Requires a non-null template, which both mouse handlers check. The first match in
			// list order wins, so overlapping minutiae resolve to the lower index.
			IList minutiae = this.template.Minutiae;
			int count = minutiae.Count;


			for (int i = 0; i != count; i++)
			{
				NFMinutia minutia = (NFMinutia)minutiae[i];
				float v2x = minutia.X * this.zoom - sDx;
				float v2y = minutia.Y * this.zoom - sDy;
				if (v2x * v2x + v2y * v2y <= r2)
					return i;
			}
			return -1;
		}


		// Returns minutia position on point (x, y).
		public Point ScreenPointToMinutiaPosition(int x, int y)
		{
			int sx = this.AutoScrollPosition.X;
			int sy = this.AutoScrollPosition.Y;

			// Unlike the hit test, this divides by zoom, so the result is in unzoomed record
			// units, truncated toward zero.
			int newX = (int)((x - sx) * NFRecord.Resolution / (this.horzResolution * this.zoom));
			int newY = (int)((y - sy) * NFRecord.Resolution / (this.vertResolution * this.zoom));

			return new Point(newX, newY);
		}


		// Update scroll bounds
		private void UpdateViewSize()
		{
			// Compute view width on current zoom level
			this.viewWidth = (int)Math.Ceiling(this.width * this.zoom);
			this.viewHeight = (int)Math.Ceiling(this.height * this.zoom);

			// Update auto scroll bounds
			this.AutoScrollMinSize =
				new Size(this.viewWidth, this.viewHeight);

			this.Invalidate();
		}

		// Gets called when image, resultImage or template changed

		private void OnDataChanged()
		{
			// The original image sets the base canvas. Without it, resolution 1 and size 0 keep
			// the later ratios free of division by zero.
			if (this.image != null)
			{
				this.horzResolution = this.image.HorizontalResolution;
				this.vertResolution = this.image.VerticalResolution;
				this.width = this.image.Width;
				this.height = this.image.Height;
			}
			else
			{
				this.horzResolution = 1f;
				this.vertResolution = 1f;
				this.width = 0f;
				this.height = 0f;
			}
			if (this.resultImage != null)
			{
				// Raising the common resolution rescales the current width so it still covers the
				// same physical extent. For example, width 500 at 250 dpi against a 500 dpi result
				// image becomes width 1000 at 500 dpi.
				if (this.horzResolution < this.resultImage.HorizontalResolution)
				{
					this.width = this.width * this.resultImage.HorizontalResolution / this.horzResolution;
					this.horzResolution = this.resultImage.HorizontalResolution;
				}
				if (this.vertResolution < this.resultImage.VerticalResolution)
				{
					this.height = this.height * this.resultImage.VerticalResolution / this.vertResolution;
					this.vertResolution = this.resultImage.VerticalResolution;
				}
				// The result image's size is converted to the common resolution, and the canvas
				// grows to fit it.
				float rWidth = this.resultImage.Width * this.horzResolution / this.resultImage.HorizontalResolution;
				float rHeight = this.resultImage.Height * this.vertResolution / this.resultImage.VerticalResolution;
				if (this.width < rWidth)
				{
					this.width = rWidth;
				}
				if (this.height < rHeight)
				{
					this.height = rHeight;
				}
			}
			// The template is merged the same way, using its own resolutions and size, so minutiae
			// outside the images still fall within the scroll area.
			if (this.template != null)
			{
				if (this.horzResolution < this.template.HorzResolution)
				{
					this.width = this.width * this.template.HorzResolution / this.horzResolution;
					this.horzResolution = this.template.HorzResolution;
				}
				if (this.vertResolution < this.template.VertResolution)
				{
					this.height = this.height * this.template.VertResolution / this.vertResolution;
					this.vertResolution = this.template.VertResolution;
				}
				float tWidth = this.template.Width * this.horzResolution / this.template.HorzResolution;
				float tHeight = this.template.Height * this.vertResolution / this.template.VertResolution;
				if (this.width < tWidth)
				{
					this.width = tWidth;
				}
				if (this.height < tHeight)
				{
					this.height = tHeight;
				}
			}
			this.UpdateViewSize();
		}

		private void OnImageChanged(EventArgs e)
		{
			this.OnDataChanged();
			// Copying the delegate to a local keeps the null check and the call working on the
			// same handler list.
			EventHandler handler = ImageChanged;
			if (handler != null)
				handler(this, e);
		}

		private void OnResultImageChanged(EventArgs e)
		{
			this.OnDataChanged();
			EventHandler handler = ResultImageChanged;
			if (handler != null)
				handler(this, e);
		}

		private void OnTemplateChanged(EventArgs e)
		{
			this.OnDataChanged();
			EventHandler handler = TemplateChanged;
			if (handler != null)
				handler(this, e);
		}

		private void OnShownImageChanged(EventArgs e)
		{
			this.Invalidate();
			EventHandler handler = ShownImageChanged;
			if (handler != null)
				handler(this, e);
		}

		private void OnShowMinutiaeChanged(EventArgs e)
		{
			this.Invalidate();
			EventHandler handler = ShowMinutiaeChanged;
			if (handler != null)
				handler(this, e);
		}

		private void OnMinutiaColorChanged(EventArgs e)
		{
			this.Invalidate();
			EventHandler handler = MinutiaColorChanged;
			if (handler != null)
				handler(this, e);
		}
		private void OnSelectedMinutiaColorChanged(EventArgs e)
		{
			this.Invalidate();
			EventHandler handler = SelectedMinutiaColorChanged;
			if (handler != null)
				handler(this, e);
		}
		private void OnNeighbourMinutiaColorChanged(EventArgs e)
		{
			this.Invalidate();
			EventHandler handler = NeighbourMinutiaColorChanged;
			if (handler != null)
				handler(this, e);
		}

		private void OnZoomChanged(EventArgs e)
		{
			UpdateViewSize();
			EventHandler handler = ZoomChanged;
			if (handler != null)
				handler(this, e);
		}


		// Shows the tooltip
		private void ShowToolTip()
		{
			// Called only on hover changes, so the tooltip does not update when just the selection
			// changes.
			int selectionIndex = this.SelectedMinutiaIndex;
			int hoverIndex = this.HoveredMinutiaIndex;

			this.toolTip.RemoveAll();

			// RemoveAll has already cleared any old text. A ridge count appears only when the
			// hovered minutia is listed among the selected minutia's neighbours.
			if (selectionIndex >= 0 && hoverIndex >= 0)
			{
				IList minutiaeNeighbours = this.template.MinutiaeNeighbours;

				NFMinutiaNeighbour[] neighbours = (NFMinutiaNeighbour[])minutiaeNeighbours[selectionIndex];
				foreach (NFMinutiaNeighbour neighbour in neighbours)
				{
					if (neighbour.Index == hoverIndex)
					{
						// Show ridge count
						this.toolTip.SetToolTip(this, String.Format("Ridge count = {0}", neighbour.RidgeCount));
						break;
					}
				}
			}
		}

		private void OnSelectedMinutiaIndexChanged(EventArgs e)
		{
			this.Invalidate();
			EventHandler handler = SelectedMinutiaIndexChanged;
			if (handler != null)
				handler(this, e);
		}

		private void OnHoveredMinutiaIndexChanged(EventArgs e)
		{
			this.Invalidate();
			// Refreshes the tooltip before handlers run, so they see it already matching the new
			// hover.
			ShowToolTip();
			EventHandler handler = HoveredMinutiaIndexChanged;
			if (handler != null)
				handler(this, e);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		// Paint view
		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;

			Bitmap shown;

			// None draws no bitmap, but the template's minutiae are still painted on the blank
			// background.
			switch (this.shownImage)
			{
				case ShownImage.Original:
					shown = this.image;
					break;
				case ShownImage.ResultImage:
					shown = this.resultImage;
					break;
				default:
					shown = null;
					break;
			}

			// Panning x y
			int sx = this.AutoScrollPosition.X;
			int sy = this.AutoScrollPosition.Y;

			// Draw image
			if (shown != null)
			{
				// Each bitmap is stretched from its own resolution to the common one times zoom,
				// so both images and the minutiae line up at the scroll origin.
				g.DrawImage(shown,
					sx, sy,
					shown.Width * this.zoom * this.horzResolution / shown.HorizontalResolution,
					shown.Height * this.zoom * this.vertResolution / shown.VerticalResolution);
			}

			// Draw minutiae and neighbours
			if (this.template != null && this.showMinutiae)
			{
				IList minutiae = this.template.Minutiae;
				IList neighbours = this.template.MinutiaeNeighbours;

				int count = minutiae.Count;

				// Draw all minutiae
				using (Pen pen = new Pen(this.minutiaColor, this.zoom))
				{
					for (int i = 0; i < count; i++)
					{
						DrawMinutia((NFMinutia)minutiae[i], sx, sy, pen, g, i == this.hoveredMinutiaIndex);
					}
				}
				// If selected minutia, draw minutia and neighbours with another color
				if (this.selectedMinutiaIndex != -1)
				{
					NFMinutia selMinutia = (NFMinutia)minutiae[selectedMinutiaIndex];
					NFMinutiaNeighbour[] selNeighbours = (NFMinutiaNeighbour[])neighbours[selectedMinutiaIndex];
					// Draw minutia
					using (Pen pen = new Pen(this.selectedMinutiaColor, this.zoom))
					{
						DrawMinutia(selMinutia, sx, sy, pen, g, this.selectedMinutiaIndex == this.hoveredMinutiaIndex);
					}
					// Draw neighbour minutiae
					using (Pen pen = new Pen(this.neighbourMinutiaColor, this.zoom))
					{
						foreach (NFMinutiaNeighbour minutiaNeighbour in selNeighbours)
						{
							// A neighbour index of -1 is skipped and never used to index the
							// minutiae list.
							if (minutiaNeighbour.Index != -1)
							{
								DrawMinutia((NFMinutia)minutiae[minutiaNeighbour.Index], sx, sy, pen, g,
									minutiaNeighbour.Index == this.hoveredMinutiaIndex);
							}
						}
					}
				}
			}
			base.OnPaint(e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (this.template != null)
			{
				if (this.allowSelection && this.showMinutiae)
				{
					// Clicking empty space returns -1, which clears the selection. The checks here
					// match the setter's preconditions, so it does not throw.
					this.SelectedMinutiaIndex = this.GetMinutiaAtScreenPoint(e.X, e.Y);
				}
			}
			base.OnMouseDown(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			// Hovering is not gated on showMinutiae, unlike selection, though the ShowMinutiae
			// setter clears the hover when minutiae are hidden.
			if (this.template != null && this.allowHover)
			{
				this.SetHoveredMinutiaIndex(this.GetMinutiaAtScreenPoint(e.X, e.Y));
			}
			base.OnMouseMove(e);
		}

		// Empty
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
		}

		// Property accessors
		[Category("Behavior")]
		[DefaultValue(null)]
		public Bitmap Image
		{
			get
			{
				return this.image;
			}
			set
			{
				// Compares by reference, so assigning the same bitmap again skips the layout
				// recalculation and the event.
				if (this.image != value)
				{
					this.image = value;
					this.OnImageChanged(EventArgs.Empty);
				}
			}
		}

		[Category("Behavior")]
		[DefaultValue(null)]
		public Bitmap ResultImage
		{
			get
			{
				return this.resultImage;
			}
			set
			{
				if (this.resultImage != value)
				{
					this.resultImage = value;
					this.OnResultImageChanged(EventArgs.Empty);
				}
			}
		}

		[Category("Behavior")]
		[DefaultValue(null)]
		public NFRecord Template
		{
			get
			{
				return this.template;
			}
			set
			{
				if (this.template != value)
				{
					this.template = value;
					// Old indexes are cleared, and their change events raised, before
					// TemplateChanged, so no index refers to the previous template's minutiae.
					this.ResetSelectionIndexes();
					this.OnTemplateChanged(EventArgs.Empty);
				}
			}
		}

		// Shown image property
		[Category("Apperance")]
		[DefaultValue(ShownImage.Original)]
		public ShownImage ShownImage
		{
			get
			{
				return this.shownImage;
			}
			set
			{
				if (this.shownImage != value)
				{
					this.shownImage = value;
					OnShownImageChanged(EventArgs.Empty);
				}
			}
		}

		// Show minutiae property
		[Category("Apperance")]
		[DefaultValue(true)]
		public bool ShowMinutiae
		{
			get
			{
				return this.showMinutiae;
			}
			set
			{
				if (this.showMinutiae != value)
				{
					this.showMinutiae = value;
					// Hiding minutiae clears selection and hover, because the SelectedMinutiaIndex
					// setter rejects any selection while minutiae are hidden.
					if (!value)
					{
						this.ResetMinutiaSelectionIndexes();
					}
					this.OnShowMinutiaeChanged(EventArgs.Empty);
				}
			}
		}

		[Category("Apperance")]
		public System.Drawing.Color MinutiaColor
		{
			get
			{
				return this.minutiaColor;
			}
			set
			{
				if (this.minutiaColor != value)
				{
					this.minutiaColor = value;
					OnMinutiaColorChanged(EventArgs.Empty);
				}
			}
		}

		[Category("Apperance")]
		public System.Drawing.Color SelectedMinutiaColor
		{
			get
			{
				return this.selectedMinutiaColor;
			}
			set
			{
				if (this.selectedMinutiaColor != value)
				{
					this.selectedMinutiaColor = value;
					OnSelectedMinutiaColorChanged(EventArgs.Empty);
				}
			}
		}

		[Category("Apperance")]
		public System.Drawing.Color NeighbourMinutiaColor
		{
			get
			{
				return this.neighbourMinutiaColor;
			}
			set
			{
				if (this.neighbourMinutiaColor != value)
				{
					this.neighbourMinutiaColor = value;
					OnNeighbourMinutiaColorChanged(EventArgs.Empty);
				}
			}
		}

		// Allow user minutia selection property
		[Category("Behavior")]
		[DefaultValue(true)]
		public bool AllowSelection
		{
			get
			{
				return this.allowSelection;
			}
			set
			{
				if (this.allowSelection != value)
				{
					this.allowSelection = value;
					// Turning selection off clears the hover index as well as the selection.
					if (!value)
					{
						this.ResetSelectionIndexes();
					}
				}
			}
		}

		// Allow user minutia hover property
		[Category("Behavior")]
		[DefaultValue(true)]
		public bool AllowHover
		{
			get
			{
				return this.allowHover;
			}
			set
			{
				if (this.allowHover != value)
				{
					this.allowHover = value;
					if (!value)
					{
						this.ResetSelectionIndexes();
					}
				}
			}
		}

		// Zoom level property
		[Category("Apperance")]
		[DefaultValue(1.0f)]
		public float Zoom
		{
			get
			{
				return this.zoom;
			}
			set
			{
				// Zero and negative values are rejected, since zoom scales every coordinate and
				// divides screen points in ScreenPointToMinutiaPosition.
				if (value <= 0f)
				{
					throw new ArgumentOutOfRangeException("Zoom", "Zoom is less than or equal to zero");
				}
				if (this.zoom != value)
				{
					this.zoom = value;
					OnZoomChanged(EventArgs.Empty);
				}
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
		public int SelectedMinutiaIndex
		{
			get
			{
				return this.selectedMinutiaIndex;
			}
			set
			{
				if (this.selectedMinutiaIndex != value)
				{
					// -1 is always accepted. Any other value needs a template, visible minutiae
					// and selection allowed, and must lie within the minutiae count.
					if (value != -1)
					{
						// Selection of minutiae have to be enabled
						if (this.template == null || !this.showMinutiae || !this.allowSelection)
						{
							throw new InvalidOperationException();
						}

						// Check selection boundaries
						IList minutiae = this.template.Minutiae;
						if (value < 0 || this.template != null && value >= minutiae.Count)
						{
							throw new System.ArgumentOutOfRangeException();
						}
					}
					this.selectedMinutiaIndex = value;
					OnSelectedMinutiaIndexChanged(EventArgs.Empty);
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
		[Browsable(false)]
		public int HoveredMinutiaIndex
		{
			// Read-only; it changes only through mouse moves and the reset helpers.
			get
			{
				return this.hoveredMinutiaIndex;
			}
		}

		// Image changed event
		public event EventHandler ImageChanged;
		/// <summary>
		/// Like the other change events, these are raised only after the new value is stored and
		/// the view is invalidated or resized.
		/// </summary>
		public event EventHandler ResultImageChanged;
		public event EventHandler TemplateChanged;

		public event EventHandler ShownImageChanged;
		public event EventHandler ShowMinutiaeChanged;
		public event EventHandler MinutiaColorChanged;
		public event EventHandler SelectedMinutiaColorChanged;
		public event EventHandler NeighbourMinutiaColorChanged;
		public event EventHandler ZoomChanged;
		public event EventHandler SelectedMinutiaIndexChanged;
		public event EventHandler HoveredMinutiaIndexChanged;
	}
}
