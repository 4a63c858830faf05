using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Neurotec
{
	/// <summary>
	/// Helpers for memory that the native libraries hand out.
	/// </summary>
	public sealed class NCore
	{
		public const string DllName = "NCore.dll";

		[DllImport(DllName)]
		private static extern void NFree(IntPtr p);

		private NCore()
		{
		}

		public static byte[] PtrToArray(IntPtr ptr, int length)
		{
			byte[] array = new byte[length];
			Marshal.Copy(ptr, array, 0, length);
			return array;
		}

		/// <summary>
		/// Frees a buffer allocated by a native library; a zero pointer is ignored.
		/// </summary>
		public static void Free(IntPtr ptr)
		{
			if (ptr != IntPtr.Zero) NFree(ptr);
		}

		public static void WriteBufferToStream(IntPtr buffer, int length, Stream stream)
		{
			byte[] array = PtrToArray(buffer, length);
			stream.Write(array, 0, length);
		}

		public static Array PtrToStructureArray(IntPtr ptr, uint count, Type type)
		{
			Array array = Array.CreateInstance(type, count);
			int size = Marshal.SizeOf(type);
			for (int i = 0; i != count; i++)
				array.SetValue(Marshal.PtrToStructure((IntPtr)((long)ptr + (long)i * size), type), i);
			return array;
		}
	}
}
