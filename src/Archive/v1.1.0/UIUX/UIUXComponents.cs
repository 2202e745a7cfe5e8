/*
 * Draws a single-line text box entirely by hand on an Eto Drawable. Text, caret index and
 * selection range are kept in fields. Mouse handlers set the caret and selection, and OnPaint
 * reads them to draw a rounded border, then either the placeholder or the text with a selection
 * highlight and a caret. Focus events switch showCursor, which chooses the border colour and
 * whether the placeholder shows. A 500 ms timer flips cursorVisible and queues a repaint on the UI
 * thread, which makes the caret blink.
 */
using Eto.Drawing;
using Eto.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using static BellaNex.Archive.v1._1._0.UIUX.CustomTextBox;

namespace BellaNex.Archive.v1._1._0.UIUX {
    public class CustomTextBox : Drawable {

        internal string textValue = string.Empty;
        bool showCursor = false;
        /// <summary>
        /// Character index from 0 to textValue.Length; OnPaint uses it as a Substring length, so it
        /// must stay within the current text.
        /// </summary>
        int cursorPosition = 0;
        bool cursorVisible = true;
        System.Timers.Timer timer;

        /// <summary>
        /// -1 in both fields means no selection; start may be after end when dragging leftwards, so
        /// readers take Min and Max.
        /// </summary>
        int selectionStart = -1;
        int selectionEnd = -1;
        /// <summary>
        /// True only between MouseDown and MouseUp, so moving the mouse extends the selection only
        /// while dragging.
        /// </summary>
        bool mouseDown = false;
        // Border properties
        float radiusCornerRadius = 20f;
        float borderThickness = 2f;
        float textLeftPadding = 5;

        Font textFont = Theme.BodyFont;
        Color borderColor = Eto.Drawing.Colors.Black;
        /// <summary>
        /// Used for the border while the box has focus (showCursor true); borderColor is used
        /// otherwise.
        /// </summary>
        Color activeBorderColor = EtoFormsUI._MelvofenOffWhiteColor;
        Color borderFillColor = Eto.Drawing.Colors.Transparent;
        Color textColor = Theme.BlackColor;
        /// <summary>
        /// Used only when the text is empty and the box is unfocused.
        /// </summary>
        Color placeholderTextColor = Theme.GrayColor;
        Color selectionColor = Eto.Drawing.Colors.LightBlue;
        TextAlignment textAlignment = TextAlignment.Left;

        // PlaceholderText variable
        public string _PlaceholderText = "";

        // Input Filter
        InputFilter filter = InputFilter.None;
        private string _CustomPattern;

        // Text property
        public string Text {
            get => textValue;
            set {
                // A null value becomes empty, the caret moves to the end ("abc" gives 3), and the
                // selection is cleared so old indices cannot point past the new text.
                textValue = value ?? string.Empty;
                cursorPosition = textValue.Length;
                ClearSelection();
                this.Invalidate();
            }
        }
        // Text Changed Event
        public event EventHandler<EventArgs> TextChanged;
        // Filter
        public InputFilter Filter {
            get => filter;
            set => filter = value;
        }
        // Custom Pattern for 'InputFilter.Custom'
        public string CustomPattern {
            get => _CustomPattern;
            set => _CustomPattern = value;
        }

        // Constructors:
        // |- Basic
        public CustomTextBox(string text, InputFilter filter = InputFilter.None) {
            this.textValue = text;          // Text
            // The other constructors follow the same steps with a caller-given size; this one
            // defaults to 200 by 40.
            this.Size = new Size(200, 40);  // Size
            InitializeCursorTimer();        // Timer
            this.filter = filter;
        }// |- Init
        public CustomTextBox(string text, int width, int height, InputFilter filter = InputFilter.None) {
            this.textValue = text;          // Text
            this.Size = new Size(width, height);  // Size
            InitializeCursorTimer();        // Timer
            this.filter = filter;
        }
        public CustomTextBox(string text, int width, int height, float cornerRadius, InputFilter filter = InputFilter.None) {
            this.textValue = text;          // Text
            this.Size = new Size(width, height);  // Size
            InitializeCursorTimer();        // Timer
            radiusCornerRadius = cornerRadius;
            this.filter = filter;
        }
        public CustomTextBox(string text, int width, int height, TextAlignment textAlignment, InputFilter filter = InputFilter.None) {
            this.textValue = text;          // Text
            this.Size = new Size(width, height);  // Size
            InitializeCursorTimer();        // Timer
            this.textAlignment = textAlignment;
            this.filter = filter;
        }
        public CustomTextBox(string text, int width, int height, TextAlignment textAlignment, float cornerRadius, InputFilter filter = InputFilter.None) {
            this.textValue = text;          // Text
            this.Size = new Size(width, height);  // Size
            InitializeCursorTimer();        // Timer
            radiusCornerRadius = cornerRadius;
            this.textAlignment = textAlignment;
            this.filter = filter;
        }

        /// <summary>
        /// Wires the mouse and focus handlers as well as the timer; each constructor calls it
        /// exactly once, so handlers are attached once per instance.
        /// </summary>
        private void InitializeCursorTimer() {
            this.CanFocus = true;
            // Event Handlers
            this.MouseDown += MouseDown_;
            this.MouseMove += MouseMove_;
            this.MouseUp += MouseUp_;
            // - OnFocus & OnBlur Operator
            this.GotFocus += OnGotFocus;
            this.LostFocus += OnLostFocus;

            // Timer for cursor blinking
            timer = new System.Timers.Timer(500);
            timer.Elapsed += OnTimedEvent;
            timer.Start();
            // The blink timer is stopped while the control is unloaded and started again when it
            // loads.
            this.UnLoad += (s, e) => timer.Stop();
            this.Load += (s, e) => timer.Start();
        }
        // Methods
        protected virtual void OnTextChanged() {
            // Subscribers run later from the UI queue, not inside the caller's stack.
            Application.Instance.AsyncInvoke(() => {
                TextChanged?.Invoke(this, EventArgs.Empty);
            });
        }

        protected override void OnPaint(PaintEventArgs e) {
            base.OnPaint(e);
            var graphics = e.Graphics;
            graphics.AntiAlias = true;

            using (var path = new GraphicsPath()) {
                // The path is one pixel smaller than the control so the stroke on the right and
                // bottom edges stays inside the bounds; all four corners use the same radius.
                GraphicsPathExtensions.AddRoundedRectangle(
                    path,
                    Width - 1,
                    Height - 1,
                    radiusCornerRadius,  // Top-left corner
                    radiusCornerRadius,  // Top-right corner
                    radiusCornerRadius,  // Bottom-left corner
                    radiusCornerRadius,  // Bottom-right corner
                    0f,
                    0f);
                graphics.FillPath(borderFillColor, path); // -- FILL
                if (borderThickness > 0) {
                    var pen = new Pen(showCursor ? activeBorderColor : borderColor, borderThickness);
                    graphics.DrawPath(pen, path); // -- STROKE
                }
            }

            // Text position
            float textX = textLeftPadding;
            // Centres one line vertically: height 40 and line height 16 give textY 12.
            float textY = (Height - textFont.LineHeight) / 2;

            // Text Align Check
            var textSize = (string.IsNullOrEmpty(textValue) && !showCursor) ? textFont.MeasureString(_PlaceholderText) : textFont.MeasureString(textValue);

            switch (textAlignment) {
                case TextAlignment.Left:
                    textX = textLeftPadding;
                    break;
                case TextAlignment.Center:
                    // Width 200 and text width 80 give textX 60.
                    textX = (Width - textSize.Width) / 2;
                    break;
                case TextAlignment.Right:
                    // Width 200, text width 80 and padding 5 give textX 115.
                    textX = Width - textSize.Width - textLeftPadding;
                    break;
                default:
                    break;
            }

            if (string.IsNullOrEmpty(textValue) && !showCursor) { // 1. Placeholder text (when no user input)
                graphics.DrawText(textFont, placeholderTextColor, textX, textY, _PlaceholderText);
            } else {
                // Draw actual text
                if (this.IsInvalid()) {
                    // -- Selected Text Color
                    var selectStartIndx = Math.Min(selectionStart, selectionEnd);
                    var selectEndIndx = Math.Max(selectionStart, selectionEnd);

                    var startStr = textValue.Substring(0, selectStartIndx);
                    var selectStr = textValue.Substring(selectStartIndx, selectEndIndx - selectStartIndx);

                    var startStrSize = graphics.MeasureString(textFont, startStr);
                    var selectStrSize = graphics.MeasureString(textFont, selectStr);

                    // The highlight begins after the measured width of the text before the
                    // selection and is as wide as the selected text.
                    graphics.FillRectangle(selectionColor, textX + startStrSize.Width, textY, selectStrSize.Width, textFont.LineHeight);
                }

                graphics.DrawText(textFont, textColor, textX, textY, textValue);

                // The caret shows only while focused, in the visible blink phase, and when there
                // is no non-empty selection.
                if (showCursor && cursorVisible && (!(selectionStart != -1 && selectionEnd != -1) || (selectionStart == selectionEnd))) { 
                    // 2. Draw cursor (for user input)
                    var textBeforeCursor = textValue.Substring(0, cursorPosition);
                    var textBeforeCursorSize = graphics.MeasureString(textFont, textBeforeCursor);
                    var cursorWidth = 2; // Width of the cursor
                    graphics.FillRectangle(textColor, textX + textBeforeCursorSize.Width, textY, cursorWidth, textFont.LineHeight);
                }
            }
        }

        // -- MouseDown:
        void MouseDown_(object? sender, MouseEventArgs e) {
            mouseDown = true;
            // Focusing first makes OnGotFocus set showCursor before the repaint.
            this.Focus();
            cursorPosition = GetMouseTextPosition(e.Location);
            // A click collapses the selection to the clicked index; equal start and end draw a
            // caret and no highlight.
            selectionStart = cursorPosition;
            selectionEnd = cursorPosition;
            this.Invalidate();
        }
        // -- MouseMove:
        void MouseMove_(object? sender, MouseEventArgs e) {
            if (mouseDown) {
                // get range of text in location
                cursorPosition = GetMouseTextPosition(e.Location);
                // Only the end follows the mouse; the start stays anchored where the drag began.
                selectionEnd = cursorPosition;
                this.Invalidate();
            }
        }
        // -- MouseUp:
        void MouseUp_(object? sender, MouseEventArgs e) {
            mouseDown = false;
        }
        private int GetMouseTextPosition(PointF location) {
            int textPos = 0;
            // Rebuilds the text's starting x the same way OnPaint does for typed text, so hit
            // testing lines up with the drawn letters.
            float xPos = textAlignment switch {
                TextAlignment.Center => (Width - textFont.MeasureString(textValue).Width) / 2,
                TextAlignment.Right => Width - textFont.MeasureString(textValue).Width - textLeftPadding,
                _ => textLeftPadding
            };

            foreach (var letter in textValue) {

                var letterSize = textFont.MeasureString(letter.ToString());

                // Rounds to the nearest boundary: with 10 px letters starting at x 5, a click at x
                // 12 passes the first threshold of 10 and stops at 20, returning index 1.
                bool cursorInLetter = location.X < xPos + letterSize.Width / 2;

                if (cursorInLetter) {
                    return textPos;
                } else {
                    xPos += letterSize.Width;
                }

                textPos += 1;
            }

            // Clicks to the right of all letters put the caret at the end.
            return textValue.Length;
        }

        /// <summary>
        /// Reports whether both ends are set and differ, which means a non-empty selection exists.
        /// </summary>
        private bool IsInvalid() {
            return ((selectionStart != -1 && selectionEnd != -1) && 
                    (selectionStart != selectionEnd));
        }
        // -- DELETE:
        private void ClearSelection() { 
            selectionStart = -1;
            selectionEnd = -1;
        }

        private void DeleteSelection() {

            // Does nothing when there is no non-empty selection.
            if (!IsInvalid()) { return; }

            var st = Math.Min(selectionStart, selectionEnd);
            var end = Math.Max(selectionStart, selectionEnd);
            cursorPosition = st;
            // "hello" with selection 4 to 1 gives st 1 and end 4, which leaves "ho" with the caret
            // at 1.
            textValue = textValue.Remove(st, end - st);
            ClearSelection();
        }

        // -- Timer-Interval:
        private void OnTimedEvent(object? sender, ElapsedEventArgs e) {
            // Invalidate is queued to the UI thread, while the flag is toggled on the timer's
            // thread.
            Application.Instance.AsyncInvoke(() => { Invalidate(); });
            cursorVisible = !cursorVisible;
        }
        // -- OnFocus
        void OnGotFocus(object? sender, EventArgs e) {
            showCursor = true;
            this.Invalidate();
        }
        // -- OnBlur
        void OnLostFocus(object? sender, EventArgs e) {
            // Losing focus hides the caret, restores the normal border colour, lets the
            // placeholder show again and drops the selection.
            showCursor = false;
            this.Invalidate();
            ClearSelection();
        }

        public enum InputFilter {
            /// <summary>
            /// Selected through the Filter property or a constructor argument; Custom pairs with
            /// CustomPattern.
            /// </summary>
            None = 0,
            Numbers = 1,
            Integers = 2,
            Letters = 3,
            Alphanumeric = 4,
            Custom = 5,
        }
    }
}
