namespace Neurotec
{
	/// <summary>
	/// Turns a result code of the native libraries into an exception: a negative code is a failure.
	/// </summary>
	public sealed class NResult
	{
		private NResult()
		{
		}

		public static void Check(int result)
		{
			if (result < 0) throw new NeurotecException(result);
		}
	}
}
