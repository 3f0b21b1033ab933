/*
 * A WPF user control that edits one decimal in a text box, bounded by MinValue and MaxValue and
 * rounded to DecimalPoints. Typed input is screened before it reaches the box by building the text
 * it would produce and rejecting it if that text fails to parse or falls outside the bounds.
 * Accepted text is parsed back, bounded, rounded and pushed into Value, which binds two-way by
 * default, while changes to Value rewrite the box text. Buttons and plus or minus keys step Value
 * by one, and focusing or double-clicking the box selects all its text.
 */
namespace ModelView.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Globalization;
    using System.Windows.Input;
    using Utility.Wpf.Helpers;

    /// <summary>
    /// Provides the capability of displaying and editing a single decimal value.
    /// </summary>
    public partial class UpDownEditor : UserControl
    {
        #region Fields
        #region static
        /// <summary>
        /// Serves as Value's default and is written into the box by the constructor, because the
        /// property-changed callback does not run for a default value.
        /// </summary>
        private static readonly decimal InitialValue = decimal.One;

        /// <summary>
        /// Identifies the <see cref="DecimalPoints"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DecimalPointsProperty
            = DependencyProperty.Register("DecimalPoints", typeof(int), typeof(UpDownEditor), new PropertyMetadata(2));

        /// <summary>
        /// Identifies the <see cref="HideUpDownControls"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HideUpDownControlsProperty
            = DependencyProperty.Register("HideUpDownControls", typeof(bool), typeof(UpDownEditor),
            new PropertyMetadata(default(bool), (d, e) => ((UpDownEditor)d).ValueChanged(e)));

        /// <summary>
        /// Identifies the <see cref="MaxLength"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MaxLengthProperty
            = DependencyProperty.Register("MaxLength", typeof(int), typeof(UpDownEditor),
                new PropertyMetadata(9, null, (d, v) => ((UpDownEditor)d).GetMaxLength(v)));

        /// <summary>
        /// Identifies the <see cref="Value"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ValueProperty
            = DependencyProperty.Register("Value", typeof(decimal), typeof(UpDownEditor),
            new FrameworkPropertyMetadata(InitialValue, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
            (d, e) => ((UpDownEditor)d).HandleValueProperty(e.NewValue)));

        /// <summary>
        /// Identifies the <see cref="MinValue"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MinValueProperty
            = DependencyProperty.Register("MinValue", typeof(decimal), typeof(UpDownEditor), new PropertyMetadata(decimal.Zero));

        /// <summary>
        /// Identifies the <see cref="MaxValue"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MaxValueProperty
            = DependencyProperty.Register("MaxValue", typeof(decimal), typeof(UpDownEditor), new PropertyMetadata(new decimal(999999999)));
        #endregion
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="UpDownEditor"/> class.
        /// </summary>
        public UpDownEditor()
        {
            this.InitializeComponent();
            // Must follow InitializeComponent, since EditBox exists only after it; DecimalPoints
            // still has its default of 2 here.
            this.HandleValueProperty(InitialValue);
        }
        #endregion

        #region Properties
        #region public
        /// <summary>
        /// Gets or sets the number of decimal digits.
        /// </summary>
        public int DecimalPoints
        {
            get => (int)this.GetValue(DecimalPointsProperty);
            set => this.SetValue(DecimalPointsProperty, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether to hide the increment and decrement buttons.
        /// </summary>
        public bool HideUpDownControls
        {
            get => (bool)this.GetValue(HideUpDownControlsProperty);
            set => this.SetValue(HideUpDownControlsProperty, value);
        }
        /// <summary>
        /// Change callback for HideUpDownControls: both buttons get one Visibility computed from
        /// the negated flag, with Collapsed as the hidden state.
        /// </summary>
        private void ValueChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is bool hide)
            {
                this.DecrementButton.Visibility = this.IncrementButton.Visibility 
                    = (!hide).ToVisibility(Visibility.Collapsed);
            };
        }

        /// <summary>
        /// Gets or sets the maximum length, kept between 4 and 30.
        /// </summary>
        public int MaxLength
        {
            get => (int)this.GetValue(MaxLengthProperty);
            set => this.SetValue(MaxLengthProperty, value);
        }

        /// <summary>
        /// Coerce callback for MaxLength: an int is bounded with the 30.Min and 4.Max helpers, so
        /// under the summary's 4 to 30 range 50 becomes 30 and 2 becomes 4; a non-int is returned
        /// as given.
        /// </summary>
        private object GetMaxLength(object value)
        {
            if (value is int length)
            {
                return 4.Max(30.Min(length));
            };
            return value;
        }

        /// <summary>
        /// Gets or sets the current value.
        /// </summary>
        public decimal Value
        {
            get => (decimal)this.GetValue(ValueProperty);
            set => this.SetValue(ValueProperty, value);
        }
        /// <summary>
        /// With DecimalPoints 0 the box shows the NearestInt_ of the number; otherwise
        /// decimal.ToString keeps the value's own scale, so 1.50m shows as 1.50. Writing Text
        /// raises TextChanged, which parses the text back into Value; a non-decimal argument
        /// changes nothing.
        /// </summary>
        private void HandleValueProperty(object value)
        {
            if (value is decimal number)
            {
                this.EditBox.Text = this.DecimalPoints==0?
                    ((int)number.NearestInt_())
                    .ToString(NumberHelper.Culture())
                    :
                    number.ToString(NumberHelper.Culture());
            };            
        }

        /// <summary>
        /// Gets or sets the minimum value.
        /// </summary>
        public decimal MinValue
        {
            get => (decimal)this.GetValue(MinValueProperty);
            set => this.SetValue(MinValueProperty, value);
        }

        /// <summary>
        /// Gets or sets the maximum value.
        /// </summary>
        public decimal MaxValue
        {
            get => (decimal)this.GetValue(MaxValueProperty);
            set => this.SetValue(MaxValueProperty, value);
        }
        #endregion
        #endregion

        #region Methods
        #region event handling
        private void HandlePreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (sender is TextBox textBox)
            {
                // Builds the text the box would hold if the input were accepted: text before the
                // caret, the typed text, then the text after the selected span, so typing 5 into
                // "12" with the caret after 1 gives "152".
                string before = textBox.Text.Substring(0, textBox.CaretIndex);
                string after = textBox.Text.Substring(textBox.CaretIndex + textBox.SelectionLength);
                string text = before + e.Text + after;
                if (this.DecimalPoints == 0)
                {
                    // Setting Handled to true drops the keystroke; in whole-number mode the text
                    // must parse as an int within the rounded bounds, so a lone "-" is refused
                    // because it does not parse.
                    e.Handled = !int.TryParse(text, out int whole) || whole<(int)this.MinValue.NearestInt_() || whole>(int)this.MaxValue.NearestInt_();
                }
                else
                {
                    e.Handled = !decimal.TryParse(text, NumberStyles.Number, NumberHelper.Culture(), out decimal number)
                        || number < this.MinValue || number > this.MaxValue;
                };
            }
            else
            {
                // Input from anything other than a TextBox is always dropped.
                e.Handled = true;
            };
        }

        private void HandleTextChanged(object sender, TextChangedEventArgs e)
        {
            // Parsed text is bounded to MinValue and MaxValue and then passed to Round_ with
            // DecimalPoints; with MaxValue 100, typing that yields "123" stores 100.
            if (decimal.TryParse(this.EditBox.Text, NumberStyles.Number, NumberHelper.Culture(), out decimal parsed))
            {
                this.Value = (this.MaxValue.Min(this.MinValue.Max(parsed))).Round_(this.DecimalPoints);
            }
            else
            {
                // Unparseable text, including an empty box, stores MinValue, and parsed is left at
                // zero.
                this.Value = this.MinValue;
            };
            // The box is rewritten only when the stored value differs from what was typed, so an
            // empty box with MinValue 0 stays empty. The rewrite raises TextChanged again, which
            // parses the rewritten text.
            if (parsed!=this.Value)
            {
                this.EditBox.Text = this.DecimalPoints==0?
                    ((int)this.Value.NearestInt_())
                    .ToString(NumberHelper.Culture())
                    :
                    this.Value.ToString(NumberHelper.Culture());
            };
        }

        /// <summary>
        /// Plus and minus keys step the value only while the buttons are shown; other keys are
        /// ignored here.
        /// </summary>
        private void HandleKeyDown(object sender, KeyEventArgs e)
        {
            if (this.HideUpDownControls)
            {
                return;
            };
            switch(e.Key)
            {
                case Key.Add:
                case Key.OemPlus:
                    this.HandleIncrementDecrement(1);
                    break;
                case Key.Subtract:
                case Key.OemMinus:
                    this.HandleIncrementDecrement(-1);
                    break;
            };
        }

        /// <summary>
        /// Climbs the visual tree from the clicked element to the nearest TextBox. If it lacks
        /// focus, it is focused and the click is marked handled, so the click does not go on to
        /// place the caret over the select-all done on focus.
        /// </summary>
        private void HandlePreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DependencyObject element = e.OriginalSource as DependencyObject;
            while (element != null && !(element is TextBox))
            {
                element = System.Windows.Media.VisualTreeHelper.GetParent(element);
            };
            if (element is TextBox textBox)
            {
                if (!textBox.IsKeyboardFocusWithin)
                {
                    textBox.Focus();
                    e.Handled = true;
                };
            };
        }

        private void HandleGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            SelectAllTextInTextBox(sender);
        }

        private void HandleMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            SelectAllTextInTextBox(sender);
        }
        #endregion

        #region private helpers
        /// <summary>
        /// The step is a whole 1 whatever DecimalPoints is, and the result is bounded, so at
        /// MaxValue an increment leaves Value unchanged; setting Value rewrites the box through its
        /// change callback.
        /// </summary>
        private void HandleIncrementDecrement(int step)
        {
            this.Value = this.MaxValue.Min(this.MinValue.Max(this.Value + step));
        }

        private static void SelectAllTextInTextBox(object source)
        {
            if (source is TextBox textBox)
            {
                textBox.SelectAll();
            };
        }
        #endregion
        #endregion

        #region Events handlers
        /// <summary>
        /// Click handlers for the increment and decrement buttons, sharing the bounded step used by
        /// the keyboard.
        /// </summary>
        private void HandleIncrement(object sender, RoutedEventArgs e) => this.HandleIncrementDecrement(1);

        private void HandleDecrement(object sender, RoutedEventArgs e) => this.HandleIncrementDecrement(-1);
        #endregion
    }
}
