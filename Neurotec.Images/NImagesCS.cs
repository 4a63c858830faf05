/*
 * Wraps native image handles in typed pixel accessors for monochrome, RGB and grayscale images,
 * and adds static helpers that build file-dialog filter strings and derive a pseudo-color image.
 * Each pixel read or write goes straight to a native function on the object's Handle. Every native
 * status code is passed to NResult.Check before any value is returned. The filter helpers walk
 * NImageFormat.Formats and pick formats by their CanRead or CanWrite flags. Two internal enums
 * name BMP row order and save modes.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace Neurotec.Images
{
	/// <summary>
	/// Gives bool pixel access to an image handle; the constructor is internal, so instances are
	/// created from inside this assembly only.
	/// </summary>
	public class NMonochromeImage : NImage
	{
		#region Constructor
		#region Security Critical
		internal NMonochromeImage(IntPtr handle, bool ownsHandle)
			: base(handle, ownsHandle)
		{
		}
		#endregion
		#endregion
		#region Visibility Properties
		#region Security Critical
		[DllImport(NImages.DllName, CallingConvention = CallingConvention.Winapi)]
		private static extern int NMonochromeImageGetPixel(IntPtr handle, uint x, uint y, out bool value);
		#endregion
		#endregion
		#region Operations
		#region Security Critical
		[DllImport(NImages.DllName, CallingConvention = CallingConvention.Winapi)]
		private static extern int NMonochromeImageSetPixel(IntPtr handle, uint x, uint y, bool value);
		#endregion

		#region Indexers
		/// <summary>
		/// Coordinates are unsigned, so negative values cannot be passed; range handling is left to
		/// the native call, whose status goes through NResult.Check.
		/// </summary>
		public bool this[uint x, uint y]
		{
			get
			{
				bool value;
				NResult.Check(NMonochromeImageGetPixel(Handle, x, y, out value));
				return value;
			}
			set
			{
				NResult.Check(NMonochromeImageSetPixel(Handle, x, y, value));
			}
		}
		#endregion
		#endregion
	}

	public sealed class NImages
	{
		#region Constants
		/// <summary>
		/// Specifies the name of a DLL.
		/// </summary>
		public const string DllName = "NImages.dll";
		#endregion

		#region Constructor
		private NImages()
		{

		}
		#endregion

		#region Static Properties
		#region Security Critical
		[DllImport(DllName, CallingConvention = CallingConvention.Winapi)]
		private static extern int NImagesGetGrayscaleColorWrapper(IntPtr hImage, NRgb minColor, NRgb maxColor, out IntPtr hDstImage);

		/// <summary>
		/// Joins the file filters of readable formats with ';' and no leading separator, e.g.
		/// readable "*.bmp" and "*.png" give "*.bmp;*.png"; with no readable format the result is
		/// empty.
		/// </summary>
		public static string GetOpenFileFilter()
		{
			StringBuilder builder = new StringBuilder();
			foreach (NImageFormat format in NImageFormat.Formats)
			{
				if (format.CanRead)
				{
					if (builder.Length > 0)
					{
						builder.Append(';');
					}
					builder.Append(format.FileFilter);
				}
			}
			return builder.ToString();
		}

		/// <summary>
		/// Same joining as the open filter, but only formats whose CanWrite is set are included.
		/// </summary>
		public static string GetSaveFileFilter()
		{
			StringBuilder builder = new StringBuilder();
			foreach (NImageFormat format in NImageFormat.Formats)
			{
				if (format.CanWrite)
				{
					if (builder.Length > 0)
					{
						builder.Append(';');
					}
					builder.Append(format.FileFilter);
				}
			}
			return builder.ToString();
		}

		/// <summary>
		/// Builds "description|pattern" pairs separated by '|'. With addAllImage and readable
		/// formats BMP (*.bmp) and PNG (*.png), the result is "All Image Files
		/// (*.bmp;*.png)|*.bmp;*.png|BMP Files (*.bmp)|*.bmp|PNG Files (*.png)|*.png".
		/// </summary>
		public static string GetOpenFileFilterString(bool addAllImage, bool addAllFiles)
		{
			StringBuilder builder = new StringBuilder();
			if (addAllImage)
			{
				builder.AppendFormat("All Image Files ({0})|{0}", GetOpenFileFilter());
			}
			foreach (NImageFormat format in NImageFormat.Formats)
			{
				if (format.CanRead)
				{
					// The length check makes the "All Image Files" entry, when present, count as a
					// previous entry, so the first format gets a leading '|'.
					if (builder.Length > 0)
					{
						builder.Append('|');
					}
					builder.AppendFormat("{0} Files ({1})|{1}", format.Name, format.FileFilter);
				}
			}
			// This entry always carries its own leading '|', unlike the format entries.
			if (addAllFiles)
			{
				builder.Append("|All Files (*.*)|*.*");
			}
			return builder.ToString();
		}

		/// <summary>
		/// Lists writable formats as "name Files (filter)|filter" pairs; no combined or all-files
		/// entry is added.
		/// </summary>
		public static string GetSaveFileFilterString()
		{
			StringBuilder builder = new StringBuilder();
			foreach (NImageFormat format in NImageFormat.Formats)
			{
				if (format.CanWrite)
				{
					if (builder.Length > 0)
					{
						builder.Append('|');
					}
					builder.AppendFormat("{0} Files ({1})|{1}", format.Name, format.FileFilter);
				}
			}
			return builder.ToString();
		}
		#endregion
		#endregion
		#region Operations
		#region Security Critical
		#endregion
		#endregion
		#region Static Methods
		#region Security Critical
		/// <summary>
		/// Gets the pseudo-color image with the specified minimum and maximum color.
		/// </summary>
		/// 
		/// <param name="image">The image whose colors to convert.</param>
		/// <param name="minColor">The minimum color.</param>
		/// <param name="maxColor">The maximum color.</param>
		/// 
		/// <returns>
		/// An <see cref="NImage"/> object that contains the specified pseudo-color image.
		/// </returns>
		public static NImage GetGrayscaleColorWrapper(NImage image, NRgb minColor, NRgb maxColor)
		{
			// Checked before image.Handle is read, so a null image fails here rather than in the
			// native call.
			if (image == null)
				throw new ArgumentNullException("image");

			IntPtr hDstImage;
			NResult.Check(NImagesGetGrayscaleColorWrapper(image.Handle, minColor, maxColor, out hDstImage));
			// The native call fills hDstImage with a new handle, which NImage.FromHandle wraps as
			// the returned object.
			return NImage.FromHandle(hDstImage);
		}
		#endregion
		#endregion
	}
	
	public sealed class NRgbImage : NImage
	{
		#region Constructor
		internal NRgbImage(IntPtr handle, bool ownsHandle)
			: base(handle, ownsHandle)
		{
		}
		#endregion
		#region Visibility Properties
		#region Security Critical
		[DllImport(NImages.DllName, CallingConvention = CallingConvention.Winapi)]
		private static extern int NRgbImageGetPixel(IntPtr handle, uint x, uint y, out NRgb value);
		#endregion
		#endregion
		#region Operations
		#region Security Critical
		[DllImport(NImages.DllName, CallingConvention = CallingConvention.Winapi)]
		private static extern int NRgbImageSetPixel(IntPtr handle, uint x, uint y, [In] ref NRgb value);
		#endregion

		#region Indexers
		/// <summary>
		/// Pixels are NRgb values; the setter passes the value by reference, and [In] marshals it
		/// only toward the native side.
		/// </summary>
		public NRgb this[uint x, uint y]
		{
			get
			{
				NRgb value;
				NResult.Check(NRgbImageGetPixel(Handle, x, y, out value));
				return value;
			}
			set
			{
				NResult.Check(NRgbImageSetPixel(Handle, x, y, ref value));
			}
		}
		#endregion
		#endregion
	}

	public sealed class NGrayscaleImage : NImage
	{
		#region Constructor
		internal NGrayscaleImage(IntPtr handle, bool ownsHandle)
			: base(handle, ownsHandle)
		{
		}
		#endregion
		#region Visibility Properties
		#region Security Critical
		[DllImport(NImages.DllName, CallingConvention = CallingConvention.Winapi)]
		private static extern int NGrayscaleImageGetPixel(IntPtr handle, uint x, uint y, out byte value);
		#endregion
		#endregion
		#region Operations
		#region Security Critical
		[DllImport(NImages.DllName, CallingConvention = CallingConvention.Winapi)]
		private static extern int NGrayscaleImageSetPixel(IntPtr handle, uint x, uint y, byte value);
		#endregion

		#region Indexers
		/// <summary>
		/// Grayscale pixels are single bytes, so each value lies in 0 to 255.
		/// </summary>
		public byte this[uint x, uint y]
		{
			get
			{
				byte value;
				NResult.Check(NGrayscaleImageGetPixel(Handle, x, y, out value));
				return value;
			}
			set
			{
				NResult.Check(NGrayscaleImageSetPixel(Handle, x, y, value));
			}
		}
		#endregion
		#endregion
	}

	internal enum BmpRecording
	{
		TopDown = 0,
		BottomUp = 1,
	}

	/// <summary>
	/// Numbering starts at 1, so the value 0 has no named member.
	/// </summary>
	internal enum BmpSaveMode
	{
		Indexed1bpp = 1,
		Indexed4bpp = 2,
		Indexed8bpp = 3,
		IndexedA1bpp = 4,
		IndexedA4bpp = 5,
		IndexedA8bpp = 6,
		Rgb16bpp = 7,
		Rgb16bpp555 = 8,
		Rgb16bpp565 = 9,
		Argb16bpp1555 = 10,
		Rgb24bpp = 11,
		Rgb32bpp = 12,
		Rgb32bpp888 = 13,
		Argb32bpp8888 = 14,
		PArgb32bpp8888 = 15,
	}
}
