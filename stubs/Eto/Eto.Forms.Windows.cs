// Stand-in for Eto (not served here): Eto.Forms windows - Window, Form (Show) and Dialog<T> (ShowModal returns the Result its own handlers set; nobody clicks).
using System;
using Eto.Drawing;

namespace Eto.Forms
{
    public enum WindowStyle { Default, None, Utility }
    public enum WindowState { Normal, Maximized, Minimized }

    public class Window : Panel
    {
        public Window() { Visible = false; }

        public string Title { get; set; }
        public bool Resizable { get; set; } = true;
        public bool MovableByWindowBackground { get; set; }
        public WindowStyle WindowStyle { get; set; }
        public WindowState WindowState { get; set; }
        public bool Topmost { get; set; }
        public bool ShowInTaskbar { get; set; } = true;
        public Point Location { get; set; }

        public event EventHandler<EventArgs> Shown;
        public event EventHandler<EventArgs> Closed;

        protected virtual void OnShown(EventArgs e) => Shown?.Invoke(this, e);
        protected virtual void OnClosed(EventArgs e) => Closed?.Invoke(this, e);

        bool closed;

        internal void Open()
        {
            closed = false;
            Visible = true;
            if (!Application.Instance.Windows.Contains(this)) Application.Instance.Windows.Add(this);
            OnShown(EventArgs.Empty);
        }

        // Closing hides the window, raises Closed (once until shown again), then UnLoad on the window and its content.
        public void Close()
        {
            if (closed) return;
            closed = true;
            Visible = false;
            Application.Instance.Windows.Remove(this);
            OnClosed(EventArgs.Empty);
            UnLoadTree();
        }

        public void Minimize() => WindowState = WindowState.Minimized;
    }

    public class Form : Window
    {
        public void Show() => Open();
    }

    public class Dialog<T> : Window
    {
        public T Result { get; set; }

        // Shown's handlers run; a dialog they left open then closes (nobody clicks); the Result is returned.
        public T ShowModal(Control owner)
        {
            Open();
            Close();
            return Result;
        }
    }
}
