using System.Windows.Forms;
using Neurotec.Biometrics;
using Neurotec.Images;

namespace Neurotec.Biometrics.VeriFingerDemo {
  #region Additional Classess
  /// <summary>
  /// A structure that represents a set of a genuine distribution, impostor distribution and false positive
  /// rate values.
  /// </summary>
  public struct GICountValueTriple {
    /// <summary>
    /// Holds a genuine distribution count.
    /// </summary>
    public int GenuineCount;
    /// <summary>
    /// Holds an impostor distribution count.
    /// </summary>
    public int ImpostorCount;
    /// <summary>
    /// Holds a false positive rate value.
    /// </summary>
    public int Value;

    /// <summary>
    /// Creates a new instance of this structure.
    /// </summary>
    /// <param name="genuineCount">Genuine distribution value.</param>
    /// <param name="impostorCount">Impostor distribution value.</param>
    /// <param name="value">False positive rate value.</param>
    public GICountValueTriple(int genuineCount, int impostorCount, int value) {
      // All three fields must be assigned here because a struct constructor may not leave any
      // field unset. The fields are public and mutable, and the struct is copied on assignment, so
      // editing a copy never changes the original.
      GenuineCount = genuineCount;
      ImpostorCount = impostorCount;
      Value = value;
    }
  }

  /// <summary>
  /// A structure that represents a set of genuine distribution, impostor distribution and false positive
  /// rate values (as probabilities).
  /// </summary>
  public struct GIProbabilityValueTriple {
    /// <summary>
    /// Holds a genuine distribution value.
    /// </summary>
    public double GenuineProbability;
    /// <summary>
    /// Holds an impostor distribution value.
    /// </summary>
    public double ImpostorProbability;
    /// <summary>
    /// Holds a false positive rate value.
    /// </summary>
    public int Value;

    /// <summary>
    /// Creates a new instance of this structure.
    /// </summary>
    /// <param name="genuineProbability">Genuine distribution value.</param>
    /// <param name="impostorProbability">Impostor distribution value.</param>
    /// <param name="value">False positive rate value.</param>
    public GIProbabilityValueTriple(double genuineProbability, double impostorProbability, int value) {
      // A struct constructor in this C# version must assign every field before it returns, so
      // removing any of these three assignments is a compile error. Value stays an int here while
      // both probabilities are doubles, so a Value can be matched directly against the same Value
      // in a GICountValueTriple.
      GenuineProbability = genuineProbability;
      ImpostorProbability = impostorProbability;
      Value = value;
    }
  }
  #endregion
}
