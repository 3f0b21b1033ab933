using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;

namespace ModelView.Views.Controls
{
    /// <summary>
    /// This behvior resizes the control associated with the <see cref="ResizableControl"/> property
    /// when it's thumb is being dragged.
    /// </summary>
    public class ThumbVerticalResizingBehavior : Behavior<Thumb>
	{
		public ThumbVerticalResizingBehavior()
		{
		}

		public FrameworkElement ResizableControl
		{
			get { return (FrameworkElement)this.GetValue(ResizableControlProperty); }
			set { this.SetValue(ResizableControlProperty, value); }
		}

		public static readonly DependencyProperty ResizableControlProperty = DependencyProperty.Register(
			"ResizableControl", typeof(FrameworkElement), typeof(ThumbVerticalResizingBehavior));

		public double Min
		{
			get { return (double)this.GetValue(MinProperty); }
			set { this.SetValue(MinProperty, value); }
		}

		public static readonly DependencyProperty MinProperty = DependencyProperty.Register(
			"Min", typeof(double), typeof(ThumbVerticalResizingBehavior), new PropertyMetadata(System.Double.NaN));

		public double Max
		{
			get { return (double)this.GetValue(MaxProperty); }
			set { this.SetValue(MaxProperty, value); }
		}

		public static readonly DependencyProperty MaxProperty = DependencyProperty.Register(
			"Max", typeof(double), typeof(ThumbVerticalResizingBehavior), new PropertyMetadata(System.Double.NaN));

		/// <summary>
		/// Gets or sets a value that indicates whether changes to the control dimension should be made directly on the control itself.
		/// </summary>
		/// <remarks>
		/// Directly setting the Height or Width properties of the control may cause down-stream binding exceptions to occur.
		/// This can be prevented by changing the Height or Width to double.NaN before and Height or Width of the control itself
		/// </remarks>
		public bool ApplyChangesDirectly
		{
			get { return (bool)this.GetValue(ApplyChangesDirectlyProperty); }
			set { this.SetValue(ApplyChangesDirectlyProperty, value); }
		}

		public static readonly DependencyProperty ApplyChangesDirectlyProperty = DependencyProperty.Register(
			"ApplyChangesDirectly", typeof(bool), typeof(ThumbVerticalResizingBehavior), new PropertyMetadata(false));

		public bool HorizontalResize
		{
			get { return (bool)this.GetValue(HorizontalResizeProperty); }
			set { this.SetValue(HorizontalResizeProperty, value); }
		}

		public static readonly DependencyProperty HorizontalResizeProperty = DependencyProperty.Register(
			"HorizontalResize", typeof(bool), typeof(ThumbVerticalResizingBehavior), new PropertyMetadata(false));

        /// <summary>
        /// This method wires up the <see cref="DragStarted"/> and <see cref="DragCompleted"/> events.
        /// </summary>
		protected override void OnAttached()
		{
			base.OnAttached();

			// The handlers are attached here and removed in OnDetaching, so a detached behavior
			// stops resizing.
			this.AssociatedObject.DragStarted += this.HandleDragStarted;
			this.AssociatedObject.DragDelta += this.HandleDragDelta;
			this.AssociatedObject.DragCompleted += this.HanldeDragCompleted;
		}

		/// <summary>
		/// This method unregisters the <see cref="DragStarted"/> and <see cref="DragCompleted"/> events.
		/// </summary>
		protected override void OnDetaching()
		{
			base.OnDetaching();

			this.AssociatedObject.DragStarted -= this.HandleDragStarted;
			this.AssociatedObject.DragDelta -= this.HandleDragDelta;
			this.AssociatedObject.DragCompleted -= this.HanldeDragCompleted;
		}

        private void HanldeDragCompleted(object sender, DragCompletedEventArgs e)
        {
            ((UIElement) sender).ReleaseMouseCapture();
        }

        /// <summary>
        /// This method resizes the <see cref="ResizableControl"/> based depending on <see cref="HorizontalResize"/>
        /// <para>If this property is true, uses <see cref="Resize"/>,</para>
        /// <para>Otherwise uses <see cref="Resize_Header"/>.</para>
        /// </summary>
        private void HandleDragDelta(object sender, DragDeltaEventArgs e)
				{
            // With no target set, every drag is ignored.
            if (this.ResizableControl == null)
                return;
            // Each drag step uses only one axis. The other axis's change is discarded.
            if (this.HorizontalResize)
                this.Resize(e.HorizontalChange);
            else
                this.Resize_Header(e.VerticalChange);
        }

        /// <summary>
        /// Resize the control depending on its minimum/maximum Height property and its <see cref="ApplyChangesDirectly"/> property.
        /// </summary>
        /// <param name="change">The vertical change of the drag.</param>
        private void Resize_Header(double change)
        {
            // Subtracting the change means dragging down or right shrinks the control, so the
            // thumb sits on its top or left edge. Example: ActualHeight 200, change 30 gives 170,
            // then clamped to MaxHeight and MinHeight.
            double resultHeight = Math.Max(Math.Min(this.ResizableControl.ActualHeight - change, this.ResizableControl.MaxHeight), this.ResizableControl.MinHeight);
		    // Min and Max default to NaN, which turns each bound off. A result outside them drops
		    // the whole step rather than clamping to the bound.
		    if (!double.IsNaN(this.Min))
		        if ((resultHeight < this.Min))
		            return;
		    if (!double.IsNaN(this.Max))
		        if ((resultHeight > this.Max))
		            return;
			if (this.ApplyChangesDirectly)
                this.ResizableControl.Height = resultHeight;
			else
			{
                // Clearing Height first lets Measure report the content's own desired height
                // instead of echoing the current fixed value.
                this.ResizableControl.Height = double.NaN;
                // The measured height is the smaller of resultHeight and what the content wants,
                // so the new height can come out below resultHeight.
                this.ResizableControl.Measure(new Size(this.ResizableControl.ActualWidth, resultHeight));
                this.ResizableControl.Height = this.ResizableControl.DesiredSize.Height;
			}
        }

        /// <summary>
        /// Resize the control depending on its minimum/maximum Width property and its <see cref="ApplyChangesDirectly"/> property.
        /// </summary>
        /// <param name="change">The horizontal change of the drag.</param>
        private void Resize(double change)
        {
            // Same rule as the vertical case: ActualWidth 300 with change -20 gives 320 before
            // clamping to MaxWidth and MinWidth.
            double resultWidth = Math.Max(Math.Min(this.ResizableControl.ActualWidth - change, this.ResizableControl.MaxWidth), this.ResizableControl.MinWidth);
		    // A width outside the NaN-disabled Min and Max bounds skips this step entirely.
		    if (!double.IsNaN(this.Min))
		        if ((resultWidth < this.Min))
		            return;
		    if (!double.IsNaN(this.Max))
		        if ((resultWidth > this.Max))
		            return;
			if (this.ApplyChangesDirectly)
				this.ResizableControl.Width = resultWidth;
			else
			{
                // Width is cleared so that Measure reports the content's desired width within
                // resultWidth.
                this.ResizableControl.Width = double.NaN;
                this.ResizableControl.Measure(new Size(resultWidth, this.ResizableControl.ActualHeight));
                this.ResizableControl.Width = this.ResizableControl.DesiredSize.Width;
			}
        }

        private void HandleDragStarted(object sender, DragStartedEventArgs e)
		{
			// Capturing the mouse keeps drag events coming when the pointer leaves the thumb. The
			// matching release happens in HanldeDragCompleted. The result of the capture is not
			// used.
			((UIElement)sender).CaptureMouse();
		}
	}
}
