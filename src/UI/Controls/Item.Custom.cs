using Eto.Drawing;
using Eto.Forms;
using System;

namespace BellaNex.UI.Controls;
public class CustomButton : Drawable
{
    private bool _isHovering = false;
    private bool _selected = false;
    private bool _clicked = false;
    private bool _focused = false;
    public bool _Selected = false;
    public event EventHandler Click;
    public string _Text = default;
    public Image _BaseIcon = default;
    public Image _HoverIcon = default;
    public Image _ClickedIcon = default;
    public float _NWCornerRadius = 0;
    public float _NECornerRadius = 0;
    public float _SECornerRadius = 0;
    public float _SWCornerRadius = 0;
    public float _BorderThickness = 0;
    public Font _Font = AppTheme.ValueFont;
    public Color _BackgroundColor = AppTheme.AccentColor;
    public Color _TextColor = AppTheme.TitleColor;
    public Color _BorderColor = Colors.Black;
    private bool _shouldTriggerClick = false;
    public CustomButton(int width, int height)
    {
        this.Size = new Size(width, height);
        this.SetHandlers();
    }
    public CustomButton(int width,int height,string text, float cornerRadius = 0)
    {
        bool useOldComponents = (cornerRadius == 0) == false;
        this._Text = text;
        this.Size = new Size(width, height);
        this.SetHandlers();

        if (useOldComponents)
        {
            this._NWCornerRadius = cornerRadius;
            this._NECornerRadius = cornerRadius;
            this._SWCornerRadius = cornerRadius;
            this._SECornerRadius = cornerRadius;
        }
    }
    public CustomButton(int width, int height,Image icon, Image clickedIcon, Image hoverIcon, float cornerRadius = 0)
    {
        bool useOldComponents = (cornerRadius == 0) == false;
        this._ClickedIcon = clickedIcon;
        this._BaseIcon = icon;
        this.Size = new Size(width, height);
        this._HoverIcon = hoverIcon;
        this.SetHandlers();
        if (useOldComponents)
        {
            this._NWCornerRadius = cornerRadius;
            this._NECornerRadius = cornerRadius;
            this._SWCornerRadius = cornerRadius;
            this._SECornerRadius = cornerRadius;
        }
        this._shouldTriggerClick = true;
    }
    void SetHandlers()
    {
        this.MouseEnter += this.MouseEnterHandler;
        this.MouseLeave += this.MouseLeaveHandler;
        this.CanFocus = true;
        this.MouseDown += this.MouseDownHandler;
        this.MouseUp += this.MouseUpHandler;
        this.GotFocus += this.GotFocusHandler;
        this.LostFocus += this.LostFocusHandler;
        this.KeyDown += this.KeyDownHandler;
        this.KeyUp += this.KeyUpHandler;
    }
    private void MouseEnterHandler(object sender, MouseEventArgs e)
    {
        this._isHovering = true;
        this.Cursor = Cursors.Pointer;
        this.Invalidate();
    }
    private void MouseLeaveHandler(object sender, MouseEventArgs e)
    {
        this._isHovering = false;
        this._selected = false;
        this.Cursor = Cursors.Default;
        this.Invalidate();
    }

    private void MouseDownHandler(object sender, MouseEventArgs e)
    {
        if (e.Buttons == MouseButtons.Primary)
        {
            this._selected = true;
            e.Handled = true;
            this.Focus();
            this.Invalidate();
        }
    }

    private void MouseUpHandler(object sender, MouseEventArgs e)
    {
        var wasSelected = this._selected;
        var pass = this._selected && e.Buttons == MouseButtons.Primary;
        this._selected = false;
        this.Invalidate();
        if (wasSelected)
        {
            e.Handled = true;
        }
        if (pass)
        {
            this.Click?.Invoke(this, EventArgs.Empty);
        }
    }
    private void GotFocusHandler(object sender, EventArgs e)
    {
        this._focused = true;
        this.Invalidate();
    }
    private void LostFocusHandler(object sender, EventArgs e)
    {
        this._focused = false;
        this._clicked = false;
        this._selected = false;
        this.Invalidate();
    }
    private void KeyDownHandler(object sender,KeyEventArgs e)
    {
        var isEnter = CustomControls.IsConfirmKey(e);
        if (isEnter)
        {
            if (this._clicked == false)
            {
                this._clicked = true;
                this.Invalidate();
            }
            e.Handled = true;
        }
    }
    private void KeyUpHandler(object sender, KeyEventArgs e)
    {
        var isEnter = CustomControls.IsConfirmKey(e);
        if (isEnter)
        {
            var wasClicked = this._clicked;
            this._clicked = false;
            this.Invalidate();
            if (wasClicked)
            {
                this.Click?.Invoke(this, EventArgs.Empty);
            }
            e.Handled = true;
        }
    }
}
