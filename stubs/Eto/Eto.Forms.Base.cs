// Stand-in for Eto (not served here): Eto.Platform, Eto.Forms.Control with its events, event arguments, keys, cursors, Application, Screen, UITimer, MessageBox and the common dialogs.
using System;
using System.Collections.Generic;
using System.Linq;
using Eto.Drawing;

namespace Eto
{
    public class Platform
    {
        static Platform detected;
        public static Platform Detect => detected ?? (detected = new Platform());
    }
}

namespace Eto.Forms
{
    // Events are raised by the protected virtual OnXxx methods (a subclass, a test or the host calls them);
    // MouseMove, MouseEnter and MouseLeave have none: their handlers are added, and nothing raises them here.
    public class Control : IDisposable
    {
        static Control focused;
        Size size = new Size(-1, -1);

        public Size Size { get => size; set => size = value; }
        public int Width { get => size.Width; set => size = new Size(value, size.Height); }
        public int Height { get => size.Height; set => size = new Size(size.Width, value); }
        public bool Enabled { get; set; } = true;
        public bool Visible { get; set; } = true;
        public Color BackgroundColor { get; set; } = Colors.Transparent;
        public Cursor Cursor { get; set; }
        public string ToolTip { get; set; }
        public string ID { get; set; }

        // An image stands where a control is expected (PixelLayout.Add(bitmap, x, y)): an ImageView shows it.
        public static implicit operator Control(Image image) => new ImageView { Image = image };

        public event EventHandler<EventArgs> GotFocus;
        public event EventHandler<EventArgs> LostFocus;
        public event EventHandler<EventArgs> UnLoad;
        public event EventHandler<MouseEventArgs> MouseDown;
        public event EventHandler<MouseEventArgs> MouseUp;
        public event EventHandler<MouseEventArgs> MouseMove;
        public event EventHandler<MouseEventArgs> MouseEnter;
        public event EventHandler<MouseEventArgs> MouseLeave;
        public event EventHandler<KeyEventArgs> KeyDown;
        public event EventHandler<KeyEventArgs> KeyUp;

        protected virtual void OnGotFocus(EventArgs e) => GotFocus?.Invoke(this, e);
        protected virtual void OnLostFocus(EventArgs e) => LostFocus?.Invoke(this, e);
        protected virtual void OnUnLoad(EventArgs e) => UnLoad?.Invoke(this, e);
        protected virtual void OnMouseDown(MouseEventArgs e) => MouseDown?.Invoke(this, e);
        protected virtual void OnMouseUp(MouseEventArgs e) => MouseUp?.Invoke(this, e);
        protected virtual void OnKeyDown(KeyEventArgs e) => KeyDown?.Invoke(this, e);
        protected virtual void OnKeyUp(KeyEventArgs e) => KeyUp?.Invoke(this, e);

        // Focus moves here: the control that had it raises LostFocus, this one GotFocus.
        public void Focus()
        {
            if (focused == this) return;
            var previous = focused;
            focused = this;
            previous?.OnLostFocus(EventArgs.Empty);
            OnGotFocus(EventArgs.Empty);
        }

        // Nothing is repainted here: no stand-in calls Drawable.OnPaint.
        public void Invalidate() { }

        // The size a layout would give: the set size, or for text its measure.
        public virtual SizeF GetPreferredSize() => new SizeF(Math.Max(0, Width), Math.Max(0, Height));

        internal virtual IEnumerable<Control> Children => Enumerable.Empty<Control>();
        // Host entry point: every control inside this one, in layout order.
        public IEnumerable<Control> AllControls => Children.Where(c => c != null).SelectMany(c => new[] { c }.Concat(c.AllControls));

        // Raises UnLoad on this control and everything it holds (a window closing unloads its content).
        internal void UnLoadTree()
        {
            OnUnLoad(EventArgs.Empty);
            foreach (var child in Children.Where(c => c != null).ToList()) child.UnLoadTree();
        }

        public void Dispose()
        {
            if (focused == this) focused = null;
        }
    }

    public class MouseEventArgs : EventArgs
    {
        public MouseEventArgs(MouseButtons buttons, Keys modifiers, PointF location)
        {
            Buttons = buttons; Location = location;
        }
        public MouseButtons Buttons { get; }
        public PointF Location { get; }
        public bool Handled { get; set; }
    }

    [Flags]
    public enum MouseButtons { None = 0, Primary = 1, Alternate = 2, Middle = 4 }

    public enum KeyEventType { KeyDown, KeyUp }

    public class KeyEventArgs : EventArgs
    {
        public KeyEventArgs(Keys keyData, KeyEventType keyEventType, char? keyChar = null) { KeyData = keyData; KeyEventType = keyEventType; KeyChar = keyChar; }
        public Keys KeyData { get; }
        public char? KeyChar { get; }
        public Keys Key => KeyData & ~Keys.ModifierMask;
        public KeyEventType KeyEventType { get; }
        public bool Handled { get; set; }
        public bool IsKeyDown(Keys key) => KeyEventType == KeyEventType.KeyDown && KeyData == key;
    }

    [Flags]
    public enum Keys
    {
        None = 0,
        Backspace = 0x08, Space = 0x20, Delete = 0x7F,
        D0 = 0x30, D1, D2, D3, D4, D5, D6, D7, D8, D9,
        A = 0x41, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V,
        W = 0x57,
        X, Y, Z,
        Escape = 0x100, Enter, NumpadEnter,
        Shift = 0x1000, Alt = 0x2000, Control = 0x4000, Application = 0x8000,
        ModifierMask = Shift | Alt | Control | Application,
    }

    public enum CursorType { Default, Pointer }

    public class Cursor
    {
        public Cursor(CursorType type) { }
    }

    public static class Cursors
    {
        public static Cursor Default { get; } = new Cursor(CursorType.Default);
        public static Cursor Pointer { get; } = new Cursor(CursorType.Pointer);
    }

    public class Application
    {
        static Application instance;
        public static Application Instance => instance ?? (instance = new Application());

        // No UI thread waits here: the action runs at once.
        public void AsyncInvoke(Action action) => action();

        // The windows shown and not closed yet.
        public IList<Window> Windows { get; } = new List<Window>();
    }

    public class Screen
    {
        public static Screen PrimaryScreen { get; } = new Screen();
        public RectangleF WorkingArea => new RectangleF(0, 0, 1920, 1080);
    }

    // No message loop runs here, so the timer never elapses by itself; Start/Stop keep Started.
    public class UITimer
    {
        public double Interval { get; set; } = 1;
        public bool Started { get; private set; }
        public event EventHandler<EventArgs> Elapsed;
        public void Start() => Started = true;
        public void Stop() => Started = false;
    }

    public enum MessageBoxButtons { OK, OKCancel, YesNo, YesNoCancel }
    public enum MessageBoxType { Information, Warning, Error, Question }
    public enum MessageBoxDefaultButton { Default, OK, No, Cancel }
    public enum DialogResult { None, Ok, Cancel, Yes, No, Abort, Ignore, Retry }

    // Nobody clicks: the text goes to the console and the answer is None.
    public static class MessageBox
    {
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxType type, MessageBoxDefaultButton defaultButton)
        {
            Console.WriteLine($"[MessageBox {type}] {caption}: {text}");
            return DialogResult.None;
        }
    }

    // Nobody picks anything: ShowDialog leaves the properties as they are and returns None.
    public abstract class CommonDialog
    {
        public virtual DialogResult ShowDialog(Control parent) => DialogResult.None;
    }

    public class ColorDialog : CommonDialog
    {
        public Color Color { get; set; }

        // Host entry point: the colours a person would pick, one a dialog; none -> the dialog is cancelled.
        public static Queue<Color> HostColors { get; } = new Queue<Color>();

        public override DialogResult ShowDialog(Control parent)
        {
            if (HostColors.Count == 0) return DialogResult.None;
            Color = HostColors.Dequeue();
            return DialogResult.Ok;
        }
    }

    public class SaveFileDialog : CommonDialog
    {
        public string Title { get; set; }
        public string FileName { get; set; }

        // Host entry point: the file names a person would choose, one a dialog; none -> the dialog is cancelled.
        public static Queue<string> HostFileNames { get; } = new Queue<string>();

        public override DialogResult ShowDialog(Control parent)
        {
            if (HostFileNames.Count == 0) return DialogResult.None;
            FileName = HostFileNames.Dequeue();
            return DialogResult.Ok;
        }
    }
}
