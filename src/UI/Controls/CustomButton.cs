/*
 * Draws a clickable button on an Eto Drawable with a rounded-rectangle background, an optional
 * border, and a centred icon, text, or both. Mouse and keyboard handlers update the private
 * pressed and hover flags, repaint, and raise Click. A primary-button press followed by a release,
 * or a confirm-key press followed by its release, fires Click once. Leaving the control or losing
 * focus clears the pressed state, which cancels a pending click.
 */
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
    /// <summary>
    /// When true, the border is drawn at 2 instead of _BorderThickness.
    /// </summary>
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
    /// <summary>
    /// Leaves the text and icons unset, so the button paints only its background and border until
    /// the public fields are assigned.
    /// </summary>
    public CustomButton(int width, int height)
    {
        this.Size = new Size(width, height);
        this.SetHandlers();
    }
    public CustomButton(int width,int height,string text, float cornerRadius = 0)
    {
        // True for any nonzero radius. A zero radius leaves all four corners at their field
        // default of 0.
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
    /// <summary>
    /// Icon choice runs in priority order. A mouse or key press shows _ClickedIcon, otherwise
    /// hovering shows _HoverIcon, and otherwise _BaseIcon is used. A null result means no icon is
    /// drawn.
    /// </summary>
    protected override void OnPaint(PaintEventArgs e)
    {

        base.OnPaint(e);
        Graphics graphics = e.Graphics;

        
        //Assign button fill color
        var fillColor = _BackgroundColor;
        var buttonIcon = (_selected || _clicked) ? _ClickedIcon : _isHovering ? _HoverIcon : _BaseIcon;

        float borderThickness = _Selected ? 2f : _BorderThickness;

        using (var path = new GraphicsPath())
        {
            // The path's width and height are reduced by the effective border thickness.
            path.AddRoundedRectangle(Width - borderThickness, Height - borderThickness, _NWCornerRadius, _NECornerRadius, _SECornerRadius, _SWCornerRadius);
            graphics.FillPath(fillColor, path);

            if (borderThickness > 0)
            {
                var pen = new Pen(_BorderColor, borderThickness);
                graphics.DrawPath(pen, path);
            }
        }

        // Ceiling plus 3 pixels of padding. A measured width of 40.2 becomes 41 + 3 = 44.
        float textWidth = (float)Math.Ceiling(CustomControls.MeasureTextWidth(graphics, _Text, _Font)) + 3f;
        float textHeight = (float)Math.Ceiling(CustomControls.MeasureTextHeight(graphics, _Text, _Font)) + 3f;

        float iconGap = 4f;

        // With both icon and text, the icon, a 4-pixel gap and the text are centred together as
        // one group. For an icon 16 wide, text width 44 and a control 100 wide, the group is 64
        // wide, so the icon starts at x = 18 and the text at 18 + 16 + 4 = 38.
        if (!String.IsNullOrEmpty(_Text) && buttonIcon != null)
        {
            float buttonWidth = textWidth + buttonIcon.Width + iconGap;
            

            // The vertical offset is computed in integer arithmetic before the cast. With Height
            // 31 and an icon 16 high, (31 - 16) / 2 gives 7, not 7.5.
            graphics.DrawImage(buttonIcon, (Width - buttonWidth) / 2, (float)((Height - buttonIcon.Height) / 2));
            graphics.DrawText(_Font, _TextColor, (Width - buttonWidth) / 2 + buttonIcon.Width + iconGap, (Height - textHeight) / 2, _Text);
        } else if(buttonIcon != null)
        {
            graphics.DrawImage(buttonIcon, (float)((Width - buttonIcon.Width) / 2), (float)((Height - buttonIcon.Height) / 2));
        } else if(!String.IsNullOrEmpty(_Text))
        {
            graphics.DrawText(_Font, _TextColor, (Width - textWidth) / 2, (Height - textHeight) / 2, _Text);
        }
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
        // Clearing _selected here means a press that is dragged off the button and released
        // outside does not raise Click.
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
            // Taking focus on press also lets the confirm key work afterwards.
            this.Focus();
            this.Invalidate();
        }
    }

    private void MouseUpHandler(object sender, MouseEventArgs e)
    {
        var wasSelected = this._selected;
        // Click needs both a prior primary press on this control and a primary-button release.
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
    /// <summary>
    /// _clicked is set only on the first key-down, so auto-repeated key-downs while the key is held
    /// do not repaint again.
    /// </summary>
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
            // Click fires only if this control saw the key-down. A key released after focus moved
            // here, or after LostFocus cleared _clicked, does nothing.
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
