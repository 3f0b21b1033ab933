/*
 * Reads, sets and clears bits of a uint mask; flag may hold several bits, and GetFlag is true when
 * any of them is set.
 */
namespace Shared {
  public static class Flags {
    public static bool GetFlag(uint flags, uint flag) {
      return (flags & flag) != 0;
    }

    public static uint SetFlag(uint flags, uint flag, bool isSet) {
      uint result = flags;
      if (isSet) {
        result |= flag;
      } else {
        result &= ~flag;
      }
      return result;
    }

    /// <summary>
    /// True when SetFlag would change GetFlag's answer, e.g. flags 5, flag 4 and isSet false give
    /// true.
    /// </summary>
    public static bool FlagChanged(uint flags, uint flag, bool isSet) {
      return GetFlag(flags, flag) != isSet;
    }
  }
}
