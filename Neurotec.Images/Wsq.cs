using System;
using System.Runtime.InteropServices;
using System.IO;

namespace Neurotec.Images
{
    /// <summary>
    /// Static-only wrapper over the native WSQ routines in NImages.dll, with the same result-code
    /// checking and buffer ownership as the bitmap wrapper.
    /// </summary>
    public sealed class Wsq
    {
        /// <summary>
        /// Bit rate used by the overloads that take none; the value is passed unchanged to native
        /// code.
        /// </summary>
        public const float DefaultBitRate = 0.75f;

        private Wsq()
        {
        }

        ///<summary>Reads image from file.</summary>
        /// <param name="fileName">Gets the name of file to be read.</param>
        /// <returns>
        /// Image from file.
        /// </returns>
        /// <remarks><para>Supports following file formats: WSQ</para></remarks>
        public static NImage LoadImage(string fileName)
        {
            IntPtr hImage;
            NResult.Check(WsqLoadImageFromFile(fileName, out hImage));
            return NImage.FromHandle(hImage);
        }

        /// <summary>
        /// Reads an image from the existing buffer.
        /// </summary>
        /// <param name="buffer">A pointer to a buffer where the image should be read from.</param>
        /// <param name="bufferLength">Buffer length.</param>
        /// <returns>
        /// Image.
        /// </returns>
        /// <remarks><para>Supports following file formats: WSQ</para></remarks>
        public static NImage LoadImage(IntPtr buffer, int bufferLength)
        {
            // A negative length would wrap to a huge unsigned value in the UIntPtr conversion, so
            // it is rejected first.
            if (bufferLength < 0)
            {
                throw new ArgumentOutOfRangeException("bufferLength", bufferLength, "bufferLength is less than zero");
            }

            IntPtr hImage;
            NResult.Check(WsqLoadImageFromMemory(buffer, new UIntPtr((uint)bufferLength), out hImage));
            return NImage.FromHandle(hImage);
        }

        ///<summary>Reads an image from an array.</summary>
        /// <param name="buffer">An array to reade image from.</param>
        /// <returns>
        /// Image.
        /// </returns>
        public static NImage LoadImage(byte[] buffer)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }

            // The array stays pinned only while the native decoder reads it; the handle is freed
            // in finally.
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
        /// Saves an image to a file using default bit rate.
        /// </summary>
        /// <param name="image">Gets the image to save.</param>
        /// <param name="fileName">Gets the name of file to be saved.</param>
        /// <remarks>
        /// <para>Saves image to file using FBI/EFTS Wavelet Scalar Quantization (WSQ) compression (see FBI/EFTS - WSQ document for more information).</para>
        /// <para>Supports following file formats: WSQ</para>
        /// </remarks>
        public static void SaveImage(NImage image, string fileName)
        {
            SaveImage(image, DefaultBitRate, fileName);
        }

        /// <summary>
        /// Saves an image to a file using specified bit rate.
        /// </summary>
        /// <param name="image">Gets the image to save.</param>
        /// <param name="fileName">Gets the name of the file to be saved.</param>
        /// <param name="bitRate">The bit rate for the saved image.</param>
        /// <remarks>
        /// <para>Saves image to file using FBI/EFTS Wavelet Scalar Quantization (WSQ) compression (see FBI/EFTS - WSQ document for more information).</para>
        /// <para>Supports following file formats: WSQ</para>
        /// </remarks>
        public static void SaveImage(NImage image, float bitRate, string fileName)
        {
            if (image == null)
            {
                throw new ArgumentNullException("image");
            }

            // Out-of-range bit rates are left to native code to reject; the file name is sent as
            // an ANSI string.
            NResult.Check(WsqSaveImageToFile(image.Handle, bitRate, fileName));
        }

        /// <summary>
        /// Saves an image to a buffer using default bit rate.
        /// </summary>
        /// <param name="image">Gets the image to save.</param>
        /// <remarks>
        /// <para>Saves image to a memory buffer using FBI/EFTS Wavelet Scalar Quantization (WSQ) compression (see FBI/EFTS - WSQ document for more information).</para>
        /// <para>Supports following file formats: WSQ</para>
        /// </remarks>
        public static byte[] SaveImage(NImage image)
        {
            return SaveImage(image, DefaultBitRate);
        }

        /// <summary>
        /// Saves an image to a buffer.
        /// </summary>
        /// <param name="image">Gets the image to save.</param>
        /// <param name="bitRate">Gets the bit rate for saved image.</param>
        /// <remarks>
        /// <para>Saves image to a memory buffer using FBI/EFTS Wavelet Scalar Quantization (WSQ) compression (see FBI/EFTS - WSQ document for more information).</para>
        /// <para>Supports following file formats: WSQ</para>
        /// </remarks>
        public static byte[] SaveImage(NImage image, float bitRate)
        {
            if (image == null)
            {
                throw new ArgumentNullException("image");
            }

            IntPtr buffer;
            UIntPtr bufferLength;
            // The native code allocates the compressed buffer; it is copied out and always
            // released with NCore.Free.
            NResult.Check(WsqSaveImageToMemory(image.Handle, bitRate, out buffer, out bufferLength));
            try
            {
                return NCore.PtrToArray(buffer, (int)bufferLength.ToUInt32());
            }
            finally
            {
                NCore.Free(buffer);
            }
        }

        /// <summary>
        /// Saves an image to a stream using default bit rate.
        /// </summary>
        /// <param name="image">Gets the image to save.</param>
        /// <param name="stream">Gets the stream to write buffer to.</param>
        /// <remarks>
        /// <para>Saves image to a memory buffer using FBI/EFTS Wavelet Scalar Quantization (WSQ) compression (see FBI/EFTS - WSQ document for more information).</para>
        /// <para>Supports following file formats: WSQ</para>
        /// </remarks>
        public static void SaveImage(NImage image, Stream stream)
        {
            SaveImage(image, DefaultBitRate, stream);
        }

        /// <summary>
        /// Saves an image to a stream using specified bit rate.
        /// </summary>
        /// <param name="image">Gets the image to save.</param>
        /// <param name="stream">Gets the stream to write buffer to.</param>
        /// <param name="bitRate">The bit rate for the saved image.</param>
        /// <remarks>
        /// <para>Saves image to a memory buffer using FBI/EFTS Wavelet Scalar Quantization (WSQ) compression (see FBI/EFTS - WSQ document for more information).</para>
        /// <para>Supports following file formats: WSQ</para>
        /// </remarks>
        public static void SaveImage(NImage image, float bitRate, Stream stream)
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
            // The whole image is compressed into memory before anything is written, so a failed
            // encode leaves the stream untouched.
            NResult.Check(WsqSaveImageToMemory(image.Handle, bitRate, out buffer, out bufferLength));
            try
            {
                // The native buffer is released even if writing to the stream throws.
                NCore.WriteBufferToStream(buffer, (int)bufferLength.ToUInt32(), stream);
            }
            finally
            {
                NCore.Free(buffer);
            }
        }

        [DllImport("NImages.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern int WsqLoadImageFromFile([MarshalAs(UnmanagedType.LPStr)] string fileName, out IntPtr hImage);

        [DllImport("NImages.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern int WsqLoadImageFromMemory(IntPtr buffer, UIntPtr bufferLength, out IntPtr hImage);

        [DllImport("NImages.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern int WsqSaveImageToFile(IntPtr hImage, float bitRate, [MarshalAs(UnmanagedType.LPStr)] string fileName);

        [DllImport("NImages.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern int WsqSaveImageToMemory(IntPtr hImage, float bitRate, out IntPtr buffer, out UIntPtr bufferLength);
    }
}
