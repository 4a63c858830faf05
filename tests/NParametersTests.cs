/*
 * Exercises NParameters against managed Get and Set callbacks in place of a native engine. Each id
 * passed to them packs a request code in its top byte and the parameter number in its low 16 bits.
 * The types dictionary answers type queries, values holds what Get writes and what Set replaces,
 * and stringCalls records for each string read whether the buffer was null. Parameter 7 exists
 * only to fail.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Neurotec;
using Xunit;

namespace Neurotec.Tests
{
	// An engine held in managed memory that answers NParameters's protocol: code 1 asks the
	// type id, code 6 an array's length, code 0 reads or writes the value.
	public class NParametersTests
	{
		/// <summary>
		/// Type ids as the assertions read them: 6 comes back as int, 10 as bool, 20 as char, 100
		/// as string and 8 as long, and adding 0x0400 turns any of these into an array of that
		/// type.
		/// </summary>
		private readonly Dictionary<ushort, int> types = new Dictionary<ushort, int>
		{
			{ 1, 6 }, { 2, 10 }, { 3, 20 }, { 4, 100 }, { 5, 0x0400 | 6 }, { 6, 8 }, { 7, 2 }, { 8, 0x0400 | 10 },
		};
		/// <summary>
		/// Values are kept in their native form: a bool is an int (7 reads as true), a char is a
		/// byte, and parameter 8's bool array is an int array. Parameter 7 needs no entry because
		/// Get fails before looking it up.
		/// </summary>
		private readonly Dictionary<ushort, object> values = new Dictionary<ushort, object>
		{
			{ 1, 42 }, { 2, 7 }, { 3, (byte)'x' }, { 4, "engine" }, { 5, new int[] { 1, 2, 3 } }, { 6, 5L }, { 8, new int[] { 1, 0, 2 } },
		};
		private readonly List<bool> stringCalls = new List<bool>();

		private int Get(IntPtr handle, uint id, IntPtr p)
		{
			// For example, id 0x01000005 gives code 1 and parameter 5, a type query for the int
			// array.
			int code = (int)(id >> 24);
			ushort parameter = (ushort)id;
			// This is checked before any lookup, so every request for parameter 7, including its
			// type query, returns -17.
			if (parameter == 7) return -17;
			if (code == 1) { Marshal.WriteInt32(p, types[parameter]); return 0; }
			object value = values[parameter];
			// The length answer casts to int[], so this code only works for array parameters.
			if (code == 6) { Marshal.WriteInt32(p, ((int[])value).Length); return 0; }
			if (value is string)
			{
				string s = (string)value;
				stringCalls.Add(p == IntPtr.Zero);
				// A null buffer asks for the length only; the second call writes the characters
				// plus a terminating zero, so that buffer must hold length + 1 bytes.
				if (p == IntPtr.Zero) return s.Length;
				byte[] bytes = System.Text.Encoding.ASCII.GetBytes(s + "\0");
				Marshal.Copy(bytes, 0, p, bytes.Length);
				return s.Length;
			}
			// Each element is written as a 32-bit int, which is also how parameter 8's bool array
			// is delivered.
			if (value is int[]) { int[] a = (int[])value; Marshal.Copy(a, 0, p, a.Length); }
			else if (value is byte) Marshal.WriteByte(p, (byte)value);
			else if (value is long) Marshal.WriteInt64(p, (long)value);
			else Marshal.WriteInt32(p, (int)value);
			return 0;
		}

		private int Set(IntPtr handle, uint id, IntPtr p)
		{
			ushort parameter = (ushort)id;
			// Set decodes the pointer by the type already stored, so each parameter keeps its
			// native form, and an array is read at its existing length.
			object old = values[parameter];
			if (old is string) values[parameter] = Marshal.PtrToStringAnsi(p);
			else if (old is int[]) { int[] a = new int[((int[])old).Length]; Marshal.Copy(p, a, 0, a.Length); values[parameter] = a; }
			else if (old is byte) values[parameter] = Marshal.ReadByte(p);
			else if (old is long) values[parameter] = Marshal.ReadInt64(p);
			else values[parameter] = Marshal.ReadInt32(p);
			return 0;
		}

		/// <summary>
		/// Handle zero is enough because both callbacks ignore the handle.
		/// </summary>
		private object GetValue(ushort id) { return NParameters.GetValue(IntPtr.Zero, id, Get); }
		private void SetValue(ushort id, object value) { NParameters.SetValue(IntPtr.Zero, id, value, Get, Set); }

		[Fact]
		public void TypeIdQueryChoosesTheManagedType()
		{
			Assert.Equal(typeof(int), NParameters.GetType(1, Get));
			Assert.Equal(typeof(int[]), NParameters.GetType(5, Get));
			Assert.Equal(typeof(long), NParameters.GetType(6, Get));
		}

		[Fact]
		public void ScalarBoolAndCharAreConvertedBothWays()
		{
			Assert.Equal(42, GetValue(1));
			SetValue(1, 43);
			Assert.Equal(43, values[1]);

			Assert.Equal(true, GetValue(2));
			SetValue(2, false);
			// false is stored as the int 0, the native form of a bool here.
			Assert.Equal(0, values[2]);

			Assert.Equal('x', GetValue(3));
			SetValue(3, 'A');
			Assert.Equal((byte)65, values[3]);
		}

		[Fact]
		public void StringIsReadWithALengthCallFirst()
		{
			Assert.Equal("engine", GetValue(4));
			// Two calls for one read: first with a null buffer, then with a real one.
			Assert.Equal(new[] { true, false }, stringCalls);
			SetValue(4, "other");
			Assert.Equal("other", values[4]);
		}

		[Fact]
		public void ArrayLengthIsQueriedAndCheckedOnSet()
		{
			Assert.Equal(new[] { 1, 2, 3 }, (int[])GetValue(5));
			SetValue(5, new[] { 4, 5, 6 });
			Assert.Equal(new[] { 4, 5, 6 }, (int[])values[5]);
			// The length the engine reports, 3 here, is enforced, so a two-element array is
			// refused.
			Assert.Throws<ArgumentException>(() => SetValue(5, new[] { 1, 2 }));

			// A bool array travels as one int per element, with or without a part id.
			Assert.Equal(new[] { true, false, true }, (bool[])GetValue(8));
			// This overload also passes a part id; the lambda drops it so that Get can be reused.
			Assert.Equal(new[] { true, false, true }, (bool[])NParameters.GetValue(IntPtr.Zero, 1, 8, (h, part, id, p) => Get(h, id, p)));
		}

		[Fact]
		public void ValueOfAnotherTypeIsRejected()
		{
			// The long parameter refuses an int, and the stored 5L is left unchanged.
			Assert.Throws<ArgumentException>(() => SetValue(6, 5));
			Assert.Equal(5L, values[6]);
		}

		[Fact]
		public void NegativeResultThrowsWithItsCode()
		{
			NeurotecException e = Assert.Throws<NeurotecException>(() => GetValue(7));
			// The engine's negative result comes back as the exception's Code.
			Assert.Equal(-17, e.Code);
		}
	}
}
