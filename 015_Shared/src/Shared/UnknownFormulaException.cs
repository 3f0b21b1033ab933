using System;

namespace Shared;

/// <summary>
/// Argument error whose message names the formula that was rejected.
/// </summary>
public class UnknownFormulaException : ArgumentException
{
    public UnknownFormulaException(string formula) : base($"Indicator contains incorrect formula {formula}")
    {
    }
}
