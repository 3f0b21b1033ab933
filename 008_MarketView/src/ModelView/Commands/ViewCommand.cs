using System;
using System.Windows.Input;

namespace ModelView.Commands
{
    /// <summary>
    /// A routed command of the workstation's menus and toolbars, with the tooltip and description
    /// they show and a Visible flag that hides a command a feature or licence turns off.
    /// </summary>
    public class ViewCommand : RoutedUICommand
    {
        /// <param name="gestures">Key gestures such as "Ctrl+D", separated by ';'; null for none.</param>
        /// <param name="gesturesDisplayText">How the menus show the gestures.</param>
        public ViewCommand(string name, string text, string gestures, string gesturesDisplayText, string tooltip,
            string description, Type ownerType)
            : base(text, name, ownerType, ParseGestures(gestures, gesturesDisplayText))
        {
            GesturesDisplayText = gesturesDisplayText;
            Tooltip = tooltip;
            Description = description;
        }

        public string GesturesDisplayText { get; }

        public string Tooltip { get; set; }

        public string Description { get; set; }

        public bool Visible { get; set; } = true;

        static InputGestureCollection ParseGestures(string gestures, string displayText)
        {
            var result = new InputGestureCollection();
            if (string.IsNullOrWhiteSpace(gestures))
                return result;

            var converter = new KeyGestureConverter();
            foreach (var part in gestures.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var gesture = (KeyGesture)converter.ConvertFromInvariantString(part.Trim());
                result.Add(new KeyGesture(gesture.Key, gesture.Modifiers, displayText ?? ""));
            }

            return result;
        }
    }
}
