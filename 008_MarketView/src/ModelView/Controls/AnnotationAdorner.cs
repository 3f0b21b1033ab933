/*
 * Draws resize handles, move handles and two buttons around one annotation element on a chart's
 * annotations canvas, plus an options popup for its colour, stroke thickness or text size, and its
 * data-linked flag. Each drag handler writes the new width, height or Canvas position straight
 * onto the adorned element and then calls AnnotationsCanvas.UpdateLink so the link follows the
 * moved or resized annotation. Opening the options popup saves the current colour, thickness and
 * text size. Colour and size changes apply at once, and Cancel restores the saved values. Apply
 * stores only the data-linked flag. Text boxes get no corner handles, so they can be moved but not
 * resized.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Infragistics.Controls.Editors;
using MarketView;
using Utility.Wpf.Helpers;

namespace ModelView.Controls
{
	public class AnnotationAdorner : Adorner
	{
		/// <summary>
		/// Side length of every thumb. Used with Size to centre the edge thumbs on each side's
		/// midpoint.
		/// </summary>
		const double Thickness = 12d;
		const double Size = 12d;

		private Thumb _topLeftThumb;
		private Thumb _topRightThumb;
		private Thumb _bottomLeftThumb;
		private Thumb _bottomRightThumb;
		private Thumb _leftEdgeThumb;
		private Thumb _topEdgeThumb;
		private Thumb _rightEdgeThumb;
		private Thumb _bottomEdgeThumb;
		private Button _removeThumb;
		private Button _optionsThumb;
		private Popup _optionsPopup;

		private VisualCollection _visuals;
		private readonly ChartViewModel2 _chartVisual;

		private CheckBox _dataLinkedCheckbox;
		private XamColorPicker _colorPicker;
		private Button _increaseSizeButton;
		private Button _decreaseSizeButton;
		/// <summary>
		/// Values saved when the options popup opens, so that RevertChanges can undo the live
		/// colour and size edits.
		/// </summary>
		private Color? _currentColor;
		private double _currentThickness;
		private double _currentTextSize;

		/// <summary>
		/// Every child visual is added to _visuals here. Their order sets the drawing order: corner
		/// thumbs, then move thumbs, then the remove button, options button and popup, each later
		/// child drawn over earlier ones.
		/// </summary>
		public AnnotationAdorner(UIElement adornedElement) : base(adornedElement)
		{
			_visuals = new VisualCollection(this);
            // Stays null when no ChartPanel ancestor exists or its DataContext is not a
            // ChartViewModel2. BuildButton then uses StandardColours.Window for the Tag.
            _chartVisual = FindChartVisual(adornedElement as FrameworkElement);

			// The TextBox check must match the one in ArrangeOverride, because the corner thumb
			// fields stay null for text boxes.
			if (!(this.AdornedElement is TextBox))
			{
				_topLeftThumb = BuildThumb(Cursors.SizeNWSE);
				_topLeftThumb.DragDelta += HandleTopLeft;

				_topRightThumb = BuildThumb(Cursors.SizeNESW);
				_topRightThumb.DragDelta += HandleTR;

				_bottomLeftThumb = BuildThumb(Cursors.SizeNESW);
				_bottomLeftThumb.DragDelta += HandleBottomLeft;

				_bottomRightThumb = BuildThumb(Cursors.SizeNWSE);
				_bottomRightThumb.DragDelta += HandleBR;
            }

            // The four move thumbs share HandleMover, so dragging any of them moves the whole
            // annotation without resizing it.
            _leftEdgeThumb = BuildMoveThumb();
            _rightEdgeThumb = BuildMoveThumb();
            _topEdgeThumb = BuildMoveThumb();
            _bottomEdgeThumb = BuildMoveThumb();

            // TryFindResource returns object, so this call uses the 25x25 BuildButton overload.
            _removeThumb = BuildButton(this.TryFindResource(MonoIcon.Remove), "Remove");
			_removeThumb.Click += HandleRemoveClick;
            _visuals.Add(_removeThumb);

			_optionsThumb = BuildButton(this.TryFindResource(MonoIcon.Options), "Options");
			_optionsThumb.Click += HandleOptionsClick;
			_visuals.Add(_optionsThumb);
			// The popup is placed against _optionsThumb, so _optionsThumb must be assigned before
			// this call.
			_optionsPopup = BuildOptionsPopup(_optionsThumb);
			_optionsPopup.Child = BuildOptionsPanel();
			_visuals.Add(_optionsPopup);
		}

        private ChartViewModel2 FindChartVisual(FrameworkElement element)
        {
            var panel = DependencyObjectHelper.FindParent<ChartPanel>(element);
            if (panel != null)
                return panel.DataContext as ChartViewModel2;

			return null;
        }

        private UIElement BuildOptionsPanel()
		{
			// Two rows: an auto-height row with the settings and a star row with the right-aligned
			// Apply and Cancel buttons.
			GridLengthConverter converter = new GridLengthConverter();
			Thickness t = new Thickness();
			t.Right = 4;
			Border border = new Border();
			border.Padding = t;
			border.SetResourceReference(Border.BackgroundProperty, "PrimaryBackgroundBrush");
			Grid grid = new Grid();
			grid.RowDefinitions.Add(new RowDefinition() { Height = (GridLength)converter.ConvertFromString("auto") });
			grid.RowDefinitions.Add(new RowDefinition() { Height = (GridLength)converter.ConvertFromString("*") });
			StackPanel panel = new StackPanel();
			panel.Orientation = Orientation.Vertical;
			Grid.SetRow(panel, 0);
			_dataLinkedCheckbox = new CheckBox() { Content = "Data Linked" };
			_dataLinkedCheckbox.Margin = t;
			panel.Children.Add(_dataLinkedCheckbox);
			StackPanel annotationColourPanel = new StackPanel();
			annotationColourPanel.Orientation = Orientation.Horizontal;
			annotationColourPanel.Margin = t;
			TextBlock colorPickerLabel = new TextBlock() { Text = "Label Colour" };
			colorPickerLabel.Margin = t;
			colorPickerLabel.SetResourceReference(TextBlock.ForegroundProperty, "PrimaryTextBrush");
			XamColorPicker xamColorPicker = new XamColorPicker() { Height = 22d, Width = 62d, Margin = t, ToolTip = ResourceStrings.Lookup(139792) };
            _colorPicker = xamColorPicker;
			_colorPicker.SelectedColorChanged += HandleColorPickerSelectedColorChanged;
			// The same buttons change both thickness and text size. Only the label tells which one
			// applies to this annotation.
			TextBlock sizeLabel = new TextBlock() { Text = (AdornedElement is TextBox ? "Text Size" : "Thickness") };
			sizeLabel.Margin = t;
			sizeLabel.SetResourceReference(TextBlock.ForegroundProperty, "PrimaryTextBrush");
			StackPanel sizeControlPanel = new StackPanel();
			sizeControlPanel.Orientation = Orientation.Horizontal;
			sizeControlPanel.Margin = t;
			_increaseSizeButton = BuildButton(MonoIcon.ArrowCircleUp, "Increase Size");
			_increaseSizeButton.Margin = t;
			_increaseSizeButton.Click += HandleIncreaseButtonClick;
			_decreaseSizeButton = BuildButton(MonoIcon.ArrowCircleDown, "Decrease Size");
            _decreaseSizeButton.Margin = t;
            _decreaseSizeButton.Click += HandleDecreaseButtonClick;
			StackPanel submitPanel = new StackPanel();
			submitPanel.Orientation = Orientation.Horizontal;
            submitPanel.HorizontalAlignment = HorizontalAlignment.Right;
			Grid.SetRow(submitPanel, 1);
			Button applyButton = BuildButton(MonoIcon.Apply, "Apply");
			applyButton.Margin = t;
			applyButton.Click += HandleApplyButtonClick;
			Button cancelButton = BuildButton(MonoIcon.Cancel, "Cancel");
            cancelButton.Margin = new Thickness(2d);
            cancelButton.Click += HandleCancelButtonClick;
			annotationColourPanel.Children.Add(colorPickerLabel);
			annotationColourPanel.Children.Add(_colorPicker);
			sizeControlPanel.Children.Add(sizeLabel);
			sizeControlPanel.Children.Add(_decreaseSizeButton);
			sizeControlPanel.Children.Add(_increaseSizeButton);
			panel.Children.Add(annotationColourPanel);
			panel.Children.Add(sizeControlPanel);
			submitPanel.Children.Add(applyButton);
			submitPanel.Children.Add(cancelButton);
			grid.Children.Add(submitPanel);
			grid.Children.Add(panel);
			border.Child = grid;

			return border;
		}

		/// <summary>
		/// Applies the colour to the annotation at once, as a live preview. Cancel undoes it
		/// through the colour saved in HandleOptionsClick.
		/// </summary>
		private void HandleColorPickerSelectedColorChanged(object sender, SelectedColorChangedEventArgs e)
		{
			AnnotationsCanvas.SetAnnotationColor(AdornedElement, e.NewValue);
		}

		/// <summary>
		/// Scales thickness and text size by 0.8, so 5 becomes 4. Decrease after increase does not
		/// restore the value: 5 × 1.2 = 6, then 6 × 0.8 = 4.8.
		/// </summary>
		private void HandleDecreaseButtonClick(object sender, RoutedEventArgs e)
		{
			double newThickness = AnnotationsCanvas.GetThickness(AdornedElement) * 0.8;
			AnnotationsCanvas.SetThickness(AdornedElement, newThickness);

            double newTextSize = AnnotationsCanvas.GetTextSize(AdornedElement) * 0.8;
            AnnotationsCanvas.SetTextSize(AdornedElement, newTextSize);

        }

		/// <summary>
		/// Scales both values by 1.2, so a thickness of 10 becomes 12. Like the decrease, this
		/// takes effect immediately, and Cancel reverts it.
		/// </summary>
		private void HandleIncreaseButtonClick(object sender, RoutedEventArgs e)
		{
            double newThickness = AnnotationsCanvas.GetThickness(AdornedElement) * 1.2;
			AnnotationsCanvas.SetThickness(AdornedElement, newThickness);

			double newTextSize = AnnotationsCanvas.GetTextSize(AdornedElement) * 1.2;
			AnnotationsCanvas.SetTextSize(AdornedElement, newTextSize);
		}

		/// <summary>
		/// Saves the current values before the popup shows, so each opening starts a new undo
		/// point. The checkbox is loaded from the element, but its value is written back only by
		/// Apply.
		/// </summary>
		private void HandleOptionsClick(object sender, RoutedEventArgs e)
		{
			_currentColor = AnnotationsCanvas.GetAnnotationColor(AdornedElement);
			_currentThickness = AnnotationsCanvas.GetThickness(AdornedElement);
			_currentTextSize = AnnotationsCanvas.GetTextSize(AdornedElement);
			_dataLinkedCheckbox.IsChecked = AnnotationsCanvas.GetDataLinked(AdornedElement);
			_colorPicker.SelectedColor = _currentColor;
			_optionsPopup.IsOpen = true;
		}

		private void HandleCancelButtonClick(object sender, RoutedEventArgs e)
		{
            RevertChanges();
		}

        /// <summary>
        /// Does nothing unless the popup is open. When it is open, it puts back the colour,
        /// thickness and text size saved at opening and then closes the popup. The data-linked flag
        /// needs no revert, since it changes only on Apply.
        /// </summary>
        internal void RevertChanges()
        {
            if (_optionsPopup.IsOpen)
            {
                AnnotationsCanvas.SetAnnotationColor(AdornedElement, _currentColor);
                AnnotationsCanvas.SetThickness(AdornedElement, _currentThickness);
                AnnotationsCanvas.SetTextSize(AdornedElement, _currentTextSize);
                _optionsPopup.IsOpen = false;
            }
        }

        /// <summary>
        /// Colour and size are already on the element, so Apply only commits the data-linked flag.
        /// A null checkbox state counts as false. UpdateLink then runs with the new flag.
        /// </summary>
        private void HandleApplyButtonClick(object sender, RoutedEventArgs e)
		{
			AnnotationsCanvas.SetDataLinked(AdornedElement, _dataLinkedCheckbox.IsChecked.GetValueOrDefault());
            AnnotationsCanvas.UpdateLink(this.AdornedElement as FrameworkElement);
			_optionsPopup.IsOpen = false;
		}

		private Popup BuildOptionsPopup(UIElement dependency)
		{
			Popup popup = new Popup();
			popup.IsOpen = false;
			popup.Placement = PlacementMode.Bottom;
			popup.PlacementTarget = _optionsThumb;
			// With StaysOpen false, a click outside the popup closes it.
			popup.StaysOpen = false;
            return popup;
		}

        /// <summary>
        /// width and height are the adorner's own desired size, and desiredWidth and desiredHeight
        /// are the annotation's. Corner thumbs are centred on the annotation's corners. The left,
        /// top and bottom move thumbs sit just outside their edges, centred on the midpoints.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            double desiredWidth = AdornedElement.DesiredSize.Width;
            double desiredHeight = AdornedElement.DesiredSize.Height;
            double width = DesiredSize.Width;
            double height = DesiredSize.Height;

			if (!(this.AdornedElement is TextBox))
			{
                _topLeftThumb.Arrange(new Rect(-width / 2, -height / 2, width, height));
                _topRightThumb.Arrange(new Rect(desiredWidth - width / 2, -height / 2, width, height));
                _bottomLeftThumb.Arrange(new Rect(-width / 2, desiredHeight - height / 2, width, height));
                _bottomRightThumb.Arrange(new Rect(desiredWidth - width / 2, desiredHeight - height / 2, width, height));
            }

            _leftEdgeThumb.Arrange(new Rect(-Size, desiredHeight / 2 - Thickness / 2, Size, Size));
            _rightEdgeThumb.Arrange(new Rect(width, desiredHeight / 2 - Thickness / 2, Size, Size));

            _topEdgeThumb.Arrange(new Rect(desiredWidth / 2 - Thickness / 2, -Size, Size, Size));
            _bottomEdgeThumb.Arrange(new Rect(desiredWidth / 2 - Thickness / 2, desiredHeight, Size, Size));

            // The buttons sit in a column 18 units right of the annotation. With 25-unit buttons
            // the options button starts at y = -12 and the remove button at -12 + 25 + 4 = 17.
            _optionsThumb.Arrange(new Rect(desiredWidth  + 18, -Size, _optionsThumb.Width, _optionsThumb.Height));
            _removeThumb.Arrange(new Rect(desiredWidth  + 18, -Size + _removeThumb.Height + 4, _removeThumb.Width, _removeThumb.Height));

            return finalSize;
        }

        /// <summary>
        /// Bottom-right drag: the top-left corner stays fixed, so only width and height change.
        /// Each is clamped to at least the thumb's desired size.
        /// </summary>
        private void HandleBR(object sender, DragDeltaEventArgs args)
		{
			var annotation = AdornedElement as FrameworkElement;
			var thumb = sender as Thumb;

			if (annotation == null || thumb == null) { return; }
            // Must run before the arithmetic. An Auto width or height is NaN, and NaN plus a drag
            // change stays NaN.
            AdornFrameworkElement(annotation);

			// Change size
			annotation.Width = annotation.Width + args.HorizontalChange;
			annotation.Width = annotation.Width >= thumb.DesiredSize.Width ? annotation.Width : thumb.DesiredSize.Width;
			annotation.Height = args.VerticalChange + annotation.Height;
			annotation.Height = annotation.Height >= thumb.DesiredSize.Height ? annotation.Height : thumb.DesiredSize.Height;
		}

		/// <summary>
		/// Top-right drag: an upward drag has a negative VerticalChange. That grows the height and
		/// moves Top by the same amount, so the bottom edge stays put. For example, height 100 and
		/// change -10 give height 110 and Top reduced by 10.
		/// </summary>
		private void HandleTR(object sender, DragDeltaEventArgs args)
		{
			var annotation = (this.AdornedElement as FrameworkElement);
			var thumb = sender as Thumb;

			if (annotation == null || thumb == null) { return; }
            AdornFrameworkElement(annotation);

            // Change size
            annotation.Width = annotation.Width + args.HorizontalChange;
			annotation.Width = (annotation.Width >= thumb.DesiredSize.Width) ? annotation.Width : thumb.DesiredSize.Width;
			annotation.Height = annotation.Height - args.VerticalChange;
			annotation.Height = (annotation.Height >= thumb.DesiredSize.Height) ? annotation.Height : thumb.DesiredSize.Height;

			// Reposition
			MoveAnnotationY(annotation, args.VerticalChange);
        }

		/// <summary>
		/// Top-left drag: both the left and top edges move, so width and height shrink by the drag
		/// change while Left and Top shift by the same amount, keeping the bottom-right corner
		/// fixed.
		/// </summary>
		private void HandleTopLeft(object sender, DragDeltaEventArgs args)
		{
			var annotation = this.AdornedElement as FrameworkElement;
			var thumb = sender as Thumb;

			if (annotation == null || thumb == null) { return; }
            AdornFrameworkElement(annotation);

            // Change size
            annotation.Width = annotation.Width - args.HorizontalChange;
			annotation.Width = (annotation.Width >= thumb.DesiredSize.Width) ? annotation.Width : thumb.DesiredSize.Width;

            // Reposition
			MoveAnnotationX(annotation, args.HorizontalChange);
			annotation.Height = annotation.Height - args.VerticalChange;
			annotation.Height = (annotation.Height >= thumb.DesiredSize.Height) ? annotation.Height : thumb.DesiredSize.Height;


			// Reposition
			MoveAnnotationY(annotation, args.VerticalChange);
        }

        /// <summary>
        /// Bottom-left drag: height grows downward without moving Top, while width and Left change
        /// together so the right edge stays fixed.
        /// </summary>
        private void HandleBottomLeft(object sender, DragDeltaEventArgs args)
        {
            var annotation = this.AdornedElement as FrameworkElement;
            var thumb = sender as Thumb;

            if (annotation == null || thumb == null) { return; }
            AdornFrameworkElement(annotation);

            // Change size
            annotation.Height = args.VerticalChange + annotation.Height;
            annotation.Height = annotation.Height >= thumb.DesiredSize.Height ? annotation.Height : thumb.DesiredSize.Height;
            annotation.Width = annotation.Width - args.HorizontalChange;
            annotation.Width = annotation.Width >= thumb.DesiredSize.Width ? annotation.Width : thumb.DesiredSize.Width;

            // Reposition
            MoveAnnotationX(annotation, args.HorizontalChange);
		}

        /// <summary>
        /// Shared by the four move thumbs. Shifts Left and Top by the drag change without touching
        /// size, so AdornFrameworkElement is not needed here.
        /// </summary>
        private void HandleMover(object sender, DragDeltaEventArgs args)
        {
            var annotation = this.AdornedElement as FrameworkElement;
            var thumb = sender as Thumb;

            if (annotation == null || thumb == null) { return; }

			MoveAnnotationX(annotation, args.HorizontalChange);
			MoveAnnotationY(annotation, args.VerticalChange);
        }

        private void HandleRemoveClick(object sender, RoutedEventArgs e)
        {
            // Only a Yes answer continues. Closing the dialog or answering No leaves the
            // annotation in place.
            if (System.Windows.MessageBox.Show("Do you want to delete Annotation",
                "Annotaion", MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                return;

            var annotation = (FrameworkElement)this.AdornedElement;
            if (annotation == null) return;

			// The direct cast assumes the annotation's logical parent is an AnnotationsCanvas.
			var annotationCanvasParent = (AnnotationsCanvas)annotation.Parent;
			if (annotationCanvasParent != null)
                annotationCanvasParent.RemoveElement(annotation);
        }

        /// <summary>
        /// Adds the thumb to _visuals itself, unlike the buttons, which the constructor adds.
        /// </summary>
        private Thumb BuildThumb(System.Windows.Input.Cursor cursor)
		{
			Thumb thumb = new Thumb();
            thumb.Cursor = cursor;
            thumb.Width = Thickness;
			thumb.Height = Thickness; 
			thumb.Opacity = 0.5;
			thumb.Style = this.TryFindResource("thumb") as Style;
			_visuals.Add(thumb);
			return thumb;
		}

		/// <summary>
		/// Same size and opacity as the corner thumbs, but with a hand cursor, a different style
		/// and the HandleMover drag handler.
		/// </summary>
		private Thumb BuildMoveThumb()
		{
			Thumb thumb = new Thumb();
            thumb.Cursor = Cursors.Hand;
			thumb.Width = Thickness;
			thumb.Height = Thickness;
			thumb.Opacity = 0.5;
			thumb.Style = this.TryFindResource("memberWinThumb") as Style;
            thumb.DragDelta += HandleMover;

            _visuals.Add(thumb);
			return thumb;
		}

		/// <summary>
		/// Chosen when the content is statically a string. Renders it in the FontAwesome solid font
		/// as a 20x20 icon, with the foreground taken from the theme brush.
		/// </summary>
		private Button BuildButton(string content, string contentToolTip)
		{
			Button button = new Button();
			button.FontFamily = XamlHelper.CreateFontFamily("pack://application:,,,/components/fonts/#FontAwesomeSolid");
			button.Width = 20d;
			button.Content = content;
			button.Height = 20d;
			button.Width = 20d;
			button.ToolTip = contentToolTip;
			button.Style = this.TryFindResource("ChartsLike") as Style;
			button.SetResourceReference(Control.ForegroundProperty, "PrimaryTextBrush");
			return button;
		}

		/// <summary>
		/// 25x25 button with arbitrary content. The Tag carries the chart's resolved background
		/// colour, or StandardColours.Window when no chart view model was found.
		/// </summary>
		private Button BuildButton(object content, string contentToolTip)
		{
			Button button = new Button();
            button.Width = 25d;
			button.Height = 25d;
			button.Content = content;
			button.ToolTip = contentToolTip;
			button.Style = this.TryFindResource("ChartsLike") as Style;
            button.Tag = _chartVisual?.ChartBackgroundColorResolved ?? StandardColours.Window;
            return button;
		}

       /// <summary>
       /// Fixes an Auto size to the current measured size so later additions work. The MaxWidth and
       /// MaxHeight caps stop the annotation growing beyond its parent's actual size.
       /// </summary>
       private void AdornFrameworkElement(FrameworkElement annotation)
        {
            // Preprocess to change from Auto width/height to set width/height
            if (double.IsNaN(annotation.Width))
            {
                annotation.Width = annotation.DesiredSize.Width;
            }
            if (double.IsNaN(annotation.Height))
            {
                annotation.Height = annotation.DesiredSize.Height;
            }

            var parent = annotation.Parent as FrameworkElement;
            if (parent != null)
            {
				annotation.MaxWidth = parent.ActualWidth;
				annotation.MaxHeight = parent.ActualHeight;
            }

            AnnotationsCanvas.UpdateLink(annotation);
        }

		/// <summary>
		/// Expects the annotation to have an explicit Canvas.Top. Canvas.GetTop returns NaN when
		/// none is set, and the sum would then stay NaN.
		/// </summary>
		private void MoveAnnotationY(FrameworkElement annotation, double verticalChange)
		{
            Canvas.SetTop(annotation, Canvas.GetTop(annotation) + verticalChange);

			AnnotationsCanvas.UpdateLink(annotation);
        }

		/// <summary>
		/// Horizontal counterpart of MoveAnnotationY. It also refreshes the link after each shift.
		/// </summary>
		private void MoveAnnotationX(FrameworkElement annotation, double horizontalChange)
		{
            Canvas.SetLeft(annotation, Canvas.GetLeft(annotation) + horizontalChange);

			AnnotationsCanvas.UpdateLink(annotation);
		}

		#region Visual overrides

		/// <summary>
		/// WPF renders and hit-tests an adorner's children only through these overrides, so each
		/// child must be in _visuals. Valid indexes run from 0 to Count - 1.
		/// </summary>
		protected override int VisualChildrenCount
		{
			get { return this._visuals.Count; }
		}

		protected override Visual GetVisualChild(int index)
		{
			return this._visuals[index];
		}
		#endregion

	}
}
