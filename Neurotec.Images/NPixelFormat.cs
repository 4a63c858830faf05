using System;
using System.Runtime.InteropServices;
using System.Reflection;

namespace Neurotec.Images
{
	/// <summary>
	/// Represents the pixel format of an image.
	/// </summary>
	public struct NPixelFormat
	{
		#region Public class methods

		/// <summary>
		/// Returns aligned row size, in bytes, of an image buffer.
		/// </summary>
		/// <param name="bitCount">Count of bits to pixel</param>
		/// <param name="length">Length in pixel</param>
		/// <param name="alignment">Alignment in bytes</param>
		/// <returns>Count of bytes</returns>
		public static uint CalcRowSize(uint bitCount, uint length, uint alignment)
		{
			// Bits are rounded up to a whole multiple of alignment*8 and then converted to bytes.
			// Example: 24 bits by 5 pixels with alignment 4 gives (120+31)/32 = 4 units, so 16
			// bytes. The uint math can overflow for large rows; CalcRowLongSize avoids this.
			return ((bitCount * length + (alignment << 3) - 1) / (alignment << 3)) * alignment;
		}

		/// <summary>
		/// Returns aligned row size, in bytes, of an image buffer.
		/// </summary>
		/// <param name="bitCount">Count of bits to pixel</param>
		/// <param name="length">Length in pixel</param>
		/// <param name="alignment">Alignment in bytes</param>
		/// <returns>Count of bytes</returns>
		public static ulong CalcRowLongSize(uint bitCount, uint length, uint alignment)
		{
			// The product is widened to ulong before the multiply so it cannot wrap, but alignment
			// << 3 is still uint and overflows for alignments of 2^29 and above.
			return (((ulong)bitCount * (ulong)length + (alignment << 3) - 1) / (alignment << 3)) * alignment;
		}

		/// <summary>
		/// Returns aligned row size, in bytes, of an image buffer (assumes alignment parameter is 1).
		/// </summary>
		/// <param name="bitCount">Count of bits to pixel</param>
		/// <param name="length">Length in pixel</param>
		/// <returns>Count of bytes</returns>
		public static uint CalcRowSize(uint bitCount, uint length)
		{
			return CalcRowSize(bitCount, length, 1);
		}

		/// <summary>
		/// Returns aligned row size, in bytes, of an image buffer (assumes alignment parameter is 1).
		/// </summary>
		/// <param name="bitCount">Count of bits to pixel</param>
		/// <param name="length">Length in pixel</param>
		/// <returns>Count of bytes</returns>
		public static ulong CalcRowLongSize(uint bitCount, uint length)
		{
			return CalcRowLongSize(bitCount, length, 1);
		}

		/// <summary>
		/// Determines whether the specified pixel format is valid.
		/// </summary>
		/// <param name="value">Image pixel format.</param>
		public static bool IsValid(NPixelFormat value)
		{
			return NPixelFormatIsValid(value);
		}
		#endregion

		/// <summary>
		/// Pixel format monochrome (one bit per pixel).
		/// </summary>
		public static readonly NPixelFormat Monochrome = new NPixelFormat(0x00001001);
		/// <summary>
		/// Pixel format grayscale.
		/// </summary>
		public static readonly NPixelFormat Grayscale = new NPixelFormat(0x00301001);
		/// <summary>
		/// Only public static fields are used by ToString, so internal formats such as this one
		/// print as "Unknown".
		/// </summary>
		internal static readonly NPixelFormat GrayscaleW = new NPixelFormat(0x00401001);
		/// <summary>
		/// Pixel format RGB.
		/// </summary>
		public static readonly NPixelFormat Rgb = new NPixelFormat(0x00303003);
		internal static readonly NPixelFormat RgbA = new NPixelFormat(0x00303103);
		internal static readonly NPixelFormat RgbPA = new NPixelFormat(0x00303203);
		internal static readonly NPixelFormat Indexed1 = new NPixelFormat(0x01303003);
		internal static readonly NPixelFormat Indexed4 = new NPixelFormat(0x03303003);
		internal static readonly NPixelFormat Indexed8 = new NPixelFormat(0x04303003);
		/// <summary>
		/// This is built from the public static NPixelFormat fields and used by ToString to map a
		/// value to its field name.
		/// </summary>
		private static readonly FieldInfo[] declaredValueInfos = typeof(NPixelFormat).GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.GetField);

		#region Internal instance constructor

		private NPixelFormat(uint value)
		{
			this.value = value;
		}
		#endregion

		#region Private instance methods

		private uint BitsPerIndexRaw
		{
			get
			{
				// Bits 24 to 27 of the packed value hold the index width; a non-zero value marks
				// an indexed format.
				return (value >> 24) & 0xf;
			}
		}
		#endregion

		#region Public instance methods

		/// <summary>
		/// Determines whether the specified Object is equal to the current Object.
		/// </summary>
		/// <param name="obj">The System.Object to compare with the current System.Object.</param>
		/// <returns>Returns true if the specified Object is equal to the current Object otherwise, false. </returns>
		public override bool Equals(object obj)
		{
			if (obj == null || !(obj is NPixelFormat))
				return false;
			return this.value == ((NPixelFormat)obj).value;
		}

		/// <summary>
		/// Returns a hash code for the current Object.
		/// </summary>
		/// <returns>A hash code for the current Object.</returns>
		public override int GetHashCode()
		{
			// The packed value is reinterpreted as int, so equal formats always give equal hash
			// codes.
			return (int)this.value;
		}

		/// <overloads>
		/// <summary>
		/// Returns a <see cref="string"/> that represents the current <see cref="object"/>.
		/// </summary>
		/// </overloads>
		/// <summary>
		/// Returns a <see cref="string"/> that represents the current <see cref="object"/>.
		/// </summary>
		/// <returns> A <see cref="string"/> that represents the current <see cref="object"/>.</returns>
		public override string ToString()
		{
			// Each call reads the fields by reflection, so this is a linear scan over the public
			// formats.
			foreach (FieldInfo fieldInfo in declaredValueInfos)
				if (((NPixelFormat)fieldInfo.GetValue(null)).value == value)
					return fieldInfo.Name;
			return "Unknown";
		}

		/// <summary>
		/// Returns aligned row size, in bytes, of an image buffer.
		/// </summary>
		/// <param name="length">Length in pixel</param>
		/// <param name="alignment">Alignment in bytes</param>
		/// <returns>Count of bytes</returns>
		public uint GetRowSize(uint length, uint alignment)
		{
			return CalcRowSize(this.BitsPerPixel, length, alignment);
		}

		/// <summary>
		/// Returns aligned row size, in bytes, of an image buffer.
		/// </summary>
		/// <param name="length">Length in pixel</param>
		/// <param name="alignment">Alignment in bytes</param>
		/// <returns>Count of bytes</returns>
		public ulong GetRowLongSize(uint length, uint alignment)
		{
			return CalcRowLongSize(this.BitsPerPixel, length, alignment);
		}

		/// <summary>
		/// Returns aligned row size, in bytes, of an image buffer (assumes alignment parameter is 1).
		/// </summary>
		/// <param name="length">Length in pixel</param>
		/// <returns>Count of bytes</returns>
		public uint GetRowSize(uint length)
		{
			return GetRowSize(length, 1);
		}

		/// <summary>
		/// Returns aligned row size, in bytes, of an image buffer (assumes alignment parameter is 1).
		/// </summary>
		/// <param name="length">Length in pixel</param>
		/// <returns>Count of bytes</returns>
		public ulong GetRowLongSize(uint length)
		{
			return GetRowLongSize(length, 1);
		}
		#endregion

		#region Public instance properties

		/// <summary>
		/// Gets count of bits to pixel
		/// </summary>
		public uint BitsPerPixel
		{
			get
			{
				// The bits per pixel are computed by the native library from the packed value, not
				// decoded here.
				return NPixelFormatGetBitsPerPixelFunc(this);
			}
		}

		internal bool IsIndexed
		{
			get
			{
				return BitsPerIndexRaw != 0;
			}
		}

		#endregion

		#region Public class operator

		/// <summary>
		/// Converts the specified value to <see cref="uint"/>.
		/// </summary>
		/// <param name="pixelFormat">An image pixel format.</param>
		/// <returns>The converted value.</returns>
		public static explicit operator uint(NPixelFormat pixelFormat)
		{
			return pixelFormat.value;
		}

		/// <summary>
		/// Converts the specified value to <see cref="NPixelFormat"/>.
		/// </summary>
		/// <param name="value">A value of <see cref="uint"/> to convert.</param>
		/// <returns>The converted value.</returns>
		public static explicit operator NPixelFormat(uint value)
		{
			// Any uint is accepted as is; use IsValid to check a value before relying on it.
			return new NPixelFormat(value);
		}

		/// <summary>
		/// Returns a value indicating whether this instance is equal to a specified <see cref="NPixelFormat"/> value.
		/// </summary>
		/// <param name="pixelFormat1">An image pixel format to compare.</param>
		/// <param name="pixelFormat2">An image pixel format to compare.</param>
		/// <returns>true if pixelFormat1 has the same value as pixelFormat2; otherwise, false.</returns>
		public static bool operator ==(NPixelFormat pixelFormat1, NPixelFormat pixelFormat2)
		{
			return pixelFormat1.value == pixelFormat2.value;
		}

		/// <summary>
		/// Returns a value indicating whether this instance is not equal to a specified <see cref="NPixelFormat"/> value.
		/// </summary>
		/// <param name="pixelFormat1">An image pixel format to compare.</param>
		/// <param name="pixelFormat2">An image pixel format to compare.</param>
		/// <returns>true if pixelFormat1 has a different value than pixelFormat2; otherwise, false.</returns>
		public static bool operator !=(NPixelFormat pixelFormat1, NPixelFormat pixelFormat2)
		{
			return pixelFormat1.value != pixelFormat2.value;
		}
		#endregion

		#region Public class imports

		[DllImport("NImages.dll")]
		private static extern uint NPixelFormatGetBitsPerPixelFunc(NPixelFormat pixelFormat);

		[DllImport("NImages.dll")]
		private static extern bool NPixelFormatIsValid(NPixelFormat value);
		#endregion

		#region Private instance fields

		private uint value;
		#endregion
	}

	/// <summary>
	/// RGB color components.
	/// </summary>
	public struct NRgb
	{
		#region Public instance constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="NRgb"/>.
		/// </summary>
		/// <param name="red">The red component of an RGB color value. The value must be from 0 to 255.</param>
		/// <param name="green">The green component of an RGB color value. The value must be from 0 to 255.</param>
		/// <param name="blue">The blue component of an RGB color value. The value must be from 0 to 255.</param>
		public NRgb(byte red, byte green, byte blue)
		{
			this.red = red;
			this.green = green;
			this.blue = blue;
		}
		#endregion

		#region Public instance methods

		/// <summary>
		/// Returns a string that represents the color components.
		/// </summary>
		public override string ToString()
		{
			return string.Format("{{Red={0}, Green={1}, Blue={2}}}", this.red, this.green, this.blue);
		}
		#endregion

		#region Public instance properties

		/// <summary>
		/// Gets or sets the red component value.
		/// </summary>
		public byte Red
		{
			get { return red; }
			set { red = value; }
		}
		/// <summary>
		/// Gets or sets the green component value.
		/// </summary>
		public byte Green
		{
			get { return green; }
			set { green = value; }
		}
		/// <summary>
		/// Gets or sets the blue component value.
		/// </summary>
		public byte Blue
		{
			get { return blue; }
			set { blue = value; }
		}
		#endregion
		#region Private instance fields

		private byte red;
		private byte green;
		private byte blue;
		#endregion
	}

	internal struct NRgbA
	{
		/// <summary>
		/// With no alpha given, the colour is fully opaque (0xff).
		/// </summary>
		public NRgbA(byte red, byte green, byte blue)
			: this(red, green, blue, 0xff)
		{
		}

		public NRgbA(byte red, byte green, byte blue, byte alpha)
		{
			this.red = red;
			this.green = green;
			this.blue = blue;
			this.alpha = alpha;
		}

		public NRgbA(NRgb baseColor, byte alpha)
			: this(baseColor.Red, baseColor.Green, baseColor.Blue, alpha)
		{
		}

		/// <summary>
		/// Returns a string that represents the color components.
		/// </summary>
		public override string ToString()
		{
			return string.Format("{{Red={0}, Green={1}, Blue={2}, Alpha={3}}}", red, green, blue, alpha);
		}

		public byte Red
		{
			get { return red; }
			set { red = value; }
		}

		public byte Green
		{
			get { return green; }
			set { green = value; }
		}

		public byte Blue
		{
			get { return blue; }
			set { blue = value; }
		}

		public byte Alpha
		{
			get { return alpha; }
			set { alpha = value; }
		}

		private byte red;
		private byte green;
		private byte blue;
		private byte alpha;
	}
}
