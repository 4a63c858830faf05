/*
 * Wraps a native template matching library in a disposable class that owns one native matcher
 * handle, created in the constructor and released by Dispose or the finalizer. Each instance
 * method first calls Check, then forwards to a native entry point and passes the returned int
 * status to NResult.Check. Verify compares two templates in one call. Identification uses
 * IdentifyStart for a probe, IdentifyNext once per candidate, and IdentifyEnd to finish.
 * Byte-array overloads pin their arrays and delegate to the pointer overloads, and the typed
 * properties go through GetParameter and SetParameter, which route through NParameters with two
 * shared native accessor delegates.
 */
using System;
using System.Runtime.InteropServices;

namespace Neurotec.Biometrics
{
	public sealed class VFMatcher : IDisposable
	{
		#region Common parameters

		/// <summary>
		/// Every DllImport in this file and in the match-details class loads its entry points from
		/// this one library name, so changing it moves all of them.
		/// </summary>
		public const string DllName = "VFMatcher.dll";

		/// <summary>
		/// String. Value is a constant zero-terminated string containing unspecified matching algorithm name.
		/// </summary>
		public const ushort ParameterName = 10;

		/// <summary>
		/// UInt32. Value is 3-rd digit of matching algorithm version.
		/// </summary>
		public const ushort ParameterVersionHigh = 11;

		/// <summary>
		/// UInt32. Value is 2-nd and 1-st digit of matching algorithm version.
		/// </summary>
		public const ushort ParameterVersionLow = 12;

		/// <summary>
		/// String. Value is a pointer to constant zero-terminated string, containing copyright.
		/// </summary>
		public const ushort ParameterCopyright = 13;

		/// <summary>
		/// Int32. Value is matching score threshold.
		/// </summary>
		public const ushort ParameterMatchingThreshold = 200;

		/// <summary>
		/// Byte. Value is maximal full rotation of matching template minutiae coordinates in units of angle/256.
		/// </summary>
		public const ushort ParameterMaximalRotation = 201;

		/// <summary>
		/// UInt32. Value is type of sensor to optimize (only some of algorithms use this parameter). 
		/// One of the Mode* constants must be used as value.
		/// </summary>
		public const ushort ParameterMode = 1000;
		#endregion

		#region Modes

		public const uint ModeGeneral = 0;
		public const uint ModeDigitalPersonaUareU = 100;
		public const uint ModeBiometrikaFX2000 = 200;
		public const uint ModeBiometrikaFX3000 = 201;
		public const uint ModeKeytronicSecureDesktop = 300;
		public const uint ModeIdentixTouchView = 400;
		public const uint ModeIdentixDfr2090 = 401;
		public const uint ModePreciseBiometrics100CS = 500;
		public const uint ModeUpekTouchChip = 600;
		public const uint ModeIdenticatorTechnologyDF90 = 700;
		public const uint ModeAuthentecAFS2 = 800;
		public const uint ModeAuthentecAes4000 = 810;
		public const uint ModeAuthentecAes2501B = 811;
		public const uint ModeAtmelFingerchip = 900;
		public const uint ModeBmfBlp100 = 1000;
		public const uint ModeSecugenHamster = 1100;
		public const uint ModeEthentica = 1200;
		public const uint ModeCrossmatchVerifier300 = 1300;
		public const uint ModeNitgenFingkeyHamster = 1400;
		public const uint ModeTestechBioI = 1500;
		public const uint ModeDigentIzzix = 1600;
		public const uint ModeStartekFM200 = 1700;
		public const uint ModeFujitsuMBF200 = 1800;
		public const uint ModeFutronicFS80 = 1900;
		public const uint ModeLighTuningLttC500 = 2000;
		public const uint ModeTacomaCmos = 2100;

		#endregion

		// ==========================================================

		[DllImport(VFMatcher.DllName)]
		private static extern bool VfmIsRegistered();

		[DllImport(VFMatcher.DllName)]
		private static extern int VfmCopyParameters(IntPtr hDstMatcher, IntPtr hSrcMatcher);

		/// <summary>
		/// Answered by the native library without any matcher instance.
		/// </summary>
		public static bool IsRegistered
		{
			get
			{
				return VfmIsRegistered();
			}
		}

		/// <summary>
		/// Both matchers must be live, because a disposed one makes Check throw
		/// ObjectDisposedException before any native call.
		/// </summary>
		public static void CopyParameters(VFMatcher sourceMatcher, VFMatcher destinationMatcher)
		{
			if (sourceMatcher == null) throw new ArgumentNullException("sourceMatcher");
			if (destinationMatcher == null) throw new ArgumentNullException("destinationMatcher");
			sourceMatcher.Check();
			destinationMatcher.Check();
			// The native call takes the destination first and the source second, which is the
			// reverse of this method's parameter order.
			NResult.Check(VfmCopyParameters(destinationMatcher.handle, sourceMatcher.handle));
		}

		/// <summary>
		/// Passes IntPtr.Zero in place of a matcher handle, so the value is read without any
		/// instance, using the same getParameter delegate as the instance accessor.
		/// </summary>
		public static Object GetStaticParameter(ushort parameterId)
		{
			return NParameters.GetValue(IntPtr.Zero, parameterId, getParameter);
		}

		/// <summary>
		/// Takes the getter delegate along with the setter, as the instance SetParameter does, but
		/// with IntPtr.Zero as the handle.
		/// </summary>
		public static void SetStaticParameter(ushort parameterId, Object value)
		{
			NParameters.SetValue(IntPtr.Zero, parameterId, value, getParameter, setParameter);
		}

		// ==========================================================

		[DllImport(VFMatcher.DllName)]
		private static extern int VfmCreate(out IntPtr hMatcher);

		[DllImport(VFMatcher.DllName)]
		private static extern void VfmFree(IntPtr hMatcher);

		[DllImport(VFMatcher.DllName)]
		private static extern int VfmReset(IntPtr hMatcher);

		/// <summary>
		/// This overload takes a plain pointer so callers can pass IntPtr.Zero and skip match
		/// details. The next overload receives a native details pointer through out.
		/// </summary>
		[DllImport(VFMatcher.DllName)]
		private static extern int VfmVerify(IntPtr hMatcher, IntPtr template1, UIntPtr template1Size, IntPtr template2, UIntPtr template2Size, IntPtr ppMatchDetails, out int score);
		[DllImport(VFMatcher.DllName)]
		private static extern int VfmVerify(IntPtr hMatcher, IntPtr template1, UIntPtr template1Size, IntPtr template2, UIntPtr template2Size, out IntPtr pMatchDetails, out int score);
		
		/// <summary>
		/// Same split as VfmVerify: a zero pointer asks for no details, and the out form returns a
		/// pointer to a native details block.
		/// </summary>
		[DllImport(VFMatcher.DllName)]
		private static extern int VfmIdentifyStart(IntPtr hMatcher, IntPtr templ, UIntPtr templSize, IntPtr ppMatchDetails);
		[DllImport(VFMatcher.DllName)]
		private static extern int VfmIdentifyStart(IntPtr hMatcher, IntPtr templ, UIntPtr templSize, out IntPtr pMatchDetails);
		
		/// <summary>
		/// Takes the details pointer by value, so an existing block is handed back to be written
		/// again, and the wrapper then re-reads it.
		/// </summary>
		[DllImport(VFMatcher.DllName)]
		private static extern int VfmIdentifyNext(IntPtr hMatcher, IntPtr templ, UIntPtr templSize, IntPtr pMatchDetails, out int score);

		[DllImport(VFMatcher.DllName)]
		private static extern int VfmIdentifyEnd(IntPtr hMatcher);

		[DllImport(VFMatcher.DllName)]
		private static extern int VfmGetParameter(IntPtr hMatcher, uint parameterId, IntPtr pValue);
		[DllImport(VFMatcher.DllName)]
		private static extern int VfmSetParameter(IntPtr hMatcher, uint parameterId, IntPtr pValue);

		// ==========================================================

		private IntPtr handle;

		/// <summary>
		/// The handle is zero only after Dispose, so a zero handle is treated as a disposed object
		/// rather than passed to native code.
		/// </summary>
		private void Check()
		{
			if (handle == IntPtr.Zero)
			{
				throw new ObjectDisposedException(null);
			}
		}

		/// <summary>
		/// The handle field is filled through the out parameter, so it holds whatever VfmCreate
		/// wrote before the status is checked.
		/// </summary>
		public VFMatcher()
		{
			NResult.Check(VfmCreate(out handle));
		}

		~VFMatcher()
		{
			Dispose();
		}

		/// <summary>
		/// Repeated calls do nothing, because zeroing the handle after VfmFree stops a second free
		/// and makes later Check calls throw. The finalizer runs this same method.
		/// </summary>
		public void Dispose()
		{
			if (handle != IntPtr.Zero)
			{
				VfmFree(handle);
				handle = IntPtr.Zero;
			}
		}

		public void Reset()
		{
			Check();
			NResult.Check(VfmReset(handle));
		}

		/// <summary>
		/// Sizes reach native code as UIntPtr through a uint cast; for example, 512 becomes UIntPtr
		/// 512. Passing IntPtr.Zero for details asks for none.
		/// </summary>
		public int Verify(IntPtr template1, int template1Size, IntPtr template2, int template2Size)
		{
			Check();
			int score;
			NResult.Check(VfmVerify(handle, template1, new UIntPtr((uint)template1Size), template2, new UIntPtr((uint)template2Size),
				IntPtr.Zero, out score));
			return score;
		}

		public int Verify(IntPtr template1, int template1Size, IntPtr template2, int template2Size, out VfmMatchDetails matchDetails)
		{
			Check();
			IntPtr pMatchDetails;
			int score;
			NResult.Check(VfmVerify(handle, template1, new UIntPtr((uint)template1Size), template2, new UIntPtr((uint)template2Size), 
				out pMatchDetails, out score));
			// The new VfmMatchDetails takes over the native block and frees it in its own Dispose
			// or finalizer.
			matchDetails = new VfmMatchDetails(pMatchDetails);
			return score;
		}

		public int Verify(byte[] template1, byte[] template2)
		{
			if (template1 == null) throw new ArgumentNullException("template1");
			if (template2 == null) throw new ArgumentNullException("template2");

			// Both arrays are pinned so the garbage collector cannot move them while native code
			// reads them through their raw addresses.
			GCHandle t1Handle = GCHandle.Alloc(template1, GCHandleType.Pinned);
			GCHandle t2Handle = GCHandle.Alloc(template2, GCHandleType.Pinned);

			try
			{
				return Verify(t1Handle.AddrOfPinnedObject(), template1.Length, t2Handle.AddrOfPinnedObject(), template2.Length);
			}
			finally
			{
				// Freed in finally, so the pins are released even when Verify throws on a failing
				// status or a disposed matcher.
				t1Handle.Free();
				t2Handle.Free();
			}
		}

		public int Verify(byte[] template1, byte[] template2, out VfmMatchDetails matchDetails)
		{
			if (template1 == null) throw new ArgumentNullException("template1");
			if (template2 == null) throw new ArgumentNullException("template2");

			GCHandle t1Handle = GCHandle.Alloc(template1, GCHandleType.Pinned);
			GCHandle t2Handle = GCHandle.Alloc(template2, GCHandleType.Pinned);

			try
			{
				return Verify(t1Handle.AddrOfPinnedObject(), template1.Length, t2Handle.AddrOfPinnedObject(), template2.Length, out matchDetails);
			}
			finally
			{
				t1Handle.Free();
				t2Handle.Free();
			}
		}

		/// <summary>
		/// The wrapper keeps no flag for the start, next and end sequence, so the order of calls
		/// rests on the native state behind the handle.
		/// </summary>
		public void IdentifyStart(IntPtr template, int templateSize)
		{
			Check();
			NResult.Check(VfmIdentifyStart(handle, template, new UIntPtr((uint)templateSize), IntPtr.Zero));
		}

		public void IdentifyStart(IntPtr template, int templateSize, out VfmMatchDetails matchDetails)
		{
			Check();
			IntPtr pMatchDetails;
			NResult.Check(VfmIdentifyStart(handle, template, new UIntPtr((uint)templateSize), out pMatchDetails));
			// This object can be passed to each IdentifyNext call so that its native block is
			// refilled and re-read.
			matchDetails = new VfmMatchDetails(pMatchDetails);
		}

		public void IdentifyStart(byte[] template)
		{
			if (template == null) throw new ArgumentNullException("template");

			// Pinned only while the start call runs, and released in finally even if that call
			// throws.
			GCHandle hTemplate = GCHandle.Alloc(template, GCHandleType.Pinned);
			try
			{
				IdentifyStart(hTemplate.AddrOfPinnedObject(), template.Length);
			}
			finally
			{
				hTemplate.Free();
			}
		}

		public void IdentifyStart(byte[] template, out VfmMatchDetails matchDetails)
		{
			if (template == null) throw new ArgumentNullException("template");

			GCHandle hTemplate = GCHandle.Alloc(template, GCHandleType.Pinned);
			try
			{
				IdentifyStart(hTemplate.AddrOfPinnedObject(), template.Length, out matchDetails);
			}
			finally
			{
				hTemplate.Free();
			}
		}

		/// <summary>
		/// With null details, IntPtr.Zero reaches the native call and nothing is read back.
		/// </summary>
		public int IdentifyNext(IntPtr template, int templateSize)
		{
			return IdentifyNext(template, templateSize, null);
		}

		public int IdentifyNext(IntPtr template, int templateSize, VfmMatchDetails matchDetails)
		{
			Check();
			int score;
			NResult.Check(VfmIdentifyNext(handle, template, new UIntPtr((uint)templateSize),
				matchDetails == null ? IntPtr.Zero : matchDetails.Data, out score));
			// Copies the native block into the managed copy again, because the native call has
			// just written new results there.
			if (matchDetails != null) matchDetails.Update();
			return score;
		}
		
		public int IdentifyNext(byte[] template)
		{
			return IdentifyNext(template, null);
		}
		
		public int IdentifyNext(byte[] template, VfmMatchDetails matchDetails)
		{
			if (template == null) throw new ArgumentNullException("template");

			GCHandle hTemplate = GCHandle.Alloc(template, GCHandleType.Pinned);
			try
			{
				return IdentifyNext(hTemplate.AddrOfPinnedObject(), template.Length, matchDetails);
			}
			finally
			{
				hTemplate.Free();
			}
		}

		/// <summary>
		/// Closes the run opened by IdentifyStart and, like the other calls, throws
		/// ObjectDisposedException on a disposed matcher.
		/// </summary>
		public void IdentifyEnd()
		{
			Check();
			NResult.Check(VfmIdentifyEnd(handle));
		}

		// ==========================================================

		private static readonly NGetParameter getParameter = new NGetParameter(VfmGetParameter);
		/// <summary>
		/// The two native accessors are wrapped once in static delegates, which the static and
		/// instance parameter methods share.
		/// </summary>
		private static readonly NSetParameter setParameter = new NSetParameter(VfmSetParameter);

		// ==========================================================

		public Object GetParameter(ushort parameterId)
		{
			// Checks the handle first, then hands the live handle and the delegates to
			// NParameters.
			Check();
			return NParameters.GetValue(handle, parameterId, getParameter);
		}

		public void SetParameter(ushort parameterId, Object value)
		{
			Check();
			NParameters.SetValue(handle, parameterId, value, getParameter, setParameter);
		}

		// ==========================================================

		public int MatchingThreshold
		{
			get
			{
				// The unboxing cast throws InvalidCastException unless the boxed value is exactly
				// an Int32.
				return (int)GetParameter(VFMatcher.ParameterMatchingThreshold);
			}
			set
			{
				SetParameter(VFMatcher.ParameterMatchingThreshold, value);
			}
		}

		public byte MaximalRotation
		{
			get
			{
				// A value of 32 is an eighth of a full turn in the 1/256 units.
				return (byte)GetParameter(VFMatcher.ParameterMaximalRotation);
			}
			set
			{
				SetParameter(VFMatcher.ParameterMaximalRotation, value);
			}
		}

		public UInt32 Mode
		{
			get
			{
				return (UInt32)GetParameter(VFMatcher.ParameterMode);
			}
			set
			{
				// The value is boxed as UInt32, and nothing here checks that it is one of the Mode
				// constants.
				SetParameter(VFMatcher.ParameterMode, value);
			}
		}
	}
}
