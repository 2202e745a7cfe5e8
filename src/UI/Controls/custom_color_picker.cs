/*
 * Draws a color swatch filled with the current color and labeled with its hex code, and opens the
 * platform color dialog when activated. A primary-button press and release, or a confirm-key press
 * and release, raises Click. The control handles its own Click by queuing the dialog. Accepting
 * the dialog assigns SelectedColor, which updates the fill and label, repaints, and raises
 * ColorChanged only for a different color.
 */
using Eto.Drawing;
using Eto.Forms;
using System;

namespace BellaNex.UI.Controls;

public class CustomColorPicker : Drawable {
		public bool _Selected = false;
  		public string _Text;
		public float _CornerRadius = 0.0f;
		public float _BorderThickness = 0.0f;
		public Font _Font = AppTheme.LabelFont;
		public Color _BackgroundColor = AppTheme.AccentColor;
		public Color _TextColor = AppTheme.TitleColor;
		public Color _BorderColor = Colors.Black;
		public Color _Color = Colors.DeepSkyBlue;

		private bool _isHovered;
		private bool _isMouseDown;
		private bool _isKeyDown = false;
		private bool _isFocused;
		public event EventHandler Click;
		public event EventHandler<EventArgs> ColorChanged;

		public Color SelectedColor {
			get => _Color;
			set {
				// The old color is compared before assignment. Setting the same color still
				// relabels and repaints but does not raise ColorChanged.
				bool num = _Color != value;
				_Color = value;
				_BackgroundColor = value;
				_Text = value.ToHex();
				Invalidate();
				if (num) {
					EventHandler<EventArgs> colorChanged = this.ColorChanged;
					if (colorChanged != null) {
						colorChanged(this, EventArgs.Empty);
					}
				}
			}
		}

		/// <summary>
		/// The fill and hex label are set straight from the color, so construction never raises
		/// ColorChanged.
		/// </summary>
		public CustomColorPicker(int width, int height, Color color, float cornerRadius = 0.0f) {
			_Color = color;
			Size = new Size(width, height);
			Initialize_Events();
			_BackgroundColor = color;
			_Text = color.ToHex();
			_CornerRadius = cornerRadius;
		}

		private void Initialize_Events()
		{
          	MouseEnter += OnMouseEnter;
          	MouseLeave += OnMouseLeave;
            MouseDown += OnMouseDown;
            MouseUp += OnMouseUp;

          	GotFocus += OnGotFocus;
            LostFocus += OnLostFocus;
            KeyDown += OnKeyDown;
            KeyUp += OnKeyUp;
            // The control subscribes to its own Click, so mouse and keyboard activation both lead
            // to the color dialog.
            Click += OnClick;
            
			CanFocus = true;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			var graphics = e.Graphics;
			var bgColor = _BackgroundColor;
			// A selected picker always gets a 2-pixel border, whatever _BorderThickness holds.
			var borderThickness = _Selected ? 2 : _BorderThickness;
			using (var path = new GraphicsPath())
			{
				// The path is shrunk by the border thickness. For example, a 100x30 control with a
				// 2-pixel border gets a 98x28 shape.
				path.AddRoundedRectangle(Width - borderThickness, Height - borderThickness, _CornerRadius, _CornerRadius, _CornerRadius, _CornerRadius);
				graphics.FillPath(bgColor, path);
				if (borderThickness > 0)
				{
					var borderPen = new Pen(_BorderColor, borderThickness);
					graphics.DrawPath(borderPen, path);
				}
			}

			// Three pixels of padding are added before centering. A 40-pixel-wide label in a
			// 100-pixel control starts at x = 30.
			var textWidth = (float)Math.Ceiling(CustomControls.MeasureTextWidth(graphics, _Text, _Font)) + 3;
			var textHeight = (float)Math.Ceiling(CustomControls.MeasureTextHeight(graphics, _Text, _Font)) + 3;
			if (!string.IsNullOrEmpty(_Text))
				graphics.DrawText(_Font, _TextColor, (Width - textWidth) / 2, (Height - textHeight) / 2, _Text);
		}

		private void OnMouseEnter(object? obj, MouseEventArgs e) {
			Cursor = Cursors.Pointer;
			_isHovered = true;
			Invalidate();
		}

		private void OnMouseLeave(object? obj, MouseEventArgs e) {
			Cursor = Cursors.Default;
			_isHovered = false;
			// Clearing the press here means a button released after the pointer leaves does not
			// raise Click.
			_isMouseDown = false;
			Invalidate();
		}

		private void OnMouseDown(object? obj, MouseEventArgs e) {
			if (e.Buttons == MouseButtons.Primary) {
				Focus();
				_isMouseDown = true;
				Invalidate();
				e.Handled = true;
			}
		}

		private void OnMouseUp(object? obj, MouseEventArgs e) {
			bool num = _isMouseDown;
			// Click fires only when the press began on this control and the release is the primary
			// button.
			bool num2 = num && e.Buttons == MouseButtons.Primary;
			_isMouseDown = false;
			Invalidate();
			if (num) {
				e.Handled = true;
			}
			if (num2) {
				EventHandler eventHandler = this.Click;
				if (eventHandler != null) {
					eventHandler(this, EventArgs.Empty);
				}
			}
		}

		private void OnGotFocus(object? obj, EventArgs e) {
			_isFocused = true;
			Invalidate();
		}

		private void OnLostFocus(object? obj, EventArgs e) {
			// Losing focus drops any pending press, so a later key-up or mouse-up cannot raise
			// Click.
			_isKeyDown = false;
			_isMouseDown = false;
			_isFocused = false;
			Invalidate();
		}

		private void OnKeyDown(object? obj, KeyEventArgs e) {
			if (CustomControls.IsConfirmKey(e)) {
				// Auto-repeated key-downs repaint only once.
				if (!_isKeyDown) {
					_isKeyDown = true;
					Invalidate();
				}
				e.Handled = true;
			}
		}

		private void OnKeyUp(object? obj, KeyEventArgs e) {
			if (CustomControls.IsConfirmKey(e)) {
				bool num = _isKeyDown;
				_isKeyDown = false;
				Invalidate();
				if (num) {
					EventHandler eventHandler = this.Click;
					if (eventHandler != null) {
						eventHandler(this, EventArgs.Empty);
					}
				}
				e.Handled = true;
			}
		}

		private void OnClick(object? sender, EventArgs e) {
     		// The modal dialog is queued to run after the current input event finishes, not inside
     		// it.
     		Application.Instance.AsyncInvoke(StartColorPick);
		}

		private void StartColorPick(){
			// If the dialog is cancelled or throws, the color stays as it was; exceptions are only
			// written to the console.
			try{
				ColorDialog colorDialog = new ColorDialog();
				colorDialog.Color = _Color;
				bool isDialogResult = colorDialog.ShowDialog(this) == DialogResult.Ok;
	
				if(isDialogResult) SelectedColor = colorDialog.Color;
			}catch(Exception ex){
				Console.WriteLine("Error: " + ex.Message);
			}
		}
}
