using System;
using System.Runtime.InteropServices;

namespace Neurotec.Images
{
	/// <summary>
	/// Represents Tiff image format.
	/// </summary>
	public sealed class Tiff
	{
		#region Public class methods

		/// <overloads>
		/// <summary>
		/// Loads a new image from file, unmanaged memory or memory buffer.
		/// </summary>
		/// </overloads>
		/// <summary>
		/// Loads a new image from file defined image.
		/// </summary>
		/// <param name="fileName">The path and name of the file to loading.</param>
		/// <returns>A new image</returns>
		public static NImage LoadImage(string fileName)
		{
			// This class only loads TIFF images; saving goes through NImageFormat.Tiff.
			IntPtr hImage;
			NResult.Check(TiffLoadImageFromFile(fileName, out hImage));
			return NImage.FromHandle(hImage);
		}
		/// <summary>
		/// Loads a new image from unmanaged memory buffer.
		/// </summary>
		/// <param name="buffer">A pointer to memory buffer</param>
		/// <param name="bufferLength">Length in bytes of the memory buffer</param>
		/// <returns>A new image</returns>
		public static NImage LoadImage(IntPtr buffer, int bufferLength)
		{
			// A negative length is rejected because the cast to UIntPtr would otherwise turn it
			// into a huge length.
			if (bufferLength < 0)
				throw new ArgumentOutOfRangeException("bufferLength", bufferLength, "bufferLength is less than zero");

			IntPtr hImage;
			NResult.Check(TiffLoadImageFromMemory(buffer, (UIntPtr)bufferLength, out hImage));
			return NImage.FromHandle(hImage);
		}

		/// <summary>
		/// Loads a new image from memory buffer represented by array of bytes.
		/// </summary>
		/// <param name="buffer">A Byte array that contains the data for the image.</param>
		/// <returns>A new image</returns>
		public static NImage LoadImage(byte[] buffer)
		{
			if (buffer == null)
				throw new ArgumentNullException("buffer");

			// The array is pinned so native code can read it through the pointer; the pin is
			// always freed in finally.
			GCHandle gcHandle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				return LoadImage(gcHandle.AddrOfPinnedObject(), buffer.Length);
			}
			finally
			{
				gcHandle.Free();
			}
		}
		#endregion

		#region Private class imports

		[DllImport("NImages.dll")]
		private static extern int TiffLoadImageFromFile([MarshalAs(UnmanagedType.LPStr)] string fileName, out IntPtr hImage);

		[DllImport("NImages.dll")]
		private static extern int TiffLoadImageFromMemory(IntPtr buffer, UIntPtr bufferLength, out IntPtr hImage);
		#endregion
	}
}
