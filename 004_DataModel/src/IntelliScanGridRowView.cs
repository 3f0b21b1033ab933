/*
 * A serializable row view type that adds nothing to TimePointGridRowView.
 */
using System;

namespace DataModel
{
    [Serializable]
    public class IntelliScanGridRowView : TimePointGridRowView
    {
    }
}
