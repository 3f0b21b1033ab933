/*
 * Declares a named view that holds indicators and can be copied.
 */
using Wcf = System.Runtime.Serialization;

namespace DataModel
{
    public interface ISerializableView : IPredictiveView, ICloneableView
    {
        string Name { get; set; }
    }
}
