/*
 * Pairs a Record, which must be non-null, with an integer score, and exposes that record's ID
 * through RecordID.
 */
namespace Neurotec.Biometrics.VeriFingerDemo
{
	public struct MatchingResult
	{
		private Record record;
		private int score;

		public MatchingResult(Record record, int score)
		{
			if (record == null) throw new System.ArgumentNullException(nameof(record));
			this.record = record;
			this.score = score;
		}

		public Record Record { get { return this.record; } }
		public int Score { get { return this.score; } }
		/// <summary>
		/// A default-initialized MatchingResult has no record, so reading this property on it
		/// throws.
		/// </summary>
		public string RecordID { get { return this.record.ID; } }
	}
}
