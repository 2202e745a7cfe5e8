/*
 * A self-drawn single-line text field built on an Eto Drawable, which paints its own rounded
 * border, fill, text or placeholder, selection highlight and blinking caret. The mouse handlers
 * turn a pointer X into a character index through GetClickPosition and store it in the caret and
 * selection fields that OnPaint reads back. Focus events switch the stroke colour and decide
 * whether the caret is drawn. A System.Timers.Timer flips caret visibility off the UI thread and
 * posts each repaint back through Application.Instance.AsyncInvoke. Every constructor resets all
 * state to the same defaults, calls Initialize to wire events and start the timer, then applies
 * its own arguments.
 */
using Eto.Drawing;
using Eto.Forms;
using BellaNex.DefaultParameters;
using System;

namespace BellaNex.UIUX
{
	/// <summary>
	/// Does all drawing and hit-testing itself from the fields below; no native text box is
	/// involved.
	/// </summary>
	public class CustomTextBox : Eto.Forms.Drawable
	{
        /// <summary>
        /// The selected value is kept in _filter through the Filter property and the constructors'
        /// filter argument.
        /// </summary>
        public enum InputFilter
        {
            None,        // Tüm karakterler
            Numbers,     // Sadece sayılar (0-9)
            Integers,    // Sadece tam sayılar
            Letters,     // Sadece harfler (A-Z, a-z)
            Alphanumeric, // Sadece harfler ve sayılar
            Custom       // Özel regex filtresi
        }

        /// <summary>
        /// The caret and selection indices are character offsets into this string, so they must
        /// stay within 0.._Text.Length for the Substring calls in OnPaint.
        /// </summary>
        internal string _Text;
		private bool _isFocused;
		/// <summary>
		/// An index between characters: 0 is before the first character and _Text.Length is after
		/// the last.
		/// </summary>
		private int _caretPosition;
		/// <summary>
		/// Flipped by the blink timer; the caret is painted only while this is true, the control is
		/// focused and nothing is selected.
		/// </summary>
		private bool _isCaretVisible;
		private System.Timers.Timer _blinkTimer;
		/// <summary>
		/// -1 in either bound means no selection. _selectionStart is the anchor set on mouse-down
		/// and _selectionEnd follows the pointer, so the end can be smaller than the start; readers
		/// take Math.Min/Math.Max.
		/// </summary>
		private int _selectionStart;
		private int _selectionEnd;
		/// <summary>
		/// True from mouse-down until mouse-up, so only moves made during that span extend the
		/// selection.
		/// </summary>
		private bool _isSelecting;
		private float _cornerRadius; // Köşe yarıçapı
		private float _strokeWidth;  // Çizgi kalınlığı
		/// <summary>
		/// Serves as the left margin for Left alignment and the right margin for Right alignment;
		/// Center alignment does not use it.
		/// </summary>
		private float _textPadding;  // İç boşluk (divider için)
		private Font _customFont;    // Font referansı
		private Color _strokeUnfocusedColor;
		private Color _strokeFocusedColor;
		private Color _textColor;
		private Color _placeholderColor;
		private Color _fillColor;
		private Color _selectionBackgroundColor;
		private TextAlignment _textAlignment;
		/// <summary>
		/// Drawn only while the text is empty and the control is unfocused.
		/// </summary>
		public string _PlaceholderText = "";

		public string Text
		{
			get => _Text;
			set
			{
				// Null becomes an empty string so Length and Substring stay valid; the caret then
				// moves to the end (setting "abc" gives caret 3) and any selection is dropped.
				_Text = value ?? string.Empty;
				_caretPosition = _Text.Length;
				ClearSelection();
				Invalidate();
			}
		}

        /// <summary>
        /// Raised through OnTextChanged, which posts it to the UI thread rather than calling
        /// handlers directly.
        /// </summary>
        public event EventHandler<EventArgs> TextChanged;
        private InputFilter _filter;
        public InputFilter Filter
        {
            get { return _filter; }
            set { _filter = value; }
        }

        private string? _customPattern;
        public string? CustomPattern
        {
            get { return _customPattern; }
            set { _customPattern = value; }
        }

        /// <summary>
        /// Constructor for the CustomTextBox
        /// </summary>
        /// <param name="text"></param>
        public CustomTextBox(string text, InputFilter filter = InputFilter.None)
		{
            // The same defaults are written in every constructor before Size is set and Initialize
            // runs.
            _Text = string.Empty;
            _isFocused = false;
            _caretPosition = 0;
            _isCaretVisible = true;
            _selectionStart = -1;
            _selectionEnd = -1;
            _isSelecting = false;
            _cornerRadius = 10;
            _strokeWidth = 2f;
            _textPadding = 5;
            _customFont = UIStyle.DefaultFont;
            _strokeUnfocusedColor = Colors.Black;
            _strokeFocusedColor = UIStyle.ColorScale[20];
            _textColor = UIStyle.TextColor;
            _placeholderColor = UIStyle.PlaceholderColor;
            _fillColor = Colors.Transparent;
            _selectionBackgroundColor = Colors.LightBlue;
            _textAlignment = TextAlignment.Left;
            _PlaceholderText = ""; // Sets placeholder text 
            _filter = InputFilter.None;
            _customPattern = null;

            Size = new Size(120, 28);
            Initialize();
			// Assigned to the field after Initialize, not through the Text setter, so the caret
			// stays at 0 and no Invalidate is requested here.
			_Text = text;
			_filter = filter;
        }

        /// <summary>
        /// Constructor for the CustomTextBox with custom width and height
        /// </summary>
        /// <param name="text"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public CustomTextBox(string text, int width, int height, InputFilter filter = InputFilter.None)
		{
            _Text = string.Empty;
            _isFocused = false;
            _caretPosition = 0;
            _isCaretVisible = true;
            _selectionStart = -1;
            _selectionEnd = -1;
            _isSelecting = false; 
            _cornerRadius = 10;
            _strokeWidth = 2f;
            _textPadding = 5;
            _customFont = UIStyle.DefaultFont;
            _strokeUnfocusedColor = Colors.Black;
            _strokeFocusedColor = UIStyle.ColorScale[20];
            _textColor = UIStyle.TextColor;
            _placeholderColor = UIStyle.PlaceholderColor;
            _fillColor = Colors.Transparent;
            _selectionBackgroundColor = Colors.LightBlue;
            _textAlignment = TextAlignment.Left;
            _PlaceholderText = ""; // Sets placeholder text 
            _filter = InputFilter.None;
			_customPattern = null;

            // The caller's width and height replace the 120 x 28 size used by the first
            // constructor.
            Size = new Size(width, height);
            Initialize();
			_Text = text;
			_filter = filter;
        }

        /// <summary>
        /// Constructor for the CustomTextBox with custom width and height and corner radius
        /// </summary>
        /// <param name="text"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="cornerRadius"></param>
        public CustomTextBox(string text, int width, int height, float cornerRadius, InputFilter filter = InputFilter.None)
		{
            _Text = string.Empty;
            _isFocused = false;
            _caretPosition = 0;
            _isCaretVisible = true;
            _selectionStart = -1;
            _selectionEnd = -1;
            _isSelecting = false; 
            _cornerRadius = 10;
            _strokeWidth = 2f;
            _textPadding = 5;
            _customFont = UIStyle.DefaultFont;
            _strokeUnfocusedColor = Colors.Black;
            _strokeFocusedColor = UIStyle.ColorScale[20];
            _textColor = UIStyle.TextColor;
            _placeholderColor = UIStyle.PlaceholderColor;
            _fillColor = Colors.Transparent;
            _selectionBackgroundColor = Colors.LightBlue;
            _textAlignment = TextAlignment.Left;
            _PlaceholderText = ""; // Sets placeholder text 
            _filter = InputFilter.None;
			_customPattern = null;

            Size = new Size(width, height);
            Initialize();
			_Text = text;
			_filter = filter;
			// Overrides the default radius of 10 only after Initialize has run.
			_cornerRadius = cornerRadius;
        }

        /// <summary>
        /// Constructor for the CustomTextBox with custom width and height and text alignment
        /// </summary>
        /// <param name="text"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="textAlignment"></param>
        public CustomTextBox(string text, int width, int height, TextAlignment textAlignment, InputFilter filter = InputFilter.None)
		{
            _Text = string.Empty;
            _isFocused = false;
            _caretPosition = 0;
            _isCaretVisible = true;
            _selectionStart = -1;
            _selectionEnd = -1;
            _isSelecting = false; 
            _cornerRadius = 10;
            _strokeWidth = 2f;
            _textPadding = 5;
            _customFont = UIStyle.DefaultFont;
            _strokeUnfocusedColor = Colors.Black;
            _strokeFocusedColor = UIStyle.ColorScale[20];
            _textColor = UIStyle.TextColor;
            _placeholderColor = UIStyle.PlaceholderColor;
            _fillColor = Colors.Transparent;
            _selectionBackgroundColor = Colors.LightBlue;
            _textAlignment = TextAlignment.Left;
            _PlaceholderText = ""; // Sets placeholder text 
            _filter = InputFilter.None;
			_customPattern = null;

            Size = new Size(width, height);
            Initialize();
			_Text = text;
			_filter = filter;
			// Replaces the Left default written earlier in this constructor.
			_textAlignment = textAlignment;
		}

        /// <summary>
        /// Constructor for the CustomTextBox with custom width and height and text alignment and corner radius
        /// </summary>
        /// <param name="text"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="textAlignment"></param>
        /// <param name="cornerRadius"></param>
        public CustomTextBox(string text, int width, int height, TextAlignment textAlignment, float cornerRadius, InputFilter filter = InputFilter.None)
		{
            _Text = string.Empty;
            _isFocused = false;
            _caretPosition = 0;
            _isCaretVisible = true;
            _selectionStart = -1;
            _selectionEnd = -1;
            _isSelecting = false; 
            _cornerRadius = 10;
            _strokeWidth = 2f;
            _textPadding = 5;
            _customFont = UIStyle.DefaultFont;
            _strokeUnfocusedColor = Colors.Black;
            _strokeFocusedColor = UIStyle.ColorScale[20];
            _textColor = UIStyle.TextColor;
            _placeholderColor = UIStyle.PlaceholderColor;
            _fillColor = Colors.Transparent;
            _selectionBackgroundColor = Colors.LightBlue;
            _textAlignment = TextAlignment.Left;
            _PlaceholderText = ""; // Sets placeholder text 
            _filter = InputFilter.None;
			_customPattern = null;

            Size = new Size(width, height);
            Initialize();
			_Text = text;
			_filter = filter;
			_textAlignment = textAlignment;
			_cornerRadius = cornerRadius;
        }

        /// <summary>
        /// Hooks mouse, focus and load events and starts the blink timer; each constructor calls it
        /// exactly once.
        /// </summary>
        private void Initialize()
        {
            MouseDown += DoMouseDown;
            MouseMove += DoMouseMove;
            MouseUp += DoMouseUp;

            // 530 ms between caret toggles. Elapsed fires on a thread-pool thread, which is why
            // BlinkTimer_Elapsed marshals its repaint.
            _blinkTimer = new System.Timers.Timer(530);
            _blinkTimer.Elapsed += BlinkTimer_Elapsed;

            GotFocus += OnTextBoxGotFocus;
            LostFocus += OnTextBoxLostFocus;
            CanFocus = true;

            // The timer is stopped on UnLoad and restarted on Load, so the caret stops blinking
            // while the control is not loaded.
            _blinkTimer.Start();
            UnLoad += (s, e) => _blinkTimer.Stop();
            Load += (s, e) => _blinkTimer.Start();
        }

        protected virtual void OnTextChanged()
        {
            // AsyncInvoke queues the call on the UI thread and returns at once, so subscribers run
            // after the current method has finished.
            Application.Instance.AsyncInvoke(() => TextChanged?.Invoke(this, EventArgs.Empty));
        }

        /// <summary>
        /// Draws in order: background and border, then placeholder or text, with the selection
        /// highlight before the text and the caret after it.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e); // Required base call for Eto events

            Graphics graphics = e.Graphics;
            graphics.AntiAlias = true;

            using (GraphicsPath clipPath = new GraphicsPath())
            {
                // Fill and border share one path; the border is skipped when _strokeWidth is 0 or
                // less, and its colour depends on focus.
                clipPath.AddRoundedRectangle(Width - 1, Height - 1, _cornerRadius, _cornerRadius, _cornerRadius, _cornerRadius, 0, 0);
                graphics.FillPath(_fillColor, clipPath);
                if (_strokeWidth > 0)
                {
                    Pen stroke = new Pen(_isFocused ? _strokeFocusedColor : _strokeUnfocusedColor, _strokeWidth);
                    graphics.DrawPath(stroke, clipPath);
                }
                
            }

            float x = _textPadding;
            // Centres one text line vertically: with Height 28 and a LineHeight of 16, y is 6.
            float y = (Height - _customFont.LineHeight) / 2;

            // Placeholder kontrolü
            bool showPlaceholder = string.IsNullOrEmpty(_Text) && !_isFocused;
            // Measures whichever string will be drawn, so the alignment offset below matches the
            // visible text.
            SizeF textSize = showPlaceholder
                ? _customFont.MeasureString(_PlaceholderText)
                : _customFont.MeasureString(_Text);

            // For a Width of 120 and a text width of 40, Center gives x = 40 and Right gives x =
            // 120 - 40 - 5 = 75.
            switch (_textAlignment)
            {
                case TextAlignment.Left:
                    x = _textPadding;
                    break;

                case TextAlignment.Center:
                    x = (Width - textSize.Width) / 2;
                    break;

                case TextAlignment.Right:
                    x = Width - textSize.Width - _textPadding;
                    break;
            }

            if (showPlaceholder) 
            {
                graphics.DrawText(_customFont, _placeholderColor, x, y, _PlaceholderText);
            }
            else
            {
                // Seçim vurgusu
                if (HasSelection())
                {
                    // Orders the bounds because dragging leftwards leaves _selectionEnd below
                    // _selectionStart.
                    int start = Math.Min(_selectionStart, _selectionEnd);
                    int end = Math.Max(_selectionStart, _selectionEnd);
                    string textBeforeSelection = _Text.Substring(0, start);
                    string selectedText = _Text.Substring(start, end - start);
                    var sizeBeforeSelection = graphics.MeasureString(_customFont, textBeforeSelection);
                    var selectedSize = graphics.MeasureString(_customFont, selectedText);

                    // The highlight starts after the measured width of the unselected prefix and
                    // is filled before DrawText, so the text stays on top of it.
                    graphics.FillRectangle(_selectionBackgroundColor, x + sizeBeforeSelection.Width, y, selectedSize.Width, _customFont.LineHeight);
                }

                graphics.DrawText(_customFont, _textColor, x, y, _Text);

                // Divider sadece seçim yoksa çizilir
                if (_isFocused && _isCaretVisible && !HasSelection())
                {
                    // The caret's x is the measured width of the whole substring before it, added
                    // to the alignment offset.
                    string textBeforeCaret = _Text.Substring(0, _caretPosition);
                    SizeF sizeBeforeCaret = graphics.MeasureString(_customFont, textBeforeCaret);
                    float dividerX = x + sizeBeforeCaret.Width;
                    float dividerWidth = 1; // Text divider
                    graphics.FillRectangle(_textColor, dividerX, y, dividerWidth, _customFont.LineHeight);
                }

            }
        }

        // Mouse ile tıklayarak caret pozisyonu ayarlama
        private void DoMouseDown(object sender, MouseEventArgs e)
        {
            // A click collapses the selection to an empty range at the click index (start equals
            // end, so HasSelection is false) and starts a drag. Focus() raises GotFocus, which
            // sets _isFocused.
            _caretPosition = GetClickPosition(e.Location);
            _selectionStart = _caretPosition;
            _selectionEnd = _caretPosition;
            _isSelecting = true;
            Focus();
            Invalidate();
        }

        // Seçim sırasında farenin hareketi
        private void DoMouseMove(object sender, MouseEventArgs e)
        {
            if (_isSelecting)
            {
                // Only the end moves while dragging; the anchor from mouse-down stays fixed.
                _caretPosition = GetClickPosition(e.Location);
                _selectionEnd = _caretPosition;
                Invalidate();
            }
        }

        // Seçim tamamlama
        private void DoMouseUp(object sender, MouseEventArgs e)
        {
            // Ends dragging but keeps the selection range so it stays highlighted.
            _isSelecting = false;
        }

        // X (local) koordinatını karaktere çevir
        private int GetClickPosition(PointF location)
        {
            // Repeats OnPaint's alignment offset so that clicks map onto the same layout that was
            // drawn.
            float padding = _textAlignment switch
            {
                TextAlignment.Center => (Width - _customFont.MeasureString(_Text).Width) / 2,
                TextAlignment.Right => Width - _customFont.MeasureString(_Text).Width - _textPadding,
                _ => _textPadding
            };
            float clickX = location.X - padding;
            int position = 0;
            float x = 0;
            string text = _Text;

            // Adds character widths left to right and returns the first index whose character
            // midpoint lies right of the click. With 8-pixel characters and clickX 11: at i=0, 11
            // < 4 fails and x becomes 8; at i=1, 11 < 12 holds, so it returns 1. Clicks left of
            // the text give 0.
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                var size = _customFont.MeasureString(c.ToString());
                bool isMouseOnLeft = clickX < x + size.Width / 2;
                if (isMouseOnLeft)
                    return position;
                
                x += size.Width;
                position++;
            }
            // Reached when the click is past the midpoint of the last character, which also covers
            // empty text; the caret goes after the last character.
            return _Text.Length; // Ensure it returns the last character
        }

        // Seçimi temizle
        private void ClearSelection()
        {
            // -1 in both bounds is the no-selection marker that HasSelection tests for.
            _selectionStart = -1;
            _selectionEnd = -1;
        }

        // Seçim varsa true, yoksa false döner
        private bool HasSelection()
        {
            // Both bounds must be set and different; an empty range from a plain click counts as
            // no selection.
            return(_selectionStart != -1 && _selectionEnd != -1) && _selectionStart != _selectionEnd;
        }

        // Seçili metni sil
        private void DeleteSelection()
        {
            // Removes the ordered range and puts the caret where it began: with "hello" and a
            // selection from 4 to 1, Remove(1, 3) leaves "ho" and caret 1.
            if (!HasSelection())
                return;

            int start = Math.Min(_selectionStart, _selectionEnd);
            int end = Math.Max(_selectionStart, _selectionEnd);

            // Seçilen metni sil
            _Text = _Text.Remove(start, end - start);
            _caretPosition = start;
            ClearSelection();
        }

        // Caret yanıp sönme animasyonu
        private void BlinkTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Runs on the timer thread; only the flag changes here, and the repaint is posted to
            // the UI thread.
            _isCaretVisible = !_isCaretVisible;
            Application.Instance.AsyncInvoke(() => Invalidate()); // Trigger repaint using AsyncInvoke
        }

        // Odak geldiğinde
        private void OnTextBoxGotFocus(object? sender, EventArgs e)
        {
            // The border switches to the focused colour and the caret starts showing on the next
            // paint.
            _isFocused = true;
            Invalidate();
        }

        // Odak kaybedildiğinde
        private void OnTextBoxLostFocus(object sender, EventArgs e)
        {
            // Clears the selection as well, so no highlight is left behind, and brings the
            // placeholder back if the text is empty.
            _isFocused = false;
            ClearSelection();
            Invalidate();
        }
    
    }
}
