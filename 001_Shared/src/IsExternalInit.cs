namespace System.Runtime.CompilerServices {
  /// <summary>
  /// Lets the compiler emit init accessors (CalcOptions) on .NET Framework, which lacks this type.
  /// </summary>
  internal static class IsExternalInit {
  }
}
