/*
 * Wraps a native image handle from the NImages library so managed code can create, load, save,
 * clone and query images. Each factory calls a native creation function and passes its result code
 * to NResult.Check. It then hands the new handle to FromHandle, which reads the pixel format and
 * picks the monochrome, grayscale or RGB subclass, or plain NImage otherwise. An instance keeps
 * the handle and a flag saying whether it owns it. Dispose frees only an owned handle and then
 * zeroes the field, after which Check makes every property and Clone throw
 * ObjectDisposedException. File load and save first ask NImageFormat.Select for a format and hand
 * the work to it when it is a .NET-backed format; conversions to and from System.Drawing bitmaps
 * go through Bmp.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace Neurotec.Images
{
	public class NImage : IDisposable, ICloneable
	{
		#region Private fields

		/// <summary>
		/// A zero value marks the object as disposed; Check and Dispose both rely on that.
		/// </summary>
		private IntPtr handle;
		/// <summary>
		/// Decides whether Dispose calls NImageFree; when false, the caller stays responsible for
		/// the native image.
		/// </summary>
		private bool ownsHandle;

		/// <summary>
		/// Built once in the constructor, and only for indexed pixel formats; otherwise null.
		/// </summary>
		private ImagePalette palette;

		#endregion

		#region External methods

		/// <summary>
		/// Every native function here returns an int result code that callers pass to
		/// NResult.Check. Strides and sizes are UIntPtr so they match the native pointer width.
		/// </summary>
		[DllImport("NImages.dll", CharSet = CharSet.Ansi)]
		private static extern int NImageCreateWrapper(NPixelFormat pixelFormat, uint width, uint height, UIntPtr stride,
			float horzResolution, float vertResolution, IntPtr pixels, bool ownsPixels, out IntPtr hImage);
		[DllImport("NImages.dll", CharSet = CharSet.Ansi)]
		private static extern int NImageCreate(NPixelFormat pixelFormat, uint width, uint height, UIntPtr stride,
			float horzResolution, float vertResolution, out IntPtr hImage);
		[DllImport("NImages.dll", CharSet = CharSet.Ansi)]
		private static extern int NImageCreateFromData(NPixelFormat pixelFormat, uint width, uint height, UIntPtr stride,
			float horzResolution, float vertResolution, UIntPtr srcStride, IntPtr srcPixels, out IntPtr hImage);
		[DllImport("NImages.dll", CharSet = CharSet.Ansi)]
		private static extern int NImageCreateFromImage(NPixelFormat pixelFormat, UIntPtr stride,
			IntPtr hSrcImage, out IntPtr hImage);
		[DllImport("NImages.dll", CharSet = CharSet.Ansi)]
		private static extern int NImageCreateFromImageEx(NPixelFormat pixelFormat, UIntPtr stride,
			float horzResolution, float vertResolution, IntPtr hSrcImage, out IntPtr hImage);
		[DllImport("NImages.dll", CharSet = CharSet.Ansi)]
		private static extern int NImageCreateFromFile([MarshalAs(UnmanagedType.LPStr)]string fileName, IntPtr hImageFormat, out IntPtr hImage);
		[DllImport("NImages.dll", CharSet = CharSet.Ansi)]
		private static extern void NImageFree(IntPtr hImage);
		[DllImport("NImages.dll", CharSet = CharSet.Ansi)]
		private static extern int NImageClone(IntPtr hImage, out IntPtr hClonedImage);
		[DllImport("NImages.dll", CharSet = CharSet.Ansi)]
		private static extern int NImageSaveToFile(IntPtr hImage, [MarshalAs(UnmanagedType.LPStr)]string fileName, IntPtr hImageFormat);

		[DllImport("NImages.dll", CharSet = CharSet.Ansi)]
		private static extern int NImageGetPixelFormat(IntPtr hImage, out NPixelFormat value);
		[DllImport("NImages.dll", CharSet = CharSet.Ansi)]
		private static extern int NImageGetWidth(IntPtr hImage, out uint value);
		[DllImport("NImages.dll", CharSet = CharSet.Ansi)]
		private static extern int NImageGetHeight(IntPtr hImage, out uint value);
		[DllImport("NImages.dll", CharSet = CharSet.Ansi)]
		private static extern int NImageGetStride(IntPtr hImage, out UIntPtr value);
		[DllImport("NImages.dll", CharSet = CharSet.Ansi)]
		private static extern int NImageGetSize(IntPtr hImage, out UIntPtr value);
		[DllImport("NImages.dll", CharSet = CharSet.Ansi)]
		private static extern int NImageGetHorzResolution(IntPtr hImage, out float value);
		[DllImport("NImages.dll", CharSet = CharSet.Ansi)]
		private static extern int NImageGetVertResolution(IntPtr hImage, out float value);
		[DllImport("NImages.dll", CharSet = CharSet.Ansi)]
		private static extern int NImageGetPixels(IntPtr hImage, out IntPtr value);

		#endregion

		#region Public static methods

		/// <summary>
		/// Takes ownership, so disposing the returned object frees the handle.
		/// </summary>
		public static NImage FromHandle(IntPtr handle)
		{
			return FromHandle(handle, true);
		}

		/// <summary>
		/// The pixel format is read before any wrapper exists, so if that native call fails,
		/// NResult.Check throws and the handle is left untouched. For example, a Grayscale handle
		/// yields an NGrayscaleImage, and any format other than the three listed yields a plain
		/// NImage.
		/// </summary>
		public static NImage FromHandle(IntPtr handle, bool ownsHandle)
		{
			if (handle == IntPtr.Zero) throw new ArgumentException("handle is zero", "handle");
			NPixelFormat pixelFormat;
			NResult.Check(NImageGetPixelFormat(handle, out pixelFormat));
			return pixelFormat == NPixelFormat.Monochrome ?
				new NMonochromeImage(handle, ownsHandle) :
				pixelFormat == NPixelFormat.Grayscale ?
					new NGrayscaleImage(handle, ownsHandle) :
					pixelFormat == NPixelFormat.Rgb ?
						new NRgbImage(handle, ownsHandle) :
						new NImage(handle, ownsHandle);
		}

		public static NImage GetWrapper(NPixelFormat pixelFormat, uint width, uint height, uint stride,
			float horzResolution, float vertResolution, IntPtr pixels, bool ownsPixels)
		{
			IntPtr hImage;
			// The handle created here is passed to the one-argument FromHandle, so the returned
			// object owns it.
			NResult.Check(NImageCreateWrapper(pixelFormat, width, height, new UIntPtr(stride),
				horzResolution, vertResolution, pixels, ownsPixels, out hImage));
			return FromHandle(hImage);
		}

		/// <summary>
		/// new UIntPtr(ulong) throws OverflowException in a 32-bit process when the stride does not
		/// fit in 32 bits.
		/// </summary>
		[CLSCompliant(false)]
		public static NImage GetWrapper(NPixelFormat pixelFormat, uint width, uint height, ulong stride,
			float horzResolution, float vertResolution, IntPtr pixels, bool ownsPixels)
		{
			IntPtr hImage;
			NResult.Check(NImageCreateWrapper(pixelFormat, width, height, new UIntPtr(stride),
				horzResolution, vertResolution, pixels, ownsPixels, out hImage));
			return FromHandle(hImage);
		}

		public static NImage Create(NPixelFormat pixelFormat, uint width, uint height, uint stride,
			float horzResolution, float vertResolution)
		{
			IntPtr hImage;
			NResult.Check(NImageCreate(pixelFormat, width, height, new UIntPtr(stride),
				horzResolution, vertResolution, out hImage));
			return FromHandle(hImage);
		}

		[CLSCompliant(false)]
		public static NImage Create(NPixelFormat pixelFormat, uint width, uint height, ulong stride,
			float horzResolution, float vertResolution)
		{
			IntPtr hImage;
			NResult.Check(NImageCreate(pixelFormat, width, height, new UIntPtr(stride),
				horzResolution, vertResolution, out hImage));
			return FromHandle(hImage);
		}

		/// <summary>
		/// Source rows are read with srcStride while the new image uses stride, so the two may
		/// differ.
		/// </summary>
		public static NImage FromData(NPixelFormat pixelFormat, uint width, uint height, uint stride,
			float horzResolution, float vertResolution, uint srcStride, IntPtr srcPixels)
		{
			IntPtr hImage;
			NResult.Check(NImageCreateFromData(pixelFormat, width, height, new UIntPtr(stride),
				horzResolution, vertResolution, new UIntPtr(srcStride), srcPixels, out hImage));
			return FromHandle(hImage);
		}

		[CLSCompliant(false)]
		public static NImage FromData(NPixelFormat pixelFormat, uint width, uint height, ulong stride,
			float horzResolution, float vertResolution, ulong srcStride, IntPtr srcPixels)
		{
			IntPtr hImage;
			NResult.Check(NImageCreateFromData(pixelFormat, width, height, new UIntPtr(stride),
				horzResolution, vertResolution, new UIntPtr(srcStride), srcPixels, out hImage));
			return FromHandle(hImage);
		}

		public static NImage FromImage(NPixelFormat pixelFormat, uint stride, NImage srcImage)
		{
			// Checked up front because reading srcImage.Handle on null would otherwise raise
			// NullReferenceException.
			if (srcImage == null) throw new ArgumentNullException("srcImage");
			IntPtr hImage;
			NResult.Check(NImageCreateFromImage(pixelFormat, new UIntPtr(stride), srcImage.Handle, out hImage));
			return FromHandle(hImage);
		}

		[CLSCompliant(false)]
		public static NImage FromImage(NPixelFormat pixelFormat, ulong stride, NImage srcImage)
		{
			if (srcImage == null) throw new ArgumentNullException("srcImage");
			IntPtr hImage;
			NResult.Check(NImageCreateFromImage(pixelFormat, new UIntPtr(stride), srcImage.Handle, out hImage));
			return FromHandle(hImage);
		}

		/// <summary>
		/// Same as the shorter overload, but the horizontal and vertical resolution are also passed
		/// to the native call.
		/// </summary>
		public static NImage FromImage(NPixelFormat pixelFormat, uint stride,
			float horzResolution, float vertResolution, NImage srcImage)
		{
			if (srcImage == null) throw new ArgumentNullException("srcImage");
			IntPtr hImage;
			NResult.Check(NImageCreateFromImageEx(pixelFormat, new UIntPtr(stride),
				horzResolution, vertResolution, srcImage.Handle, out hImage));
			return FromHandle(hImage);
		}

		[CLSCompliant(false)]
		public static NImage FromImage(NPixelFormat pixelFormat, ulong stride,
			float horzResolution, float vertResolution, NImage srcImage)
		{
			if (srcImage == null) throw new ArgumentNullException("srcImage");
			IntPtr hImage;
			NResult.Check(NImageCreateFromImageEx(pixelFormat, new UIntPtr(stride),
				horzResolution, vertResolution, srcImage.Handle, out hImage));
			return FromHandle(hImage);
		}

		public static NImage FromFile(string fileName)
		{
			return FromFile(fileName, null);
		}

		/// <summary>
		/// Select sees only the file name. When it returns a .NET format, that format loads the
		/// file and imageFormat is ignored. Otherwise the native loader runs, and a null
		/// imageFormat is sent as a zero handle.
		/// </summary>
		public static NImage FromFile(string fileName, NImageFormat imageFormat)
		{
			var format = NImageFormat.Select(fileName, FileAccess.Read);
			if (format != null && format is NDotNetImageFormat)
			{
				return format.LoadImage(fileName);
			}
			IntPtr hImage;
			NResult.Check(NImageCreateFromFile(fileName, imageFormat == null ? IntPtr.Zero : imageFormat.Handle, out hImage));
			return FromHandle(hImage);
		}

		public static NImage FromHBitmap(IntPtr hBitmap)
		{
			return Bmp.LoadImageFromHBitmap(hBitmap);
		}

		public static NImage FromBitmap(System.Drawing.Bitmap bitmap)
		{
			return Bmp.LoadImageFromBitmap(bitmap);
		}

		#endregion

		#region Protected constructor

		/// <summary>
		/// Reading PixelFormat calls Check and a native function, so the handle must already be
		/// stored and nonzero. FromHandle guarantees nonzero before any subclass constructor
		/// reaches here.
		/// </summary>
		protected NImage(IntPtr handle, bool ownsHandle)
		{
			this.handle = handle;
			this.ownsHandle = ownsHandle;

			this.palette = PixelFormat.IsIndexed ? new ImagePalette(this) : null;
		}

		#endregion

		#region Protected methods

		/// <summary>
		/// The exception carries a null object name.
		/// </summary>
		protected void Check()
		{
			if (this.handle == IntPtr.Zero)
			{
				throw new ObjectDisposedException(null);
			}
		}

		#endregion

		#region Finalizer

		/// <summary>
		/// Frees an owned handle that was never disposed explicitly; Dispose does nothing when the
		/// handle is already zero.
		/// </summary>
		~NImage()
		{
			Dispose();
		}

		#endregion

		#region Public methods

		public void Save(string fileName)
		{
			Save(fileName, null);
		}

		/// <summary>
		/// Both .NET save-only and .NET load/save formats take over here, with imageFormat ignored.
		/// Check runs only on the native path, just before the handle is used.
		/// </summary>
		public void Save(string fileName, NImageFormat imageFormat)
		{
			var format = NImageFormat.Select(fileName, FileAccess.Write);
			if (format != null && (format is NDotNetSaveImageFormat || format is NDotNetImageFormat))
			{
				format.SaveImage(this, fileName);
				return;
			}
			Check();
			NResult.Check(NImageSaveToFile(handle, fileName, imageFormat == null ? IntPtr.Zero : imageFormat.Handle));
		}

		public System.Drawing.Bitmap ToBitmap()
		{
			return Bmp.SaveImageToBitmap(this);
		}

		public IntPtr ToHBitmap()
		{
			return Bmp.SaveImageToHBitmap(this);
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Throws after Dispose instead of returning a zero handle.
		/// </summary>
		public IntPtr Handle { get { Check(); return this.handle; } }

		/// <summary>
		/// Queried from the native image on every read, not cached.
		/// </summary>
		public NPixelFormat PixelFormat
		{
			get
			{
				Check();
				NPixelFormat value;
				NResult.Check(NImageGetPixelFormat(this.handle, out value));
				return value;
			}
		}

		/// <summary>
		/// Null unless the format was indexed when the object was constructed.
		/// </summary>
		internal ImagePalette Palette
		{
			get
			{
				Check();
				return palette;
			}
		}

		public uint Width { get { Check(); uint value; NResult.Check(NImageGetWidth(this.handle, out value)); return value; } }

		public uint Height { get { Check(); uint value; NResult.Check(NImageGetHeight(this.handle, out value)); return value; } }

		/// <summary>
		/// UIntPtr.ToUInt32 throws OverflowException in a 64-bit process when the stride exceeds
		/// uint.MaxValue; LongStride returns the full value.
		/// </summary>
		public uint Stride { get { Check(); UIntPtr value; NResult.Check(NImageGetStride(this.handle, out value)); return value.ToUInt32(); } }

		[CLSCompliant(false)]
		public ulong LongStride { get { Check(); UIntPtr value; NResult.Check(NImageGetStride(this.handle, out value)); return value.ToUInt64(); } }

		/// <summary>
		/// Same 32-bit limit as Stride; LongSize returns the full value.
		/// </summary>
		public uint Size { get { Check(); UIntPtr value; NResult.Check(NImageGetSize(this.handle, out value)); return value.ToUInt32(); } }

		[CLSCompliant(false)]
		public ulong LongSize { get { Check(); UIntPtr value; NResult.Check(NImageGetSize(this.handle, out value)); return value.ToUInt64(); } }

		public float HorzResolution { get { Check(); float value; NResult.Check(NImageGetHorzResolution(this.handle, out value)); return value; } }

		public float VertResolution { get { Check(); float value; NResult.Check(NImageGetVertResolution(this.handle, out value)); return value; } }

		/// <summary>
		/// Returns the native pointer as is. Nothing here keeps this object alive or undisposed
		/// while the pointer is in use.
		/// </summary>
		public IntPtr Pixels { get { Check(); IntPtr value; NResult.Check(NImageGetPixels(this.handle, out value)); return value; } }

		#endregion

		#region IDisposable members

		/// <summary>
		/// Safe to call repeatedly, because later calls see a zero handle and return. A handle that
		/// is not owned is only forgotten, not freed.
		/// </summary>
		public void Dispose()
		{
			if (handle != IntPtr.Zero)
			{
				if (ownsHandle)
				{
					NImageFree(handle);
				}
				handle = IntPtr.Zero;
			}
		}

		#endregion

		#region ICloneable Members

		/// <summary>
		/// The cloned handle is owned by the new wrapper, and FromHandle picks its subclass from
		/// the clone's pixel format.
		/// </summary>
		public object Clone()
		{
			Check();
			IntPtr hClonedImage;
			NResult.Check(NImageClone(handle, out hClonedImage));
			return FromHandle(hClonedImage);
		}

		#endregion

		/// <summary>
		/// Holds only a back-reference to the owning image and reads entries through the owner's
		/// current handle on each access.
		/// </summary>
		internal sealed class ImagePalette
		{
			#region External methods

			[DllImport("NImages.dll")]
			internal extern static int NImageGetPaletteEntriesRaw(IntPtr hImage, out IntPtr value);

			#endregion

			#region Private fields

			NImage owner;

			#endregion

			#region Internal constructor

			internal ImagePalette(NImage owner)
			{
				this.owner = owner;
			}

			#endregion

			#region Internal properties

			/// <summary>
			/// owner.Check makes this throw once the owner is disposed; the result is the raw
			/// native pointer returned by the call.
			/// </summary>
			internal IntPtr Entries
			{
				get
				{
					owner.Check();
					IntPtr value;
					NResult.Check(NImageGetPaletteEntriesRaw(owner.handle, out value));
					return value;
				}
			}

			#endregion
		}
	}
}
