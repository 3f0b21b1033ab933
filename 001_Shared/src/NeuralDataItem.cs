/*
 * Holds a prediction's id with optional accuracy and error, fixed at construction; the int
 * constructor casts the id to PredictionType without checking that it names a member.
 */
namespace Shared {
  public class NeuralDataItem {
    public NeuralDataItem(PredictionType predictionId, float? accuracy = null, float? error = null) {
      this.PredictionType = predictionId;
      this.Accuracy = accuracy;
      this.Error = error;
    }

    public NeuralDataItem(int predictionId, float? accuracy = null, float? error = null)
      : this((PredictionType)predictionId, accuracy, error) {
    }

    public PredictionType PredictionType { get; private set; }
    public float? Accuracy { get; private set; }
    public float? Error { get; private set; }
  }
}
