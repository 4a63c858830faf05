using System.Collections.Generic;

namespace Neurotec.Biometrics.VeriFingerDemo
{
	public enum MatchListType
	{
		// Every ordered pair of two records
		Full,
		// Every pair once (i < j)
		Half,
		// Every pair once, impostor pairs only between the first records of two IDs
		Minimal
	}

	public enum MatchPair
	{
		Excluded,
		Genuine,
		Impostor
	}

	/// <summary>
	/// Which pairs of a database's records the ROC calculation matches; a pair is genuine when the
	/// two records share an ID.
	/// </summary>
	public class MatchList
	{
		private MatchListType type;
		private string[] ids;
		private bool[] isFirst;
		private int count;

		public MatchList(Database database, MatchListType type)
		{
			this.type = type;
			int n = database.Records.Count;
			ids = new string[n];
			isFirst = new bool[n];
			HashSet<string> seen = new HashSet<string>();
			for (int i = 0; i != n; i++)
			{
				ids[i] = database.Records[i].ID;
				isFirst[i] = seen.Add(ids[i]);
			}
			for (int i = 0; i != n; i++)
				for (int j = 0; j != n; j++)
					if (GetMatchPair(i, j) != MatchPair.Excluded) count++;
		}

		/// <summary>
		/// The number of pairs that are not excluded.
		/// </summary>
		public int Count
		{
			get { return count; }
		}

		public MatchPair GetMatchPair(int i, int j)
		{
			if (i == j || type != MatchListType.Full && i > j) return MatchPair.Excluded;
			if (ids[i] == ids[j]) return MatchPair.Genuine;
			return type == MatchListType.Minimal && !(isFirst[i] && isFirst[j]) ? MatchPair.Excluded : MatchPair.Impostor;
		}
	}
}
