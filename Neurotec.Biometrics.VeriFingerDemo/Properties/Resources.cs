/*
 * Exposes four toolbar bitmaps from the embedded resources; each property fetches its image by
 * name from one ResourceManager on every read.
 */
using System.Drawing;
using System.Resources;

namespace Neurotec.Biometrics.VeriFingerDemo.Properties
{
	/// <summary>
	/// The toolbar images in Resources.resx.
	/// </summary>
	internal static class Resources
	{
		/// <summary>
		/// The base name must match the embedded resources name, or the first image read throws
		/// MissingManifestResourceException.
		/// </summary>
		private static readonly ResourceManager resourceManager = new ResourceManager("Neurotec.Biometrics.VeriFingerDemo.Properties.Resources", typeof(Resources).Assembly);

		internal static Bitmap NewDocumentHS { get { return (Bitmap)resourceManager.GetObject("NewDocumentHS"); } }
		internal static Bitmap openHS { get { return (Bitmap)resourceManager.GetObject("openHS"); } }
		internal static Bitmap saveHS { get { return (Bitmap)resourceManager.GetObject("saveHS"); } }
		internal static Bitmap RefreshDocViewHS { get { return (Bitmap)resourceManager.GetObject("RefreshDocViewHS"); } }
	}
}
