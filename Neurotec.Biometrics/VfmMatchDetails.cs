/*
 * Holds the results of one match as a pointer to a native block plus a managed copy read from it
 * through a sequential-layout class. The constructor and Update both copy native memory into that
 * copy, so the values reflect the last native write. Dispose frees the native block and nulls the
 * copy, after which every property throws ObjectDisposedException.
 */
using System;
using System.Runtime.InteropServices;

namespace Neurotec.Biometrics
{
	public class VfmMatchDetails : IDisposable
	{
		[DllImport(VFMatcher.DllName)]
		private static extern void VfmMatchDetailsFree(IntPtr pMatchDetails);

		/// <summary>
		/// Field order and types must match the native layout, because PtrToStructure copies memory
		/// into these fields in sequence.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		private sealed class MatchDetailsData
		{
			internal int Score;
			internal int CenterX;
			internal int CenterY;
			internal byte Rotation;
			internal int TranslationX;
			internal int TranslationY;
			internal int MatedMinutiaCount;
			internal IntPtr MatedMinutiae = IntPtr.Zero;

			public MatchDetailsData() { }
		}

		private IntPtr pData;
		private MatchDetailsData data;

		private void Check()
		{
			if (data == null)
			{
				throw new ObjectDisposedException(null);
			}
		}

		internal IntPtr Data
		{
			get
			{
				return pData;
			}
		}

		protected internal VfmMatchDetails(IntPtr pData)
		{
			this.pData = pData;
			data = new MatchDetailsData();
			Update();
		}

		~VfmMatchDetails()
		{
			Dispose();
		}

		protected virtual void DisposeData(IntPtr pData)
		{
			VfmMatchDetailsFree(pData);
		}

		protected internal void Update()
		{
			Marshal.PtrToStructure(pData, data);
		}

		public int Score
		{
			get
			{
				Check();
				return data.Score;
			}
		}

		public int CenterX
		{
			get
			{
				Check();
				return data.CenterX;
			}
		}

		public int CenterY
		{
			get
			{
				Check();
				return data.CenterY;
			}
		}

		public byte RawRotation
		{
			get
			{
				Check();
				return data.Rotation;
			}
		}

		public double Rotation
		{
			get
			{
				Check();
				// Raw units are 1/256 of a turn, so multiplying by pi/128 gives radians; for
				// example, raw 64 gives pi/2.
				return data.Rotation * Math.PI / 128.0;
			}
		}

		public int TranslationX
		{
			get
			{
				Check();
				return data.TranslationX;
			}
		}

		public int TranslationY
		{
			get
			{
				Check();
				return data.TranslationY;
			}
		}

		public NIndexPair[] MatedMinutiae
		{
			get
			{
				Check();
				return (NIndexPair[])NCore.PtrToStructureArray(data.MatedMinutiae, (uint)data.MatedMinutiaCount, typeof(NIndexPair));
			}
		}

		public void Dispose()
		{
			if (data != null)
			{
				DisposeData(pData);
				pData = IntPtr.Zero;
				data = null;
			}
		}
	}
}
