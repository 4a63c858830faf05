/*
 * Converts images between the native NImage form held by NImages.dll and BMP data in files, memory
 * buffers, Windows HBITMAP handles and System.Drawing bitmaps. Each public method checks its
 * managed arguments and calls one P/Invoke entry point. It passes the returned int status to
 * NResult.Check and wraps any returned native image handle with NImage.FromHandle. Native buffers
 * produced by the save calls are copied out, then released with NCore.Free in finally blocks;
 * pinned arrays and locked bitmap bits are released the same way. The System.Drawing paths do
 * their own pixel format mapping and palette copying, because the native side only receives raw
 * scan lines plus depth, masks, stride and row order.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;

namespace Neurotec.Images
{
    /// <summary>
    /// Groups the BMP entry points of NImages.dll behind managed overloads; it keeps no state, so
    /// its methods can be called in any order.
    /// </summary>
    public sealed class Bmp
    {
        /// <summary>
        /// Private so the type cannot be instantiated; every member is static.
        /// </summary>
        private Bmp()
        {
        }

        ///<summary>Reads image from file.</summary>
        /// <param name="fileName">Gets the name of file to be read.</param>
        /// <returns>
        /// Image from file.
        /// </returns>
        public static NImage LoadImage(string fileName)
        {
            IntPtr hImage;
            // The native loader returns the image handle through the out parameter, and its status
            // goes through NResult.Check before the handle is wrapped.
            NResult.Check(BmpLoadImageFromFile(fileName, out hImage));
            return NImage.FromHandle(hImage);
        }

        ///<summary>Reads image from buffer.</summary>
        /// <param name="buffer">Gets the pointer to buffer to read data from.</param>
        /// <param name="bufferLength">Gets the length of buffer in bytes.</param>
        /// <returns>
        /// Image from buffer.
        /// </returns>
        public static NImage LoadImage(IntPtr buffer, int bufferLength)
        {
            // The check matters because the cast to uint below would turn -1 into 4294967295,
            // which would be passed to the native reader as the buffer length.
            if (bufferLength < 0)
            {
                throw new ArgumentOutOfRangeException("bufferLength", bufferLength, "bufferLength is less than zero");
            }

            IntPtr hImage;
            // The length is widened to a pointer-sized unsigned value to match the native
            // declaration; the non-negative check above keeps this cast exact.
            NResult.Check(BmpLoadImageFromMemory(buffer, new UIntPtr((uint)bufferLength), out hImage));
            return NImage.FromHandle(hImage);
        }

        ///<summary>Reads image from buffer.</summary>
        /// <param name="buffer">Gets the pointer to buffer to read data from.</param>
        /// <returns>
        /// Image from buffer.
        /// </returns>
        public static NImage LoadImage(byte[] buffer)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }

            // Pinning stops the garbage collector from moving the array while native code reads
            // through its raw address. The handle is freed in finally, so the array is unpinned
            // even when loading fails.
            GCHandle bufferHandle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            try
            {
                return LoadImage(bufferHandle.AddrOfPinnedObject(), buffer.Length);
            }
            finally
            {
                bufferHandle.Free();
            }
        }

        /// <summary>
        /// Reads image from an existing HBITMAP handle.
        /// </summary>
        /// <param name="hBitmap">A handle to an existing Windows HBITMAP.</param>
        /// <returns>
        /// Image.
        /// </returns>
        /// <remarks>
        /// <para><see cref="Neurotec.Images.Bmp.SaveImageToHBitmap(NImage)"/> can be used to create compatible HBITMAP (can be used with <see cref="Neurotec.Images.Bmp.LoadImageFromHBitmap"/>).</para>
        /// </remarks>
        public static NImage LoadImageFromHBitmap(IntPtr hBitmap)
        {
            IntPtr hImage;
            // No managed check is made here; the handle goes straight to the native loader, and
            // any failure surfaces through the status check.
            NResult.Check(BmpLoadImageFromHBitmap(hBitmap, out hImage));
            return NImage.FromHandle(hImage);
        }

        /// <summary>
        /// Reads image from .NET bitmap.
        /// </summary>
        /// <param name="bitmap">An existing .NET <see cref="System.Drawing.Bitmap"/> object.</param>
        /// <returns>
        /// Image.
        /// </returns>
        public static NImage LoadImageFromBitmap(Bitmap bitmap)
        {
            if (bitmap == null)
            {
                throw new ArgumentNullException("bitmap");
            }

            // GDI+ resolutions below zero are clamped to 0, which the overload below treats as
            // unknown; for example, -1 becomes 0 and 96 stays 96.
            return LoadImageFromBitmap(bitmap, Math.Max(0f, bitmap.HorizontalResolution), Math.Max(0f, bitmap.VerticalResolution));
        }

        /// <summary>
        /// Reads image from .NET bitmap.
        /// </summary>
        /// <param name="bitmap">An existing .NET <see cref="System.Drawing.Bitmap"/> object.</param>
        /// <param name="horzResolution">Horizontal resolution of the image in dots per inch (DPI) (pass 0 if not known).</param>
        /// <param name="vertResolution">Vertical resolution of the image in dots per inch (DPI) (pass 0 if not known).</param>
        /// <returns>
        /// Image.
        /// </returns>
        public static NImage LoadImageFromBitmap(Bitmap bitmap, float horzResolution, float vertResolution)
        {
            if (bitmap == null)
            {
                throw new ArgumentNullException("bitmap");
            }

            // The switch chooses three things: the GDI+ format that LockBits should deliver, the
            // bit depth, and the channel masks the native loader uses to read each pixel. Masks
            // stay 0 in the 24-bit and indexed cases.
            PixelFormat pixelFormat;
            int bitsPerPixel;
            uint alphaMask = 0;
            uint redMask = 0;
            uint greenMask = 0;
            uint blueMask = 0;
            bool premultipliedAlpha = false;

            switch (bitmap.PixelFormat)
            {
                case PixelFormat.Format16bppRgb555:
                    {
                        pixelFormat = PixelFormat.Format16bppRgb555;
                        bitsPerPixel = 16;
                        // In 555 layout each channel has five bits in the low 15 bits; red 0x7c00
                        // covers bits 10–14, so pixel 0x7fff has red, green and blue all at 31.
                        redMask = 0x7c00;
                        greenMask = 0x03e0;
                        blueMask = 0x001f;
                        break;
                    }
                case PixelFormat.Format16bppRgb565:
                    {
                        pixelFormat = PixelFormat.Format16bppRgb565;
                        bitsPerPixel = 16;
                        // In 565 layout green gets six bits: 0xf800 is bits 11–15 for red, 0x07e0
                        // bits 5–10 for green, 0x001f bits 0–4 for blue.
                        redMask = 0xf800;
                        greenMask = 0x07e0;
                        blueMask = 0x001f;
                        break;
                    }
                // 48-bit RGB is requested from LockBits as 24-bit RGB, so LockBits reduces it to 8
                // bits per channel before native code sees it.
                case PixelFormat.Format24bppRgb:
                case PixelFormat.Format48bppRgb:
                    {
                        pixelFormat = PixelFormat.Format24bppRgb;
                        bitsPerPixel = 24;
                        break;
                    }
                case PixelFormat.Format32bppRgb:
                    {
                        pixelFormat = PixelFormat.Format32bppRgb;
                        bitsPerPixel = 32;
                        // The top byte of a 32bppRgb pixel is unused, so alphaMask stays 0 and
                        // only the low three bytes carry colour.
                        redMask = 0xff0000;
                        greenMask = 0x00ff00;
                        blueMask = 0x0000ff;
                        break;
                    }
                case PixelFormat.Format16bppArgb1555:
                    {
                        pixelFormat = PixelFormat.Format16bppArgb1555;
                        bitsPerPixel = 16;
                        alphaMask = 0x8000;
                        redMask = 0x7c00;
                        greenMask = 0x03e0;
                        blueMask = 0x001f;
                        break;
                    }
                // 64-bit ARGB is likewise requested as 32-bit ARGB. The masks match each pixel
                // read as a 32-bit word 0xAARRGGBB, with alpha in the top byte and blue in the
                // lowest.
                case PixelFormat.Format64bppArgb:
                case PixelFormat.Format32bppArgb:
                    {
                        pixelFormat = PixelFormat.Format32bppArgb;
                        bitsPerPixel = 32;
                        alphaMask = 0xff000000;
                        redMask = 0x00ff0000;
                        greenMask = 0x0000ff00;
                        blueMask = 0x000000ff;
                        break;
                    }
                case PixelFormat.Format64bppPArgb:
                case PixelFormat.Format32bppPArgb:
                    {
                        pixelFormat = PixelFormat.Format32bppPArgb;
                        bitsPerPixel = 32;
                        alphaMask = 0xff000000;
                        redMask = 0x00ff0000;
                        greenMask = 0x0000ff00;
                        blueMask = 0x000000ff;
                        // This flag tells the native loader that colour channels are already
                        // scaled by alpha, so it should not treat them as straight colour.
                        premultipliedAlpha = true;
                        break;
                    }
                // Indexed formats keep their own depth; the pixels are palette indexes, and the
                // palette colours are copied into the new image after it is created.
                case PixelFormat.Format1bppIndexed:
                    {
                        pixelFormat = PixelFormat.Format1bppIndexed;
                        bitsPerPixel = 1;
                        break;
                    }
                case PixelFormat.Format4bppIndexed:
                    {
                        pixelFormat = PixelFormat.Format4bppIndexed;
                        bitsPerPixel = 4;
                        break;
                    }
                case PixelFormat.Format8bppIndexed:
                    {
                        pixelFormat = PixelFormat.Format8bppIndexed;
                        bitsPerPixel = 8;
                        break;
                    }
                // 16-bit grayscale is requested from LockBits as 24-bit RGB, the same as plain
                // colour bitmaps.
                case PixelFormat.Format16bppGrayScale:
                    {
                        pixelFormat = PixelFormat.Format24bppRgb;
                        bitsPerPixel = 24;
                        break;
                    }
                default:
                    {
                        // For any other format, one that carries the Alpha flag is handled as
                        // 32-bit ARGB, and one with neither alpha flag falls through to 24-bit
                        // RGB. Each goto case reuses that branch's assignments.
                        if ((bitmap.PixelFormat & PixelFormat.Alpha) == PixelFormat.Alpha)
                        {
                            goto case PixelFormat.Format32bppArgb;
                        }
                        else if ((bitmap.PixelFormat & PixelFormat.PAlpha) == PixelFormat.PAlpha)
                        {
                            goto case PixelFormat.Format32bppPArgb;
                        }

                        goto case PixelFormat.Format24bppRgb;
                    }
            }

            // hasAlpha becomes true only when some palette entry is not fully opaque. For example,
            // entries with alpha 255, 255, 128 stop the scan at the third entry, and the NRgbA
            // layout is selected. A palette with no entries leaves paletteLength at 0 and hasAlpha
            // false.
            bool hasAlpha = false;
            ColorPalette imagePalette = bitmap.Palette;
            Color[] palette = null;
            uint paletteLength = 0;
            if (imagePalette != null)
            {
                palette = imagePalette.Entries;
                paletteLength = (uint)palette.Length;
                for (uint i = 0; i != paletteLength; i++)
                {
                    if (palette[i].A != 255)
                    {
                        hasAlpha = true;
                        break;
                    }
                }
            }

            uint width = (uint)bitmap.Width;
            uint height = (uint)bitmap.Height;
            // A ReadOnly lock with the chosen pixelFormat makes GDI+ return the bits in that
            // format, converting them when the bitmap's own format differs (for example 48-bit to
            // 24-bit).
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, (int)width, (int)height), ImageLockMode.ReadOnly, pixelFormat);
            int stride = data.Stride;
            BmpRecording recording;
            // GDI+ reports bottom-up storage as a negative stride. The sign is moved into the
            // recording flag so the native side receives the plain row length; for example, stride
            // -3000 becomes 3000 with BottomUp.
            if (stride < 0)
            {
                stride = -stride;
                recording = BmpRecording.BottomUp;
            }
            else
            {
                recording = BmpRecording.TopDown;
            }

            IntPtr hImage;
            try
            {
                // The native loader reads the pixels through Scan0, so this call has to happen
                // while the bits are still locked. Arguments are bound by position to the
                // declaration below.
                NResult.Check(BmpLoadImageFromData(bitsPerPixel, hasAlpha, paletteLength, alphaMask, redMask, greenMask, blueMask, premultipliedAlpha, recording, width, height, new UIntPtr((uint)stride), data.Scan0, horzResolution, vertResolution, out hImage));
            }
            finally
            {
                // Unlocking in finally leaves the bitmap usable even when the native call fails;
                // Scan0 must not be read after this.
                bitmap.UnlockBits(data);
            }

            NImage image = NImage.FromHandle(hImage);
            // The native loader receives only the palette length, so the colours are written into
            // the new image's palette memory here. NRgbA is used when any entry is translucent and
            // NRgb otherwise, matching the hasAlpha flag passed earlier.
            if (imagePalette != null)
            {
                try
                {
                    IntPtr paletteEntries = image.Palette == null ? IntPtr.Zero : image.Palette.Entries;
                    if (hasAlpha)
                    {
                        IntPtr p = paletteEntries;
                        // Marshal.SizeOf gives the unmanaged size of one entry. The pointer
                        // advances by that size after each write, so entry i lands at offset i ×
                        // structSize from the palette start.
                        uint structSize = (uint)Marshal.SizeOf(typeof(NRgbA));
                        for (uint i = 0; i != paletteLength; i++)
                        {
                            Color c = palette[i];
                            NRgbA rgba = new NRgbA(c.R, c.G, c.B, c.A);
                            // Passing false tells the marshaller not to free any prior contents at
                            // p before writing the new entry.
                            Marshal.StructureToPtr(rgba, p, false);
                            p = (IntPtr)((long)p + structSize);
                        }
                    }
                    else
                    {
                        IntPtr p = paletteEntries;
                        uint structSize = (uint)Marshal.SizeOf(typeof(NRgb));
                        for (uint i = 0; i != paletteLength; i++)
                        {
                            Color c = palette[i];
                            NRgb rgb = new NRgb(c.R, c.G, c.B);
                            Marshal.StructureToPtr(rgb, p, false);
                            p = (IntPtr)((long)p + structSize);
                        }
                    }
                }
                catch
                {
                    // The partly filled image is disposed before the exception is rethrown, so the
                    // caller never receives it.
                    image.Dispose();
                    throw;
                }
            }

            return image;
        }

        ///<summary>Saves image to file.</summary>
        /// <param name="image">Gets the image to save.</param>
        /// <param name="fileName">Gets the name of file to be saved.</param>
        /// <remarks>
        /// <para>Not all image pixel formats are supported to save to some file type.</para>
        /// </remarks>
        public static void SaveImage(NImage image, string fileName)
        {
            if (image == null)
            {
                throw new ArgumentNullException("image");
            }

            // The null check comes first because image.Handle is read for the call; the file name
            // is passed as it stands.
            NResult.Check(BmpSaveImageToFile(image.Handle, fileName));
        }

        ///<summary>Saves image to a buffer.</summary>
        /// <param name="image">Gets the image to save.</param>
        /// <remarks>
        /// <para>Saves image to a memory buffer using Windows device independent bitmap (DIB) storage format.
        /// DIB format is a device-independent bitmap format used by Microsoft Windows.</para>
        /// </remarks>
        public static byte[] SaveImage(NImage image)
        {
            if (image == null)
            {
                throw new ArgumentNullException("image");
            }

            IntPtr buffer;
            UIntPtr bufferLength;
            // The native call allocates the output buffer and reports its length. The bytes are
            // copied into a managed array, then the native buffer is freed in finally, so the
            // returned array does not depend on native memory.
            NResult.Check(BmpSaveImageToMemory(image.Handle, out buffer, out bufferLength));
            try
            {
                return NCore.PtrToArray(buffer, (int)bufferLength.ToUInt32());
            }
            finally
            {
                NCore.Free(buffer);
            }
        }

        ///<summary>Saves image to a buffer.</summary>
        /// <param name="image">Gets the image to save.</param>
        /// <param name="stream">Stream to write to.</param>
        /// <remarks>
        /// <para>Saves image to a memory buffer using Windows device independent bitmap
        /// (DIB) storage format. DIB format is a device-independent bitmap format used by
        /// Microsoft Windows.</para>
        /// </remarks>
        public static void SaveImage(NImage image, Stream stream)
        {
            if (image == null)
            {
                throw new ArgumentNullException("image");
            }
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            IntPtr buffer;
            UIntPtr bufferLength;
            NResult.Check(BmpSaveImageToMemory(image.Handle, out buffer, out bufferLength));
            try
            {
                // Buffer handling is the same as in the array overload, except the bytes go to the
                // given stream and no managed array is returned.
                NCore.WriteBufferToStream(buffer, (int)bufferLength.ToUInt32(), stream);
            }
            finally
            {
                NCore.Free(buffer);
            }
        }

        /// <summary>
        /// Returns Windows bitmap handle from image.
        /// </summary>
        /// <param name="image">Gets the image to save.</param>
        /// <returns>Windows bitmap handle.</returns>
        /// <remarks>
        /// <para>The returned handle can be used with <see cref="Neurotec.Images.Bmp.LoadImageFromHBitmap"/>.</para>
        /// </remarks>
        /// <seealso cref="System.Drawing.Bitmap.GetHbitmap()"/>
        public static IntPtr SaveImageToHBitmap(NImage image)
        {
            if (image == null)
            {
                throw new ArgumentNullException("image");
            }

            IntPtr handle;
            // The raw HBITMAP handle is returned unwrapped; this method does nothing to free it.
            NResult.Check(BmpSaveImageToHBitmap(image.Handle, out handle));
            return handle;
        }

        /// <summary>
        /// Returns .NET bitmap from image.
        /// </summary>
        /// <param name="image">Gets the image to save.</param>
        /// <returns>
        /// Bitmap.
        /// </returns>
        public static Bitmap SaveImageToBitmap(NImage image)
        {
            // The native library chooses the save mode from the image. The null check on image
            // happens inside GetDefaultBitmapSaveMode, before the native call.
            return (SaveImageToBitmap(image, Bmp.GetDefaultBitmapSaveMode(image)));
        }

        /// <summary>
        /// Asks the native library which BmpSaveMode it would use for this image, so
        /// SaveImageToBitmap can pick a matching GDI+ format.
        /// </summary>
        internal static BmpSaveMode GetDefaultBitmapSaveMode(NImage image)
        {
            if (image == null)
            {
                throw new ArgumentNullException("image");
            }

            BmpSaveMode saveMode;
            NResult.Check(BmpGetDefaultDataSaveMode(image.Handle, out saveMode));
            return saveMode;
        }

        internal static Bitmap SaveImageToBitmap(NImage image, BmpSaveMode saveMode)
        {
            if (image == null)
            {
                throw new ArgumentNullException("image");
            }

            PixelFormat format;
            // Each save mode maps to the GDI+ format whose memory layout the native writer fills.
            // The IndexedA modes share the plain indexed formats because their alpha travels in
            // the palette entries, and Rgb16bpp is laid out as 555. Unknown modes throw before any
            // bitmap is allocated.
            switch (saveMode)
            {
                case BmpSaveMode.Indexed1bpp:
                case BmpSaveMode.IndexedA1bpp:
                    format = PixelFormat.Format1bppIndexed;
                    break;
                case BmpSaveMode.Indexed4bpp:
                case BmpSaveMode.IndexedA4bpp:
                    format = PixelFormat.Format4bppIndexed;
                    break;
                case BmpSaveMode.Indexed8bpp:
                case BmpSaveMode.IndexedA8bpp:
                    format = PixelFormat.Format8bppIndexed;
                    break;
                case BmpSaveMode.Rgb16bpp:
                case BmpSaveMode.Rgb16bpp555:
                    format = PixelFormat.Format16bppRgb555;
                    break;
                case BmpSaveMode.Rgb16bpp565:
                    format = PixelFormat.Format16bppRgb565;
                    break;
                case BmpSaveMode.Argb16bpp1555:
                    format = PixelFormat.Format16bppArgb1555;
                    break;
                case BmpSaveMode.Rgb24bpp:
                    format = PixelFormat.Format24bppRgb;
                    break;
                case BmpSaveMode.Rgb32bpp:
                case BmpSaveMode.Rgb32bpp888:
                    format = PixelFormat.Format32bppRgb;
                    break;
                case BmpSaveMode.Argb32bpp8888:
                    format = PixelFormat.Format32bppArgb;
                    break;
                case BmpSaveMode.PArgb32bpp8888:
                    format = PixelFormat.Format32bppPArgb;
                    break;
                default:
                    throw new ArgumentException("Invalid bitmap save mode specified");
            }

            uint width = image.Width;
            uint height = image.Height;
            // Bitmap and Rectangle take int sizes, so larger dimensions are refused here;
            // otherwise the cast would wrap, turning 2147483648 into -2147483648.
            if (width > int.MaxValue || height > int.MaxValue)
            {
                throw new NotSupportedException("Saving image with dimensions greater than maximal 32-bit integer value to bitmap is not supported");
            }

            Bitmap bitmap = new Bitmap((int)width, (int)height, format);
            // Resolution is copied only when both axes are nonzero; otherwise the bitmap keeps the
            // resolution GDI+ gave it.
            if (image.HorzResolution != 0 && image.VertResolution != 0)
            {
                bitmap.SetResolution(image.HorzResolution, image.VertResolution);
            }

            // A WriteOnly lock is enough because the native writer fills the pixels, so the
            // bitmap's existing contents are not needed.
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, (int)width, (int)height), ImageLockMode.WriteOnly, format);
            int stride = data.Stride;
            BmpRecording recording;
            if (stride < 0)
            {
                stride = -stride;
                recording = BmpRecording.BottomUp;
            }
            else
            {
                recording = BmpRecording.TopDown;
            }

            IntPtr palette = IntPtr.Zero;
            try
            {
                uint paletteLength;
                bool paletteHasAlphaChannel;
                try
                {
                    // The native writer fills the locked bits directly. It also returns a palette
                    // pointer, its entry count, and whether the entries carry alpha.
                    NResult.Check(BmpSaveImageToData(image.Handle, saveMode, data.Scan0, new UIntPtr((uint)stride), recording, out palette, out paletteLength, out paletteHasAlphaChannel));
                }
                finally
                {
                    // The inner finally unlocks the bits before the palette is touched, whether or
                    // not the native writer succeeded.
                    bitmap.UnlockBits(data);
                }

                // Palette entries are copied only when the native writer returned a palette
                // pointer.
                if (palette != IntPtr.Zero)
                {
                    // Bitmap.Palette returns a copy, so the entries are edited in imagePalette and
                    // assigned back below; that assignment is what applies them to the bitmap.
                    ColorPalette imagePalette = bitmap.Palette;
                    Color[] paletteEntries = imagePalette.Entries;
                    if (paletteHasAlphaChannel)
                    {
                        Type structType = typeof(NRgbA);
                        IntPtr p = palette;
                        uint structSize = (uint)Marshal.SizeOf(structType);
                        for (uint i = 0; i != paletteLength; i++)
                        {
                            // Entry i is read from palette + i × structSize and converted to a
                            // Color, with alpha first as Color.FromArgb expects.
                            NRgbA rgba = ((NRgbA)Marshal.PtrToStructure(p, structType));
                            paletteEntries[i] = Color.FromArgb(rgba.Alpha, rgba.Red, rgba.Green, rgba.Blue);
                            p = (IntPtr)((long)p + structSize);
                        }
                    }
                    else
                    {
                        Type structType = typeof(NRgb);
                        IntPtr p = palette;
                        uint structSize = (uint)Marshal.SizeOf(structType);
                        for (uint i = 0; i != paletteLength; i++)
                        {
                            NRgb rgb = ((NRgb)Marshal.PtrToStructure(p, structType));
                            // NRgb entries carry no alpha, so the three-argument FromArgb makes
                            // each colour fully opaque.
                            paletteEntries[i] = Color.FromArgb(rgb.Red, rgb.Green, rgb.Blue);
                            p = (IntPtr)((long)p + structSize);
                        }
                    }

                    bitmap.Palette = imagePalette;
                }

                return bitmap;
            }
            catch
            {
                // On any failure after construction, the bitmap is disposed and the exception is
                // rethrown, so the caller never receives a half-written bitmap.
                bitmap.Dispose();
                throw;
            }
            finally
            {
                // NCore.Free runs on both success and failure, including with IntPtr.Zero when no
                // palette was returned.
                NCore.Free(palette);
            }
        }

        /// <summary>
        /// Every entry point uses stdcall and returns an int status that callers pass to
        /// NResult.Check. File names are marshalled as LPStr, that is, ANSI strings.
        /// </summary>
        [DllImport("NImages.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern int BmpLoadImageFromFile([MarshalAs(UnmanagedType.LPStr)] string fileName, out IntPtr hImage);

        [DllImport("NImages.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern int BmpLoadImageFromMemory(IntPtr buffer, UIntPtr bufferLength, out IntPtr hImage);

        [DllImport("NImages.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern int BmpLoadImageFromHBitmap(IntPtr handle, out IntPtr hImage);

        /// <summary>
        /// P/Invoke binds arguments by position, so this order must match the native export.
        /// UnmanagedType.Bool marshals each bool as a 4-byte Win32 BOOL.
        /// </summary>
        [DllImport("NImages.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern int BmpLoadImageFromData(int bitsPerPixel, [MarshalAs(UnmanagedType.Bool)] bool paletteHasAlphaChannel, uint paletteLength, uint alphaMask, uint redMask, uint greenMask, uint blueMask, [MarshalAs(UnmanagedType.Bool)] bool alphaIsPremultiplied, BmpRecording recording, uint width, uint height, UIntPtr stride, IntPtr pixels, float horzResolution, float vertResolution, out IntPtr hImage);

        [DllImport("NImages.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern int BmpGetDefaultDataSaveMode(IntPtr hImage, out BmpSaveMode value);

        [DllImport("NImages.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern int BmpSaveImageToFile(IntPtr hImage, [MarshalAs(UnmanagedType.LPStr)] string fileName);

        [DllImport("NImages.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern int BmpSaveImageToMemory(IntPtr hImage, out IntPtr buffer, out UIntPtr bufferLength);

        [DllImport("NImages.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern int BmpSaveImageToHBitmap(IntPtr hImage, out IntPtr handle);

        /// <summary>
        /// The palette returned through the out parameter is natively allocated; SaveImageToBitmap
        /// copies it and then frees it with NCore.Free.
        /// </summary>
        [DllImport("NImages.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern int BmpSaveImageToData(IntPtr hImage, BmpSaveMode saveMode, IntPtr pixels, UIntPtr pixelsStride, BmpRecording recording, out IntPtr palette, out uint paletteLength, [MarshalAs(UnmanagedType.Bool)] out bool paletteHasAlphaChannel);
    }
}
