/*
 * Declares a rollover parameter type that can copy from another instance.
 */
using Sr = System.Runtime.Serialization;
using Csl = System.ComponentModel;

namespace DataModel
{
    public interface IRolloverParam
    {
        void CopyFrom(IRolloverParam copy);
    }
}
