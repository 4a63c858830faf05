/*
 * Checks that building an NFRecord from a five-byte buffer throws NeurotecException.
 */
using Neurotec;
using Neurotec.Biometrics;
using Xunit;

namespace Neurotec.Tests
{
	public class NFRecordTests
	{
		[Fact]
		public void DamagedBufferThrows()
		{
			Assert.Throws<NeurotecException>(() => new NFRecord(new byte[] { 1, 2, 3, 4, 5 }));
		}
	}
}
