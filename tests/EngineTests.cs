/*
 * Exercises the fingerprint extractor and matcher on sample images through one EngineFixture,
 * which xUnit builds once and shares with every test. The fixture converts each bitmap to 500 dpi
 * grayscale and extracts templates. For the first image it also keeps the unpacked record and its
 * pixels before and after extraction. Tests that change settings either reset them in finally or
 * use their own matcher, so no change leaks into later tests.
 */
using System;
using System.Drawing;
using System.IO;
using Neurotec.Biometrics;
using Neurotec.Images;
using Xunit;

namespace Neurotec.Tests
{
	// finger*.bmp: impressions 0 to 2 of synth.py's seed 1; other.bmp: seed 2, impression 1.
	// Each image is extracted once, as NFRecordForm does it.
	public sealed class EngineFixture : IDisposable
	{
		public readonly VFExtractor Extractor = new VFExtractor();
		public readonly VFMatcher Matcher = new VFMatcher();
		public readonly NFRecord Record;
		public readonly byte[] Finger, Finger1, Finger2, Other, GrayPixels, ResultPixels;

		public EngineFixture()
		{
			using (NGrayscaleImage gray = Open("finger.bmp"))
			using (var result = (NGrayscaleImage)gray.Clone())
			{
				// Extraction replaces the image it is given with its binarized result, as
				// BinarizedResultReplacesTheImage checks, so it runs on a clone and gray keeps the
				// original pixels.
				Record = Extractor.ExtractUnpacked(result, NFPosition.Unknown, NFImpressionType.LiveScanPlain);
				Finger = Record.Save();
				GrayPixels = Pixels(gray);
				ResultPixels = Pixels(result);
			}
			Finger1 = Extract("finger1.bmp");
			Finger2 = Extract("finger2.bmp");
			Other = Extract("other.bmp");
		}

		private static NGrayscaleImage Open(string name)
		{
			// The file is resampled to grayscale at 500 by 500 dpi, whatever resolution it
			// carries.
			using (NImage image = NImage.FromFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", name), null))
				return (NGrayscaleImage)NImage.FromImage(NPixelFormat.Grayscale, 0, 500, 500, image);
		}

		public byte[] Extract(string name)
		{
			using (NGrayscaleImage gray = Open(name))
			using (var clone = (NGrayscaleImage)gray.Clone())
				return Extractor.Extract(clone, NFPosition.Unknown, NFImpressionType.LiveScanPlain);
		}

		private static byte[] Pixels(NImage image)
		{
			using (Bitmap bitmap = image.ToBitmap())
			{
				// Pixels are stored row-major: index i maps to column i % Width and row i / Width.
				// With a width of 300, i = 301 reads pixel (1, 1).
				var pixels = new byte[bitmap.Width * bitmap.Height];
				for (int i = 0; i < pixels.Length; i++)
					pixels[i] = bitmap.GetPixel(i % bitmap.Width, i / bitmap.Width).R;
				return pixels;
			}
		}

		public void Dispose()
		{
			Record.Dispose();
			Extractor.Dispose();
			Matcher.Dispose();
		}
	}

	public class EngineTests : IClassFixture<EngineFixture>
	{
		private readonly EngineFixture f;

		public EngineTests(EngineFixture fixture)
		{
			f = fixture;
		}

		[Fact]
		public void SameFingerVerifiesOtherFingerScoresZero()
		{
			// A score below the threshold comes back as 0, as
			// ThresholdAboveTheScoreGivesZeroUntilReset shows.
			Assert.True(f.Matcher.Verify(f.Finger, f.Finger1) >= f.Matcher.MatchingThreshold);
			Assert.Equal(0, f.Matcher.Verify(f.Finger, f.Other));
		}

		[Fact]
		public void IdentifyScoresOnlyTheSameFinger()
		{
			// IdentifyEnd runs in finally so that the shared matcher is not left
			// mid-identification when an assertion fails.
			f.Matcher.IdentifyStart(f.Finger1);
			try
			{
				Assert.True(f.Matcher.IdentifyNext(f.Finger) > 0);
				Assert.Equal(0, f.Matcher.IdentifyNext(f.Other));
				Assert.True(f.Matcher.IdentifyNext(f.Finger2) > 0);
			}
			finally
			{
				f.Matcher.IdentifyEnd();
			}
		}

		[Fact]
		public void ImpressionsOfOneFingerGeneralizeWithAnotherFingerNot()
		{
			int baseIndex;
			// Generalize returns null when the templates come from different fingers; otherwise it
			// sets baseIndex to the position of one of the inputs.
			Assert.NotNull(f.Extractor.Generalize(new[] { f.Finger, f.Finger1, f.Finger2 }, out baseIndex));
			Assert.InRange(baseIndex, 0, 2);
			Assert.Null(f.Extractor.Generalize(new[] { f.Finger, f.Other, f.Finger2 }, out baseIndex));
		}

		[Fact]
		public void FeaturelessImageGivesNoTemplate()
		{
			Assert.Null(f.Extract("blank.bmp"));
		}

		[Fact]
		public void QualityUnderTheThresholdGivesNoTemplateUnlessQualityIsOff()
		{
			try
			{
				// A threshold of 100 rejects this image. Reset in finally restores the defaults of
				// the shared extractor.
				f.Extractor.QualityThreshold = 100;
				Assert.Null(f.Extract("finger.bmp"));
				f.Extractor.UseQuality = false;
				Assert.NotNull(f.Extract("finger.bmp"));
			}
			finally
			{
				f.Extractor.Reset();
			}
		}

		[Fact]
		public void BinarizedResultReplacesTheImage()
		{
			Assert.NotEqual(f.GrayPixels, f.ResultPixels);
			Assert.All(f.ResultPixels, p => Assert.True(p == 0 || p == 255));
		}

		[Fact]
		public void SavedTemplateReopensUnchanged()
		{
			// copy is declared outside the using block so that, after disposal, its members can be
			// shown to throw ObjectDisposedException.
			NFRecord r = f.Record, copy;
			using (copy = new NFRecord(f.Finger))
			{
				Assert.Equal(new object[] { r.Width, r.Height, r.HorzResolution, r.VertResolution, r.Quality, r.G, r.Minutiae.Count },
					new object[] { copy.Width, copy.Height, copy.HorzResolution, copy.VertResolution, copy.Quality, copy.G, copy.Minutiae.Count });
				for (int i = 0; i < r.Minutiae.Count; i++)
				{
					Assert.Equal(r.Minutiae[i], copy.Minutiae[i]);
					Assert.Equal(r.MinutiaeNeighbours[i], copy.MinutiaeNeighbours[i]);
				}
			}
			Assert.Equal(r.G, NFRecord.GetG(f.Finger));
			Assert.Throws<ObjectDisposedException>(() => copy.Minutiae.Count);
		}

		[Fact]
		public void ThresholdAboveTheScoreGivesZeroUntilReset()
		{
			using (var matcher = new VFMatcher())
			{
				int score = matcher.Verify(f.Finger, f.Finger1);
				// A threshold one above the observed score makes the same pair report 0; Reset
				// brings back the default threshold and the original score.
				matcher.MatchingThreshold = score + 1;
				Assert.Equal(0, matcher.Verify(f.Finger, f.Finger1));
				matcher.Reset();
				Assert.Equal(score, matcher.Verify(f.Finger, f.Finger1));
			}
		}
	}
}
