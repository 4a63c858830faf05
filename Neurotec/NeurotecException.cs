/*
 * Exception carrying a numeric error code. Its message is a fixed generic text, a newline, then
 * "Code: " and the code. The constructor is internal.
 */
using System;

namespace Neurotec
{
	public sealed class NeurotecException : Exception
	{
		#region Private

		private int code;

		internal NeurotecException(int code)
			: base("Unknown error in one of Neurotec modules")
		{
			this.code = code;
		}

		#endregion

		#region Public

		public int Code { get { return code; } }

		public override string Message
		{
			get { return String.Format("{0}{1}Code: {2}", base.Message, Environment.NewLine, code); }
		}

		#endregion
	}
}
