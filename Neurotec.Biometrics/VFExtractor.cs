/*
 * Wraps one native extractor handle from the library named in DllName and exposes its work as .NET
 * calls: creating and freeing the handle, turning a grayscale image into a template, and merging
 * several templates into one. Each extraction and merge comes in three layers. The bottom layer
 * passes a caller's raw pointer and size straight to native code. A byte array layer pins the
 * array and forwards to it. A layer with no buffer gets an NFRecord from the unpacked native call
 * and returns it serialized by Save. Named parameters are read and written through NParameters,
 * using two delegates shared by all instances.
 */
using Neurotec.Images;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace Neurotec.Biometrics
{
    /// <summary>
    /// Values selecting which intermediate image the extractor returns; the ReturnedImage property
    /// sends them to native code as their int values.
    /// </summary>
    public enum VfeReturnedImage
    {
        /// <summary>
        /// Members have no explicit values, so the language numbers them from zero: None is 0,
        /// Binarized 1 and Skeletonized 2.
        /// </summary>
        None,
        Binarized,
        Skeletonized
    };

    /// <summary>
    /// Template size choice sent as an int by the TemplateSize property; the explicit values mean
    /// Large crosses the native boundary as 256, not 1.
    /// </summary>
    public enum VfeTemplateSize
    {
        Small = 0,
        Large = 256
    };

    /// <summary>
    /// Owns one native handle from creation until Dispose or finalization. Every member that calls
    /// native code with that handle runs Check first, directly or through the overload it forwards
    /// to.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Vfe",
        Justification = "Usage of Microsoft capitalization rules for acronyms would make this class name hard to read."
    )]
    [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "Vfe",
        Justification = "Usage of Microsoft capitalization rules for acronyms would make this class name hard to read."
    )]  
    public sealed class VFExtractor : IDisposable
    {
        #region Static fields

        /// <summary>
        /// Built once and shared by every instance and by the static parameter methods, so no
        /// delegate is allocated per parameter call.
        /// </summary>
        private static readonly NGetParameter getParameter = new NGetParameter(VfeGetParameter);
        private static readonly NSetParameter setParameter = new NSetParameter(VfeSetParameter);

        #endregion Static fields

        #region Constants

        /// <summary>
        /// Every DllImport below names this constant, so the native library name is set in one
        /// place.
        /// </summary>
        public const string DllName = "VFExtractor.dll";

        /// <summary>
        /// Name of extractor. This parameter is read only. Obtained value is a string.
        /// </summary>
        public const ushort ParameterName = 10;
        /// <summary>
        /// Version of extractor. This parameter is read only. Obtained value is a byte.
        /// </summary>
        public const ushort ParameterVersionHigh = 11;
        /// <summary>
        /// Update version of extractor. This parameter is read only. Obtained value is  a byte.
        /// </summary>
        public const ushort ParameterVersionLow = 12;
        /// <summary>
        /// Copyright information of extractor. This parameter is read only. Obtained value is a string.
        /// </summary>
        public const ushort ParameterCopyright = 13;
        /// <summary>
        /// Size of produced template. Obtained value is of type VfeTemplateSize.
        /// </summary>
        public const ushort ParameterTemplateSize = 100;
        /// <summary>
        /// Binarized or skeletonized images returned by extractor. Obtained value is of type VfeReturnedImage.
        /// </summary>
        public const ushort ParameterReturnedImage = 190;
        /// <summary>
        /// Extraction mode. Obtained value is of type uint.
        /// </summary>
        public const ushort ParameterMode = 1000;
        /// <summary>
        /// Use quality during extraction. Obtained value is of bool.
        /// </summary>
        public const ushort ParameterUseQuality = 900;
        /// <summary>
        /// Minimal acceptable quality of template (within range 0-100). Patters 
        /// with lesser qualities are not used into extraction. Obtained value is of
        /// byte type.
        /// </summary>
        public const ushort ParameterQualityThreshold = 910;
        /// <summary>
        /// General generalization threshold (from 0-100). If value exceeds this threshold, templates does not match.
        /// Obtained value is of int type.
        /// </summary>
        public const ushort ParameterGeneralizationThreshold = 300;
        /// <summary>
        /// Maximal templates rotation between each other. If this value exceeds then templates does not match.
        /// Obtained value is of byte type.
        /// </summary>
        public const ushort ParameterGeneralizationMaximalRotation = 301;

        /// <summary>
        /// General mode.
        /// </summary>
        public const uint ModeGeneral = 0;
        /// <summary>
        /// DigitalPersona U.are.U mode.
        /// </summary>
        public const uint ModeDigitalPersonaUareU = 100;
        /// <summary>
        /// Biometrika FX2000 mode.
        /// </summary>
        public const uint ModeBiometrikaFX2000 = 200;
        /// <summary>
        /// Biometrika FX3000 mode.
        /// </summary>
        public const uint ModeBiometrikaFX3000 = 201;
        /// <summary>
        /// Keytronic scanner in secure desktop mode.
        /// </summary>
        public const uint ModeKeytronicSecureDesktop = 300;
        /// <summary>
        /// Identix (DermaLog) TouchView scanner mode.
        /// </summary>
        public const uint ModeIdentixTouchView = 400;
        /// <summary>
        /// Identix (DermaLog) DFR2090 scanner mode.
        /// </summary>
        public const uint ModeIdentixDfr2090 = 401;
        /// <summary>
        /// Precise Biometrics 100CS scanner mode.
        /// </summary>
        public const uint ModePreciseBiometrics100CS = 500;
        /// <summary>
        /// Upek TouchChip scanner mode.
        /// </summary>
        public const uint ModeUpekTouchChip = 600;
        /// <summary>
        /// Identicator Technology DF-90 mode.
        /// </summary>
        public const uint ModeIdenticatorTechnologyDF90 = 700;
        /// <summary>
        /// Authentec AFS2 mode.
        /// </summary>
        public const uint ModeAuthentecAFS2 = 800;
        /// <summary>
        /// Authentec AES4000/TCS2 mode.
        /// </summary>
        public const uint ModeAuthentecAes4000 = 810;
        /// <summary>
        /// Authentec AES2501-B mode.
        /// </summary>
        public const uint ModeAuthentecAes2501B = 811;
        /// <summary>
        /// Atmel Fingerchip mode.
        /// </summary>
        public const uint ModeAtmelFingerchip = 900;
        /// <summary>
        /// Bio-Key BMF BLP100 scanner mode.
        /// </summary>
        public const uint ModeBmfBlp100 = 1000;
        /// <summary>
        /// SecuGen Hamster scanner mode.
        /// </summary>
        public const uint ModeSecugenHamster = 1100;
        /// <summary>
        /// Ethentica scanner mode.
        /// </summary>
        public const uint ModeEthentica = 1200;
        /// <summary>
        /// Crossmatch Verifier 300 mode.
        /// </summary>
        public const uint ModeCrossmatchVerifier300 = 1300;
        /// <summary>
        /// Nitgen Fingkey Hamster mode.
        /// </summary>
        public const uint ModeNitgenFingkeyHamster = 1400;
        /// <summary>
        /// Testech Bio I scanner mode.
        /// </summary>
        public const uint ModeTestechBioI = 1500;
        /// <summary>
        /// Digent Izzix mode.
        /// </summary>
        public const uint ModeDigentIzzix = 1600;
        /// <summary>
        /// Startek FM200 mode.
        /// </summary>
        public const uint ModeStartekFM200 = 1700;
        /// <summary>
        /// Fujitsu MBF200 mode.
        /// </summary>
        public const uint ModeFujitsuMBF200 = 1800;
        /// <summary>
        /// Futronic FS-80 mode.
        /// </summary>
        public const uint ModeFutronicFS80 = 1900;
        /// <summary>
        /// LighTuning LTT-C500 mode.
        /// </summary>
        public const uint ModeLighTuningLttC500 = 2000;
        /// <summary>
        /// Tacoma CMOS mode.
        /// </summary>
        public const uint ModeTacomaCmos = 2100;

        #endregion Constants

        #region Fields

        /// <summary>
        /// Nonzero from a successful constructor until Dispose; zero afterwards, which Check treats
        /// as disposed.
        /// </summary>
        private IntPtr handle;

        #endregion Fields

        #region Functions

        #region static

        /// <summary>
        /// Native order is destination first, the reverse of the public CopyParameters signature.
        /// </summary>
        [DllImport(DllName)]
        private static extern int VfeCopyParameters(IntPtr hDstExtractor, IntPtr hSrcExtractor);
        /// <summary>
        /// The return value uses default bool marshaling, which reads a four-byte Win32 BOOL.
        /// </summary>
        [DllImport(DllName)]
        private static extern bool VfeIsRegistered();
        #endregion static

        #region instance

        /// <summary>
        /// Fills hExtractor with the new handle; the int return is a status code, as for the other
        /// imports.
        /// </summary>
        [DllImport(DllName)]
        private static extern int VfeCreate(out IntPtr hExtractor);
        [DllImport(DllName)]
        private static extern int VfeFree(IntPtr hExtractor);
        [DllImport(DllName)]
        private static extern int VfeReset(IntPtr hExtractor);
        /// <summary>
        /// The size comes back as UIntPtr so it matches the native pointer-sized integer on both 32
        /// and 64 bit.
        /// </summary>
        [DllImport(DllName)]
        private static extern int VfeGetMaxTemplateSize(IntPtr hExtractor, out UIntPtr pSize);
        /// <summary>
        /// Stride and buffer size are UIntPtr for pointer width; width, height and resolutions are
        /// ushort, so each is capped at 65535.
        /// </summary>
        [DllImport(DllName)]
        private static extern int VfeExtract(IntPtr hExtractor, ushort width, ushort height, UIntPtr stride,
            ushort horzResolution, ushort vertResolution, IntPtr pixels, NFPosition position, NFImpressionType impressionType,
            IntPtr buffer, UIntPtr bufferSize, out UIntPtr size);
        [DllImport(DllName)]
        private static extern int VfeExtractFromImage(IntPtr hExtractor, IntPtr hImage,
            NFPosition position, NFImpressionType impressionType, IntPtr buffer, UIntPtr bufferSize, out UIntPtr size
        );    
        /// <summary>
        /// Unlike VfeExtract, this hands back a record handle rather than writing into a caller
        /// buffer.
        /// </summary>
        [DllImport(DllName)]
        private static extern int VfeExtractUnpacked(IntPtr hExtractor, ushort width, ushort height, UIntPtr stride,
            ushort horzResolution, ushort vertResolution, IntPtr pixels, NFPosition position, 
            NFImpressionType impressionType, out IntPtr hRecord
        );
        [DllImport(DllName)]
        private static extern int VfeExtractUnpackedFromImage(IntPtr hExtractor, IntPtr hImage,
            NFPosition position, NFImpressionType impressionType, out IntPtr hRecord
        );

        /// <summary>
        /// The arrays are marked In only, so nothing is copied back to them; the record handle and
        /// base index come back as out values.
        /// </summary>
        [DllImport(DllName)]
        private static extern int VfeGeneralizeUnpacked(IntPtr hExtractor, int templateCount, [In] IntPtr[] templates,
            [In] UIntPtr[] templateSizes, out IntPtr hRecord, out int baseTemplateIndex
        );
        [DllImport(DllName)]
        private static extern int VfeGeneralize(IntPtr hExtractor, int templateCount, [In] IntPtr[] templates,
            [In] UIntPtr[] templateSizes, IntPtr buffer, UIntPtr bufferSize, out UIntPtr size, out int baseTemplateIndex
        );

        /// <summary>
        /// The parameter id is a uint here while the public members take ushort.
        /// </summary>
        [DllImport(DllName)]
        private static extern int VfeGetParameter(IntPtr hExtractor, uint parameterId, IntPtr pValue);
        [DllImport(DllName)]
        private static extern int VfeSetParameter(IntPtr hExtractor, uint parameterId, IntPtr pValue);

        #endregion instance

        #endregion Functions

        #region Properties

        #region static

        /// <summary>
        /// Needs no extractor handle, so it works without an instance and asks the native library
        /// on every read.
        /// </summary>
        public static bool IsRegistered
        {
            get
            {
                return VfeIsRegistered();
            }
        }

        #endregion static

        #endregion Properties

        #region Constructors

        /// <summary>
        /// The native status from creation goes through NResult.Check, as every checked native call
        /// in the class does.
        /// </summary>
        public VFExtractor()
        {
            NResult.Check(VfeCreate(out handle));
        }
        /// <summary>
        /// Frees the handle of an extractor that was never disposed when the collector finalizes
        /// it.
        /// </summary>
        ~VFExtractor()
        {
            Dispose();
        }

        #endregion Constructors

        /// <summary>
        /// Zeroing the handle makes later Dispose calls, including the one from the finalizer, do
        /// nothing; it also makes Check throw afterwards.
        /// </summary>
        public void Dispose()
        {
            if (handle != IntPtr.Zero)
            {
                VfeFree(handle);
                handle = IntPtr.Zero;
            }
        }

        #region Methods

        #region static

        /// <summary>
        /// Arguments are swapped into native order below, so sourceExtractor's settings go to
        /// destinationExtractor.
        /// </summary>
        public static void CopyParameters(VFExtractor sourceExtractor, VFExtractor destinationExtractor)
        {
            if (sourceExtractor == null) throw new ArgumentNullException("sourceExtractor");
            if (destinationExtractor == null) throw new ArgumentNullException("destinationExtractor");

            // A disposed source or destination throws ObjectDisposedException before any native
            // call.
            sourceExtractor.Check();
            destinationExtractor.Check();
            NResult.Check(VfeCopyParameters(destinationExtractor.handle, sourceExtractor.handle));
        }

        /// <summary>
        /// Passes a zero handle in place of an instance handle, so no extractor is needed and no
        /// Check runs.
        /// </summary>
        public static object GetStaticParameter(ushort parameterId)
        {
            return NParameters.GetValue(IntPtr.Zero, parameterId, getParameter);
        }

        /// <summary>
        /// Same zero handle as GetStaticParameter, with both shared delegates handed to
        /// NParameters.
        /// </summary>
        public static void SetStaticParameter(ushort parameterId, object value)
        {
            NParameters.SetValue(IntPtr.Zero, parameterId, value, getParameter, setParameter);
        }

        #endregion static

        #region instance

        /// <summary>
        /// Throws ObjectDisposedException with a null object name once Dispose has zeroed the
        /// handle.
        /// </summary>
        private void Check()
        {
            if (handle == IntPtr.Zero) throw new ObjectDisposedException(null);
        }

        public void Reset()
        {
            Check();
            NResult.Check(VfeReset(handle));
        }
        
        /// <summary>
        /// The native size passes through ToUInt32, which throws OverflowException on a 64-bit
        /// process if the value exceeds uint range, and is then cast to int.
        /// </summary>
        public int GetMaxTemplateSize()
        {
            Check();
            UIntPtr size;
            NResult.Check(VfeGetMaxTemplateSize(handle, out size));
            return (int)size.ToUInt32();
        }

        /// <summary>
        /// Writes into a caller-owned block and returns the size the native call reports through
        /// its out parameter.
        /// </summary>
        public int Extract(ushort width, ushort height, uint stride, ushort horzResolution, ushort vertResolution, 
            IntPtr pixels, NFPosition position, NFImpressionType impressionType, IntPtr buffer, int bufferSize)
        {
            Check();
            // The size is later cast to uint, so a negative value must be stopped here: -1 would
            // become 4294967295 and claim a huge buffer.
            if (bufferSize < 0) throw new ArgumentOutOfRangeException("bufferSize", bufferSize, "Buffer size is less than zero");
            UIntPtr size;

            NResult.Check(VfeExtract(handle, width, height, new UIntPtr(stride), horzResolution, vertResolution, 
                pixels, position, impressionType, buffer, new UIntPtr((uint) bufferSize), out size));
            return (int)size.ToUInt32();
        }

        /// <summary>
        /// Pins the array so the collector cannot move it while native code writes through its
        /// address; the full array length becomes the buffer size.
        /// </summary>
        public int Extract(ushort width, ushort height, uint stride, ushort horzResolution, ushort vertResolution, 
            IntPtr pixels, NFPosition position, NFImpressionType impressionType, byte[] buffer)
        {
            GCHandle hBuffer = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            try
            {
                return Extract(width, height, stride, horzResolution, vertResolution, 
                    pixels, position, impressionType, hBuffer.AddrOfPinnedObject(), buffer.Length);
            }
            finally
            {
                // Runs even when Extract throws, so the pin is always released.
                hBuffer.Free();
            }
        }

        /// <summary>
        /// Avoids sizing a buffer: the unpacked record is serialized by Save and then disposed, so
        /// only the byte array outlives the call.
        /// </summary>
        public byte[] Extract(ushort width, ushort height, uint stride, ushort horzResolution, ushort vertResolution, 
            IntPtr pixels, NFPosition position, NFImpressionType impressionType)
        {
            NFRecord record = ExtractUnpacked(width, height, stride, horzResolution, vertResolution, 
                pixels, position, impressionType);
            // A zero record handle from native code yields null here instead of an exception.
            if (record == null) return null;

            byte[] buffer = record.Save();
            record.Dispose();

            return buffer;
        }

        /// <summary>
        /// Same contract as the raw pixel overload, but the image supplies dimensions and pixels
        /// through its handle; a null image throws before the native call.
        /// </summary>
        public int Extract(NGrayscaleImage image, NFPosition position, NFImpressionType impressionType, IntPtr buffer, int bufferSize)
        {
            Check();
            if (image == null) throw new ArgumentNullException("image");
            if (bufferSize < 0) throw new ArgumentOutOfRangeException("bufferSize", bufferSize, "Buffer size is less than zero");
            UIntPtr size;

            NResult.Check(VfeExtractFromImage(handle, image.Handle, position, impressionType, buffer, 
                new UIntPtr((uint)bufferSize), out size));
            return (int)size.ToUInt32();
        }

        /// <summary>
        /// Pins buffer for the call and frees the pin in finally, as the raw pixel byte array
        /// overload does.
        /// </summary>
        public int Extract(NGrayscaleImage image, NFPosition position, 
            NFImpressionType impressionType, byte[] buffer)
        {
            GCHandle hBuffer = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            try
            {
                return Extract(image, position, impressionType, hBuffer.AddrOfPinnedObject(), buffer.Length);
            }
            finally
            {
                hBuffer.Free();
            }
        }

        /// <summary>
        /// Serializes the record from the image-based ExtractUnpacked, disposes it, and returns
        /// null when no record was produced.
        /// </summary>
        public byte[] Extract(NGrayscaleImage image, NFPosition position, NFImpressionType impressionType)
        {
            NFRecord record = ExtractUnpacked(image, position, impressionType);
            if (record == null) return null;

            byte[] buffer = record.Save();
            record.Dispose();

            return buffer;
        }

        /// <summary>
        /// Wraps the returned handle with NFRecord.FromHandle. The Extract overloads dispose the
        /// record after Save, so a direct caller holds a record to dispose itself.
        /// </summary>
        public NFRecord ExtractUnpacked(ushort width, ushort height, uint stride, ushort horzResolution, 
            ushort vertResolution, IntPtr pixels, NFPosition position, NFImpressionType impressionType)
        {
            Check();
            IntPtr hRecord;

            NResult.Check(VfeExtractUnpacked(handle, width, height, new UIntPtr(stride), horzResolution, vertResolution, 
                pixels, position, impressionType, out hRecord));
            // A zero handle after a passed status check is reported as null.
            if (hRecord != IntPtr.Zero)
                return NFRecord.FromHandle(hRecord);
            return null;
        }

        /// <summary>
        /// Checks for disposal before rejecting a null image, so a disposed extractor throws
        /// ObjectDisposedException even for a null image.
        /// </summary>
        public NFRecord ExtractUnpacked(NGrayscaleImage image, NFPosition position, NFImpressionType impressionType)
        {
            Check();
            if (image == null) throw new ArgumentNullException("image");
            IntPtr hRecord;

            NResult.Check(VfeExtractUnpackedFromImage(handle, image.Handle, position, impressionType, out hRecord));
            if (hRecord != IntPtr.Zero)
                return NFRecord.FromHandle(hRecord);
            return null;
        }

        /// <summary>
        /// Null arrays become empty, so the native call then gets a count of zero. For pointers
        /// {p0, p1} with sizes {300, 280}, count is 2 and sizes becomes UIntPtr {300, 280};
        /// baseTemplateIndex is whatever native code reports.
        /// </summary>
        public NFRecord GeneralizeUnpacked(IntPtr[] templates, int[] templateSizes, out int baseTemplateIndex)
        {
            Check();
            if (templates == null) templates = new IntPtr[0];
            if (templateSizes == null) templateSizes = new int[0];
            int count = templates.Length;
            // Each pointer needs a size at the same index; a mismatch throws before any conversion
            // or native call.
            if (count != templateSizes.Length) throw new ArgumentException("templates and templateSizes lengths do not match");
            UIntPtr[] sizes = new UIntPtr[count];
            for (int i = 0; i != count; i++)
                sizes[i] = new UIntPtr((uint)templateSizes[i]);
            IntPtr hRecord;

            NResult.Check(VfeGeneralizeUnpacked(handle, count, templates, sizes, out hRecord, out baseTemplateIndex));
            if (hRecord != IntPtr.Zero)
                return NFRecord.FromHandle(hRecord);
            return null;
        }

        /// <summary>
        /// Pins every template and passes its address and length. For three arrays of lengths 300,
        /// 280 and 310, pointers holds three pinned addresses and sizes is {300, 280, 310}.
        /// </summary>
        public NFRecord GeneralizeUnpacked(byte[][] templates, out int baseTemplateIndex)
        {
            if (templates == null) templates = new byte[0][];
            int count = templates.Length;
            GCHandle[] handles = new GCHandle[count];
            IntPtr[] pointers = new IntPtr[count];
            int[] sizes = new int[count];
            // A null element is rejected before any is pinned.
            if (Array.IndexOf(templates, null) != -1) throw new ArgumentException();
            for (int i = 0; i != count; i++)
            {
                // The pins start before the try, which is why the null check above must come
                // first.
                handles[i] = GCHandle.Alloc(templates[i], GCHandleType.Pinned);
                pointers[i] = handles[i].AddrOfPinnedObject();
                sizes[i] = templates[i].Length;
            }
            try
            {
                return GeneralizeUnpacked(pointers, sizes, out baseTemplateIndex);
            }
            finally
            {
                // Releases each pin whether the native merge succeeded or threw.
                for (int i = 0; i != count; i++)
                    handles[i].Free();
            }
        }

        /// <summary>
        /// Writes the merged template into a caller-owned block and returns the size native code
        /// reports; null and mismatched arrays are handled as in GeneralizeUnpacked.
        /// </summary>
        public int Generalize(IntPtr[] templates, int[] templateSizes, IntPtr buffer, int bufferSize, out int baseTemplateIndex)
        {
            Check();
            if (templates == null) templates = new IntPtr[0];
            if (templateSizes == null) templateSizes = new int[0];
            int count = templates.Length;
            if (count != templateSizes.Length) throw new ArgumentException("templates and templateSizes lengths do not match");
            UIntPtr[] sizes = new UIntPtr[count];
            for (int i = 0; i != count; i++)
                sizes[i] = new UIntPtr((uint)templateSizes[i]);
            UIntPtr size;

            // As with Extract, the buffer size is cast to uint for the native call.
            NResult.Check(VfeGeneralize(handle, count, templates, sizes, buffer, new UIntPtr((uint)bufferSize), out size, out baseTemplateIndex));
            return (int)size.ToUInt32();
        }

        /// <summary>
        /// Pins each template array and forwards to the pointer overload, freeing every pin in
        /// finally.
        /// </summary>
        public int Generalize(byte[][] templates, IntPtr buffer, int bufferSize, out int baseTemplateIndex)
        {
            if (templates == null) templates = new byte[0][];
            int count = templates.Length;
            GCHandle[] handles = new GCHandle[count];
            IntPtr[] pointers = new IntPtr[count];
            int[] sizes = new int[count];
            // The try starts only after the pinning loop, so a null found mid-loop would leave
            // earlier pins unreleased; checking the whole array first prevents that.
            if (Array.IndexOf(templates, null) != -1) throw new ArgumentException();
            for (int i = 0; i != count; i++)
            {
                handles[i] = GCHandle.Alloc(templates[i], GCHandleType.Pinned);
                pointers[i] = handles[i].AddrOfPinnedObject();
                sizes[i] = templates[i].Length;
            }
            try
            {
                return Generalize(pointers, sizes, buffer, bufferSize, out baseTemplateIndex);
            }
            finally
            {
                for (int i = 0; i != count; i++)
                    handles[i].Free();
            }
        }

        /// <summary>
        /// Adds a pinned output array on top of the previous overload, so two layers of pins are
        /// held during the native call.
        /// </summary>
        public int Generalize(byte[][] templates, byte[] buffer, out int baseTemplateIndex)
        {
            GCHandle hBuffer = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            try
            {
                return Generalize(templates, hBuffer.AddrOfPinnedObject(), buffer.Length, out baseTemplateIndex);
            }
            finally
            {
                hBuffer.Free();
            }
        }

        /// <summary>
        /// Takes the unpacked path and serializes with Save, so no output buffer size has to be
        /// guessed; returns null when no record comes back.
        /// </summary>
        public byte[] Generalize(byte[][] templates, out int baseTemplateIndex)
        {
            NFRecord record = GeneralizeUnpacked(templates, out baseTemplateIndex);
            if (record == null) return null;

            byte[] buffer = record.Save();
            record.Dispose();

            return buffer;
        }

        /// <summary>
        /// The result is boxed, and the typed properties below unbox it, so the native side must
        /// supply exactly the boxed type each one expects.
        /// </summary>
        public object GetParameter(ushort parameterId)
        {
            Check();
            return NParameters.GetValue(handle, parameterId, getParameter);
        }

        /// <summary>
        /// Passes the getter as well as the setter delegate to NParameters, along with this
        /// instance's handle.
        /// </summary>
        public void SetParameter(ushort parameterId, object value)
        {
            Check();
            NParameters.SetValue(handle, parameterId, value, getParameter, setParameter);
        }

        #endregion instance

        #endregion Methods

        #region Parameters

        /// <summary>
        /// Size of produced template.
        /// </summary>
        public VfeTemplateSize TemplateSize
        {
            get
            {
                // Unboxing to int requires a boxed int exactly; the enum cast then maps 0 and 256
                // to Small and Large.
                return (VfeTemplateSize)(int)GetParameter(ParameterTemplateSize);
            }
            set
            {
                // Sends the enum's int value, for example 256 for Large.
                SetParameter(ParameterTemplateSize, (int)value);
            }
        }
        
        /// <summary>
        /// Binarized or skeletonized images returned by extractor.
        /// </summary>
        public VfeReturnedImage ReturnedImage
        {
            get
            {
                // Unboxes an int and casts it to the enum, so 2 reads back as Skeletonized.
                return (VfeReturnedImage)(int)GetParameter(ParameterReturnedImage);
            }
            set
            {
                SetParameter(ParameterReturnedImage, (int)value);
            }
        }

        /// <summary>
        /// Extraction mode.
        /// </summary>
        public uint Mode
        {
            get
            {
                // Unboxes straight to uint, so a boxed value of any other type throws
                // InvalidCastException.
                return (uint)GetParameter(ParameterMode);
            }
            set
            {
                // Any uint is accepted here; the Mode constants in this class are only named
                // values.
                SetParameter(ParameterMode, value);
            }
        }

        /// <summary>
        /// Use quality during extraction.
        /// </summary>
        public bool UseQuality
        {
            get
            {
                // Unboxes directly to bool.
                return (bool)GetParameter(ParameterUseQuality);
            }
            set
            {
                SetParameter(ParameterUseQuality, value);
            }
        }

        /// <summary>
        /// Minimal acceptable quality of template (within range 0-100). Patters
        /// with lesser qualities are not used into extraction.
        /// </summary>
        public byte QualityThreshold
        {
            get
            {
                // Unboxes to byte; the documented range is 0 to 100, and this property does not
                // check it.
                return (byte)GetParameter(ParameterQualityThreshold);
            }
            set
            {
                SetParameter(ParameterQualityThreshold, value);
            }
        }

        /// <summary>
        /// General generalization threshold (from 0-100). If value exceeds this threshold, templates does not match.
        /// </summary>
        public int GeneralizationThreshold
        {
            get
            {
                // Unboxes to int, matching the int type stated for this parameter.
                return (int)GetParameter(ParameterGeneralizationThreshold);
            }
            set
            {
                SetParameter(ParameterGeneralizationThreshold, value);
            }
        }

        /// <summary>
        /// Maximal templates rotation between each other. If this value exceeds then templates does not match.
        /// </summary>
        public byte GeneralizationMaximalRotation
        {
            get
            {
                // Unboxes to byte, matching the byte type stated for this parameter.
                return (byte)GetParameter(ParameterGeneralizationMaximalRotation);
            }
            set
            {
                SetParameter(ParameterGeneralizationMaximalRotation, value);
            }
        }

        #endregion Parameters
    }
}
