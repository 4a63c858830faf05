/*
 * Measures a matcher from a genuine and an impostor score distribution. For any integer threshold
 * it gives the counts and rates of false and true acceptance and rejection. It searches for
 * thresholds that meet a target rate or FAR/FRR ratio, computes EER and weighted error rates, and
 * produces run-compressed point sequences for plotting curves. The reversePolarity flag sets which
 * side of a threshold counts as accepted, and with it the direction of every scan. Every search
 * and every point sequence walks the score range one integer at a time.
 */
using System;
using System.Collections.Generic;

namespace Neurotec.Biometrics.VeriFingerDemo
{
    /// <summary>
    /// Holds only the two distributions and the polarity flag, all fixed in the constructor, so
    /// every result is recomputed from them on each call.
    /// </summary>
    public class GIDistribution
    {
        /// <summary>
        /// False flips nothing: Fac counts impostors through GetGTECount and Frc counts genuines
        /// through GetLTCount. True switches these to GetLTECount and GetGTCount, so acceptance
        /// moves to the other side of the threshold.
        /// </summary>
        private bool reversePolarity;
        private Distribution genuines;
        private Distribution impostors;

        /// <summary>
        /// Both distributions are required, because every query dereferences them without further
        /// null checks.
        /// </summary>
        public GIDistribution(Distribution genuineDistribution, Distribution impostorDistribution, bool reversePolarity)
        {
            if (genuineDistribution == null) throw new ArgumentNullException("genuineDistribution");
            if (impostorDistribution == null) throw new ArgumentNullException("impostorDistribution");
            genuines = genuineDistribution;
            impostors = impostorDistribution;
            this.reversePolarity = reversePolarity;
        }

        /// <summary>
        /// Builds each Distribution from its item list and minimum, then defers to the main
        /// constructor.
        /// </summary>
        public GIDistribution(IList<int> genuineItems, int genuinesMin, IList<int> impostorsItems, int impostorsMin, bool reversePolarity)
            : this(new Distribution(genuineItems, genuinesMin), new Distribution(impostorsItems, impostorsMin), reversePolarity)
        {
        }

        public bool ReversePolarity
        {
            get { return reversePolarity; }
        }

        public Distribution Genuines
        {
            get { return genuines; }
        }

        public Distribution Impostors
        {
            get { return impostors; }
        }

        /// <summary>
        /// Counts both populations together, for example 30 genuine plus 400 impostor items gives
        /// 430.
        /// </summary>
        public int ValueCount
        {
            get { return genuines.ValueCount + impostors.ValueCount; }
        }

        /// <summary>
        /// With CommonMax this gives the overlap of the two ranges: genuines 20..100 and impostors
        /// 0..50 give 20..50. Disjoint ranges leave CommonMin greater than CommonMax, which the
        /// searches and plots below handle separately.
        /// </summary>
        public int CommonMin
        {
            get { return Math.Max(genuines.Min, impostors.Min); }
        }

        public int CommonMax
        {
            get { return Math.Min(genuines.Max, impostors.Max); }
        }

        /// <summary>
        /// True when either side is empty, not only when both are.
        /// </summary>
        public bool IsEmpty
        {
            get { return genuines.IsEmpty || impostors.IsEmpty; }
        }

        /// <summary>
        /// Fac and Trc both read impostors at the same value, but with the opposite pair of
        /// comparisons (GTE against LT, or LTE against GT), so together they split the impostors at
        /// the threshold.
        /// </summary>
        public int GetFac(int value)
        {
            return reversePolarity ? impostors.GetLTECount(value) : impostors.GetGTECount(value);
        }

        /// <summary>
        /// Pairs with GetTac the same way on the genuine side: LT against GTE normally, GT against
        /// LTE in reverse polarity.
        /// </summary>
        public int GetFrc(int value)
        {
            return reversePolarity ? genuines.GetGTCount(value) : genuines.GetLTCount(value);
        }

        public int GetTrc(int value)
        {
            return reversePolarity ? impostors.GetGTCount(value) : impostors.GetLTCount(value);
        }

        public int GetTac(int value)
        {
            return reversePolarity ? genuines.GetLTECount(value) : genuines.GetGTECount(value);
        }

        /// <summary>
        /// Each rate divides its count through the distribution that produced it, so FAR and TRR
        /// use impostor totals and FRR and TAR use genuine totals.
        /// </summary>
        public double GetFar(int value)
        {
            return impostors.CountToProbability(GetFac(value));
        }

        public double GetFrr(int value)
        {
            return genuines.CountToProbability(GetFrc(value));
        }

        public double GetTrr(int value)
        {
            return impostors.CountToProbability(GetTrc(value));
        }

        public double GetTar(int value)
        {
            return genuines.CountToProbability(GetTac(value));
        }

        private static void CheckRate(double value)
        {
            // Both ends are inclusive, so 0 and 1 are valid targets; GetWerPoints relies on
            // searching at exactly 0.
            if (value < 0d || value > 1d)
                throw new ArgumentOutOfRangeException("value", "value is less than zero or greater than one");
        }

        /// <summary>
        /// Returns a score threshold whose FAR matches the given rate, scanning only the impostor
        /// score range; the rate must lie in 0..1 or CheckRate throws.
        /// </summary>
        public int GetValueAtFar(double far)
        {
            CheckRate(far);
            int min = impostors.Min;
            int max = impostors.Max;
            // Normal polarity scans upward from impostors.Min, reverse polarity downward from
            // impostors.Max, so in both cases the scan starts where the most impostors are
            // accepted.
            int start, end, step;
            if (reversePolarity)
            {
                start = max;
                end = min - 1;
                step = -1;
            }
            else
            {
                start = min;
                end = max + 1;
                step = 1;
            }
            // For example, with impostors 0..3, GetFar giving 1.0, 0.6, 0.2, 0.0 and far = 0.5:
            // previousDiff = -0.5; at 1, diff = -0.1 (same sign, continue); at 2, diff = 0.3, the
            // sign changes, value becomes 3, and the method returns 2.
            double previousDiff = far - GetFar(start);
            int value = start;
            // The start value is already measured by previousDiff, so the scan moves on one step.
            value += step;
            while (value != end)
            {
                double diff = far - GetFar(value);
                // A product at or below zero means the difference changed sign or hit zero between
                // the previous value and this one, so the target lies in that step.
                if (previousDiff * diff <= 0d)
                {
                    // When the previous value already matched exactly, no extra step is added, so
                    // the final subtraction lands on that matching value. For example, far = 1.0
                    // above returns the start value 0.
                    if (previousDiff != 0d) value += step;
                    break;
                }
                previousDiff = diff;
                value += step;
            }
            // Undoes the last step. If no sign change occurs, the loop stops at end and this
            // returns the far edge of the range, Max in normal polarity.
            return value - step;
        }

        /// <summary>
        /// Scans the genuine range toward fewer rejections: downward from genuines.Max normally,
        /// upward from genuines.Min in reverse polarity.
        /// </summary>
        public int GetValueAtFrr(double frr)
        {
            CheckRate(frr);
            int min = genuines.Min;
            int max = genuines.Max;
            int start, end, step;
            if (reversePolarity)
            {
                start = min;
                end = max + 1;
                step = 1;
            }
            else
            {
                start = max;
                end = min - 1;
                step = -1;
            }
            // Measured one step outside the range, where FRR is 1, as GetValueAtFar starts where
            // FAR is 1.
            double previousDiff = frr - GetFrr(start - step);
            // Unlike GetValueAtFar, the scan begins at start itself, because the first comparison
            // point lies outside the range.
            int value = start;
            while (value != end)
            {
                double diff = frr - GetFrr(value);
                if (previousDiff * diff <= 0d)
                {
                    if (previousDiff != 0d) value += step;
                    break;
                }
                previousDiff = diff;
                value += step;
            }
            return value - step;
        }

        /// <summary>
        /// Treats a TRR target as the FAR target 1 - trr and returns the same threshold, widened to
        /// double.
        /// </summary>
        public double GetValueAtTrr(double trr)
        {
            return GetValueAtFar(1d - trr);
        }

        /// <summary>
        /// Likewise turns a TAR target into the FRR target 1 - tar.
        /// </summary>
        public double GetValueAtTar(double tar)
        {
            return GetValueAtFrr(1d - tar);
        }

        /// <summary>
        /// Finds the threshold for the FRR target first, then reads FAR at that integer threshold.
        /// The result is the FAR where the search stopped, which need not match any exact crossing.
        /// </summary>
        public double GetFarAtFrr(double frr)
        {
            return GetFar(GetValueAtFrr(frr));
        }

        public double GetFrrAtFar(double far)
        {
            return GetFrr(GetValueAtFar(far));
        }

        public double GetFarAtTar(double tar)
        {
            return GetFarAtFrr(1d - tar);
        }

        /// <summary>
        /// TAR is taken as 1 - FRR at the threshold found for the FAR target, not read through
        /// GetTar.
        /// </summary>
        public double GetTarAtFar(double far)
        {
            return 1d - GetFrrAtFar(far);
        }

        public double GetTrrAtFrr(double frr)
        {
            return 1d - GetFarAtFrr(frr);
        }

        public double GetFrrAtTrr(double trr)
        {
            return GetFrrAtFar(1d - trr);
        }

        /// <summary>
        /// Goes through FRR = 1 - tar and then complements the FAR found there.
        /// </summary>
        public double GetTrrAtTar(double tar)
        {
            return 1d - GetFarAtFrr(1d - tar);
        }

        public double GetTarAtTrr(double trr)
        {
            return 1d - GetFrrAtFar(1d - trr);
        }

        /// <summary>
        /// FAR divided by FRR at one threshold, as used in the ratio search and the prior-weighted
        /// WER.
        /// </summary>
        public double GetFarFrrRatio(int value)
        {
            return GetFar(value) / GetFrr(value);
        }

        public int GetValueAtFarFrrRatio(double farFrrRatio)
        {
            // With one side empty the answer is an edge of the other side's range, chosen by
            // polarity. With both empty it is 0.
            if (genuines.IsEmpty && impostors.IsEmpty) return 0;
            if (genuines.IsEmpty) return reversePolarity ? impostors.Max : impostors.Min;
            if (impostors.IsEmpty) return reversePolarity ? genuines.Max : genuines.Min;

            int min = CommonMin;
            int max = CommonMax;
            // For disjoint ranges the midpoint of the gap is returned. Normal polarity rounds up
            // and reverse rounds down: CommonMin 61 and CommonMax 40 give 102/2 = 51 normally and
            // 101/2 = 50 reversed.
            if (min > max) return (min + max + (reversePolarity ? 0 : 1)) / 2;

            int start, end, step;
            if (reversePolarity)
            {
                start = max;
                end = min - 1;
                step = -1;
            }
            else
            {
                start = min;
                end = max + 1;
                step = 1;
            }
            // Same crossing scan as GetValueAtFar, but over the overlap only and on the FAR/FRR
            // ratio instead of FAR.
            double previousDiff = farFrrRatio - GetFar(start) / GetFrr(start);
            int value = start;
            value += step;
            while (value != end)
            {
                double diff = farFrrRatio - GetFar(value) / GetFrr(value);
                if (previousDiff * diff <= 0d)
                {
                    if (previousDiff != 0d) value += step;
                    break;
                }
                previousDiff = diff;
                value += step;
            }
            return value - step;
        }

        /// <summary>
        /// EER is the threshold where the FAR/FRR ratio crosses 1.
        /// </summary>
        public int GetValueAtEer()
        {
            return GetValueAtFarFrrRatio(1d);
        }

        public double GetEer()
        {
            int value = GetValueAtEer();
            // FAR and FRR rarely match exactly at an integer threshold, so their mean is reported.
            // For example, 0.04 and 0.06 give 0.05.
            return (GetFar(value) + GetFrr(value)) / 2d;
        }

        public double GetWer(int value)
        {
            double frr = GetFrr(value);
            double far = GetFar(value);
            // Each rate is weighted by itself, so the larger error dominates: frr 0.1 and far 0.3
            // give (0.01 + 0.09) / 0.4 = 0.25. Both rates at 0 divide zero by zero.
            return (frr * frr + far * far) / (frr + far);
        }

        public double GetWer(int value, double farFrrRatio)
        {
            double frr = GetFrr(value);
            double far = GetFar(value);
            // A weighted mean with FAR weighted by the ratio: ratio 1 gives the plain mean, and
            // ratio 3 with frr 0.2 and far 0.1 gives 0.5 / 4 = 0.125.
            return (frr + farFrrRatio * far) / (1d + farFrrRatio);
        }

        public double GetWer(int value, GIDistribution priorGIDistribution)
        {
            if (priorGIDistribution == null) throw new ArgumentNullException("priorGIDistribution");
            // The weight comes from the prior distribution's FAR/FRR ratio at the same threshold,
            // not from this instance's ratio.
            return GetWer(value, priorGIDistribution.GetFarFrrRatio(value));
        }

        public double GetWerForRatio(double farFrrRatio)
        {
            // At the threshold found for a ratio r, FAR is taken as about r * FRR, so the weighted
            // WER (frr + r * far) / (1 + r) becomes frr * (1 + r * r) / (1 + r).
            return GetFrr(GetValueAtFarFrrRatio(farFrrRatio)) * (1d + farFrrRatio * farFrrRatio) / (1d + farFrrRatio);
        }

        /// <summary>
        /// Yields (count, value) points for a step plot, keeping only the first and last value of
        /// each run of equal counts. The walk goes from start through end, one value past the
        /// range.
        /// </summary>
        private IEnumerable<CountValuePair> GetCountPoints(Distribution distribution, Func<int, int> getCount)
        {
            if (distribution.IsEmpty) yield break;
            int min = distribution.Min;
            int max = distribution.Max;
            int start, end, step;
            if (reversePolarity)
            {
                start = max;
                end = min - 1;
                step = -1;
            }
            else
            {
                start = min;
                end = max + 1;
                step = 1;
            }
            int previousCount = 0;
            bool previousYielded = true;
            // The loop bound is end + step, so end itself is visited: Min..Max+1 normally,
            // Max..Min-1 reversed.
            for (int value = start; value != end + step; value += step)
            {
                int count = getCount(value);
                // The start and end values are always emitted, so every plot is anchored at both
                // edges.
                if (value != start && value != end && count == previousCount)
                {
                    previousYielded = false;
                }
                else
                {
                    // Before a change, the last value of the preceding run is emitted so the step
                    // keeps both corners. For example, counts 4,4,4,2,0 at values 0..4 yield
                    // (4,0), (4,2), (2,3), (0,4).
                    if (!previousYielded)
                        yield return new CountValuePair(previousCount, value - step);
                    yield return new CountValuePair(count, value);
                    previousYielded = true;
                }
                previousCount = count;
            }
        }

        /// <summary>
        /// FAC points span the impostor range and FRC points span the genuine range, so the two
        /// sequences can cover different values.
        /// </summary>
        public IEnumerable<CountValuePair> GetFacPoints()
        {
            return GetCountPoints(impostors, GetFac);
        }

        public IEnumerable<CountValuePair> GetFrcPoints()
        {
            return GetCountPoints(genuines, GetFrc);
        }

        public IEnumerable<CountValuePair> GetTrcPoints()
        {
            // TRC is derived as the impostor total minus FAC at each emitted value, so it shares
            // FAC's run boundaries.
            int total = impostors.ValueCount;
            foreach (CountValuePair point in GetFacPoints())
                yield return new CountValuePair(total - point.Count, point.Value);
        }

        public IEnumerable<CountValuePair> GetTacPoints()
        {
            int total = genuines.ValueCount;
            foreach (CountValuePair point in GetFrcPoints())
                yield return new CountValuePair(total - point.Count, point.Value);
        }

        public IEnumerable<ProbabilityValuePair> GetFarPoints()
        {
            // The total is held as a double so that each count divided by it is a fractional rate,
            // not an integer quotient.
            double total = impostors.ValueCount;
            foreach (CountValuePair point in GetFacPoints())
                yield return new ProbabilityValuePair(point.Count / total, point.Value);
        }

        public IEnumerable<ProbabilityValuePair> GetFrrPoints()
        {
            double total = genuines.ValueCount;
            foreach (CountValuePair point in GetFrcPoints())
                yield return new ProbabilityValuePair(point.Count / total, point.Value);
        }

        public IEnumerable<ProbabilityValuePair> GetTrrPoints()
        {
            double total = impostors.ValueCount;
            foreach (CountValuePair point in GetTrcPoints())
                yield return new ProbabilityValuePair(point.Count / total, point.Value);
        }

        public IEnumerable<ProbabilityValuePair> GetTarPoints()
        {
            double total = genuines.ValueCount;
            foreach (CountValuePair point in GetTacPoints())
                yield return new ProbabilityValuePair(point.Count / total, point.Value);
        }

        /// <summary>
        /// Plots WER over the overlap of the two ranges, compressed the same way as GetCountPoints.
        /// Nothing is yielded when either side is empty.
        /// </summary>
        public IEnumerable<ProbabilityValuePair> GetWerPoints()
        {
            if (IsEmpty) yield break;
            int min = CommonMin;
            int max = CommonMax;
            // With no overlap there are only three points: the thresholds for FAR 0, for EER and
            // for FRR 0, in that order.
            if (max < min)
            {
                int valueAtFar = GetValueAtFar(0d);
                int valueAtEer = GetValueAtEer();
                int valueAtFrr = GetValueAtFrr(0d);
                yield return new ProbabilityValuePair(GetWer(valueAtFar), valueAtFar);
                yield return new ProbabilityValuePair(GetWer(valueAtEer), valueAtEer);
                yield return new ProbabilityValuePair(GetWer(valueAtFrr), valueAtFrr);
                yield break;
            }
            int start, end, step;
            if (reversePolarity)
            {
                start = max;
                end = min - 1;
                step = -1;
            }
            else
            {
                start = min;
                end = max + 1;
                step = 1;
            }
            double previousWer = 0d;
            bool previousYielded = true;
            for (int value = start; value != end + step; value += step)
            {
                double wer = GetWer(value);
                // Equal-WER runs are detected with exact double equality, so only identical values
                // are merged.
                if (value != start && value != end && wer == previousWer)
                {
                    previousYielded = false;
                }
                else
                {
                    if (!previousYielded)
                        yield return new ProbabilityValuePair(previousWer, value - step);
                    yield return new ProbabilityValuePair(wer, value);
                    previousYielded = true;
                }
                previousWer = wer;
            }
        }

        /// <summary>
        /// Because this is an iterator, the null check runs only when enumeration begins, not at
        /// the call.
        /// </summary>
        public IEnumerable<ProbabilityValuePair> GetWerPoints(GIDistribution priorGIDistribution)
        {
            if (priorGIDistribution == null) throw new ArgumentNullException("priorGIDistribution");
            if (IsEmpty) yield break;
            int min = CommonMin;
            int max = CommonMax;
            if (max < min)
            {
                int valueAtFar = GetValueAtFar(0d);
                int valueAtEer = GetValueAtEer();
                int valueAtFrr = GetValueAtFrr(0d);
                yield return new ProbabilityValuePair(GetWer(valueAtFar, priorGIDistribution), valueAtFar);
                yield return new ProbabilityValuePair(GetWer(valueAtEer, priorGIDistribution), valueAtEer);
                yield return new ProbabilityValuePair(GetWer(valueAtFrr, priorGIDistribution), valueAtFrr);
                yield break;
            }
            int start, end, step;
            if (reversePolarity)
            {
                start = max;
                end = min - 1;
                step = -1;
            }
            else
            {
                start = min;
                end = max + 1;
                step = 1;
            }
            double previousWer = 0d;
            bool previousYielded = true;
            for (int value = start; value != end + step; value += step)
            {
                // Each threshold uses the prior's FAR/FRR ratio at that same value as its weight.
                double wer = GetWer(value, priorGIDistribution.GetFarFrrRatio(value));
                if (value != start && value != end && wer == previousWer)
                {
                    previousYielded = false;
                }
                else
                {
                    if (!previousYielded)
                        yield return new ProbabilityValuePair(previousWer, value - step);
                    yield return new ProbabilityValuePair(wer, value);
                    previousYielded = true;
                }
                previousWer = wer;
            }
        }

        /// <summary>
        /// Produces (FRC, FAC, value) triples over the overlap. A value is dropped only when both
        /// counts equal the previous ones.
        /// </summary>
        public IEnumerable<GICountValueTriple> GetFacAgainstFrcPoints()
        {
            if (IsEmpty) yield break;
            int min = CommonMin;
            int max = CommonMax;
            if (max < min)
            {
                int valueAtFar = GetValueAtFar(0d);
                int valueAtEer = GetValueAtEer();
                int valueAtFrr = GetValueAtFrr(0d);
                // The disjoint case again reduces to the FAR 0, EER and FRR 0 thresholds.
                yield return new GICountValueTriple(GetFrc(valueAtFar), GetFac(valueAtFar), valueAtFar);
                yield return new GICountValueTriple(GetFrc(valueAtEer), GetFac(valueAtEer), valueAtEer);
                yield return new GICountValueTriple(GetFrc(valueAtFrr), GetFac(valueAtFrr), valueAtFrr);
                yield break;
            }
            int start, end, step;
            if (reversePolarity)
            {
                start = max;
                end = min - 1;
                step = -1;
            }
            else
            {
                start = min;
                end = max + 1;
                step = 1;
            }
            int previousFac = 0;
            int previousFrc = 0;
            bool previousYielded = true;
            for (int value = start; value != end + step; value += step)
            {
                int fac = GetFac(value);
                int frc = GetFrc(value);
                if (value != start && value != end && fac == previousFac && frc == previousFrc)
                {
                    previousYielded = false;
                }
                else
                {
                    if (!previousYielded)
                        yield return new GICountValueTriple(previousFrc, previousFac, value - step);
                    yield return new GICountValueTriple(frc, fac, value);
                    previousYielded = true;
                }
                previousFac = fac;
                previousFrc = frc;
            }
        }

        /// <summary>
        /// The three variants below reuse the FAC/FRC walk and complement one or both counts
        /// against their totals. The run boundaries therefore stay those of FAC and FRC.
        /// </summary>
        public IEnumerable<GICountValueTriple> GetFacAgainstTacPoints()
        {
            int genuineTotal = genuines.ValueCount;
            foreach (GICountValueTriple point in GetFacAgainstFrcPoints())
                yield return new GICountValueTriple(genuineTotal - point.GenuineCount, point.ImpostorCount, point.Value);
        }

        public IEnumerable<GICountValueTriple> GetTrcAgainstFrcPoints()
        {
            int impostorTotal = impostors.ValueCount;
            foreach (GICountValueTriple point in GetFacAgainstFrcPoints())
                yield return new GICountValueTriple(point.GenuineCount, impostorTotal - point.ImpostorCount, point.Value);
        }

        public IEnumerable<GICountValueTriple> GetTrcAgainstTacPoints()
        {
            int genuineTotal = genuines.ValueCount;
            int impostorTotal = impostors.ValueCount;
            foreach (GICountValueTriple point in GetFacAgainstFrcPoints())
                yield return new GICountValueTriple(genuineTotal - point.GenuineCount, impostorTotal - point.ImpostorCount, point.Value);
        }

        /// <summary>
        /// Divides the genuine count by genuines.ValueCount and the impostor count by
        /// impostors.ValueCount, keeping the value unchanged. The conversion is lazy like its
        /// source.
        /// </summary>
        private IEnumerable<GIProbabilityValueTriple> ToProbabilityPoints(IEnumerable<GICountValueTriple> points)
        {
            foreach (GICountValueTriple point in points)
                yield return new GIProbabilityValueTriple((double)point.GenuineCount / (double)genuines.ValueCount,
                    (double)point.ImpostorCount / (double)impostors.ValueCount, point.Value);
        }

        /// <summary>
        /// The four probability sequences are the count triples above, each passed through
        /// ToProbabilityPoints.
        /// </summary>
        public IEnumerable<GIProbabilityValueTriple> GetFarAgainstFrrPoints()
        {
            return ToProbabilityPoints(GetFacAgainstFrcPoints());
        }

        public IEnumerable<GIProbabilityValueTriple> GetFarAgainstTarPoints()
        {
            return ToProbabilityPoints(GetFacAgainstTacPoints());
        }

        public IEnumerable<GIProbabilityValueTriple> GetTrrAgainstFrrPoints()
        {
            return ToProbabilityPoints(GetTrcAgainstFrcPoints());
        }

        public IEnumerable<GIProbabilityValueTriple> GetTrrAgainstTarPoints()
        {
            return ToProbabilityPoints(GetTrcAgainstTacPoints());
        }
    }
}
