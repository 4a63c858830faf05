using System;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;
using System.Collections;
using System.Drawing.Imaging;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Neurotec.Images
{
	/// <summary>
	/// Represents NImageFormat object.
	/// </summary>
	public class NImageFormat
	{
		#region Public class properties

		/// <summary>
		/// Collection of all registered image formats.
		/// </summary>
		public static readonly ImageFormatCollection Formats = new ImageFormatCollection();
		/// <summary>
		/// Image format BMP.
		/// </summary>
		public static readonly NImageFormat Bmp;
		/// <summary>
		/// Image format Tiff.
		/// </summary>
		public static readonly NImageFormat Tiff;
		/// <summary>
		/// Image format Gif.
		/// </summary>
		public static readonly NImageFormat Gif;
		/// <summary>
		/// Image format Jpeg.
		/// </summary>
		public static readonly NImageFormat Jpeg;
		/// <summary>
		/// Image format Png.
		/// </summary>
		public static readonly NImageFormat Png;
		#endregion

		#region Public class methods

		/// <summary>
		/// Selects corresponding image format for file specified by file name and file access.
		/// </summary>
		/// <param name="fileName">The file name of the file that will be opened for save, load or both.</param>
		/// <param name="fileAccess">One of the System.IO.FileAccess values that determines how the underlying file can be 
		/// accessed by the returned image format object</param>
		/// <returns>Selected image format, or null if selection failed</returns>
		public static NImageFormat Select(string fileName, FileAccess fileAccess)
		{
			if (fileName == null)
				throw new ArgumentNullException("fileName");
			// FileAccess must hold only the Read and Write bits and at least one of them; any
			// other bit, or a value of zero, is rejected before any format is tried.
			if ((fileAccess & ~(FileAccess.Read | FileAccess.Write)) != 0 || (fileAccess & FileAccess.ReadWrite) == 0)
				throw new ArgumentException("Invalid fileAccess value", "fileAccess");

			bool read = (fileAccess & FileAccess.Read) != 0;
			bool write = (fileAccess & FileAccess.Write) != 0;

			// Managed formats are tried first in registration order, so GIF, JPEG and PNG are
			// matched by file name here and never passed to the native selector.
			foreach (NImageFormat imageFormat in Formats)
			{
				if (imageFormat is NDotNetImageFormat)
				{
					// A managed format is chosen only if it supports every requested access and
					// one of its filter patterns matches the file name.
					if ((read && !imageFormat.CanRead) || (write && !imageFormat.CanWrite) ||
						!FilterFileName(fileName, imageFormat.FileFilter))
						continue;
					else
						return imageFormat;
				}
				else if (imageFormat is NDotNetSaveImageFormat)
				{
					// The TIFF wrapper saves through System.Drawing but loads natively, so it is
					// chosen here only for write-only access; any read request falls through to
					// the native selector.
					if (!read && FilterFileName(fileName, imageFormat.FileFilter))
						return imageFormat;
				}
			}

			IntPtr value;
			// A zero handle from the native selector means no format matched, which is reported as
			// null rather than as an error.
			NResult.Check(NImageFormatSelect(fileName, fileAccess, out value));
			if (value == IntPtr.Zero)
				return null;

			// The native handle is mapped back to the registered wrapper so callers always get the
			// same instance that Formats holds.
			foreach (NImageFormat imageFormat in Formats)
				if (imageFormat.handle == value)
					return imageFormat;
			// The native library picked a format with no registered wrapper, which would break the
			// one-wrapper-per-handle rule.
			throw new Exception("Selected image format is not one of available ones");
		}
		#endregion

		#region Protected instance constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="NImageFormat"/>.
		/// </summary>
		/// <param name="handle">Image format handle</param>
		protected NImageFormat(IntPtr handle)
		{
			// Managed formats pass IntPtr.Zero here, so a zero handle marks a format that never
			// calls the native library.
			this.handle = handle;
		}
		#endregion

		#region Internal instance properties

		/// <summary>
		/// Gets image format handle.
		/// </summary>
		internal IntPtr Handle
		{
			get
			{
				return handle;
			}
		}
		#endregion

		#region Public instance methods

		/// <summary>
		/// Loads a new image from file defined image.
		/// </summary>
		/// <param name="fileName">The path and name of the file to loading.</param>
		/// <returns>A new image</returns>
		public virtual NImage LoadImage(string fileName)
		{
			IntPtr hImage;
			NResult.Check(NImageFormatLoadImageFromFile(handle, fileName, out hImage));
			return NImage.FromHandle(hImage);
		}

		/// <summary>
		/// Loads a new image from unmanaged memory buffer.
		/// </summary>
		/// <param name="buffer">A pointer to memory buffer</param>
		/// <param name="bufferLength">Length in bytes of the memory buffer</param>
		/// <returns>A new image</returns>
		public virtual NImage LoadImage(IntPtr buffer, int bufferLength)
		{
			// The length is cast to UIntPtr for the native call, and a negative int would become a
			// huge unsigned length, so it is rejected first.
			if (bufferLength < 0)
				throw new ArgumentOutOfRangeException("bufferLength", bufferLength, "bufferLength is less than zero");

			IntPtr hImage;
			NResult.Check(NImageFormatLoadImageFromMemory(handle, buffer, (UIntPtr)bufferLength, out hImage));
			return NImage.FromHandle(hImage);
		}

		/// <summary>
		/// Loads a new image from memory buffer represented by array of bytes.
		/// </summary>
		/// <param name="buffer">An arrays of bytes which contain buffer</param>
		/// <returns>A new image</returns>
		public virtual NImage LoadImage(byte[] buffer)
		{
			if (buffer == null)
				throw new ArgumentNullException("buffer");

			// The array is pinned so the garbage collector cannot move it while native code reads
			// it through the raw pointer.
			GCHandle gcHandle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				return LoadImage(gcHandle.AddrOfPinnedObject(), buffer.Length);
			}
			finally
			{
				// The pin is released in finally so a failed load does not leave the array fixed
				// in memory.
				gcHandle.Free();
			}
		}

		/// <overloads>
		/// <summary>
		/// Saves an image to file, memory buffer or stream.
		/// </summary>
		/// </overloads>
		/// <summary>
		/// Saves an image to a file.
		/// </summary>
		/// <param name="fileName">A string that contains the name of the file to which to save this image.</param>
		public virtual void SaveImage(NImage image, string fileName)
		{
			if (image == null)
				throw new ArgumentNullException("image");

			NResult.Check(NImageFormatSaveImageToFile(handle, image.Handle, fileName));
		}

		/// <summary>
		/// Saves an image to a memory buffer.
		/// </summary>
		/// <returns>Memory buffer</returns>
		public virtual byte[] SaveImage(NImage image)
		{
			if (image == null)
				throw new ArgumentNullException("image");

			IntPtr buffer;
			UIntPtr bufferLength;
			// The native call allocates the output buffer, and this method owns it afterwards.
			NResult.Check(NImageFormatSaveImageToMemory(handle, image.Handle, out buffer, out bufferLength));
			try
			{
				// The native length is cast to int, so this path can return at most int.MaxValue
				// bytes.
				return NCore.PtrToArray(buffer, (int)bufferLength);
			}
			finally
			{
				// The native buffer is freed in finally because the bytes were already copied into
				// a managed array or the copy failed.
				NCore.Free(buffer);
			}
		}

		/// <summary>
		/// Saves an image to stream.
		/// </summary>
		/// <param name="stream">The <see cref="Stream"/> where the image will be saved. </param>
		public virtual void SaveImage(NImage image, Stream stream)
		{
			if (image == null)
				throw new ArgumentNullException("image");
			if (stream == null)
				throw new ArgumentNullException("stream");

			IntPtr buffer;
			UIntPtr bufferLength;
			NResult.Check(NImageFormatSaveImageToMemory(handle, image.Handle, out buffer, out bufferLength));
			try
			{
				// The native buffer is freed in finally even if writing to the stream throws.
				NCore.WriteBufferToStream(buffer, (int)bufferLength, stream);
			}
			finally
			{
				NCore.Free(buffer);
			}
		}
		#endregion

		#region Public instance properties

		/// <summary>
		/// Gets a name of this image format.
		/// </summary>
		public virtual string Name
		{
			get
			{
				// The first call, passed a null builder, returns the required length (or a
				// negative error code, which Check rejects) and is used to size the builder for
				// the second call.
				int length = NImageFormatGetName(handle, null);
				NResult.Check(length);
				StringBuilder builder = new StringBuilder(length);
				NResult.Check(NImageFormatGetName(handle, builder));
				return builder.ToString();
			}
		}

		/// <summary>
		/// Gets a default file extension of this image format.
		/// </summary>
		public virtual string DefaultFileExtension
		{
			get
			{
				int length = NImageFormatGetDefaultFileExtension(handle, null);
				NResult.Check(length);
				StringBuilder builder = new StringBuilder(length);
				NResult.Check(NImageFormatGetDefaultFileExtension(handle, builder));
				return builder.ToString();
			}
		}

		/// <summary>
		/// Gets a file filter of this image format.
		/// </summary>
		public virtual string FileFilter
		{
			get
			{
				int length = NImageFormatGetFileFilter(handle, null);
				NResult.Check(length);
				StringBuilder builder = new StringBuilder(length);
				NResult.Check(NImageFormatGetFileFilter(handle, builder));
				return builder.ToString();
			}
		}

		/// <summary>
		/// Gets true if this image format can read images, otherwise false.
		/// </summary>
		public virtual bool CanRead
		{
			get
			{
				bool value;
				NResult.Check(NImageFormatCanRead(handle, out value));
				return value;
			}
		}

		/// <summary>
		/// Gets true if this image format can write images, otherwise false.
		/// </summary>
		public virtual bool CanWrite
		{
			get
			{
				bool value;
				NResult.Check(NImageFormatCanWrite(handle, out value));
				return value;
			}
		}
		#endregion

		/// <summary>
		/// Represents a collection of the image formats.
		/// </summary>
		public sealed class ImageFormatCollection : System.Collections.ReadOnlyCollectionBase
		{
			#region Internal instance constructor

			/// <summary>
			/// The constructor is internal so only the static initializer can fill the collection;
			/// callers see a read-only list.
			/// </summary>
			internal ImageFormatCollection()
			{
			}
			#endregion

			#region Internal and public instance methods

			internal void Add(NImageFormat value)
			{
				InnerList.Add(value);
			}

			/// <summary>
			/// Determines the index of a specific item in the collection.
			/// </summary>
			/// <param name="value">The image format to locate in the collection. </param>
			/// <returns>The index of value if found in the collection; otherwise, -1.</returns>
			public int IndexOf(NImageFormat value)
			{
				return InnerList.IndexOf(value);
			}
			#endregion

			#region Public instance indexers

			/// <summary>
			/// Gets an image format with a specified index.
			/// </summary>
			public NImageFormat this[int index]
			{
				get
				{
					return (NImageFormat)InnerList[index];
				}
			}
			#endregion
		}

		#region Private class imports

		[DllImport("NImages.dll")]
		private static extern int NImageFormatGetFormatCount(out int value);

		[DllImport("NImages.dll")]
		private static extern int NImageFormatGetFormat(int index, out IntPtr value);

		[DllImport("NImages.dll")]
		private static extern int NImageFormatSelect([MarshalAs(UnmanagedType.LPStr)] string fileName, FileAccess fileAccess, out IntPtr hImageFormat);

		[DllImport("NImages.dll")]
		private static extern int NImageFormatGetBmp(out IntPtr value);

		[DllImport("NImages.dll")]
		private static extern int NImageFormatGetTiff(out IntPtr value);

		#endregion

		#region Private instance imports

		[DllImport("NImages.dll")]
		private static extern int NImageFormatLoadImageFromFile(IntPtr hImageFormat, [MarshalAs(UnmanagedType.LPStr)] string fileName, out IntPtr hImage);

		[DllImport("NImages.dll")]
		private static extern int NImageFormatLoadImageFromMemory(IntPtr hImageFormat, IntPtr buffer, UIntPtr bufferLength, out IntPtr hImage);

		[DllImport("NImages.dll")]
		private static extern int NImageFormatSaveImageToFile(IntPtr hImageFormat, IntPtr hImage, [MarshalAs(UnmanagedType.LPStr)] string fileName);

		[DllImport("NImages.dll")]
		private static extern int NImageFormatSaveImageToMemory(IntPtr hImageFormat, IntPtr hImage, out IntPtr buffer, out UIntPtr bufferLength);

		[DllImport("NImages.dll")]
		private static extern int NImageFormatGetName(IntPtr hImageFormat, [MarshalAs(UnmanagedType.LPStr)] StringBuilder value);

		[DllImport("NImages.dll")]
		private static extern int NImageFormatGetDefaultFileExtension(IntPtr hImageFormat, [MarshalAs(UnmanagedType.LPStr)] StringBuilder value);

		[DllImport("NImages.dll")]
		private static extern int NImageFormatGetFileFilter(IntPtr hImageFormat, [MarshalAs(UnmanagedType.LPStr)] StringBuilder value);

		[DllImport("NImages.dll")]
		private static extern int NImageFormatCanRead(IntPtr hImageFormat, out bool value);

		[DllImport("NImages.dll")]
		private static extern int NImageFormatCanWrite(IntPtr hImageFormat, out bool value);
		#endregion

		#region Public class fields

		/// <summary>
		/// Registration order sets Select's priority: BMP, then TIFF, then the managed GIF, JPEG
		/// and PNG formats, then the remaining native formats.
		/// </summary>
		static NImageFormat()
		{
			IntPtr bmpHandle;

			NResult.Check(NImageFormatGetBmp(out bmpHandle));
			Bmp = new NImageFormat(bmpHandle);
			Formats.Add(Bmp);

			IntPtr tiffHandle;
			NResult.Check(NImageFormatGetTiff(out tiffHandle));
			// TIFF keeps its native handle for loading and for the second pass of Select, but
			// saves through System.Drawing.
			Tiff = new NDotNetSaveImageFormat(ImageFormat.Tiff, tiffHandle);
			Formats.Add(Tiff);

			Gif = new NDotNetImageFormat(ImageFormat.Gif, "GIF", "gif", "*.gif", true, true);
			Formats.Add(Gif);

			Jpeg = new NDotNetImageFormat(ImageFormat.Jpeg, "JPEG", "jpg", "*.jpg;*.jpeg;*.jpe;*.jfif", true, true);
			Formats.Add(Jpeg);

			Png = new NDotNetImageFormat(ImageFormat.Png, "PNG", "png", "*.png", true, true);
			Formats.Add(Png);

			int count;
			NResult.Check(NImageFormatGetFormatCount(out count));
			for (int i = 0; i != count; i++)
			{
				IntPtr value;
				NResult.Check(NImageFormatGetFormat(i, out value));
				// BMP and TIFF are already registered, so their handles are skipped here to keep
				// one wrapper per native handle.
				if (value != bmpHandle && value != tiffHandle)
					Formats.Add(new NImageFormat(value));
			}
		}
		#endregion

		#region Private class methods

		/// <summary>
		/// Only patterns of the form "*suffix" with no further wildcards are honoured, compared
		/// case-insensitively against the end of the name; for example "*.jpg" matches "Photo.JPG".
		/// Patterns without a leading star are ignored.
		/// </summary>
		private static bool FilterFileName(string fileName, string fileFilter)
		{
			int fileNameLength = fileName.Length;
			string[] filters = fileFilter.Split(';');
			foreach (string filter in filters)
			{
				int length = filter.Length;
				// length - 1 is the suffix length without the star; a name shorter than the suffix
				// cannot match and is skipped before the compare.
				if (length >= 1 && filter[0] == '*' && filter.IndexOfAny(new char[] { '*', '?' }, 1) == -1)
					if (length - 1 <= fileNameLength && String.Compare(fileName, fileNameLength - (length - 1), filter, 1, length, true) == 0)
						return true;
			}
			return false;
		}
		#endregion

		#region Private instance fields

		private IntPtr handle;
		#endregion
	}

	/// <summary>
	/// This is a format that saves through System.Drawing but inherits its native handle for
	/// loading and for its name, extension and filter.
	/// </summary>
	internal sealed class NDotNetSaveImageFormat : NImageFormat
	{
		#region Internal instance fields

		internal ImageFormat imageFormat;
		#endregion

		#region Internal instance properties

		internal ImageFormat ImageFormat
		{
			get { return imageFormat; }
		}
		#endregion

		#region Internal instance constructor

		internal NDotNetSaveImageFormat(ImageFormat imageFormat, IntPtr nativeImageFormat)
			: base(nativeImageFormat)
		{
			this.imageFormat = imageFormat;
		}
		#endregion

		#region Public instance overriden methods

		/// <summary>
		/// Saves an image to a file.
		/// </summary>
		/// <param name="fileName">A string that contains the name of the file to which to save this image.</param>
		public override void SaveImage(NImage image, string fileName)
		{
			if (image == null)
				throw new ArgumentNullException("image");

			using (Bitmap bitmap = image.ToBitmap())
				bitmap.Save(fileName, imageFormat);
		}

		/// <summary>
		/// Saves an image to a memory buffer.
		/// </summary>
		/// <returns>Memory buffer</returns>
		public override byte[] SaveImage(NImage image)
		{
			using (MemoryStream memStream = new MemoryStream())
			{
				SaveImage(image, memStream);
				return memStream.ToArray();
			}
		}

		/// <summary>
		/// Saves an image to stream.
		/// </summary>
		/// <param name="stream">The <see cref="Stream"/> where the image will be saved. </param>
		public override void SaveImage(NImage image, Stream stream)
		{
			if (image == null)
				throw new ArgumentNullException("image");

			using (Bitmap bitmap = image.ToBitmap())
				bitmap.Save(stream, imageFormat);
		}

		/// <summary>
		/// Gets true if this image format can write images, otherwise false.
		/// </summary>
		public override bool CanWrite
		{
			get
			{
				// Writing is done by System.Drawing, so it does not depend on whether the native
				// format can write.
				return true;
			}
		}
		#endregion
	}

	/// <summary>
	/// This is a format handled entirely by System.Drawing; its handle is zero and its metadata
	/// comes from the constructor.
	/// </summary>
	internal sealed class NDotNetImageFormat : NImageFormat
	{
		#region Internal instance fields

		internal ImageFormat imageFormat;
		private string name;
		private string defaultFileExtension;
		private string fileFilter;
		private bool canRead;
		private bool canWrite;
		#endregion

		#region Internal instance properties

		internal ImageFormat ImageFormat
		{
			get { return imageFormat; }
		}
		#endregion

		#region Internal instance constructor

		internal NDotNetImageFormat(ImageFormat imageFormat, string name, string defaultFileExtension, string fileFilter, bool canRead, bool canWrite)
			: base(IntPtr.Zero)
		{
			this.imageFormat = imageFormat;
			this.name = name;
			this.defaultFileExtension = defaultFileExtension;
			this.fileFilter = fileFilter;
			this.canRead = canRead;
			this.canWrite = canWrite;
		}
		#endregion

		#region Private instance methods

		private NImage LoadImage(Stream stream)
		{
			using (Bitmap bitmap = new Bitmap(stream))
			{
				// Bitmap accepts any format it can decode, so the raw format is checked to make
				// sure, for example, that a PNG file does not load through the JPEG format.
				if (bitmap.RawFormat.Guid != imageFormat.Guid)
					throw new FormatException("Invalid image format");
				// The image is converted before the using block disposes the bitmap, so the
				// conversion still sees live pixel data.
				return NImage.FromBitmap(bitmap);
			}
		}
		#endregion

		#region Public instance overriden methods

		/// <summary>
		/// Loads a new image from file defined image.
		/// </summary>
		/// <param name="fileName">The path and name of the file to loading.</param>
		/// <returns>A new image</returns>
		public override NImage LoadImage(string fileName)
		{
			using (FileStream stream = new FileStream(fileName,
				FileMode.Open, FileAccess.Read))
				return LoadImage(stream);
		}

		/// <summary>
		/// Loads a new image from unmanaged memory buffer.
		/// </summary>
		/// <param name="buffer">A pointer to memory buffer</param>
		/// <param name="bufferLength">Length in bytes of the memory buffer</param>
		/// <returns>A new image</returns>
		public override NImage LoadImage(IntPtr buffer, int bufferLength)
		{
			// Unmanaged memory is copied into a managed array first, because System.Drawing reads
			// only from a stream.
			return LoadImage(NCore.PtrToArray(buffer, bufferLength));
		}

		/// <summary>
		/// Loads a new image from memory buffer represented by array of bytes.
		/// </summary>
		/// <param name="buffer">An arrays of bytes which contain buffer</param>
		/// <returns>A new image</returns>
		public override NImage LoadImage(byte[] buffer)
		{
			using (MemoryStream memStream = new MemoryStream(buffer))
				return LoadImage(memStream);
		}

		/// <summary>
		/// Saves an image to a file.
		/// </summary>
		/// <param name="fileName">A string that contains the name of the file to which to save this image.</param>
		public override void SaveImage(NImage image, string fileName)
		{
			if (image == null)
				throw new ArgumentNullException("image");

			using (Bitmap bitmap = image.ToBitmap())
				bitmap.Save(fileName, imageFormat);
		}

		/// <summary>
		/// Saves an image to a memory buffer.
		/// </summary>
		/// <returns>Memory buffer</returns>
		public override byte[] SaveImage(NImage image)
		{
			using (MemoryStream memStream = new MemoryStream())
			{
				SaveImage(image, memStream);
				return memStream.ToArray();
			}
		}

		/// <summary>
		/// Saves an image to stream.
		/// </summary>
		/// <param name="stream">The <see cref="Stream"/> where the image will be saved. </param>
		public override void SaveImage(NImage image, Stream stream)
		{
			if (image == null)
				throw new ArgumentNullException("image");

			using (Bitmap bitmap = image.ToBitmap())
				bitmap.Save(stream, imageFormat);
		}

		/// <summary>
		/// Gets a name of this image format.
		/// </summary>
		public override string Name
		{
			get { return name; }
		}

		/// <summary>
		/// Gets a default file extension of this image format.
		/// </summary>
		public override string DefaultFileExtension
		{
			get { return defaultFileExtension; }
		}

		/// <summary>
		/// Gets a file filter of this image format.
		/// </summary>
		public override string FileFilter
		{
			get { return fileFilter; }
		}

		/// <summary>
		/// Gets true if this image format can read images, otherwise false.
		/// </summary>
		public override bool CanRead
		{
			get { return canRead; }
		}

		/// <summary>
		/// Gets true if this image format can write images, otherwise false.
		/// </summary>
		public override bool CanWrite
		{
			get { return canWrite; }
		}
		#endregion
	}
}
