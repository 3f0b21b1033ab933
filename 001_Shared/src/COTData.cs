/*
 * Holds one dated COT record's Commercial, Large and Small values, all set by the constructor and
 * writable afterwards.
 */
using System;

namespace Shared {
  [Serializable]
  public class COTData {
    public COTData(DateTime date, float commercial, float large, float small) {
      this.Date = date;
      this.Commercial = commercial;
      this.Large = large;
      this.Small = small;
    }

    public DateTime Date { get; set; }
    public float Commercial { get; set; }
    public float Large { get; set; }
    public float Small { get; set; }
  } // COT
}
