/*
 * Reads and writes typed parameters of native objects through caller-supplied get and set
 * callbacks. Public GetValue and SetValue first ask the get callback for the parameter's type
 * code, map it to a CLR type, then hand off to GetValueRaw or SetValueRaw. Those marshal the value
 * by type. Strings and string arrays go through unmanaged heap buffers. Other values go through
 * pinned objects, with bool carried as int and char as byte, and arrays also need their element
 * count from a separate length query. The with-part overloads follow the same path with an extra
 * part id passed to every callback.
 */
using System;
using System.Runtime.InteropServices;

namespace Neurotec
{
	/// <summary>
	/// Used only through static members; the private constructor blocks instances.
	/// </summary>
	public sealed class NParameters
	{
		#region Types

		/// <summary>
		/// Type codes returned by the type query. An array type is its element code ORed with
		/// TypeArray, e.g. TypeArray | TypeInt gives 0x0406.
		/// </summary>
		private const int TypeByte = 1;
		private const int TypeSByte = 2;
		private const int TypeUShort = 3;
		private const int TypeShort = 4;
		private const int TypeUInt = 5;
		private const int TypeInt = 6;
		private const int TypeULong = 7;
		private const int TypeLong = 8;
		private const int TypeBool = 10;
		private const int TypeChar = 20;
		private const int TypeFloat = 30;
		private const int TypeDouble = 31;
		private const int TypeString = 100;
		private const int TypeMask = 0xFF;
		private const int TypeArray = 0x0400;

		#endregion

		private NParameters()
		{
		}

		/// <summary>
		/// Packs a query into one 32-bit id: code in the top byte, index in the next byte,
		/// parameter id in the low 16 bits. For example, code 6, index 0 and id 0x0012 give
		/// 0x06000012. Value reads and writes pass code and index 0, so their id equals
		/// parameterId.
		/// </summary>
		private static uint MakeId(byte code, byte index, ushort id)
		{
			return ((uint)code << 24) | ((uint)index << 16) | (uint)id;
		}

		/// <summary>
		/// Maps a type code to its CLR type. Any code not listed, including an array flag on an
		/// unlisted element, throws NotImplementedException.
		/// </summary>
		private static Type GetType(int typeId)
		{
			switch (typeId)
			{
				case TypeByte:
					return typeof(byte);
				case TypeSByte:
					return typeof(sbyte);
				case TypeUShort:
					return typeof(ushort);
				case TypeShort:
					return typeof(short);
				case TypeUInt:
					return typeof(uint);
				case TypeInt:
					return typeof(int);
				case TypeULong:
					return typeof(ulong);
				case TypeLong:
					return typeof(long);
				case TypeFloat:
					return typeof(float);
				case TypeDouble:
					return typeof(double);
				case TypeBool:
					return typeof(bool);
				case TypeChar:
					return typeof(char);
				case TypeString:
					return typeof(string);

				case (TypeArray | TypeByte):
					return typeof(byte[]);
				case (TypeArray | TypeSByte):
					return typeof(sbyte[]);
				case (TypeArray | TypeUShort):
					return typeof(ushort[]);
				case (TypeArray | TypeShort):
					return typeof(short[]);
				case (TypeArray | TypeUInt):
					return typeof(uint[]);
				case (TypeArray | TypeInt):
					return typeof(int[]);
				case (TypeArray | TypeULong):
					return typeof(ulong[]);
				case (TypeArray | TypeLong):
					return typeof(long[]);
				case (TypeArray | TypeFloat):
					return typeof(float[]);
				case (TypeArray | TypeDouble):
					return typeof(double[]);
				case (TypeArray | TypeBool):
					return typeof(bool[]);
				case (TypeArray | TypeChar):
					return typeof(char[]);
				case (TypeArray | TypeString):
					return typeof(string[]);
			}
			throw new NotImplementedException();
		}

		/// <summary>
		/// Native layout of a buffer: bool and bool[] are carried as 32-bit int and int[], char and
		/// char[] as byte and byte[]. Every other type keeps its own layout.
		/// </summary>
		private static Type GetUnmanagedType(Type type)
		{
			if (type == typeof(bool))
				return typeof(int);
			if (type == typeof(char))
				return typeof(byte);
			if (type == typeof(bool[]))
				return typeof(int[]);
			if (type == typeof(char[]))
				return typeof(byte[]);
			return type;
		}

		/// <summary>
		/// Turns a buffer filled by the native side into the requested type. Any nonzero int
		/// becomes true, and each byte widens to the char with the same code, e.g. 0x41 becomes
		/// 'A'.
		/// </summary>
		private static object GetManagedObject(Type type, object obj)
		{
			if (type == typeof(bool[]))
			{
				int[] data = (int[])obj;
				int length = data.Length;
				bool[] result = new bool[length];
				for (int i = 0; i != length; i++)
					result[i] = data[i] != 0;
				return result;
			}
			if (type == typeof(char[]))
			{
				byte[] data = (byte[])obj;
				int length = data.Length;
				char[] result = new char[length];
				for (int i = 0; i != length; i++)
					result[i] = (char)data[i];
				return result;
			}
			if (type == typeof(bool))
				return ((int)obj != 0);
			if (type == typeof(char))
				return (char)(byte)obj;
			return obj;
		}

		/// <summary>
		/// Inverse of GetManagedObject, used before writing. true becomes 1 and false 0, and each
		/// char keeps only its low byte, so U+0141 is written as 0x41.
		/// </summary>
		private static object GetUnmanagedObject(Type type, object obj)
		{
			if (type == typeof(bool[]))
			{
				bool[] data = (bool[])obj;
				int length = data.Length;
				int[] result = new int[length];
				for (int i = 0; i != length; i++)
					result[i] = data[i] ? 1 : 0;
				return result;
			}
			if (type == typeof(char[]))
			{
				char[] data = (char[])obj;
				int length = data.Length;
				byte[] result = new byte[length];
				for (int i = 0; i != length; i++)
					result[i] = (byte)data[i];
				return result;
			}
			if (type == typeof(bool))
				return (bool)obj ? 1 : 0;
			if (type == typeof(char))
				return (byte)(char)obj;
			return obj;
		}

		#region Get value

		/// <summary>
		/// Reads one parameter as parameterType. The type and length queries call this with a zero
		/// handle and typeof(int), so they go through the pinned-scalar branch.
		/// </summary>
		private static object GetValueRaw(IntPtr handle, byte parameterCode, byte parameterIndex, UInt16 parameterId, Type parameterType, NGetParameter getParameter)
		{
			uint parameter = MakeId(parameterCode, parameterIndex, parameterId);
			if (parameterType == typeof(string))
			{
				// A first call with a null buffer returns the string's size, which also passes
				// through NResult.Check. The allocation adds one byte beyond that size for the
				// terminator.
				int size = getParameter(handle, parameter, IntPtr.Zero);
				NResult.Check(size);
				IntPtr ptr = Marshal.AllocHGlobal(size + 1);
				try
				{
					NResult.Check(getParameter(handle, parameter, ptr));
					// Exactly size characters are read back, whatever the buffer holds after them.
					return Marshal.PtrToStringAnsi(ptr, size);
				}
				finally { Marshal.FreeHGlobal(ptr); }
			}
			else if (parameterType == typeof(string[]))
			{
				// A string array takes three steps: get the element count from the length query,
				// make a call with all slots zeroed so each slot receives its string's size, then
				// make a second call into per-string buffers.
				int count = GetArrayLength(parameterId, getParameter);
				int ptrSize = Marshal.SizeOf(typeof(IntPtr));
				int[] sizes = new int[count];
				IntPtr ptr = Marshal.AllocHGlobal(count * ptrSize);
				try
				{
					// Zeroed slots tell the first call that no buffers exist yet.
					for (int i = 0, j = 0; i != count; i++, j += ptrSize)
						Marshal.WriteIntPtr(ptr, j, IntPtr.Zero);
					NResult.Check(getParameter(handle, parameter, ptr));
					try
					{
						for (int i = 0, j = 0; i != count; i++, j += ptrSize)
						{
							// Each slot now holds a size, not a pointer. It is replaced by a
							// buffer one byte larger, and that buffer is read back with exactly
							// that many characters.
							sizes[i] = (int)Marshal.ReadIntPtr(ptr, j);
							Marshal.WriteIntPtr(ptr, j, Marshal.AllocHGlobal(sizes[i] + 1));
						}
						NResult.Check(getParameter(handle, parameter, ptr));

						string[] result = new string[count];
						for (int i = 0, j = 0; i != count; i++, j += ptrSize)
							result[i] = Marshal.PtrToStringAnsi(Marshal.ReadIntPtr(ptr, j), sizes[i]);
						return result;
					}
					finally
					{
						// Releases the per-string buffers before the outer finally frees the slot
						// table itself.
						for (int i = 0, j = 0; i != count; i++, j += ptrSize)
							Marshal.FreeHGlobal(Marshal.ReadIntPtr(ptr, j));
					}
				}
				finally { Marshal.FreeHGlobal(ptr); }
			}
			else
			{
				// An array is created with the native element type and the queried length; a
				// scalar is a boxed default of its native type. Either one is pinned so the
				// callback writes straight into it.
				Object obj = parameterType.IsArray ? Array.CreateInstance(GetUnmanagedType(parameterType).GetElementType(), GetArrayLength(parameterId, getParameter)) : Activator.CreateInstance(GetUnmanagedType(parameterType));
				GCHandle gch = GCHandle.Alloc(obj, GCHandleType.Pinned);
				try
				{
					NResult.Check(getParameter(handle, parameter, gch.AddrOfPinnedObject()));
					// Converts back from the native layout, e.g. an int 0 read for a bool
					// parameter gives false.
					return GetManagedObject(parameterType, obj);
				}
				finally { gch.Free(); }
			}
		}

		/// <summary>
		/// Same three cases as the overload above, with partId passed to every callback and to the
		/// length query.
		/// </summary>
		private static object GetValueRaw(IntPtr handle, UInt16 partId, byte parameterCode, byte parameterIndex, UInt16 parameterId, Type parameterType, NGetParameterWithPart getParameter)
		{
			uint parameter = MakeId(parameterCode, parameterIndex, parameterId);
			if (parameterType == typeof(string))
			{
				int size = getParameter(handle, partId, parameter, IntPtr.Zero);
				NResult.Check(size);
				IntPtr ptr = Marshal.AllocHGlobal(size + 1);
				try
				{
					NResult.Check(getParameter(handle, partId, parameter, ptr));
					return Marshal.PtrToStringAnsi(ptr, size);
				}
				finally { Marshal.FreeHGlobal(ptr); }
			}
			else if (parameterType == typeof(string[]))
			{
				int count = GetArrayLength(partId, parameterId, getParameter);
				int ptrSize = Marshal.SizeOf(typeof(IntPtr));
				int[] sizes = new int[count];
				IntPtr ptr = Marshal.AllocHGlobal(count * ptrSize);
				try
				{
					for (int i = 0, j = 0; i != count; i++, j += ptrSize)
						Marshal.WriteIntPtr(ptr, j, IntPtr.Zero);
					NResult.Check(getParameter(handle, partId, parameter, ptr));
					try
					{
						for (int i = 0, j = 0; i != count; i++, j += ptrSize)
						{
							sizes[i] = (int)Marshal.ReadIntPtr(ptr, j);
							Marshal.WriteIntPtr(ptr, j, Marshal.AllocHGlobal(sizes[i] + 1));
						}
						NResult.Check(getParameter(handle, partId, parameter, ptr));

						string[] result = new string[count];
						for (int i = 0, j = 0; i != count; i++, j += ptrSize)
							result[i] = Marshal.PtrToStringAnsi(Marshal.ReadIntPtr(ptr, j), sizes[i]);
						return result;
					}
					finally
					{
						for (int i = 0, j = 0; i != count; i++, j += ptrSize)
							Marshal.FreeHGlobal(Marshal.ReadIntPtr(ptr, j));
					}
				}
				finally { Marshal.FreeHGlobal(ptr); }
			}
			else
			{
				Object obj = parameterType.IsArray ? Array.CreateInstance(GetUnmanagedType(parameterType).GetElementType(), GetArrayLength(partId, parameterId, getParameter)) : Activator.CreateInstance(GetUnmanagedType(parameterType));
				GCHandle gch = GCHandle.Alloc(obj, GCHandleType.Pinned);
				try
				{
					NResult.Check(getParameter(handle, partId, parameter, gch.AddrOfPinnedObject()));
					return GetManagedObject(parameterType, obj);
				}
				finally { gch.Free(); }
			}
		}

		#endregion

		#region Set value

		/// <summary>
		/// Writes one parameter. The value must be non-null and of exactly parameterType, so a
		/// boxed int for a long parameter is rejected before any native call.
		/// </summary>
		private static void SetValueRaw(IntPtr handle, byte parameterCode, byte parameterIndex, UInt16 parameterId, Type parameterType, object value, NGetParameter getParameter, NSetParameter setParameter)
		{
			if (value == null)
				throw new ArgumentNullException("value");
			if ((parameterType != value.GetType()))
				throw new ArgumentException("value type is invalid");

			uint parameter = MakeId(parameterCode, parameterIndex, parameterId);
			if (parameterType == typeof(string))
			{
				// The string is copied to an ANSI buffer on the unmanaged heap, which is freed
				// after the set call whether it succeeds or throws.
				IntPtr ptr = Marshal.StringToHGlobalAnsi((string)value);
				try
				{
					NResult.Check(setParameter(handle, parameter, ptr));
				}
				finally { Marshal.FreeHGlobal(ptr); }
			}
			else if (parameterType == typeof(string[]))
			{
				// A string array must have exactly the native element count. Each string gets its
				// own ANSI buffer, and the pointers are passed as a table.
				int count = GetArrayLength(parameterId, getParameter);
				string[] values = (string[])value;
				if (values.Length != count)
					throw new ArgumentException("Length of value array is invalid");
				int ptrSize = Marshal.SizeOf(typeof(IntPtr));
				IntPtr ptr = Marshal.AllocHGlobal(count * ptrSize);
				try
				{
					// Slots are zeroed before any allocation, so the finally loop frees only
					// buffers that exist. FreeHGlobal on a zero pointer does nothing.
					for (int i = 0, j = 0; i != count; i++, j += ptrSize)
						Marshal.WriteIntPtr(ptr, j, IntPtr.Zero);
					try
					{
						for (int i = 0, j = 0; i != count; i++, j += ptrSize)
							Marshal.WriteIntPtr(ptr, j, Marshal.StringToHGlobalAnsi(values[i]));
						NResult.Check(setParameter(handle, parameter, ptr));
					}
					finally
					{
						for (int i = 0, j = 0; i != count; i++, j += ptrSize)
							Marshal.FreeHGlobal(Marshal.ReadIntPtr(ptr, j));
					}
				}
				finally { Marshal.FreeHGlobal(ptr); }
			}
			else
			{
				// An array must match the queried length. The value is then converted to its
				// native layout, e.g. bool[] to int[], and pinned for the set call.
				if (parameterType.IsArray && (((Array)value).Length != GetArrayLength(parameterId, getParameter)))
					throw new ArgumentException("Length of value array is invalid");
				value = GetUnmanagedObject(parameterType, value);
				GCHandle gch = GCHandle.Alloc(value, GCHandleType.Pinned);
				try
				{
					NResult.Check(setParameter(handle, parameter, gch.AddrOfPinnedObject()));
				}
				finally { gch.Free(); }
			}
		}

		/// <summary>
		/// Same checks and cases as the overload above, with partId passed to every callback and to
		/// the length query.
		/// </summary>
		private static void SetValueRaw(IntPtr handle, UInt16 partId, byte parameterCode, byte parameterIndex, UInt16 parameterId, Type parameterType, object value, NGetParameterWithPart getParameter, NSetParameterWithPart setParameter)
		{
			if (value == null)
				throw new ArgumentNullException("value");
			if ((parameterType != value.GetType()))
				throw new ArgumentException("value type is invalid");

			uint parameter = MakeId(parameterCode, parameterIndex, parameterId);

			if (parameterType == typeof(string))
			{
				IntPtr ptr = Marshal.StringToHGlobalAnsi((string)value);
				try
				{
					NResult.Check(setParameter(handle, partId, parameter, ptr));
				}
				finally { Marshal.FreeHGlobal(ptr); }
			}
			else if (parameterType == typeof(string[]))
			{
				int count = GetArrayLength(partId, parameterId, getParameter);
				string[] values = (string[])value;
				if (values.Length != count)
					throw new ArgumentException("Length of value array is invalid");
				int ptrSize = Marshal.SizeOf(typeof(IntPtr));
				IntPtr ptr = Marshal.AllocHGlobal(count * ptrSize);
				try
				{
					for (int i = 0, j = 0; i != count; i++, j += ptrSize)
						Marshal.WriteIntPtr(ptr, j, IntPtr.Zero);
					try
					{
						for (int i = 0, j = 0; i != count; i++, j += ptrSize)
							Marshal.WriteIntPtr(ptr, j, Marshal.StringToHGlobalAnsi(values[i]));
						NResult.Check(setParameter(handle, partId, parameter, ptr));
					}
					finally
					{
						for (int i = 0, j = 0; i != count; i++, j += ptrSize)
							Marshal.FreeHGlobal(Marshal.ReadIntPtr(ptr, j));
					}
				}
				finally { Marshal.FreeHGlobal(ptr); }
			}
			else
			{
				if (parameterType.IsArray && (((Array)value).Length != GetArrayLength(partId, parameterId, getParameter)))
					throw new ArgumentException("Length of value array is invalid");
				value = GetUnmanagedObject(parameterType, value);
				GCHandle gch = GCHandle.Alloc(value, GCHandleType.Pinned);
				try
				{
					NResult.Check(setParameter(handle, partId, parameter, gch.AddrOfPinnedObject()));
				}
				finally { gch.Free(); }
			}
		}

		#endregion

		#region Get Parameters

		/// <summary>
		/// Query code whose answer is an array parameter's element count, read as an int.
		/// </summary>
		private const int PCArrayLength = 6;

		/// <summary>
		/// The handle passed is zero, so the count can depend only on parameterId and the callback.
		/// </summary>
		private static int GetArrayLength(ushort parameterId, NGetParameter getParameter)
		{
			return (int)GetValueRaw(IntPtr.Zero, PCArrayLength, 0, parameterId, typeof(int), getParameter);
		}

		/// <summary>
		/// Part-scoped count, again queried with a zero handle.
		/// </summary>
		private static int GetArrayLength(ushort partId, ushort parameterId, NGetParameterWithPart getParameter)
		{
			return (int)GetValueRaw(IntPtr.Zero, partId, PCArrayLength, 0, parameterId, typeof(int), getParameter);
		}

		/// <summary>
		/// Query code whose answer is a parameter's type code, mapped by the private GetType(int).
		/// </summary>
		private const int PCTypeId = 1;

		/// <summary>
		/// Resolves a parameter's CLR type from its id alone, using a zero handle. An unknown code
		/// throws NotImplementedException.
		/// </summary>
		public static Type GetType(ushort parameterId, NGetParameter getParameter)
		{
			return GetType((int)GetValueRaw(IntPtr.Zero, PCTypeId, 0, parameterId, typeof(int), getParameter));
		}

		public static Type GetType(ushort partId, ushort parameterId, NGetParameterWithPart getParameter)
		{
			return GetType((int)GetValueRaw(IntPtr.Zero, partId, PCTypeId, 0, parameterId, typeof(int), getParameter));
		}

		/// <summary>
		/// Each read makes a type query before the value call, and an array read also makes a
		/// length query.
		/// </summary>
		public static object GetValue(IntPtr handle, ushort parameterId, NGetParameter getParameter)
		{
			return GetValueRaw(handle, 0, 0, parameterId, GetType(parameterId, getParameter), getParameter);
		}

		public static object GetValue(IntPtr handle, ushort partId, ushort parameterId, NGetParameterWithPart getParameter)
		{
			return GetValueRaw(handle, partId, 0, 0, parameterId, GetType(partId, parameterId, getParameter), getParameter);
		}

		#endregion

		#region Set Parameters

		/// <summary>
		/// No conversion is attempted: the runtime type of value must equal the queried type, and
		/// array lengths must match the native count.
		/// </summary>
		public static void SetValue(IntPtr handle, ushort parameterId, object value, NGetParameter getParameter, NSetParameter setParameter)
		{
			SetValueRaw(handle, 0, 0, parameterId, GetType(parameterId, getParameter), value, getParameter, setParameter);
		}

		public static void SetValue(IntPtr handle, ushort partId, ushort parameterId, object value, NGetParameterWithPart getParameter, NSetParameterWithPart setParameter)
		{
			SetValueRaw(handle, partId, 0, 0, parameterId, GetType(partId, parameterId, getParameter), value, getParameter, setParameter);
		}

		#endregion

	}
}
