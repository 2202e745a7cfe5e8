/*
 * A single-line text input drawn by hand on an Eto Drawable. It paints its own rounded border,
 * text, placeholder, selection highlight and blinking caret, and edits its string from raw mouse
 * and key events. Each constructor sets the text quietly through SetText, then wires handlers and
 * the caret timer in AttachEvents. Mouse down and drag record a selection between _selectionStart
 * and _selectionEnd. Key presses delete or insert characters that pass the filter. Key edits and
 * the Text setter repaint the control and post TextChanged asynchronously, and losing focus stops
 * the blink and drops the selection.
 */
using System;
using Eto.Drawing;
using Eto.Forms;

namespace BellaNex.UI.Controls
{
    public class CustomTextBox : Drawable
    {
        /// <summary>
        /// Decides which typed characters InputChecker accepts; Custom tests each character on its
        /// own against CustomPattern.
        /// </summary>
        public enum InputFilter
        {
            None,
            Numbers,
            Integers,
            Letters,
            Alphanumeric,
            Custom,
            SignedIntegers
        }

        public event EventHandler<EventArgs> TextChanged;

        public InputFilter Filter { get; set; } = InputFilter.None;
        /// <summary>
        /// Regex matched against a one-character string; while null or empty, the Custom filter
        /// rejects every character.
        /// </summary>
        public string CustomPattern { get; set; } = null;

        public string Text
        {
            get => currentText;
            // Null becomes empty, and assigning the current value does nothing; otherwise the
            // caret jumps to the end, any selection is dropped and TextChanged is posted.
            set
            {
                var newText = value ?? string.Empty;
                if (currentText == newText) return;

                currentText = newText;
                _cursorPosition = currentText.Length;
                ClearSelection();
                Invalidate();
                OnTextChanged();
            }
        }

        /// <summary>
        /// Raw backing text; writing it directly skips the caret reset, the repaint and TextChanged
        /// that the Text setter performs.
        /// </summary>
        internal string currentText = string.Empty;
        private bool _hasError = false;
        /// <summary>
        /// Character index from 0 to currentText.Length; OnPaint's Substring and OnKeyDown's Insert
        /// both need it to stay in that range.
        /// </summary>
        private int _cursorPosition = 0;
        private bool _cursorVisible = true;
        private UITimer _cursorTimer;
        /// <summary>
        /// Both -1 means no selection; start is the anchor set on mouse down and end follows the
        /// drag, so either may be larger and readers take Min and Max.
        /// </summary>
        private int _selectionStart = -1;
        private int _selectionEnd = -1;
        private bool _isMouseDown = false;
        private float _padding = 4f;
        private float _strokeWidth = 2f;
        private Font _font = AppTheme.BodyFont;
        private Color _textColor = AppTheme.DarkColor;
        private Color _strokeColor = Colors.Black;
        private Color _errorColor = new Color(0.8f, 0.3f, 0.3f);
        private Color _fillColor = Colors.Transparent;
        private Color _focusColor = AppTheme.Palette[1];
        private Color _placeholderColor = AppTheme.MutedColor;
        /// <summary>
        /// Drawn only while the text is empty and the control is unfocused.
        /// </summary>
        public string _PlaceholderText = "";
        private Color _selectionColor = Colors.LightBlue;
        private TextAlignment _textAlignment = TextAlignment.Left;
        private bool _isFocused = false;
        private float _cornerRadius = 0f;

        public CustomTextBox(string text, InputFilter filter = InputFilter.None)
        {
            SetText(text);
            Filter = filter;

            Size = new Size(165, 40);

            // Bind Event Handlers
            AttachEvents();
        }

        public CustomTextBox(string text, int width, int height, InputFilter filter = InputFilter.None)
        {
            SetText(text);
            Filter = filter;

            Size = new Size(width, height);

            // Bind Event Handlers
            AttachEvents();
        }

        public CustomTextBox(string text, int width, int height, float cornerRadius, InputFilter filter = InputFilter.None)
        {
            SetText(text);

            _cornerRadius = cornerRadius;
            Filter = filter;
            Size = new Size(width, height);

            // Bind Event Handlers
            AttachEvents();
        }

        public CustomTextBox(string text, int width, int height, TextAlignment textAlignment, InputFilter filter = InputFilter.None)
        {
            SetText(text);
            Filter = filter;
            Size = new Size(width, height);
            _textAlignment = textAlignment;

            // Bind Event Handlers
            AttachEvents();
        }

        public CustomTextBox(string text, int width, int height, TextAlignment textAlignment, float cornerRadius, InputFilter filter = InputFilter.None)
        {
            SetText(text);
            _cornerRadius = cornerRadius;
            Filter = filter;
            Size = new Size(width, height);
            _textAlignment = textAlignment;

            // Bind Event Handlers
            AttachEvents();
        }

        #region Methods

        /// <summary>
        /// Bind your Event Handlers here to keep the constructor clean.
        /// </summary>
        private void AttachEvents()
        {
            UnLoad += (sender, e) => OnFormUnloaded(sender, e);
            MouseDown += (sender, e) => OnMouseDown(sender, e);
            GotFocus += (sender, e) => OnGotFocus(sender, e);
            MouseMove += (sender, e) => OnMouseMove(sender, e);
            LostFocus += (sender, e) => OnLostFocus(sender, e);
            MouseUp += (sender, e) => OnMouseUp(sender, e);
            MouseLeave += (sender, e) => OnMouseLeave(sender, e);
            KeyDown += (sender, e) => OnKeyDown(sender, e);
            // Created stopped and started on focus; at 0.5 seconds the caret flips visibility
            // twice a second.
            _cursorTimer = new UITimer { Interval = 0.5 };
            _cursorTimer.Elapsed += (sender, e) => OnTimerElapsed(sender, e);
            // Lets the control take keyboard focus so the focus and key handlers wired above can
            // run.
            CanFocus = true;
        }

        /// <summary>
        /// Constructor-only variant of the Text setter: no equality check, no repaint and no
        /// TextChanged.
        /// </summary>
        private void SetText(string text)
        {
            currentText = text ?? string.Empty;
            _cursorPosition = currentText.Length;
            ClearSelection();
        }

        /// <summary>
        /// Repaints only when the flag actually changes; while set, the error color wins over the
        /// focus color on the border.
        /// </summary>
        public void SetErrorState(bool hasError)
        {
            if (_hasError == hasError) return;
            _hasError = hasError;
            Invalidate();
        }

        protected virtual void OnTextChanged()
        {
            // Queued with AsyncInvoke, so subscribers run after the current key or setter handler
            // has returned, not inside it.
            Application.Instance.AsyncInvoke(() => TextChanged?.Invoke(this, EventArgs.Empty));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var gfx = e.Graphics;
            gfx.AntiAlias = true;
            base.OnPaint(e);

            // Draw Background and Border
            float borderRadius = Math.Max(0, Math.Min(Width, Height) / 2f);
            // The stroke is clamped to half the smaller side; for the default 165x40 size that
            // limit is 20, so the stroke stays 2.
            float strokeWidth = Math.Max(0, Math.Min(_strokeWidth, borderRadius));

            float borderOffset = strokeWidth / 2;
            using (var path = new GraphicsPath())
            {
                // The path is inset by half the stroke so the pen's outer edge lands on the
                // control bounds: a stroke of 2 gives offset 1, a rectangle of Width-2 by Height-2
                // at (1,1), and each corner radius shrunk by 1.
                path.AddRoundedRectangle(Width - strokeWidth, Height - strokeWidth, Math.Max(0, _cornerRadius - borderOffset), Math.Max(0, _cornerRadius - borderOffset), Math.Max(0, _cornerRadius - borderOffset), Math.Max(0, _cornerRadius - borderOffset), borderOffset, borderOffset);

                gfx.FillPath(_fillColor, path);
                if (strokeWidth > 0)
                {
                    // Border color priority is error, then focus, then the normal stroke.
                    var strokeColor = _hasError ? _errorColor : (_isFocused ? _focusColor : _strokeColor);
                    using (var pen = new Pen(strokeColor, strokeWidth))
                        gfx.DrawPath(pen, path);
                }
            }

            // Calculate Text Position
            float textY = (Height - _font.LineHeight) / 2;

            // Placeholder shows only when empty and unfocused; the early return also skips the
            // caret.
            if (string.IsNullOrEmpty(currentText) && !_isFocused)
            {
                // Draw Placeholder
                float placeholderX = GetTextX(_PlaceholderText);
                gfx.DrawText(_font, _placeholderColor, placeholderX, textY, _PlaceholderText);
                return;
            }

            // Draw Text X-Axis
            float textX = GetTextX(currentText);

            // Draw Selection
            if (HasSelection())
            {
                // Normalises the order because dragging left leaves _selectionEnd below
                // _selectionStart.
                int selStart = Math.Min(_selectionStart, _selectionEnd);
                int selEnd = Math.Max(_selectionStart, _selectionEnd);
                string leftText = currentText.Substring(0, selStart);
                string selText = currentText.Substring(selStart, selEnd - selStart);
                var leftSize = gfx.MeasureString(_font, leftText);
                var selSize = gfx.MeasureString(_font, selText);
                // The highlight starts after the measured width of the text before the selection
                // and spans the measured width of the selected text.
                gfx.FillRectangle(_selectionColor, textX + leftSize.Width, textY, selSize.Width, _font.LineHeight);
            }

            // Draw Text
            gfx.DrawText(_font, _textColor, textX, textY, currentText);

            // Draw Cursor
            if (_cursorVisible)
            {
                // The caret is hidden while a selection is shown, and on timer ticks where
                // _cursorVisible is false.
                if (_isFocused && !HasSelection())
                {
                    // A 4-pixel bar placed at the measured width of the text before the caret.
                    float cursorWidth = 4f;
                    var cursorSubstring = currentText.Substring(0, _cursorPosition);
                    var cursorSize = gfx.MeasureString(_font, cursorSubstring);
                    gfx.FillRectangle(_textColor, textX + cursorSize.Width, textY, cursorWidth, _font.LineHeight);
                }
            }
        }

        private void OnMouseDown(object sender, MouseEventArgs e)
        {
            // Only the primary button alone starts caret placement or selection.
            if (e.Buttons != MouseButtons.Primary)
                return;

            Focus();
            e.Handled = true;
            // A click collapses the selection to the caret, so HasSelection stays false until a
            // drag moves _selectionEnd.
            _cursorPosition = GetCharacterIndexAtPoint(e.Location);
            _isMouseDown = true;
            _selectionStart = _cursorPosition;
            _selectionEnd = _cursorPosition;
            Invalidate();
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (!_isMouseDown) return;

            e.Handled = true;
            // If the button was released where MouseUp was not seen, the drag ends here instead of
            // extending the selection.
            if (!e.Buttons.HasFlag(MouseButtons.Primary))
            {
                _isMouseDown = false;
                return;
            }

            _cursorPosition = GetCharacterIndexAtPoint(e.Location);
            _selectionEnd = _cursorPosition;
            Invalidate();
        }

        private void OnMouseUp(object sender, MouseEventArgs e)
        {
            if (_isMouseDown)
                e.Handled = true;

            _isMouseDown = false;
        }

        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            _isMouseDown = false;
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Keys.Backspace || e.Key == Keys.Delete)
            {
                // Backspace targets the character before the caret and Delete the one at it: in
                // "abc" with the caret at 1, Backspace removes 'a' and leaves the caret at 0,
                // while Delete removes 'b' and leaves it at 1.
                int index = e.Key == Keys.Backspace ? _cursorPosition - 1 : _cursorPosition;
                // An existing selection is removed instead, and the computed index is ignored.
                if (!RemoveSelectedText())
                {
                    // At the start for Backspace or the end for Delete nothing changes and the key
                    // stays unhandled.
                    if (index < 0 || index >= currentText.Length) return;
                    currentText = currentText.Remove(index, 1);
                    _cursorPosition = index;
                }
            }
            else if (CustomControls.GetPrintableChar(e, out char c) && InputChecker(c))
            {
                // A typed character replaces any selection, then goes in at the caret, which moves
                // past it.
                RemoveSelectedText();
                currentText = currentText.Insert(_cursorPosition, c.ToString());
                _cursorPosition++;
            }
            else return;

            // Reached only after an edit; other keys and rejected characters have already returned
            // unhandled.
            e.Handled = true;
            Invalidate();
            OnTextChanged();
        }

        private void OnGotFocus(object sender, EventArgs e)
        {
            _cursorVisible = true;
            _isFocused = true;
            if (!_cursorTimer.Started)
                _cursorTimer.Start();
            Invalidate();
        }

        private void OnLostFocus(object sender, EventArgs e)
        {
            // Stopping the timer and hiding the caret keeps an unfocused box static, and the
            // selection is dropped, so refocusing starts with no highlight.
            _cursorTimer.Stop();
            _cursorVisible = false;
            ClearSelection();
            _isFocused = false;
            _isMouseDown = false;
            Invalidate();
        }

        private void OnFormUnloaded(object sender, EventArgs e)
        {
            // Stops the timer so it no longer toggles and invalidates a control that has been
            // unloaded.
            _cursorTimer.Stop();
            _isMouseDown = false;
        }

        private void OnTimerElapsed(object sender, EventArgs e)
        {
            _cursorVisible = !_cursorVisible;
            Invalidate();
        }

        /// <summary>
        /// Returns the character boundary nearest the point by measuring each growing prefix and
        /// testing the midpoint between consecutive widths. With prefix widths 6 and 12 and a
        /// distance of 8, the first midpoint is 3 and the second is 9, so it returns 1.
        /// </summary>
        private int GetCharacterIndexAtPoint(PointF point)
        {
            float textX = GetTextX(currentText);
            float distance = point.X - textX;

            // Points left of the text start map to index 0.
            if (distance <= 0) return 0;

            float prevWidth = 0;
            for (int i = 1; i <= currentText.Length; i++)
            {
                float currentWidth = _font.MeasureString(currentText.Substring(0, i)).Width;
                bool leftHalf = distance < (prevWidth + currentWidth) / 2;

                if (leftHalf)
                    return i - 1;
                prevWidth = currentWidth;
            }

            // Points past the midpoint of the last character map to the end.
            return currentText.Length;
        }

        private float GetTextX(string text)
        {
            var size = _font.MeasureString(text ?? string.Empty);

            // Center ignores padding, Right insets the text end by _padding, and any other
            // alignment starts _padding from the left.
            return _textAlignment switch
            {
                TextAlignment.Center => (Width - size.Width) / 2,
                TextAlignment.Right => Width - size.Width - _padding,
                _ => _padding
            };
        }

        /// <summary>
        /// A collapsed selection with equal ends counts as none, so a plain click leaves the caret
        /// drawing.
        /// </summary>
        private bool HasSelection() => _selectionStart != -1 && _selectionEnd != -1 && _selectionStart != _selectionEnd;

        private bool InputChecker(char character)
        {
            switch (Filter)
            {
                case InputFilter.None:
                    return true;
                case InputFilter.Numbers:
                    return char.IsDigit(character) || character == CustomControls.GetDecimalSeparator();
                case InputFilter.Integers:
                    return char.IsDigit(character);
                case InputFilter.SignedIntegers:
                    return char.IsDigit(character) || character == '-';
                case InputFilter.Letters:
                    return char.IsLetter(character);
                case InputFilter.Alphanumeric:
                    return char.IsLetterOrDigit(character);
                case InputFilter.Custom:
                    if (string.IsNullOrEmpty(CustomPattern))
                        return false;
                    // An invalid pattern throws inside IsMatch, and the catch turns that into a
                    // rejection of the character.
                    try
                    {
                        return System.Text.RegularExpressions.Regex.IsMatch(character.ToString(), CustomPattern);
                    }
                    catch
                    {
                        return false;
                    }
                default:
                    return false;
            }
        }

        private void ClearSelection()
        {
            _selectionStart = -1;
            _selectionEnd = -1;
        }

        /// <summary>
        /// Reports whether anything was removed; on removal the caret moves to the lower bound of
        /// the selection and the selection is cleared.
        /// </summary>
        private bool RemoveSelectedText()
        {
            if (!HasSelection())
                return false;

            int start = Math.Min(_selectionStart, _selectionEnd);
            int end = Math.Max(_selectionStart, _selectionEnd);
            currentText = currentText.Remove(start, end - start);
            _cursorPosition = start;
            ClearSelection();
            return true;
        }

        #endregion
    }
}
