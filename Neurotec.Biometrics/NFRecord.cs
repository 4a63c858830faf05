/*
 * Wraps one native record held by NFRecord.dll behind a managed object. Each instance holds an
 * IntPtr handle. Constructors get that handle by creating an empty record or by parsing a byte
 * buffer. Every instance member checks that the handle is nonzero, makes one native call, and
 * passes the returned int through NResult.Check, which raises it as an exception. Static helpers
 * pin a byte array just long enough to read one header field from serialized data. Five nested
 * collection views share the owner's handle and store no items themselves; a version counter on
 * each lets enumerators detect changes. Dispose frees the handle only when IsOwned is true.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Neurotec.Biometrics
{
	/// <summary>
	/// Implements IDisposable by freeing the native handle. Implements ICloneable by asking the
	/// native library for a copy, which gets its own handle.
	/// </summary>
	public class NFRecord : IDisposable, ICloneable
	{
		#region Public constants

		/// <summary>
		/// Every DllImport in this class names this constant, so changing it moves all the native
		/// bindings together.
		/// </summary>
		public const string DllName = "NFRecord.dll";

		/// <summary>
		/// Public limits for callers. The constructors and collection methods here pass dimensions,
		/// resolutions and counts to the native library without comparing them to these constants.
		/// </summary>
		public const ushort Resolution = 500;
		/// <summary>
		/// 2047 is 2^11 − 1, the largest value that fits in 11 bits.
		/// </summary>
		public const ushort MaxDimension = 2047;
		/// <summary>
		/// BlockSize times MaxBlockedOrientsDimension is 16 × 128 = 2048, one more than
		/// MaxDimension.
		/// </summary>
		public const int BlockSize = 16;
		public const ushort MaxBlockedOrientsDimension = 128;
		public const int MaxMinutiaCount = 255;
		public const int MaxCoreCount = 15;
		public const int MaxDeltaCount = 15;
		public const int MaxDoubleCoreCount = 15;

		/// <summary>
		/// Flag bits sit in the upper half of the uint: 1 &lt;&lt; 16 is 0x10000. They are combined
		/// with | and passed as the flags argument of the constructors, GetSize, GetSizeV1, Save
		/// and SaveV1.
		/// </summary>
		public const uint FlagSkipRidgeCounts = 0x01U << 16;
		public const uint FlagSkipSingularPoints = 0x01U << 17;

		/// <summary>
		/// FlagSkipBlockedOrients and FlagSaveBlockedOrients are both 0x40000 (bit 18), so a
		/// combined flags value cannot tell them apart. Bit 19 has no constant here.
		/// </summary>
		public const uint FlagSkipBlockedOrients = 0x01U << 18;
		public const uint FlagSaveBlockedOrients = 0x01U << 18;

		/// <summary>
		/// Bits 20 to 22 follow. For example, FlagSkipQualities | FlagSkipGs is 0x100000 | 0x400000
		/// = 0x500000.
		/// </summary>
		public const uint FlagSkipQualities = 0x01U << 20;
		public const uint FlagSkipCurvatures = 0x01U << 21;
		public const uint FlagSkipGs = 0x01U << 22;

		#endregion

		#region DLLImports

		/// <summary>
		/// Every native function returns an int result code, which the callers pass to
		/// NResult.Check. Sizes come back as UIntPtr, matching a native pointer-sized unsigned
		/// value.
		/// </summary>
		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordGetMaxSize(NFMinutiaFormat minutiaFormat, int minutiaCount, NFRidgeCountsType ridgeCountsType,
			int coreCount, int deltaCount, int doubleCoreCount, int boWidth, int boHeight, out UIntPtr size);

		/// <summary>
		/// Same as NFRecordGetMaxSize without the ridgeCountsType argument. It is paired with the
		/// V1 size and save functions.
		/// </summary>
		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordGetMaxSizeV1(NFMinutiaFormat minutiaFormat, int minutiaCount,
			int coreCount, int deltaCount, int doubleCoreCount, int boWidth, int boHeight, out UIntPtr size);

		/// <summary>
		/// Checks a serialized buffer given as a raw pointer and length. The public Check overloads
		/// reach it.
		/// </summary>
		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordCheck(IntPtr buffer, UIntPtr bufferSize);

		/// <summary>
		/// The *Mem functions read one field straight from a serialized buffer instead of from a
		/// record handle. The static Get* helpers below call them with a pinned array.
		/// </summary>
		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordGetWidthMem(IntPtr buffer, UIntPtr bufferSize, out ushort value);

		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordGetHeightMem(IntPtr buffer, UIntPtr bufferSize, out ushort value);

		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordGetHorzResolutionMem(IntPtr buffer, UIntPtr bufferSize, out ushort value);

		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordGetVertResolutionMem(IntPtr buffer, UIntPtr bufferSize, out ushort value);

		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordGetPositionMem(IntPtr buffer, UIntPtr bufferSize, out NFPosition value);

		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordGetImpressionTypeMem(IntPtr buffer, UIntPtr bufferSize, out NFImpressionType value);

		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordGetPatternClassMem(IntPtr buffer, UIntPtr bufferSize, out NFPatternClass value);

		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordGetQualityMem(IntPtr buffer, UIntPtr bufferSize, out byte value);

		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordGetGMem(IntPtr buffer, UIntPtr bufferSize, out byte value);

		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordGetCbeffProductTypeMem(IntPtr buffer, UIntPtr bufferSize, out ushort value);

		/// <summary>
		/// Builds an empty record from its dimensions and resolutions. The new handle comes back
		/// through hRecord.
		/// </summary>
		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordCreate(ushort width, ushort height, ushort horzResolution, ushort vertResolution, uint flags,
				out IntPtr hRecord);

		/// <summary>
		/// The info argument is marshalled as a pointer to an InfoData block that the native side
		/// fills. Create(buffer, flags) passes null to skip it, and Create(buffer, flags, out info)
		/// passes an instance.
		/// </summary>
		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordCreateFromMemory(IntPtr buffer, UIntPtr bufferSize, uint flags,
			[MarshalAs(UnmanagedType.LPStruct), Out]NFRecordInfo.InfoData info, out IntPtr hRecord);

		/// <summary>
		/// Returns no result code. Dispose is the only caller, and only for owned, nonzero handles.
		/// </summary>
		[DllImport(NFRecord.DllName)]
		private static extern void NFRecordFree(IntPtr hRecord);

		/// <summary>
		/// Produces a second, independent handle. Clone wraps it in a new NFRecord.
		/// </summary>
		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordClone(IntPtr hRecord, out IntPtr hClonedRecord);

		/// <summary>
		/// The non-V1 and V1 pairs must be used together: Save sizes with NFRecordGetSize and
		/// writes with NFRecordSaveToMemory, and SaveV1 uses the V1 pair for both.
		/// </summary>
		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordGetSize(IntPtr hRecord, uint flags, out UIntPtr size);

		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordGetSizeV1(IntPtr hRecord, uint flags, out UIntPtr size);

		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordSaveToMemory(IntPtr hRecord, IntPtr buffer, UIntPtr bufferSize, uint flags, out UIntPtr size);

		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordSaveToMemoryV1(IntPtr hRecord, IntPtr buffer, UIntPtr bufferSize, uint flags, out UIntPtr size);

		#endregion

		#region Record

		#region DLLImports

		/// <summary>
		/// Width, height and both resolutions have getters only. They are fixed when the handle is
		/// created by NFRecordCreate or parsed from a buffer.
		/// </summary>
		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordGetWidth(IntPtr hRecord, out ushort value);

		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordGetHeight(IntPtr hRecord, out ushort value);

		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordGetHorzResolution(IntPtr hRecord, out ushort value);

		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordGetVertResolution(IntPtr hRecord, out ushort value);

		/// <summary>
		/// From here on, fields come as Get/Set pairs that the matching read-write properties
		/// forward to directly.
		/// </summary>
		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordGetPosition(IntPtr hRecord, out NFPosition value);
		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordSetPosition(IntPtr hRecord, NFPosition value);

		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordGetImpressionType(IntPtr hRecord, out NFImpressionType value);
		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordSetImpressionType(IntPtr hRecord, NFImpressionType value);

		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordGetPatternClass(IntPtr hRecord, out NFPatternClass value);
		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordSetPatternClass(IntPtr hRecord, NFPatternClass value);

		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordGetQuality(IntPtr hRecord, out byte value);
		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordSetQuality(IntPtr hRecord, byte value);

		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordGetG(IntPtr hRecord, out byte value);
		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordSetG(IntPtr hRecord, byte value);

		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordGetCbeffProductType(IntPtr hRecord, out ushort value);
		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordSetCbeffProductType(IntPtr hRecord, ushort value);

		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordGetRidgeCountsType(IntPtr hRecord, out NFRidgeCountsType value);
		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordSetRidgeCountsType(IntPtr hRecord, NFRidgeCountsType value);

		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordGetMinutiaFormat(IntPtr hRecord, out NFMinutiaFormat value);
		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordSetMinutiaFormat(IntPtr hRecord, NFMinutiaFormat value);

		#endregion

		#endregion

		#region Methods

		/// <summary>
		/// A byte angle splits a full turn into 256 steps of π/128 radians. For example, 64 gives
		/// π/2 and 128 gives π.
		/// </summary>
		internal static double AngleToDouble(byte value)
		{
			return value * Math.PI / 128;
		}

		/// <summary>
		/// The inverse of AngleToDouble, rounded to the nearest step. The (int) then (byte) casts
		/// wrap modulo 256 in the default unchecked context: 2π gives 256, which wraps to 0, and
		/// −π/2 gives −64, which wraps to 192.
		/// </summary>
		internal static byte AngleFromDouble(double value)
		{
			return (byte)(int)Math.Round(value * 128 / Math.PI);
		}

		/// <summary>
		/// The int form of AngleToDouble. Values outside 0–255, including the −1 sentinel that
		/// AngleFromDoubleN produces, map to NaN rather than an angle.
		/// </summary>
		internal static double AngleToDoubleN(int value)
		{
			if (value >= 0 && value < 256)
			{
				return value * Math.PI / 128;
			}
			return double.NaN;
		}

		/// <summary>
		/// Maps NaN back to −1 so that an absent angle round-trips with AngleToDoubleN. Any other
		/// input goes through the same rounding and byte wrap as AngleFromDouble, so the result is
		/// always between 0 and 255.
		/// </summary>
		internal static int AngleFromDoubleN(double value)
		{
			return double.IsNaN(value) ? -1 : (byte)(int)Math.Round(value * 128 / Math.PI);
		}

		/// <summary>
		/// Converts to degrees rounded to one decimal. For example, 1 gives 1.40625°, then 14.0625
		/// after × 10, which rounds to 14 and yields "1.4°"; 64 gives "90°". The value −1 gives
		/// "None", and anything outside −1..255 is printed as the bare number. The double is
		/// formatted with the current culture, so the decimal separator can vary.
		/// </summary>
		internal static string AngleToString(int value)
		{
			if (value >= -1 && value < 256)
			{
				return value != -1 ? Math.Round(AngleToDouble((byte)value) * 180 / Math.PI * 10) / 10 + "°" : "None";
			}
			return value.ToString();
		}

		/// <summary>
		/// NResult.Check throws on a failing result, so this never returns a handle from a failed
		/// create.
		/// </summary>
		private static IntPtr Create(ushort width, ushort height, ushort horzResolution, ushort vertResolution, uint flags)
		{
			IntPtr hRecord;
			NResult.Check(NFRecordCreate(width, height, horzResolution, vertResolution, flags, out hRecord));
			return hRecord;
		}

		/// <summary>
		/// Pins the array so the garbage collector cannot move it while native code reads through
		/// the raw address. The finally block unpins it even when NResult.Check throws. Passing
		/// null for info tells the native call not to fill record information.
		/// </summary>
		private static IntPtr Create(byte[] buffer, uint flags)
		{
			if (buffer == null)
			{
				throw new ArgumentNullException("buffer");
			}
			GCHandle hMemory = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				IntPtr hRecord;
				// buffer.Length is widened to UIntPtr through uint, so the native side receives
				// the exact array length.
				NResult.Check(NFRecordCreateFromMemory(hMemory.AddrOfPinnedObject(), new UIntPtr((uint)buffer.Length), flags, null, out hRecord));
				return hRecord;
			}
			finally
			{
				hMemory.Free();
			}
		}

		/// <summary>
		/// Same pinned parse as the overload above, but it also gets the parse details. infoData is
		/// allocated before pinning so the native call has a block to write into.
		/// </summary>
		private static IntPtr Create(byte[] buffer, uint flags, out NFRecordInfo info)
		{
			if (buffer == null)
			{
				throw new ArgumentNullException("buffer");
			}
			var infoData = new NFRecordInfo.InfoData();
			GCHandle hMemory = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				IntPtr hRecord;
				NResult.Check(NFRecordCreateFromMemory(hMemory.AddrOfPinnedObject(), new UIntPtr((uint)buffer.Length), flags, infoData, out hRecord));
				// info is wrapped only after NResult.Check succeeds. On failure the exception
				// leaves this method before info is assigned, and the caller never sees it.
				info = new NFRecordInfo(infoData);
				return hRecord;
			}
			finally
			{
				hMemory.Free();
			}
		}

		#endregion

		#region Static methods

		/// <summary>
		/// Convenience overload that passes 0 for boWidth and boHeight.
		/// </summary>
		public static int GetMaxSize(NFMinutiaFormat minutiaFormat, int minutiaCount, NFRidgeCountsType ridgeCountsType,
			int coreCount, int deltaCount, int doubleCoreCount)
		{
			return GetMaxSize(minutiaFormat, minutiaCount, ridgeCountsType, coreCount, deltaCount, doubleCoreCount, 0, 0);
		}

		public static int GetMaxSize(NFMinutiaFormat minutiaFormat, int minutiaCount, NFRidgeCountsType ridgeCountsType,
			int coreCount, int deltaCount, int doubleCoreCount, int boWidth, int boHeight)
		{
			UIntPtr size;
			NResult.Check(NFRecordGetMaxSize(minutiaFormat, minutiaCount, ridgeCountsType,
				coreCount, deltaCount, doubleCoreCount, boWidth, boHeight, out size));
			// The native size is narrowed through uint to int. UIntPtr.ToUInt32 throws
			// OverflowException if the value does not fit in 32 bits.
			return (int)size.ToUInt32();
		}

		/// <summary>
		/// V1 counterpart of GetMaxSize, without a ridge-counts type. It also passes 0 for boWidth
		/// and boHeight.
		/// </summary>
		public static int GetMaxSizeV1(NFMinutiaFormat minutiaFormat, int minutiaCount,
			int coreCount, int deltaCount, int doubleCoreCount)
		{
			return GetMaxSizeV1(minutiaFormat, minutiaCount, coreCount, deltaCount, doubleCoreCount, 0, 0);
		}

		public static int GetMaxSizeV1(NFMinutiaFormat minutiaFormat, int minutiaCount,
			int coreCount, int deltaCount, int doubleCoreCount, int boWidth, int boHeight)
		{
			UIntPtr size;
			NResult.Check(NFRecordGetMaxSizeV1(minutiaFormat, minutiaCount, coreCount, deltaCount, doubleCoreCount, boWidth, boHeight, out size));
			return (int)size.ToUInt32();
		}

		/// <summary>
		/// Takes a raw pointer, so the caller must keep those bufferSize bytes valid and unmoved
		/// for the duration of the call. A failing check surfaces as the exception thrown by
		/// NResult.Check.
		/// </summary>
		public static void Check(IntPtr buffer, int bufferSize)
		{
			NResult.Check(NFRecordCheck(buffer, new UIntPtr((uint)bufferSize)));
		}

		/// <summary>
		/// Pins the managed array and delegates to the pointer overload. The pin is released in
		/// finally whether the check passes or throws.
		/// </summary>
		public static void Check(byte[] buffer)
		{
			if (buffer == null)
			{
				throw new ArgumentNullException("buffer");
			}
			GCHandle hMemory = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				Check(hMemory.AddrOfPinnedObject(), buffer.Length);
			}
			finally
			{
				hMemory.Free();
			}
		}

		/// <summary>
		/// Reads the width from serialized bytes without building an NFRecord. The pattern is null
		/// check, pin, one native read, unpin in finally. The header readers below repeat it
		/// exactly and differ only in the native function and the output type.
		/// </summary>
		public static ushort GetWidth(byte[] buffer)
		{
			if (buffer == null)
			{
				throw new ArgumentNullException("buffer");
			}
			GCHandle hMemory = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				ushort value;
				NResult.Check(NFRecordGetWidthMem(hMemory.AddrOfPinnedObject(), new UIntPtr((uint)buffer.Length), out value));
				return value;
			}
			finally
			{
				hMemory.Free();
			}
		}

		public static ushort GetHeight(byte[] buffer)
		{
			if (buffer == null)
			{
				throw new ArgumentNullException("buffer");
			}
			GCHandle hMemory = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				ushort value;
				NResult.Check(NFRecordGetHeightMem(hMemory.AddrOfPinnedObject(), new UIntPtr((uint)buffer.Length), out value));
				return value;
			}
			finally
			{
				hMemory.Free();
			}
		}

		/// <summary>
		/// The two resolution readers return ushort values, like the width and height readers.
		/// </summary>
		public static ushort GetHorzResolution(byte[] buffer)
		{
			if (buffer == null)
			{
				throw new ArgumentNullException("buffer");
			}
			GCHandle hMemory = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				ushort value;
				NResult.Check(NFRecordGetHorzResolutionMem(hMemory.AddrOfPinnedObject(), new UIntPtr((uint)buffer.Length), out value));
				return value;
			}
			finally
			{
				hMemory.Free();
			}
		}

		public static ushort GetVertResolution(byte[] buffer)
		{
			if (buffer == null)
			{
				throw new ArgumentNullException("buffer");
			}
			GCHandle hMemory = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				ushort value;
				NResult.Check(NFRecordGetVertResolutionMem(hMemory.AddrOfPinnedObject(), new UIntPtr((uint)buffer.Length), out value));
				return value;
			}
			finally
			{
				hMemory.Free();
			}
		}

		/// <summary>
		/// Reads the enum-typed position field from the serialized bytes. The enum value is
		/// whatever the native call writes; it is not range-checked here.
		/// </summary>
		public static NFPosition GetPosition(byte[] buffer)
		{
			if (buffer == null)
			{
				throw new ArgumentNullException("buffer");
			}
			GCHandle hMemory = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				NFPosition value;
				NResult.Check(NFRecordGetPositionMem(hMemory.AddrOfPinnedObject(), new UIntPtr((uint)buffer.Length), out value));
				return value;
			}
			finally
			{
				hMemory.Free();
			}
		}

		public static NFImpressionType GetImpressionType(byte[] buffer)
		{
			if (buffer == null)
			{
				throw new ArgumentNullException("buffer");
			}
			GCHandle hMemory = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				NFImpressionType value;
				NResult.Check(NFRecordGetImpressionTypeMem(hMemory.AddrOfPinnedObject(), new UIntPtr((uint)buffer.Length), out value));
				return value;
			}
			finally
			{
				hMemory.Free();
			}
		}

		public static NFPatternClass GetPatternClass(byte[] buffer)
		{
			if (buffer == null)
			{
				throw new ArgumentNullException("buffer");
			}
			GCHandle hMemory = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				NFPatternClass value;
				NResult.Check(NFRecordGetPatternClassMem(hMemory.AddrOfPinnedObject(), new UIntPtr((uint)buffer.Length), out value));
				return value;
			}
			finally
			{
				hMemory.Free();
			}
		}

		/// <summary>
		/// Quality and G are the two byte-sized header fields read this way.
		/// </summary>
		public static byte GetQuality(byte[] buffer)
		{
			if (buffer == null)
			{
				throw new ArgumentNullException("buffer");
			}
			GCHandle hMemory = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				byte value;
				NResult.Check(NFRecordGetQualityMem(hMemory.AddrOfPinnedObject(), new UIntPtr((uint)buffer.Length), out value));
				return value;
			}
			finally
			{
				hMemory.Free();
			}
		}

		public static byte GetG(byte[] buffer)
		{
			if (buffer == null)
			{
				throw new ArgumentNullException("buffer");
			}
			GCHandle hMemory = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				byte value;
				NResult.Check(NFRecordGetGMem(hMemory.AddrOfPinnedObject(), new UIntPtr((uint)buffer.Length), out value));
				return value;
			}
			finally
			{
				hMemory.Free();
			}
		}

		/// <summary>
		/// Reads the ushort header field used by the CbeffProductType property, from bytes instead
		/// of a live handle.
		/// </summary>
		public static ushort GetCbeffProductType(byte[] buffer)
		{
			if (buffer == null)
			{
				throw new ArgumentNullException("buffer");
			}
			GCHandle hMemory = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				ushort value;
				NResult.Check(NFRecordGetCbeffProductTypeMem(hMemory.AddrOfPinnedObject(), new UIntPtr((uint)buffer.Length), out value));
				return value;
			}
			finally
			{
				hMemory.Free();
			}
		}

		/// <summary>
		/// The handle is not validated. The new object owns it (IsOwned is true here), so its
		/// Dispose or finalizer will free it, and the caller must not free it separately. Passing
		/// IntPtr.Zero yields an object whose every member throws ObjectDisposedException.
		/// </summary>
		public static NFRecord FromHandle(IntPtr handle)
		{
			return new NFRecord(handle);
		}

		#endregion

		#region Constructors and finalizer

		/// <summary>
		/// IntPtr.Zero means freed or never valid. The nested collections reach this field through
		/// owner.handle, so one Dispose invalidates all five views at once.
		/// </summary>
		private IntPtr handle;

		/// <summary>
		/// Every instance member and collection method calls this before touching handle.
		/// </summary>
		private void Check()
		{
			if (handle == IntPtr.Zero) throw new ObjectDisposedException(null);
		}

		/// <summary>
		/// All public constructors funnel here after their Create call has produced a handle. The
		/// five collection wrappers are built once, hold only a back-reference to this object, and
		/// are returned unchanged by the Minutiae, MinutiaeNeighbours, Cores, Deltas and
		/// DoubleCores properties.
		/// </summary>
		protected NFRecord(IntPtr handle)
		{
			this.handle = handle;
			minutiae = new MinutiaCollection(this);
			minutiaeNeighbours = new MinutiaNeighboursCollection(this);
			cores = new CoreCollection(this);
			deltas = new DeltaCollection(this);
			doubleCores = new DoubleCoreCollection(this);
		}

		/// <summary>
		/// When a subclass returns false, Dispose leaves the native record alone and also leaves
		/// handle nonzero, so the wrapper stays usable after Dispose.
		/// </summary>
		protected virtual bool IsOwned { get { return true; } }

		/// <summary>
		/// Uses flags 0, so no skip bits are set.
		/// </summary>
		public NFRecord(ushort width, ushort height, ushort horzResolution, ushort vertResolution)
			: this(width, height, horzResolution, vertResolution, 0)
		{
		}

		public NFRecord(ushort width, ushort height, ushort horzResolution, ushort vertResolution, uint flags)
			: this(Create(width, height, horzResolution, vertResolution, flags))
		{
		}

		/// <summary>
		/// Parses an existing serialized record with flags 0. A null buffer throws
		/// ArgumentNullException from Create before any object is built.
		/// </summary>
		public NFRecord(byte[] buffer)
			: this(Create(buffer, 0))
		{
		}

		public NFRecord(byte[] buffer, uint flags)
			: this(Create(buffer, flags))
		{
		}

		/// <summary>
		/// Forwards with flags 0 and hands back what the native parse reported in info.
		/// </summary>
		public NFRecord(byte[] buffer, out NFRecordInfo info)
			: this(buffer, 0, out info)
		{
		}

		public NFRecord(byte[] buffer, uint flags, out NFRecordInfo info)
			: this(Create(buffer, flags, out info))
		{
		}

		/// <summary>
		/// Dispose sets handle to zero after freeing it, so if the finalizer still runs after an
		/// explicit Dispose, it sees zero and does nothing. A non-owned handle is never freed here.
		/// </summary>
		~NFRecord()
		{
			Dispose();
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Reports the serialized size that Save() with no flags would produce.
		/// </summary>
		public int GetSize()
		{
			return GetSize(0);
		}

		/// <summary>
		/// Asks the native side how many bytes the record needs when serialized with the given
		/// flags. Save(flags) makes the same query internally.
		/// </summary>
		public int GetSize(uint flags)
		{
			Check();
			UIntPtr size;
			NResult.Check(NFRecordGetSize(handle, flags, out size));
			return (int)size.ToUInt32();
		}

		public int GetSizeV1()
		{
			return GetSizeV1(0);
		}

		/// <summary>
		/// V1 counterpart, matching the byte count SaveV1(flags) produces.
		/// </summary>
		public int GetSizeV1(uint flags)
		{
			Check();
			UIntPtr size;
			NResult.Check(NFRecordGetSizeV1(handle, flags, out size));
			return (int)size.ToUInt32();
		}

		public byte[] Save()
		{
			return Save(0);
		}

		/// <summary>
		/// Works in two steps: a size query, then a write into an array of exactly that size. For
		/// example, if the query reports 300, a 300-byte array is pinned and written, and the
		/// native call must report 300 bytes written. Any other count throws rather than returning
		/// a short or padded buffer. The array is unpinned before it is returned.
		/// </summary>
		public byte[] Save(uint flags)
		{
			Check();
			UIntPtr size;
			NResult.Check(NFRecordGetSize(handle, flags, out size));
			byte[] buffer = new byte[(int)size.ToUInt32()];
			GCHandle hMemory = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				UIntPtr savedSize;
				NResult.Check(NFRecordSaveToMemory(handle, hMemory.AddrOfPinnedObject(), size, flags, out savedSize));
				// Compares the native byte counts as UIntPtr values, before any narrowing to int.
				if (size != savedSize)
				{
					throw new Exception("Packed and calculated size of NFRecord do not match");
				}
			}
			finally
			{
				hMemory.Free();
			}
			return buffer;
		}

		public byte[] SaveV1()
		{
			return SaveV1(0);
		}

		/// <summary>
		/// Same size-then-write sequence as Save, but using the V1 size query and the V1 writer.
		/// </summary>
		public byte[] SaveV1(uint flags)
		{
			Check();
			UIntPtr size;
			NResult.Check(NFRecordGetSizeV1(handle, flags, out size));
			byte[] buffer = new byte[(int)size.ToUInt32()];
			GCHandle hMemory = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				UIntPtr savedSize;
				NResult.Check(NFRecordSaveToMemoryV1(handle, hMemory.AddrOfPinnedObject(), size, flags, out savedSize));
				if (size != savedSize)
				{
					throw new Exception("Packed and calculated size of NFRecord do not match");
				}
			}
			finally
			{
				hMemory.Free();
			}
			return buffer;
		}

		#endregion

		#region Record

		/// <summary>
		/// Exposes the raw pointer after checking it is live. The record keeps ownership, so the
		/// pointer becomes invalid once Dispose frees it.
		/// </summary>
		public IntPtr Handle
		{
			get
			{
				Check();
				return handle;
			}
		}

		/// <summary>
		/// Each read goes to the native record; nothing is cached on the managed side.
		/// </summary>
		public ushort Width
		{
			get
			{
				Check();
				ushort value;
				NResult.Check(NFRecordGetWidth(handle, out value));
				return value;
			}
		}

		public ushort Height
		{
			get
			{
				Check();
				ushort value;
				NResult.Check(NFRecordGetHeight(handle, out value));
				return value;
			}
		}

		public ushort HorzResolution
		{
			get
			{
				Check();
				ushort value;
				NResult.Check(NFRecordGetHorzResolution(handle, out value));
				return value;
			}
		}

		public ushort VertResolution
		{
			get
			{
				Check();
				ushort value;
				NResult.Check(NFRecordGetVertResolution(handle, out value));
				return value;
			}
		}

		/// <summary>
		/// The setter hands the value to the native record without checking it against the enum's
		/// defined values.
		/// </summary>
		public NFPosition Position
		{
			get
			{
				Check();
				NFPosition value;
				NResult.Check(NFRecordGetPosition(handle, out value));
				return value;
			}
			set
			{
				Check();
				NResult.Check(NFRecordSetPosition(handle, value));
			}
		}

		public NFImpressionType ImpressionType
		{
			get
			{
				Check();
				NFImpressionType value;
				NResult.Check(NFRecordGetImpressionType(handle, out value));
				return value;
			}
			set
			{
				Check();
				NResult.Check(NFRecordSetImpressionType(handle, value));
			}
		}

		public NFPatternClass PatternClass
		{
			get
			{
				Check();
				NFPatternClass value;
				NResult.Check(NFRecordGetPatternClass(handle, out value));
				return value;
			}
			set
			{
				Check();
				NResult.Check(NFRecordSetPatternClass(handle, value));
			}
		}

		/// <summary>
		/// The setter takes the full byte range; the native setter's result code decides whether a
		/// value is accepted.
		/// </summary>
		public byte Quality
		{
			get
			{
				Check();
				byte value;
				NResult.Check(NFRecordGetQuality(handle, out value));
				return value;
			}
			set
			{
				Check();
				NResult.Check(NFRecordSetQuality(handle, value));
			}
		}

		/// <summary>
		/// Another byte field forwarded to the native getter and setter in the same way as Quality.
		/// </summary>
		public byte G
		{
			get
			{
				Check();
				byte value;
				NResult.Check(NFRecordGetG(handle, out value));
				return value;
			}
			set
			{
				Check();
				NResult.Check(NFRecordSetG(handle, value));
			}
		}

		/// <summary>
		/// Read-write here, and also readable from serialized bytes through the static
		/// GetCbeffProductType.
		/// </summary>
		public ushort CbeffProductType
		{
			get
			{
				Check();
				ushort value;
				NResult.Check(NFRecordGetCbeffProductType(handle, out value));
				return value;
			}
			set
			{
				Check();
				NResult.Check(NFRecordSetCbeffProductType(handle, value));
			}
		}

		/// <summary>
		/// Unlike the dimensions, this can be changed after the record is created.
		/// </summary>
		public NFRidgeCountsType RidgeCountsType
		{
			get
			{
				Check();
				NFRidgeCountsType value;
				NResult.Check(NFRecordGetRidgeCountsType(handle, out value));
				return value;
			}
			set
			{
				Check();
				NResult.Check(NFRecordSetRidgeCountsType(handle, value));
			}
		}

		/// <summary>
		/// Read and written on the native record without any managed-side check.
		/// </summary>
		public NFMinutiaFormat MinutiaFormat
		{
			get
			{
				Check();
				NFMinutiaFormat value;
				NResult.Check(NFRecordGetMinutiaFormat(handle, out value));
				return value;
			}
			set
			{
				Check();
				NResult.Check(NFRecordSetMinutiaFormat(handle, value));
			}
		}

		#endregion

		#region Minutiae

		#region DLLImports

		/// <summary>
		/// Feature arrays live only in native memory. Each collection below reads and writes
		/// through these calls on the owner's handle.
		/// </summary>
		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordGetMinutiaCount(IntPtr hRecord, out int value);

		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordGetMinutia(IntPtr hRecord, int index, out NFMinutia value);
		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordSetMinutia(IntPtr hRecord, int index, [In]ref NFMinutia value);

		/// <summary>
		/// Has no length parameter, so the destination must already have room for the current
		/// minutia count. CopyTo makes sure of this with its bounds check.
		/// </summary>
		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordGetMinutiae(IntPtr hRecord, IntPtr arMinutiae);

		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordGetMinutiaCapacity(IntPtr hRecord, out int value);
		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordSetMinutiaCapacity(IntPtr hRecord, int value);

		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordAddMinutia(IntPtr hRecord, [In]ref NFMinutia value);
		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordInsertMinutia(IntPtr hRecord, int index, [In]ref NFMinutia value);
		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordRemoveMinutia(IntPtr hRecord, int index);
		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordClearMinutiae(IntPtr hRecord);

		#endregion

		/// <summary>
		/// Assigned once in the protected constructor and never replaced.
		/// </summary>
		private MinutiaCollection minutiae;

		/// <summary>
		/// An IList view over the native minutiae with no local storage. Count, indexing and
		/// enumeration all query the native record on each call. Removal by value, Contains and
		/// IndexOf are not supported.
		/// </summary>
		public sealed class MinutiaCollection : IList
		{
			#region Constructors

			NFRecord owner;
			/// <summary>
			/// Counts successful changes so that enumerators can detect edits made after they were
			/// created. It is internal rather than private because MinutiaNeighboursCollection
			/// reads it and increments it when a neighbour is set.
			/// </summary>
			internal int version;

			#region MinutiaCollectionEnumerator

			/// <summary>
			/// Fetches items lazily through the indexer. The count and version are captured once
			/// when the enumerator is constructed.
			/// </summary>
			private sealed class MinutiaCollectionEnumerator : IEnumerator
			{
				MinutiaCollection collection;
				/// <summary>
				/// −1 means before the first item. Equal to count means past the end.
				/// </summary>
				int index = -1;
				int count;
				NFMinutia current;
				int version;

				public MinutiaCollectionEnumerator(MinutiaCollection collection)
				{
					this.collection = collection;
					this.count = collection.Count;
					this.version = collection.version;
				}

				public void Reset()
				{
					if (this.collection.version != this.version)
						throw new InvalidOperationException();
					this.index = -1;
				}

				public object Current
				{
					get
					{
						// Throws both before the first MoveNext and after MoveNext has returned
						// false.
						if (this.index == -1 || this.index == this.count)
							throw new InvalidOperationException();
						return this.current;
					}
				}

				/// <summary>
				/// Fails once the collection's version has changed since construction. The index
				/// stops at count and never goes past it. Example with count 2: index goes −1→0
				/// (fetch, true), 0→1 (fetch, true), 1→2 (false), and any further calls stay at 2
				/// and return false.
				/// </summary>
				public bool MoveNext()
				{
					if (this.collection.version != this.version)
						throw new InvalidOperationException();
					if (this.index != this.count)
					{
						this.index++;
					}
					if (this.index != this.count)
					{
						this.current = this.collection[this.index];
						return true;
					}
					return false;
				}
			}

			#endregion

			/// <summary>
			/// Only NFRecord's constructor creates these, so every instance has a non-null owner.
			/// </summary>
			internal MinutiaCollection(NFRecord owner)
			{
				this.owner = owner;
			}

			#endregion

			#region Public methods

			/// <summary>
			/// The version is bumped only after NResult.Check succeeds. A failed insert therefore
			/// throws before version++, and open enumerators stay valid.
			/// </summary>
			public void Insert(int index, NFMinutia value)
			{
				owner.Check();
				NResult.Check(NFRecordInsertMinutia(owner.handle, index, ref value));
				version++;
			}

			public int Add(NFMinutia value)
			{
				owner.Check();
				NResult.Check(NFRecordAddMinutia(owner.handle, ref value));
				version++;
				// This returns the new item's index: the count, read back from the native record, less one.
				return Count - 1;
			}

			/// <summary>
			/// The typed overload routes to the explicit ICollection.CopyTo, so both share the same
			/// cast, bounds check and pinning.
			/// </summary>
			public void CopyTo(NFMinutia[] array, int index)
			{
				((ICollection)this).CopyTo(array, index);
			}

			#endregion

			#region Public properties

			/// <summary>
			/// Both the getter and setter go straight to the native record. Changing the capacity
			/// does not touch version, so enumerators survive it.
			/// </summary>
			public int Capacity
			{
				get
				{
					owner.Check();
					int value;
					NResult.Check(NFRecordGetMinutiaCapacity(owner.handle, out value));
					return value;
				}
				set
				{
					owner.Check();
					NResult.Check(NFRecordSetMinutiaCapacity(owner.handle, value));
				}
			}

			/// <summary>
			/// There is no managed bounds check. The index goes straight to the native call, and an
			/// error code it returns is thrown by NResult.Check.
			/// </summary>
			public NFMinutia this[int index]
			{
				get
				{
					owner.Check();
					NFMinutia value;
					NResult.Check(NFRecordGetMinutia(owner.handle, index, out value));
					return value;
				}
				set
				{
					owner.Check();
					NResult.Check(NFRecordSetMinutia(owner.handle, index, ref value));
					// Even replacing an item in place bumps version, so any enumerator already
					// created throws on its next MoveNext or Reset.
					version++;
				}
			}

			#endregion

			#region Explicit Interface Implementaions

			#region IList

			bool IList.IsReadOnly
			{
				get { return false; }
			}

			/// <summary>
			/// The setter casts the object, so a value of any other type throws
			/// InvalidCastException before the native call.
			/// </summary>
			object IList.this[int index]
			{
				get
				{
					return this[index];
				}
				set
				{
					this[index] = (NFMinutia)value;
				}
			}

			/// <summary>
			/// Public even though it implements IList, so callers can remove by index without
			/// casting.
			/// </summary>
			public void RemoveAt(int index)
			{
				owner.Check();
				NResult.Check(NFRecordRemoveMinutia(owner.handle, index));
				version++;
			}

			void IList.Insert(int index, object value)
			{
				Insert(index, (NFMinutia)value);
			}

			/// <summary>
			/// Removal by value, Contains and IndexOf all throw. There is no equality search over
			/// the native items.
			/// </summary>
			void IList.Remove(object value)
			{
				throw new NotSupportedException();
			}

			bool IList.Contains(object value)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// Bumps version like the other mutators, so enumerators created before the clear stop
			/// working.
			/// </summary>
			public void Clear()
			{
				owner.Check();
				NResult.Check(NFRecordClearMinutiae(owner.handle));
				version++;
			}

			int IList.IndexOf(object value)
			{
				throw new NotSupportedException();
			}

			int IList.Add(object value)
			{
				return Add((NFMinutia)value);
			}

			#endregion

			#region ICollection

			bool IList.IsFixedSize
			{
				get { return false; }
			}

			bool ICollection.IsSynchronized
			{
				get { return false; }
			}

			/// <summary>
			/// Queried from native code on every access. Add's return value, each new enumerator
			/// and the CopyTo bounds check each make a separate call here.
			/// </summary>
			public int Count
			{
				get
				{
					owner.Check();
					int value;
					NResult.Check(NFRecordGetMinutiaCount(owner.handle, out value));
					return value;
				}
			}

			/// <summary>
			/// The disposed check comes from Count, which calls owner.Check before anything is
			/// pinned.
			/// </summary>
			void ICollection.CopyTo(Array array, int index)
			{
				if (array == null)
				{
					throw new ArgumentNullException("array");
				}

				// Any array that is not an NFMinutia[] fails this cast with InvalidCastException.
				NFMinutia[] data = (NFMinutia[])array;

				// Example: with Count 10 and index 5, the copy needs 15 slots, so an array of
				// length 12 throws ArgumentException.
				if (index + Count > array.Length)
				{
					throw new ArgumentException("Index plus count is greater than length of the array");
				}

				GCHandle hMemory = GCHandle.Alloc(data, GCHandleType.Pinned);
				try
				{
					// The destination address is the pinned base plus index times the marshalled
					// element size. For index 2 and element size S, the native side starts writing
					// 2·S bytes into the array.
					NResult.Check(NFRecordGetMinutiae(owner.handle, (IntPtr)((long)hMemory.AddrOfPinnedObject()
						+ (long)index * Marshal.SizeOf(typeof(NFMinutia)))));
				}
				finally
				{
					hMemory.Free();
				}
			}

			/// <summary>
			/// Returns the view itself as the lock object. IsSynchronized reports false, so callers
			/// must lock themselves.
			/// </summary>
			object ICollection.SyncRoot
			{
				get { return this; }
			}

			#endregion

			#region IEnumerable

			public IEnumerator GetEnumerator()
			{
				return new MinutiaCollectionEnumerator(this);
			}

			#endregion

			#endregion
		}

		/// <summary>
		/// Returns the shared instance without checking the handle. A disposed record's collection
		/// throws only when one of its members is used.
		/// </summary>
		public MinutiaCollection Minutiae
		{
			get
			{
				return minutiae;
			}
		}

		#endregion

		#region MinutiaeNeighbours

		#region DLLImports

		/// <summary>
		/// Neighbour functions are keyed by minutia index first, then by the neighbour's position
		/// within that minutia's list.
		/// </summary>
		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordGetMinutiaNeighbourCount(IntPtr hRecord, int minutiaIndex, out int value);

		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordGetMinutiaNeighbour(IntPtr hRecord, int minutiaIndex, int index, out NFMinutiaNeighbour value);
		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordSetMinutiaNeighbour(IntPtr hRecord, int minutiaIndex, int index, [In]ref NFMinutiaNeighbour value);

		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordGetMinutiaNeighbours(IntPtr hRecord, int minutiaIndex,
			IntPtr arMinutiaNeighbours);

		#endregion

		private MinutiaNeighboursCollection minutiaeNeighbours;

		/// <summary>
		/// A read-only IList in which item i is the whole array of neighbours of minutia i, so
		/// Count equals the minutia count. It has no version counter of its own and uses the
		/// minutiae collection's counter instead.
		/// </summary>
		public sealed class MinutiaNeighboursCollection : IList
		{
			#region Constructors

			NFRecord owner;

			#region MinutiaNeighboursCollectionEnumerator

			private sealed class MinutiaNeighboursCollectionEnumerator : IEnumerator
			{
				MinutiaNeighboursCollection collection;
				int index = -1;
				int count;
				/// <summary>
				/// Holds an array rather than a single item, because each item is one minutia's
				/// full neighbour list.
				/// </summary>
				NFMinutiaNeighbour[] current;
				int version;

				public MinutiaNeighboursCollectionEnumerator(MinutiaNeighboursCollection collection)
				{
					this.collection = collection;
					this.count = collection.Count;
					// Tracks the minutiae version, so adding, removing or setting any minutia, or
					// setting a neighbour, invalidates this enumerator.
					this.version = collection.owner.minutiae.version;
				}

				public void Reset()
				{
					if (this.collection.owner.minutiae.version != this.version)
						throw new InvalidOperationException();
					this.index = -1;
				}

				public object Current
				{
					get
					{
						if (this.index == -1 || this.index == this.count)
							throw new InvalidOperationException();
						return this.current;
					}
				}

				public bool MoveNext()
				{
					if (this.collection.owner.minutiae.version != this.version)
						throw new InvalidOperationException();
					if (this.index != this.count)
					{
						this.index++;
					}
					if (this.index != this.count)
					{
						this.current = this.collection[this.index];
						return true;
					}
					return false;
				}
			}

			#endregion

			internal MinutiaNeighboursCollection(NFRecord owner)
			{
				this.owner = owner;
			}

			#endregion

			#region Public methods

			/// <summary>
			/// Returns how many neighbours the given minutia has, straight from the native record.
			/// </summary>
			public int GetCount(int minutiaIndex)
			{
				owner.Check();
				int value;
				NResult.Check(NFRecordGetMinutiaNeighbourCount(owner.handle, minutiaIndex, out value));
				return value;
			}

			#endregion

			#region Public properties

			/// <summary>
			/// This is the one writable path in this view. The native setter changes a single
			/// neighbour, and the setter then bumps minutiae.version so enumerators over either
			/// collection notice the change.
			/// </summary>
			public NFMinutiaNeighbour this[int minutiaIndex, int index]
			{
				get
				{
					owner.Check();
					NFMinutiaNeighbour value;
					NResult.Check(NFRecordGetMinutiaNeighbour(owner.handle, minutiaIndex, index, out value));
					return value;
				}
				set
				{
					owner.Check();
					NResult.Check(NFRecordSetMinutiaNeighbour(owner.handle, minutiaIndex, index, ref value));
					owner.minutiae.version++;
				}
			}

			/// <summary>
			/// Sizes the result array with GetCount, which also performs the disposed check, and
			/// then has the native side fill the pinned array in one call. Example: a minutia with
			/// 4 neighbours yields a 4-element array; one with none yields an empty array.
			/// </summary>
			public NFMinutiaNeighbour[] this[int minutiaIndex]
			{
				get
				{
					NFMinutiaNeighbour[] data = new NFMinutiaNeighbour[GetCount(minutiaIndex)];

					GCHandle hMemory = GCHandle.Alloc(data, GCHandleType.Pinned);
					try
					{
						NResult.Check(NFRecordGetMinutiaNeighbours(owner.handle, minutiaIndex, hMemory.AddrOfPinnedObject()));
						return data;
					}
					finally
					{
						hMemory.Free();
					}
				}
			}

			#endregion

			#region Explicit Interface Implementaions

			#region IList

			/// <summary>
			/// Read-only and fixed-size as an IList. The typed two-index setter above can still
			/// write individual neighbours.
			/// </summary>
			bool IList.IsReadOnly
			{
				get { return true; }
			}

			/// <summary>
			/// The getter returns an NFMinutiaNeighbour[] boxed as object. Assigning through IList
			/// always throws.
			/// </summary>
			object IList.this[int index]
			{
				get
				{
					return this[index];
				}
				set
				{
					throw new NotSupportedException();
				}
			}

			/// <summary>
			/// Every IList mutator here throws, because the list's length is tied to the minutiae
			/// collection.
			/// </summary>
			void IList.RemoveAt(int index)
			{
				throw new NotSupportedException();
			}

			void IList.Insert(int index, object value)
			{
				throw new NotSupportedException();
			}

			void IList.Remove(object value)
			{
				throw new NotSupportedException();
			}

			bool IList.Contains(object value)
			{
				throw new NotSupportedException();
			}

			void IList.Clear()
			{
				throw new NotSupportedException();
			}

			int IList.IndexOf(object value)
			{
				throw new NotSupportedException();
			}

			int IList.Add(object value)
			{
				throw new NotSupportedException();
			}

			#endregion

			#region ICollection

			bool IList.IsFixedSize
			{
				get { return true; }
			}

			bool ICollection.IsSynchronized
			{
				get { return false; }
			}

			/// <summary>
			/// Delegates to the minutiae collection, so it makes the same native count call each
			/// time.
			/// </summary>
			public int Count
			{
				get
				{
					return owner.minutiae.Count;
				}
			}

			/// <summary>
			/// Not supported here, unlike the other four collections, whose CopyTo does a bulk
			/// native copy.
			/// </summary>
			void ICollection.CopyTo(Array array, int index)
			{
				throw new NotSupportedException();
			}

			object ICollection.SyncRoot
			{
				get { return this; }
			}

			#endregion

			#region IEnumerable

			public IEnumerator GetEnumerator()
			{
				return new MinutiaNeighboursCollectionEnumerator(this);
			}

			#endregion

			#endregion
		}

		/// <summary>
		/// Returns the single view built in the constructor.
		/// </summary>
		public MinutiaNeighboursCollection MinutiaeNeighbours
		{
			get
			{
				return minutiaeNeighbours;
			}
		}

		#endregion

		#region Cores

		#region DLLImports

		/// <summary>
		/// Core functions mirror the minutia set: count, item get/set, bulk get, capacity, add,
		/// insert, remove and clear.
		/// </summary>
		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordGetCoreCount(IntPtr hRecord, out int value);

		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordGetCore(IntPtr hRecord, int index, out NFCore value);
		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordSetCore(IntPtr hRecord, int index, [In]ref NFCore value);

		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordGetCores(IntPtr hRecord, IntPtr arCores);

		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordGetCoreCapacity(IntPtr hRecord, out int value);
		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordSetCoreCapacity(IntPtr hRecord, int value);

		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordAddCore(IntPtr hRecord, [In]ref NFCore value);
		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordInsertCore(IntPtr hRecord, int index, [In]ref NFCore value);
		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordRemoveCore(IntPtr hRecord, int index);
		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordClearCores(IntPtr hRecord);

		#endregion

		private CoreCollection cores;

		/// <summary>
		/// Works the same way as MinutiaCollection but stores NFCore items. Its version is private
		/// because no other view reads or bumps it.
		/// </summary>
		public sealed class CoreCollection : IList
		{
			#region Constructors

			NFRecord owner;
			private int version;

			#region CoreCollectionEnumerator

			/// <summary>
			/// Captures the count and version when created and fetches each core through the
			/// indexer as MoveNext advances.
			/// </summary>
			private sealed class CoreCollectionEnumerator : IEnumerator
			{
				CoreCollection collection;
				int index = -1;
				int count;
				NFCore current;
				int version;

				public CoreCollectionEnumerator(CoreCollection collection)
				{
					this.collection = collection;
					this.count = collection.Count;
					this.version = collection.version;
				}

				public void Reset()
				{
					if (this.collection.version != this.version)
						throw new InvalidOperationException();
					this.index = -1;
				}

				public object Current
				{
					get
					{
						if (this.index == -1 || this.index == this.count)
							throw new InvalidOperationException();
						return this.current;
					}
				}

				/// <summary>
				/// Checks the version first, so a change made mid-loop throws even on the call that
				/// would have returned false.
				/// </summary>
				public bool MoveNext()
				{
					if (this.collection.version != this.version)
						throw new InvalidOperationException();
					if (this.index != this.count)
					{
						this.index++;
					}
					if (this.index != this.count)
					{
						this.current = this.collection[this.index];
						return true;
					}
					return false;
				}
			}

			#endregion

			internal CoreCollection(NFRecord owner)
			{
				this.owner = owner;
			}

			#endregion

			#region Public methods

			/// <summary>
			/// Version changes only after the native insert reports success.
			/// </summary>
			public void Insert(int index, NFCore value)
			{
				owner.Check();
				NResult.Check(NFRecordInsertCore(owner.handle, index, ref value));
				version++;
			}

			/// <summary>
			/// Returns Count − 1 read back after the add. For example, if two cores existed, the
			/// new one is at index 2.
			/// </summary>
			public int Add(NFCore value)
			{
				owner.Check();
				NResult.Check(NFRecordAddCore(owner.handle, ref value));
				version++;
				return Count - 1;
			}

			public void CopyTo(NFCore[] array, int index)
			{
				((ICollection)this).CopyTo(array, index);
			}

			#endregion

			#region Public properties

			/// <summary>
			/// The capacity lives on the native side. Setting it leaves version unchanged.
			/// </summary>
			public int Capacity
			{
				get
				{
					owner.Check();
					int value;
					NResult.Check(NFRecordGetCoreCapacity(owner.handle, out value));
					return value;
				}
				set
				{
					owner.Check();
					NResult.Check(NFRecordSetCoreCapacity(owner.handle, value));
				}
			}

			/// <summary>
			/// The index is passed unchecked to native code, and a failure code surfaces from
			/// NResult.Check.
			/// </summary>
			public NFCore this[int index]
			{
				get
				{
					owner.Check();
					NFCore value;
					NResult.Check(NFRecordGetCore(owner.handle, index, out value));
					return value;
				}
				set
				{
					owner.Check();
					NResult.Check(NFRecordSetCore(owner.handle, index, ref value));
					version++;
				}
			}

			#endregion

			#region Explicit Interface Implementaions

			#region IList

			bool IList.IsReadOnly
			{
				get { return false; }
			}

			object IList.this[int index]
			{
				get
				{
					return this[index];
				}
				set
				{
					this[index] = (NFCore)value;
				}
			}

			public void RemoveAt(int index)
			{
				owner.Check();
				NResult.Check(NFRecordRemoveCore(owner.handle, index));
				version++;
			}

			void IList.Insert(int index, object value)
			{
				Insert(index, (NFCore)value);
			}

			void IList.Remove(object value)
			{
				throw new NotSupportedException();
			}

			bool IList.Contains(object value)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// Empties the native cores and invalidates all open enumerators.
			/// </summary>
			public void Clear()
			{
				owner.Check();
				NResult.Check(NFRecordClearCores(owner.handle));
				version++;
			}

			int IList.IndexOf(object value)
			{
				throw new NotSupportedException();
			}

			int IList.Add(object value)
			{
				return Add((NFCore)value);
			}

			#endregion

			#region ICollection

			bool IList.IsFixedSize
			{
				get { return false; }
			}

			bool ICollection.IsSynchronized
			{
				get { return false; }
			}

			public int Count
			{
				get
				{
					owner.Check();
					int value;
					NResult.Check(NFRecordGetCoreCount(owner.handle, out value));
					return value;
				}
			}

			/// <summary>
			/// Casts to NFCore[], checks that index plus Count fits within the array's length, then
			/// pins the array and points the native bulk read at element index.
			/// </summary>
			void ICollection.CopyTo(Array array, int index)
			{
				if (array == null)
				{
					throw new ArgumentNullException("array");
				}

				NFCore[] data = (NFCore[])array;

				if (index + Count > array.Length)
				{
					throw new ArgumentException("Index plus count is greater than length of the array");
				}

				GCHandle hMemory = GCHandle.Alloc(data, GCHandleType.Pinned);
				try
				{
					// Offset example: index 3 starts the write 3 × Marshal.SizeOf(NFCore) bytes
					// past the pinned base.
					NResult.Check(NFRecordGetCores(owner.handle, (IntPtr)((long)hMemory.AddrOfPinnedObject()
						+ (long)index * Marshal.SizeOf(typeof(NFCore)))));
				}
				finally
				{
					hMemory.Free();
				}
			}

			object ICollection.SyncRoot
			{
				get { return this; }
			}

			#endregion

			#region IEnumerable

			public IEnumerator GetEnumerator()
			{
				return new CoreCollectionEnumerator(this);
			}

			#endregion

			#endregion
		}

		/// <summary>
		/// The same CoreCollection instance is returned for the record's whole lifetime.
		/// </summary>
		public CoreCollection Cores
		{
			get
			{
				return cores;
			}
		}

		#endregion

		#region Deltas

		#region DLLImports

		/// <summary>
		/// Delta functions mirror the core and minutia sets one for one.
		/// </summary>
		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordGetDeltaCount(IntPtr hRecord, out int value);

		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordGetDelta(IntPtr hRecord, int index, out NFDelta value);
		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordSetDelta(IntPtr hRecord, int index, [In]ref NFDelta value);

		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordGetDeltas(IntPtr hRecord, IntPtr arDeltas);

		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordGetDeltaCapacity(IntPtr hRecord, out int pValue);
		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordSetDeltaCapacity(IntPtr hRecord, int value);

		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordAddDelta(IntPtr hRecord, [In]ref NFDelta value);
		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordInsertDelta(IntPtr hRecord, int index, [In]ref NFDelta value);
		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordRemoveDelta(IntPtr hRecord, int index);
		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordClearDeltas(IntPtr hRecord);

		#endregion

		private DeltaCollection deltas;

		/// <summary>
		/// An IList view over the native deltas, built like CoreCollection, with its own private
		/// version.
		/// </summary>
		public sealed class DeltaCollection : IList
		{
			#region Constructors

			NFRecord owner;
			private int version;

			#region DeltaCollectionEnumerator

			private sealed class DeltaCollectionEnumerator : IEnumerator
			{
				DeltaCollection collection;
				int index = -1;
				int count;
				NFDelta current;
				int version;

				/// <summary>
				/// The count read here is fixed for this enumerator; later changes are detected
				/// through version, not by re-reading the count.
				/// </summary>
				public DeltaCollectionEnumerator(DeltaCollection collection)
				{
					this.collection = collection;
					this.count = collection.Count;
					this.version = collection.version;
				}

				public void Reset()
				{
					if (this.collection.version != this.version)
						throw new InvalidOperationException();
					this.index = -1;
				}

				public object Current
				{
					get
					{
						if (this.index == -1 || this.index == this.count)
							throw new InvalidOperationException();
						return this.current;
					}
				}

				/// <summary>
				/// Throws InvalidOperationException if any insert, add, set, remove or clear on the
				/// deltas has completed since construction.
				/// </summary>
				public bool MoveNext()
				{
					if (this.collection.version != this.version)
						throw new InvalidOperationException();
					if (this.index != this.count)
					{
						this.index++;
					}
					if (this.index != this.count)
					{
						this.current = this.collection[this.index];
						return true;
					}
					return false;
				}
			}

			#endregion

			internal DeltaCollection(NFRecord owner)
			{
				this.owner = owner;
			}

			#endregion

			#region Public methods

			/// <summary>
			/// No local copy is kept; the delta exists only in the native record after this call.
			/// </summary>
			public void Insert(int index, NFDelta value)
			{
				owner.Check();
				NResult.Check(NFRecordInsertDelta(owner.handle, index, ref value));
				version++;
			}

			/// <summary>
			/// The index returned comes from a fresh native count taken after the add.
			/// </summary>
			public int Add(NFDelta value)
			{
				owner.Check();
				NResult.Check(NFRecordAddDelta(owner.handle, ref value));
				version++;
				return Count - 1;
			}

			public void CopyTo(NFDelta[] array, int index)
			{
				((ICollection)this).CopyTo(array, index);
			}

			#endregion

			#region Public properties

			/// <summary>
			/// Getting and setting capacity both call native code and do not affect enumerators.
			/// </summary>
			public int Capacity
			{
				get
				{
					owner.Check();
					int value;
					NResult.Check(NFRecordGetDeltaCapacity(owner.handle, out value));
					return value;
				}
				set
				{
					owner.Check();
					NResult.Check(NFRecordSetDeltaCapacity(owner.handle, value));
				}
			}

			/// <summary>
			/// Each get returns what the native getter writes for that index; nothing is cached.
			/// </summary>
			public NFDelta this[int index]
			{
				get
				{
					owner.Check();
					NFDelta value;
					NResult.Check(NFRecordGetDelta(owner.handle, index, out value));
					return value;
				}
				set
				{
					owner.Check();
					NResult.Check(NFRecordSetDelta(owner.handle, index, ref value));
					version++;
				}
			}

			#endregion

			#region Explicit Interface Implementaions

			#region IList

			bool IList.IsReadOnly
			{
				get { return false; }
			}

			object IList.this[int index]
			{
				get
				{
					return this[index];
				}
				set
				{
					this[index] = (NFDelta)value;
				}
			}

			/// <summary>
			/// A failed native remove throws before version changes.
			/// </summary>
			public void RemoveAt(int index)
			{
				owner.Check();
				NResult.Check(NFRecordRemoveDelta(owner.handle, index));
				version++;
			}

			void IList.Insert(int index, object value)
			{
				Insert(index, (NFDelta)value);
			}

			void IList.Remove(object value)
			{
				throw new NotSupportedException();
			}

			bool IList.Contains(object value)
			{
				throw new NotSupportedException();
			}

			public void Clear()
			{
				owner.Check();
				NResult.Check(NFRecordClearDeltas(owner.handle));
				version++;
			}

			int IList.IndexOf(object value)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// IList.Add casts the object to NFDelta and returns the same index as the typed Add.
			/// </summary>
			int IList.Add(object value)
			{
				return Add((NFDelta)value);
			}

			#endregion

			#region ICollection

			bool IList.IsFixedSize
			{
				get { return false; }
			}

			bool ICollection.IsSynchronized
			{
				get { return false; }
			}

			public int Count
			{
				get
				{
					owner.Check();
					int value;
					NResult.Check(NFRecordGetDeltaCount(owner.handle, out value));
					return value;
				}
			}

			/// <summary>
			/// The same cast, bounds check and pinned offset copy as the other collections, using
			/// Marshal.SizeOf(NFDelta) for the stride.
			/// </summary>
			void ICollection.CopyTo(Array array, int index)
			{
				if (array == null)
				{
					throw new ArgumentNullException("array");
				}

				NFDelta[] data = (NFDelta[])array;

				if (index + Count > array.Length)
				{
					throw new ArgumentException("Index plus count is greater than length of the array");
				}

				GCHandle hMemory = GCHandle.Alloc(data, GCHandleType.Pinned);
				try
				{
					NResult.Check(NFRecordGetDeltas(owner.handle, (IntPtr)((long)hMemory.AddrOfPinnedObject()
						+ (long)index * Marshal.SizeOf(typeof(NFDelta)))));
				}
				finally
				{
					hMemory.Free();
				}
			}

			object ICollection.SyncRoot
			{
				get { return this; }
			}

			#endregion

			#region IEnumerable

			public IEnumerator GetEnumerator()
			{
				return new DeltaCollectionEnumerator(this);
			}

			#endregion

			#endregion
		}

		/// <summary>
		/// Returns the shared instance without a disposed check.
		/// </summary>
		public DeltaCollection Deltas
		{
			get
			{
				return deltas;
			}
		}

		#endregion

		#region DoubleCores

		#region DLLImports

		/// <summary>
		/// Double-core functions mirror the delta set.
		/// </summary>
		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordGetDoubleCoreCount(IntPtr hRecord, out int value);

		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordGetDoubleCore(IntPtr hRecord, int index, out NFDoubleCore value);
		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordSetDoubleCore(IntPtr hRecord, int index, [In]ref NFDoubleCore value);

		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordGetDoubleCores(IntPtr hRecord, IntPtr arDoubleCores);

		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordGetDoubleCoreCapacity(IntPtr hRecord, out int pValue);
		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordSetDoubleCoreCapacity(IntPtr hRecord, int value);

		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordAddDoubleCore(IntPtr hRecord, [In]ref NFDoubleCore value);
		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordInsertDoubleCore(IntPtr hRecord, int index, [In]ref NFDoubleCore value);
		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordRemoveDoubleCore(IntPtr hRecord, int index);
		[DllImport(NFRecord.DllName)]
		private static extern int NFRecordClearDoubleCores(IntPtr hRecord);

		#endregion

		private DoubleCoreCollection doubleCores;

		/// <summary>
		/// The last of the four editable feature views. It follows the same native-backed pattern,
		/// with its own private version counter.
		/// </summary>
		public sealed class DoubleCoreCollection : IList
		{
			#region Constructors

			NFRecord owner;
			private int version;

			#region DoubleCoreCollectionEnumerator

			private sealed class DoubleCoreCollectionEnumerator : IEnumerator
			{
				DoubleCoreCollection collection;
				int index = -1;
				int count;
				NFDoubleCore current;
				int version;

				/// <summary>
				/// Snapshots the double-core count and version. Items are fetched one at a time as
				/// iteration advances.
				/// </summary>
				public DoubleCoreCollectionEnumerator(DoubleCoreCollection collection)
				{
					this.collection = collection;
					this.count = collection.Count;
					this.version = collection.version;
				}

				public void Reset()
				{
					if (this.collection.version != this.version)
						throw new InvalidOperationException();
					this.index = -1;
				}

				public object Current
				{
					get
					{
						if (this.index == -1 || this.index == this.count)
							throw new InvalidOperationException();
						return this.current;
					}
				}

				/// <summary>
				/// The version check comes first, so edits made during iteration throw at the next
				/// step.
				/// </summary>
				public bool MoveNext()
				{
					if (this.collection.version != this.version)
						throw new InvalidOperationException();
					if (this.index != this.count)
					{
						this.index++;
					}
					if (this.index != this.count)
					{
						this.current = this.collection[this.index];
						return true;
					}
					return false;
				}
			}

			#endregion

			internal DoubleCoreCollection(NFRecord owner)
			{
				this.owner = owner;
			}

			#endregion

			#region Public methods

			/// <summary>
			/// The insert index goes straight to native code, and version is bumped only on
			/// success.
			/// </summary>
			public void Insert(int index, NFDoubleCore value)
			{
				owner.Check();
				NResult.Check(NFRecordInsertDoubleCore(owner.handle, index, ref value));
				version++;
			}

			/// <summary>
			/// Returns the new item's index, taken as the native count after the add minus one.
			/// </summary>
			public int Add(NFDoubleCore value)
			{
				owner.Check();
				NResult.Check(NFRecordAddDoubleCore(owner.handle, ref value));
				version++;
				return Count - 1;
			}

			public void CopyTo(NFDoubleCore[] array, int index)
			{
				((ICollection)this).CopyTo(array, index);
			}

			#endregion

			#region Public properties

			/// <summary>
			/// Native capacity get and set. Neither changes version.
			/// </summary>
			public int Capacity
			{
				get
				{
					owner.Check();
					int value;
					NResult.Check(NFRecordGetDoubleCoreCapacity(owner.handle, out value));
					return value;
				}
				set
				{
					owner.Check();
					NResult.Check(NFRecordSetDoubleCoreCapacity(owner.handle, value));
				}
			}

			/// <summary>
			/// The setter bumps version even when the new value equals the old one.
			/// </summary>
			public NFDoubleCore this[int index]
			{
				get
				{
					owner.Check();
					NFDoubleCore value;
					NResult.Check(NFRecordGetDoubleCore(owner.handle, index, out value));
					return value;
				}
				set
				{
					owner.Check();
					NResult.Check(NFRecordSetDoubleCore(owner.handle, index, ref value));
					version++;
				}
			}

			#endregion

			#region Explicit Interface Implementaions

			#region IList

			bool IList.IsReadOnly
			{
				get { return false; }
			}

			object IList.this[int index]
			{
				get
				{
					return this[index];
				}
				set
				{
					this[index] = (NFDoubleCore)value;
				}
			}

			/// <summary>
			/// Removes by index only, because removal by value is not supported.
			/// </summary>
			public void RemoveAt(int index)
			{
				owner.Check();
				NResult.Check(NFRecordRemoveDoubleCore(owner.handle, index));
				version++;
			}

			void IList.Insert(int index, object value)
			{
				Insert(index, (NFDoubleCore)value);
			}

			void IList.Remove(object value)
			{
				throw new NotSupportedException();
			}

			bool IList.Contains(object value)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// Clears the native double cores and bumps version.
			/// </summary>
			public void Clear()
			{
				owner.Check();
				NResult.Check(NFRecordClearDoubleCores(owner.handle));
				version++;
			}

			int IList.IndexOf(object value)
			{
				throw new NotSupportedException();
			}

			int IList.Add(object value)
			{
				return Add((NFDoubleCore)value);
			}

			#endregion

			#region ICollection

			bool IList.IsFixedSize
			{
				get { return false; }
			}

			bool ICollection.IsSynchronized
			{
				get { return false; }
			}

			public int Count
			{
				get
				{
					owner.Check();
					int value;
					NResult.Check(NFRecordGetDoubleCoreCount(owner.handle, out value));
					return value;
				}
			}

			/// <summary>
			/// For an empty collection, Count is 0, so any index up to the array's length passes
			/// the check before the native copy.
			/// </summary>
			void ICollection.CopyTo(Array array, int index)
			{
				if (array == null)
				{
					throw new ArgumentNullException("array");
				}

				NFDoubleCore[] data = (NFDoubleCore[])array;

				if (index + Count > array.Length)
				{
					throw new ArgumentException("Index plus count is greater than length of the array");
				}

				GCHandle hMemory = GCHandle.Alloc(data, GCHandleType.Pinned);
				try
				{
					// The stride is Marshal.SizeOf(NFDoubleCore), the marshalled size of one
					// element.
					NResult.Check(NFRecordGetDoubleCores(owner.handle, (IntPtr)((long)hMemory.AddrOfPinnedObject()
						+ (long)index * Marshal.SizeOf(typeof(NFDoubleCore)))));
				}
				finally
				{
					hMemory.Free();
				}
			}

			object ICollection.SyncRoot
			{
				get { return this; }
			}

			#endregion

			#region IEnumerable

			public IEnumerator GetEnumerator()
			{
				return new DoubleCoreCollectionEnumerator(this);
			}

			#endregion

			#endregion
		}

		/// <summary>
		/// The same DoubleCoreCollection instance is returned every time.
		/// </summary>
		public DoubleCoreCollection DoubleCores
		{
			get
			{
				return doubleCores;
			}
		}

		#endregion

		#region ICloneable Members

		/// <summary>
		/// Calling this twice is harmless, because the second call sees a zero handle. After it
		/// runs on an owned record, every member and every collection throws
		/// ObjectDisposedException through Check.
		/// </summary>
		public void Dispose()
		{
			if (handle != IntPtr.Zero && IsOwned)
			{
				NFRecordFree(handle);
				handle = IntPtr.Zero;
			}
		}

		/// <summary>
		/// The copy is always created as a plain NFRecord through the protected constructor, so it
		/// owns and frees its own handle even when the source is a subclass whose IsOwned is false.
		/// Disposing either object leaves the other usable.
		/// </summary>
		public object Clone()
		{
			Check();
			IntPtr hClonedRecord;
			NResult.Check(NFRecordClone(this.handle, out hClonedRecord));
			return new NFRecord(hClonedRecord);
		}

		#endregion
	}
}
