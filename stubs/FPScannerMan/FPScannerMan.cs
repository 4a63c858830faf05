using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Neurotec.Images;

// Stand-in for the fingerprint scanner manager, a device library that cannot be had here. It has
// one scanner; while that captures, it delivers each image file of the folder that the
// environment variable FPSCANNER_IMAGES names (none when it is unset), one after another, as a
// grayscale image, on the owner's thread.
namespace Neurotec.Biometrics
{
	public delegate void FPScannerManScannerEventHandler(object sender, FPScannerManScannerEventArgs e);

	public delegate void FPScannerImageScannedEventHandler(object sender, FPScannerImageScannedEventArgs e);

	public class FPScannerManScannerEventArgs : EventArgs
	{
		public FPScannerManScannerEventArgs(FPScanner scanner) { Scanner = scanner; }

		public FPScanner Scanner { get; private set; }
	}

	public class FPScannerImageScannedEventArgs : EventArgs
	{
		public FPScannerImageScannedEventArgs(NImage image) { Image = image; }

		public NImage Image { get; private set; }
	}

	public sealed class FPScannerMan : IDisposable
	{
		private FPScanner[] scanners;

		public FPScannerMan(Control owner)
		{
			scanners = new FPScanner[] { new FPScanner(owner) };
		}

		public FPScanner[] Scanners { get { return scanners; } }

		// The stand-in's one scanner is never plugged in or out while it runs.
#pragma warning disable 0067
		public event FPScannerManScannerEventHandler ScannerAdded;
		public event FPScannerManScannerEventHandler ScannerRemoved;
#pragma warning restore 0067

		public void Dispose()
		{
			foreach (FPScanner scanner in scanners)
				scanner.StopCapturing();
		}
	}

	public sealed class FPScanner
	{
		public const string FolderVariable = "FPSCANNER_IMAGES";
		private const int Interval = 1000;

		private readonly Control owner;
		private volatile int session;
		private volatile bool capturing;

		internal FPScanner(Control owner)
		{
			this.owner = owner;
		}

		public string ID { get { return "Image folder"; } }

		public bool IsCapturing { get { return capturing; } }

		public event EventHandler IsCapturingChanged;
		public event EventHandler FingerPlaced;
		public event EventHandler FingerRemoved;
		public event FPScannerImageScannedEventHandler ImageScanned;

		public void StartCapturing()
		{
			if (capturing) return;
			capturing = true;
			int current = ++session;
			new Thread(() => Capture(current)) { IsBackground = true }.Start();
			OnIsCapturingChanged();
		}

		public void StopCapturing()
		{
			if (!capturing) return;
			capturing = false;
			session++;
			OnIsCapturingChanged();
		}

		private void OnIsCapturingChanged()
		{
			if (IsCapturingChanged != null) IsCapturingChanged(this, EventArgs.Empty);
		}

		private void Capture(int current)
		{
			string folder = Environment.GetEnvironmentVariable(FolderVariable);
			if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder)) return;
			string[] files = Directory.GetFiles(folder);
			Array.Sort(files, StringComparer.Ordinal);
			foreach (string file in files)
			{
				Thread.Sleep(Interval);
				while (!owner.IsHandleCreated && !owner.IsDisposed && session == current) Thread.Sleep(100);
				if (session != current || owner.IsDisposed) return;
				NImage image;
				try
				{
					using (NImage fileImage = NImage.FromFile(file))
					{
						float hr = fileImage.HorzResolution < 250 ? 500 : fileImage.HorzResolution;
						float vr = fileImage.VertResolution < 250 ? 500 : fileImage.VertResolution;
						image = NImage.FromImage(NPixelFormat.Grayscale, 0, hr, vr, fileImage);
					}
				}
				catch (Exception)
				{
					// A file that is no image is passed over, as a scanner passes over a bad scan.
					continue;
				}
				owner.BeginInvoke((MethodInvoker)delegate
				{
					using (image)
					{
						if (session != current) return;
						if (FingerPlaced != null) FingerPlaced(this, EventArgs.Empty);
						if (ImageScanned != null) ImageScanned(this, new FPScannerImageScannedEventArgs(image));
						if (FingerRemoved != null) FingerRemoved(this, EventArgs.Empty);
					}
				});
			}
		}
	}
}
