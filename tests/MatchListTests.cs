/*
 * Builds a four-record database in a temporary file and checks, for each match list type, how many
 * of the 16 ordered index pairs come out genuine, impostor or excluded.
 */
using System.IO;
using Neurotec.Biometrics.VeriFingerDemo;
using Xunit;

namespace Neurotec.Tests
{
	public class MatchListTests
	{
		/// <summary>
		/// Records "a", "b", "a", "c": records 0 and 2 share an ID, and 2 is not the first of its ID.
		/// </summary>
		[Theory]
		[InlineData(MatchListType.Full, 2, 10)]
		[InlineData(MatchListType.Half, 1, 5)]
		[InlineData(MatchListType.Minimal, 1, 3)]
		public void PairKindsAndCount(MatchListType type, int genuine, int impostor)
		{
			string fileName = Path.GetTempFileName();
			try
			{
				MatchList matchList;
				using (Database database = new Database(fileName))
				{
					foreach (string id in new[] { "a", "b", "a", "c" }) database.Records.Add(id, new byte[1]);
					// Built while the database is open; the list copies the IDs, so it still works
					// after disposal.
					matchList = new MatchList(database, type);
				}
				// Indexed by MatchPair's value: Excluded 0, Genuine 1, Impostor 2.
				int[] counts = new int[3];
				for (int i = 0; i != 4; i++)
					for (int j = 0; j != 4; j++)
						counts[(int)matchList.GetMatchPair(i, j)]++;
				Assert.Equal(new[] { 16 - genuine - impostor, genuine, impostor }, counts);
				Assert.Equal(genuine + impostor, matchList.Count);
			}
			finally
			{
				File.Delete(fileName);
			}
		}
	}
}
