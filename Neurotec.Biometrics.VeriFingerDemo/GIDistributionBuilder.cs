/*
 * Sorts integer values into either a genuine or an impostor DistributionBuilder, then turns both
 * into one GIDistribution.
 */
namespace Neurotec.Biometrics.VeriFingerDemo
{
	public class GIDistributionBuilder
	{
		private DistributionBuilder genuines = new DistributionBuilder();
		private DistributionBuilder impostors = new DistributionBuilder();

		public GIDistributionBuilder()
		{
		}

		public DistributionBuilder Genuines { get { return this.genuines; } }
		public DistributionBuilder Impostors { get { return this.impostors; } }
		public int ValueCount { get { return this.genuines.ValueCount + this.impostors.ValueCount; } }

		/// <summary>
		/// A true same sends the value to Genuines, and false sends it to Impostors.
		/// </summary>
		public void Add(int value, bool same)
		{
			(same ? this.genuines : this.impostors).Add(value);
		}

		public GIDistribution ToGIDistribution(bool reversePolarity)
		{
			// reversePolarity is passed on unchanged to the GIDistribution.
			return new GIDistribution(this.genuines.ToDistribution(), this.impostors.ToDistribution(), reversePolarity);
		}
	}
}
