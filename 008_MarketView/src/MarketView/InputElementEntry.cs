/*
 * Groups a WPF input element, a text label and an observable object collection into one value-type
 * record, laid out sequentially with one-byte packing.
 */
#pragma warning disable 1591


namespace MarketView
{
    #line default
    [
        global::System.Runtime.InteropServices.StructLayout(
            global::System.Runtime.InteropServices.LayoutKind.Sequential,
            Pack = 1
        )
    ]
    internal struct InputElementEntry
    {
        public global::System.Windows.IInputElement Element;
        public string Label;
        public global::System.Collections.ObjectModel.ObservableCollection<object> Items;
    }
}
