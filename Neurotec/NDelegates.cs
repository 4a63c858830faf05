/*
 * Callback shapes for reading or writing a native object's parameter through a raw pointer,
 * optionally scoped to a part id, each returning an int.
 */
using System;

namespace Neurotec
{
	public delegate int NGetParameter(IntPtr handle, UInt32 parameterId, IntPtr pValue);
	public delegate int NGetParameterWithPart(IntPtr handle, UInt16 partId, UInt32 parameterId, IntPtr pValue);

	public delegate int NSetParameter(IntPtr handle, UInt32 parameterId, IntPtr pValue);
	public delegate int NSetParameterWithPart(IntPtr handle, UInt16 partId, UInt32 parameterId, IntPtr pValue);
}
