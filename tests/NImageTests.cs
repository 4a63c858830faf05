using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Neurotec.Images;
using Xunit;

namespace Neurotec.Tests
{
	public class NImageTests
	{
		// From /work/shared/synth.py: 320x320, 8-bit gray, 500 dpi.
		private static readonly string Finger = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "finger.bmp");

		private static string TempFile(string extension)
		{
			return Path.Combine(Path.GetTempPath(), Guid.NewGuid() + extension);
		}

		// As NFRecordForm opens an image file.
		private static NGrayscaleImage Open(string fileName)
		{
			using (NImage image = NImage.FromFile(fileName, null))
				return (NGrayscaleImage)NImage.FromImage(NPixelFormat.Grayscale, 0, image.HorzResolution, image.VertResolution, image);
		}

		private static void AssertSamePixels(Bitmap expected, NImage image)
		{
			using (Bitmap actual = image.ToBitmap())
			{
				Assert.Equal(expected.Size, actual.Size);
				for (int y = 0; y < expected.Height; y++)
					for (int x = 0; x < expected.Width; x++)
						Assert.Equal(expected.GetPixel(x, y).ToArgb(), actual.GetPixel(x, y).ToArgb());
			}
		}

		[Fact]
		public void BmpFileOpensAsGrayscale()
		{
			using (var expected = new Bitmap(Finger))
			using (NGrayscaleImage image = Open(Finger))
			{
				Assert.Equal(500f, image.HorzResolution);
				Assert.Equal(500f, image.VertResolution);
				AssertSamePixels(expected, image);
			}
		}

		[Fact]
		public void PngFileOpensAsGrayscale()
		{
			string png = TempFile(".png");
			try
			{
				using (var expected = new Bitmap(Finger))
				{
					expected.Save(png, ImageFormat.Png);
					using (NGrayscaleImage image = Open(png))
						AssertSamePixels(expected, image);
				}
			}
			finally
			{
				File.Delete(png);
			}
		}

		[Fact]
		public void SavedBmpReopensWithSamePixels()
		{
			string bmp = TempFile(".bmp");
			try
			{
				using (NGrayscaleImage image = Open(Finger))
				using (Bitmap expected = image.ToBitmap())
				{
					NImageFormat.Bmp.SaveImage(image, bmp);
					using (NGrayscaleImage reopened = Open(bmp))
					{
						Assert.Equal(500f, reopened.HorzResolution);
						AssertSamePixels(expected, reopened);
					}
				}
			}
			finally
			{
				File.Delete(bmp);
			}
		}

		[Fact]
		public void GrayscaleColorWrapperMapsBlackAndWhite()
		{
			using (var source = new Bitmap(2, 1, PixelFormat.Format24bppRgb))
			{
				source.SetPixel(0, 0, Color.Black);
				source.SetPixel(1, 0, Color.White);
				using (NImage rgb = NImage.FromBitmap(source))
				using (NImage gray = NImage.FromImage(NPixelFormat.Grayscale, 0, 500, 500, rgb))
				using (NImage wrapper = NImages.GetGrayscaleColorWrapper(gray, new NRgb(0, 230, 0), new NRgb(255, 255, 255)))
				using (Bitmap bitmap = wrapper.ToBitmap())
				{
					Assert.Equal(Color.FromArgb(0, 230, 0).ToArgb(), bitmap.GetPixel(0, 0).ToArgb());
					Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(1, 0).ToArgb());
				}
			}
		}

		[Fact]
		public void MissingFileThrows()
		{
			Assert.Throws<NeurotecException>(() => NImage.FromFile(TempFile(".bmp")));
		}
	}
}
