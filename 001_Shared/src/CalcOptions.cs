/*
 * Init-only calculation settings, set once in an object initializer; Default is a shared instance
 * with initial values that only code in the same assembly can replace.
 */
using System;

namespace Shared {
  public class CalcOptions {
    public bool       UseActualValues { get; init; }
    public bool       LastOnly        { get; init; } = false;
    public object?    ExtraData       { get; init; }
    public string[]?  Parameters      { get; init; }
    public Version?   ClientVersion   { get; init; }
    public bool       UseVPCalculations { get; init; } = true;
    public static CalcOptions Default { get; internal set; } = new CalcOptions();
  }
}
