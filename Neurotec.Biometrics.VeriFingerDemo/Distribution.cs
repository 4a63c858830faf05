/*
 * Summarizes a histogram of integer values, where slot i of the count array holds how often the
 * value min+i occurred. The constructor copies the counts, and Init then precomputes inclusive
 * running totals, the total count and the value-weighted sum. Mean, variance and the below/above
 * counts read those caches instead of rescanning every slot. Probabilities divide a count by the
 * total, and the point enumerators skip zero slots.
 */
using System;
using System.Collections.Generic;

namespace Neurotec.Biometrics.VeriFingerDemo
{
	public class Distribution
	{
		#region Private Variables

		private int[] items;
		/// <summary>
		/// Inclusive prefix sums of items; for items {2,0,3} this is {2,2,5}, and the last entry
		/// equals valueCount.
		/// </summary>
		private int[] cumItems;
		/// <summary>
		/// Sum of each value times its count, kept as long so many large values do not overflow
		/// int.
		/// </summary>
		private long sum;
		private int valueCount;
		private int min;

		#endregion

		public Distribution(IList<int> items, int min)
		{
			if (items == null) throw new ArgumentNullException("items");

			int count = items.Count;
			this.items = new int[count];
			items.CopyTo(this.items, 0);
			this.min = min;
			// Init must run after items and min are set, since both feed the cached sums.
			Init();
		}

		#region Private Methods

		private void Init()
		{
			int count = items.Length;
			this.cumItems = new int[count];
			if (count != 0)
			{
				cumItems[0] = valueCount = items[0];
				// Slot 0 stands for value min, so its weight is min itself; with items {2,0,3} and
				// min 5, sum ends at 2*5 + 3*7 = 31.
				sum = (long)valueCount * min;
				for (int i = 1; i < count; ++i)
				{
					int val = items[i];
					cumItems[i] = cumItems[i - 1] + val;
					valueCount += val;
					sum += (long)val * (min + i);
				}
			}
			else
			{
				valueCount = 0;
				sum = 0;
			}
		}

		#endregion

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
			get { return min + items.Length - 1; }
		}

		public double Ave
		{
			get
			{
				// For the example this is 31/5 = 6.2; with no counts it is 0.0/0, which gives NaN.
				return ((double)sum) / valueCount;
			}
		}

		public double Var
		{
			get
			{
				double ave = Ave;
				int count = items.Length;
				double res = 0;
				for (int i = 0; i < count; ++i)
				{
					// Population variance: the squared distance of each value from the mean,
					// weighted by its count.
					double d = min + i - ave;
					res += d * d * items[i];
				}
				return res / valueCount;
			}
		}

		public bool IsEmpty
		{
			get { return items.Length == 0; }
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

		public int GetLTCount(int value)
		{
			// Values below value fill slots up to value-min-1; with min 5 and items {2,0,3},
			// GetLTCount(7) reads cumItems[1] = 2. At or below min nothing is smaller, and past
			// Max everything is.
			if (value > min)
			{
				if (value <= Max)
				{
					return cumItems[value - min - 1];
				}
				return valueCount;
			}
			return 0;
		}

		public int GetLTECount(int value)
		{
			if (value >= min)
			{
				// At or beyond Max every count is included, so the cached total stands in for the
				// last prefix sum.
				if (value < Max)
				{
					return cumItems[value - min];
				}
				return valueCount;
			}
			return 0;
		}

		public int GetGTCount(int value)
		{
			if (value >= min)
			{
				if (value < Max)
				{
					// Complement of GetLTECount: the total minus the counts up to and including
					// value.
					return valueCount - cumItems[value - min];
				}
				return 0;
			}
			return valueCount;
		}

		public int GetGTECount(int value)
		{
			if (value > min)
			{
				if (value <= Max)
				{
					// Complement of GetLTCount; for the same example GetGTECount(7) is 5 - 2 = 3.
					return valueCount - cumItems[value - min - 1];
				}
				return 0;
			}
			return valueCount;
		}

		public double GetLTProbability(int value)
		{
			return CountToProbability(GetLTCount(value));
		}

		public double GetLTEProbability(int value)
		{
			return CountToProbability(GetLTECount(value));
		}

		public double GetGTProbability(int value)
		{
			return CountToProbability(GetGTCount(value));
		}

		public double GetGTEProbability(int value)
		{
			return CountToProbability(GetGTECount(value));
		}

		/// <summary>
		/// Yields only values that occurred, in ascending order.
		/// </summary>
		public IEnumerator<CountValuePair> GetCountPoints()
		{
			int count = items.Length;
			for (int i = 0; i < count; ++i)
			{
				if (items[i] != 0) yield return new CountValuePair(items[i], i + min);
			}
		}

		public IEnumerator<ProbabilityValuePair> GetProbabilityPoints()
		{
			int count = items.Length;
			for (int i = 0; i < count; ++i)
			{
				if (items[i] != 0) yield return new ProbabilityValuePair(CountToProbability(items[i]), i + min);
			}
		}
	}

	public struct CountValuePair
	{
		public int Count;
		public int Value;

		public CountValuePair(int count, int value)
		{
			this.Count = count;
			this.Value = value;
		}
	}

	public struct ProbabilityValuePair
	{
		public double Probability;
		public int Value;

		public ProbabilityValuePair(double probability, int value)
		{
			this.Probability = probability;
			this.Value = value;
		}
	}
}
