using System.Drawing;
using Neurotec.Biometrics.VeriFingerDemo;
using Xunit;

namespace Neurotec.Tests
{
	/// <summary>
	/// Genuine scores 2, 4, 5, 7 and impostor scores 0, 1, 2, 3, 5; a score at or above the
	/// threshold is accepted.
	/// </summary>
	public class DistributionTests
	{
		private static GIDistribution Create()
		{
			GIDistributionBuilder builder = new GIDistributionBuilder();
			foreach (int score in new[] { 5, 2, 7, 4 }) builder.Add(score, true);
			foreach (int score in new[] { 3, 0, 5, 1, 2 }) builder.Add(score, false);
			return builder.ToGIDistribution(false);
		}

		[Theory]
		[InlineData(1, 0, 0, 4, 4)]
		[InlineData(2, 0, 1, 3, 4)]
		[InlineData(4, 1, 2, 2, 3)]
		[InlineData(6, 3, 3, 1, 1)]
		[InlineData(7, 3, 4, 0, 1)]
		[InlineData(8, 4, 4, 0, 0)]
		public void CountsOnBothSidesOfAValue(int value, int lt, int lte, int gt, int gte)
		{
			// Added out of order, so the builder grows at both ends.
			Distribution genuines = Create().Genuines;
			Assert.Equal(new[] { lt, lte, gt, gte }, new[] { genuines.GetLTCount(value), genuines.GetLTECount(value), genuines.GetGTCount(value), genuines.GetGTECount(value) });
		}

		[Theory]
		[InlineData(3, 0.4, 0.25)]
		[InlineData(5, 0.2, 0.5)]
		public void FarAndFrrAtAValue(int value, double far, double frr)
		{
			GIDistribution distribution = Create();
			Assert.Equal(far, distribution.GetFar(value), 10);
			Assert.Equal(frr, distribution.GetFrr(value), 10);
		}

		/// <summary>
		/// The smallest threshold whose FAR is at most the target.
		/// </summary>
		[Theory]
		[InlineData(1.0, 0)]
		[InlineData(0.4, 3)]
		[InlineData(0.3, 4)]
		public void ValueAtFar(double far, int value)
		{
			Assert.Equal(value, Create().GetValueAtFar(far));
		}

		/// <summary>
		/// The largest threshold whose FRR is at most the target.
		/// </summary>
		[Theory]
		[InlineData(0.0, 2)]
		[InlineData(0.75, 7)]
		[InlineData(0.8, 7)]
		public void ValueAtFrr(double frr, int value)
		{
			Assert.Equal(value, Create().GetValueAtFrr(frr));
		}

		/// <summary>
		/// FAR exceeds FRR up to 3 (0.4 against 0.25) and falls below it at 4 (0.2 against 0.25).
		/// </summary>
		[Fact]
		public void Eer()
		{
			GIDistribution distribution = Create();
			Assert.Equal(4, distribution.GetValueAtEer());
			Assert.Equal(0.225, distribution.GetEer(), 10);
		}

		[Fact]
		public void ViewDrawsItsCurve()
		{
			using (GIDistributionsView view = new GIDistributionsView { Size = new Size(300, 200) })
			using (Bitmap bitmap = new Bitmap(300, 200))
			{
				view.Items.Add(new GIDistributionsViewItem(Create()));
				view.DrawToBitmap(bitmap, new Rectangle(0, 0, 300, 200));
				int curve = 0;
				for (int x = 0; x < bitmap.Width; x++)
					for (int y = 0; y < bitmap.Height; y++)
						if (bitmap.GetPixel(x, y).ToArgb() == Color.Blue.ToArgb()) curve++;
				Assert.True(curve > 100, curve.ToString());
			}
		}
	}
}
