/*
 * Collects integer samples one at a time into a count histogram that can grow in either direction,
 * then hands it to Distribution. Before the first Add, min is 0 and Max is -1.
 */
using System.Collections.Generic;

namespace Neurotec.Biometrics.VeriFingerDemo
{
	public class DistributionBuilder
	{
		private int valueCount;
		private int min;
		private System.Collections.Generic.List<int> items = new System.Collections.Generic.List<int>();

		public DistributionBuilder()
		{
		}

		public int ValueCount
		{
			get { return valueCount; }
		}

		public int Min
		{
			get { return min; }
		}

		public int Max
		{
			get { return min + items.Count - 1; }
		}

		public double CountToProbability(int count)
		{
			return ((double)count) / valueCount;
		}

		public int GetCount(int value)
		{
			if (value >= min && value <= Max)
				return items[value - min];
			return 0;
		}

		public double GetProbability(int value)
		{
			return CountToProbability(GetCount(value));
		}

		public void Add(int value)
		{
			// The first sample fixes min and opens a single slot.
			if (valueCount == 0)
			{
				items.Add(1);
				min = value;
			}
			else
			{
				if (value < min)
				{
					// A lower value moves existing counts right by the gap and zero-fills the
					// front; with min 5 and counts {1}, Add(3) gives {0,0,1} and min 3.
					int shift = min - value;
					int count = items.Count;

					for (int i = 0; i < shift; ++i)
					{
						items.Add(0);
					}
					for (int i = count - 1; i >= 0; --i)
					{
						items[i + shift] = items[i];
					}
					for (int i = 0; i < shift; ++i)
					{
						items[i] = 0;
					}
					min = value;
				}
				// Higher values append empty slots until Max reaches value.
				while (value > Max)
				{
					items.Add(0);
				}
				++items[value - min];
			}
			++valueCount;
		}

		public Distribution ToDistribution()
		{
			// Distribution copies the list, so later calls to Add leave the returned object
			// unchanged.
			return new Distribution(items, min);
		}
	}
}
