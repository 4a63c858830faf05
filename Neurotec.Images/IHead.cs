using System;
using System.Runtime.InteropServices;
using System.IO;

namespace Neurotec.Images
{
	/// <summary>
	/// Represents IHead image format.
	/// </summary>
	public sealed class IHead
	{
		#region Private instance constructor

		private IHead()
		{
		}
		#endregion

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
			// The file is read by the native library directly, and the handle it returns is
			// wrapped as a new NImage.
			IntPtr hImage;
			NResult.Check(IHeadLoadImageFromFile(fileName, out hImage));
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
			// The length is cast to UIntPtr for the native call, so a negative value is rejected
			// rather than passed on as a huge length.
			if (bufferLength < 0)
				throw new ArgumentOutOfRangeException("bufferLength", bufferLength, "bufferLength is less than zero");

			IntPtr hImage;
			NResult.Check(IHeadLoadImageFromMemory(buffer, (UIntPtr)bufferLength, out hImage));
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

			// The array is pinned so its address stays valid during the native load; the pin is
			// released in finally.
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

		/// <summary>
		/// Saves an image to a file.
		/// </summary>
		/// <param name="image">The Image to save.</param>
		/// <param name="fileName">A string that contains the name of the file to which to save this image.</param>
		public static void SaveImage(NImage image, string fileName)
		{
			if (image == null)
				throw new ArgumentNullException("image");

			NResult.Check(IHeadSaveImageToFile(image.Handle, fileName));
		}

		/// <summary>
		/// Saves an image to a memory buffer.
		/// </summary>
		/// <param name="image">The Image to save.</param>
		/// <returns>Memory buffer</returns>
		public static byte[] SaveImage(NImage image)
		{
			if (image == null)
				throw new ArgumentNullException("image");

			IntPtr buffer;
			UIntPtr bufferLength;
			// The native side allocates the buffer; it is copied, then freed in finally whether or
			// not the copy succeeds.
			NResult.Check(IHeadSaveImageToMemory(image.Handle, out buffer, out bufferLength));
			try
			{
				return NCore.PtrToArray(buffer, (int)bufferLength);
			}
			finally
			{
				NCore.Free(buffer);
			}
		}

		/// <summary>
		/// Saves an image to stream.
		/// </summary>
		/// <param name="image">The Image to save.</param>
		/// <param name="stream">The <see cref="Stream"/> where the image will be saved. </param>
		public static void SaveImage(NImage image, Stream stream)
		{
			if (image == null)
				throw new ArgumentNullException("image");
			if (stream == null)
				throw new ArgumentNullException("stream");
			IntPtr buffer;
			UIntPtr bufferLength;
			// The same native buffer is written to the stream and freed afterwards, even if the
			// write throws.
			NResult.Check(IHeadSaveImageToMemory(image.Handle, out buffer, out bufferLength));
			try
			{
				NCore.WriteBufferToStream(buffer, (int)bufferLength, stream);
			}
			finally
			{
				NCore.Free(buffer);
			}
		}
		#endregion

		#region Private class imports

		[DllImport("NImages.dll")]
		private static extern int IHeadLoadImageFromFile([MarshalAs(UnmanagedType.LPStr)] string fileName, out IntPtr hImage);

		[DllImport("NImages.dll")]
		private static extern int IHeadLoadImageFromMemory(IntPtr buffer, UIntPtr bufferLength, out IntPtr hImage);

		[DllImport("NImages.dll")]
		private static extern int IHeadSaveImageToFile(IntPtr hImage, [MarshalAs(UnmanagedType.LPStr)] string fileName);

		[DllImport("NImages.dll")]
		private static extern int IHeadSaveImageToMemory(IntPtr hImage, out IntPtr buffer, out UIntPtr bufferLength);
		#endregion
	}
}
