namespace Utility.Wpf.Helpers
{
    /// <summary>
    /// Which system caption buttons a window keeps.
    /// </summary>
    public enum WindowSystemButtonsConfiguration
    {
        /// <summary> Maximize と最小化のボタンの標準設定を使ってください。
        /// </summary>
        Standard = 0,
        /// <summary> 最小化ボタンはウィンドから取り除かれます。 
        /// </summary>
        NoMinimizeButton = 1,
        /// <summary> 最大化ボタンはウィンドから取り除かれます。
        /// </summary>
        NoMaximizeButton = 2,
        /// <summary> Maximize と最小化のボタンは両方とも取り除かれます。
        /// </summary>
        NoMinimizeAndMaximizeButtons = 3,
    }
}
