using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace BellaNex.UI.Attributes
{
    /// <summary>
    /// Combines different (Grasshopper 1) GUI elements to form a fully-functional dropdown button with spacer texts.
    /// </summary>
    public partial class DropDown_GUIAttributes : GH_ComponentAttributes
    {
        #region members
        private readonly Action<int, int> _selectionAction;
        private readonly List<List<string>> _contents;
        private readonly List<string> _selections;
        private readonly List<string> _spacerTexts;
        private readonly List<string> _initialDescriptions;
        private readonly List<RectangleF> _spacerBounds;
        private readonly List<RectangleF> _buttonBounds;
        private readonly List<RectangleF> _textBounds;
        private readonly List<RectangleF> _arrowBounds;
        private readonly List<RectangleF> _optionsBounds;
        private readonly List<List<RectangleF>> _optionBounds;
        private readonly List<bool> _expanded;
        private RectangleF _scrollBar;
        private float _scrollPosition;
        private float _dragStartY;
        private float _dragOffset;
        private bool _isDragging;
        private bool _isHoveringArrow;
        private const int MaxVisibleOptions = 5;
        private const int ItemPadding = 2;
        private const int ItemHeight = 18;
        private const int TextInset = 8;
        private const float FontSize = 8f;
        private const float CornerRadius = 3f;
        private const float BorderWidth = 1.2f;
        #endregion members

        #region constructor
        /// <summary>
        /// Ctor.
        /// </summary>
        /// <param name="owner">Owner component (Host)</param>
        /// <param name="selectionAction">Selection action.</param>
        /// <param name="dropdownContents">Dropdown contents.</param>
        /// <param name="selections">Entries.</param>
        /// <param name="spacerTexts">Spacer texts. Must be < <paramref name="dropdownContents"/>.<see cref="Count"/>; unspecified elements become empty strings.</param>
        /// <param name="initialDescriptions">Initial parameter descriptions to reset to.</param>
        public DropDown_GUIAttributes(GH_Component owner, List<string> list, Action<int, int> selectionAction, List<List<string>> dropdownContents, List<string>? selections = null, List<string>? spacerTexts = null, List<string>? initialDescriptions = null) : base(owner)
        {
            //Initialise lists
            _spacerBounds = new List<RectangleF>();
            _buttonBounds = new List<RectangleF>();
            _textBounds = new List<RectangleF>();
            _arrowBounds = new List<RectangleF>();
            _optionsBounds = new List<RectangleF>();
            _optionBounds = new List<List<RectangleF>>();
            _expanded = new();
            _scrollBar = new RectangleF();

            //sort arguments
            _selectionAction = selectionAction;
            _contents = dropdownContents ?? new List<List<string>>();
            _spacerTexts = CreateSpacerTexts(spacerTexts, _contents.Count);
            _initialDescriptions = initialDescriptions;
            _selections = CreateSelections(selections, initialDescriptions, _contents);

            //Fill the lists with empty values -> can be used directly later
            for (int i = 0; i < _contents.Count; i++)
            {
                _spacerBounds.Add(default);
                _buttonBounds.Add(default);
                _textBounds.Add(default);
                _arrowBounds.Add(default);
                _optionsBounds.Add(default);
                _optionBounds.Add(new List<RectangleF>());
                _expanded.Add(false);
            }
        }
        #endregion constructor

        #region methods
        /// <inheritdoc/>
        protected override void Layout()
        {
            base.Layout();
            FitWidth();
            bool anyExpanded = false;

            for (int i = 0; i < _contents.Count; i++)
            {
                //Update our drawn components
                int spacerHeight = !string.IsNullOrEmpty(_spacerTexts[i]) ? 16 : 0;
                if (spacerHeight > 0)
                {
                    _spacerBounds[i] = new RectangleF(Bounds.X, Bounds.Bottom + ItemPadding, Bounds.Width, spacerHeight);
                }
                else
                {
                    _spacerBounds[i] = default;
                }
                _buttonBounds[i] = new RectangleF(Bounds.X + 2 * ItemPadding, Bounds.Bottom + spacerHeight + 2 * ItemPadding, Bounds.Width - 2f - TextInset, ItemHeight);
                _arrowBounds[i] = new RectangleF(_buttonBounds[i].Right - ItemHeight, _buttonBounds[i].Y, ItemHeight, _buttonBounds[i].Height);
                _textBounds[i] = new RectangleF(_buttonBounds[i].X + TextInset, _buttonBounds[i].Y, _buttonBounds[i].Width - ItemHeight - 2 * TextInset, _buttonBounds[i].Height);

                //The last button gets additional space below
                int padding = i == _contents.Count - 1 ? 4 : 2;
                Bounds = new RectangleF(Bounds.X, Bounds.Y, Bounds.Width, Bounds.Height + spacerHeight + ItemHeight + padding * ItemPadding);

                //Respond if elements changed
                if (_expanded[i])
                {
                    anyExpanded = true;
                    LayoutOptions(i);
                }
                else
                {
                    _optionsBounds[i] = default;
                    _optionBounds[i].Clear();
                }
            }

            //Reset dragging params
            if (anyExpanded == false)
            {
                _scrollBar = default;
                _scrollPosition = 0;
                _dragOffset = 0;
            }
        }

        /// <inheritdoc/>
        protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
            base.Render(canvas, graphics, channel);

            //Only draw the dropdowns on the object channel
            if (channel != GH_CanvasChannel.Objects)
            {
                return;
            }

            //Create fonts
            using Font smallFont = new Font(GH_FontServer.Small.FontFamily, GH_FontServer.Small.Size / GH_GraphicsUtil.UiScale, FontStyle.Regular);
            using Font regularFont = new Font(GH_FontServer.FamilyStandard, FontSize / GH_GraphicsUtil.UiScale, FontStyle.Regular);
            using Font boldFont = new Font(GH_FontServer.FamilyStandard, FontSize / GH_GraphicsUtil.UiScale, FontStyle.Bold);

            //Create pens
            using Pen spacerPen = new Pen(Palette3.DarkGrayColor);
            using Pen borderPen = new Pen(Palette3.BlendedColor) { Width = BorderWidth };

            //Create brushes
            using Brush baseBrush = Palette3.BaseBrush;
            using Brush blendedBrush = Palette3.BlendedBrush;
            using Brush shadedBrush = Palette3.ShadedBrush;
            using Brush scrollbarBrush = new SolidBrush(Color.FromArgb(_isDragging ? 160 : 100, Color.Black));

            //Draw description boxes and buttons
            for (int i = 0; i < _contents.Count; i++)
            {
                //Repaint the element
                RenderButton(graphics, i, regularFont, boldFont, smallFont, baseBrush, borderPen);
                RenderSpacer(graphics, i, smallFont, spacerPen);

                //Draw the options if the dropdown is expanded
                if (_expanded[i])
                {
                    RenderOptions(graphics, i, regularFont, boldFont, baseBrush, blendedBrush, shadedBrush, borderPen, scrollbarBrush);
                }
            }
        }

        /// <inheritdoc/>
        public override GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            //validate click type
            if (e.Button != MouseButtons.Left)
            {
                return base.RespondToMouseDown(sender, e);
            }

            //Start dragging the scroll bar
            if (!_scrollBar.IsEmpty && _scrollBar.Contains(e.CanvasLocation))
            {
                _dragStartY = e.CanvasLocation.Y;
                _isDragging = true;
                return GH_ObjectResponse.Capture;
            }

            //A press on a button or into an open options box is answered on mouse up
            for (int i = 0; i < _contents.Count; i++)
            {
                if (_buttonBounds[i].Contains(e.CanvasLocation) || (_expanded[i] && _optionsBounds[i].Contains(e.CanvasLocation)))
                {
                    return GH_ObjectResponse.Handled;
                }
            }
            return base.RespondToMouseDown(sender, e);
        }

        /// <inheritdoc/>
        public override GH_ObjectResponse RespondToMouseUp(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            //validate click type
            if (e.Button != MouseButtons.Left)
            {
                return base.RespondToMouseUp(sender, e);
            }

            //Finish dragging the scroll bar
            if (_isDragging)
            {
                _scrollPosition += _dragOffset;
                _dragOffset = 0;
                _isDragging = false;
                Owner.ExpireSolution(true);
                return GH_ObjectResponse.Release;
            }

            for (int i = 0; i < _contents.Count; i++)
            {
                //Detect click inside the button -> Toggle the options box
                if (_buttonBounds[i].Contains(e.CanvasLocation))
                {
                    ToggleOptions(i);
                    Owner.ExpireSolution(true);
                    return GH_ObjectResponse.Handled;
                }

                if (!_expanded[i])
                {
                    continue;
                }

                if (_optionsBounds[i].Contains(e.CanvasLocation))
                {
                    //Check if user clicked inside of options
                    for (int j = 0; j < _optionBounds[i].Count; j++)
                    {
                        if (_optionBounds[i][j].Contains(e.CanvasLocation))
                        {
                            //Update original button
                            SelectOption(i, j);

                            Owner.ExpireSolution(true);
                            return GH_ObjectResponse.Handled;
                        }
                    }
                }
                else
                {
                    //Clicked outside of the options box -> Hide options
                    _expanded[i] = false;
                    Owner.ExpireSolution(true);
                    return GH_ObjectResponse.Handled;
                }
            }
            return base.RespondToMouseUp(sender, e);
        }

        /// <inheritdoc/>
        public override GH_ObjectResponse RespondToMouseMove(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            //Slide menu if the user is dragging
            if (_isDragging)
            {
                _dragOffset = e.CanvasLocation.Y - _dragStartY;
                Owner.ExpireSolution(true);
                return GH_ObjectResponse.Ignore;
            }

            //Detect the hovering-behavior: Does the user hover over an arrow button -> show hand
            foreach (RectangleF item in _arrowBounds)
            {
                if (item.Contains(e.CanvasLocation))
                {
                    _isHoveringArrow = true;
                    sender.Cursor = Cursors.Hand;
                    return GH_ObjectResponse.Capture;
                }
            }

            //Reset the cursor once the user left the arrow button
            if (_isHoveringArrow)
            {
                _isHoveringArrow = false;
                Instances.CursorServer.ResetCursor(sender);
                return GH_ObjectResponse.Release;
            }

            //base call
            return base.RespondToMouseMove(sender, e);
        }

        #region helper methods
        /// <summary>
        /// Helper to recalculate bounds for an expanded item.
        /// </summary>
        /// <param name="index">The index of the item.</param>
        private void LayoutOptions(int index)
        {
            List<string> options = _contents[index];
            float offset = 0;

            int visibleCount = Math.Min(options.Count, MaxVisibleOptions);
            _optionsBounds[index] = new RectangleF(_buttonBounds[index].X, _buttonBounds[index].Bottom + 2, _buttonBounds[index].Width, visibleCount * ItemHeight);
            Bounds = new RectangleF(Bounds.X, Bounds.Y, Bounds.Width, Bounds.Height + _optionsBounds[index].Height + 2);

            if (options.Count > MaxVisibleOptions)
            {
                //Place the scroll bar
                RectangleF region = _optionsBounds[index];
                _scrollBar.X = region.Right - TextInset;
                _scrollBar.Width = TextInset;
                _scrollBar.Height = Math.Max(ItemHeight, region.Height * ((float)MaxVisibleOptions / options.Count));

                float maxScroll = region.Height - _scrollBar.Height;
                float scroll = _scrollPosition + _dragOffset;
                scroll = Math.Max(0, Math.Min(maxScroll, scroll));
                _scrollBar.Y = region.Y + scroll;

                float ratio = maxScroll > 0 ? scroll / maxScroll : 0;
                offset = -ratio * (options.Count * ItemHeight - region.Height);
            }
            else
            {
                _scrollBar = default;
            }
            _optionBounds[index].Clear();

            //Add bounds for all options
            for (int i = 0; i < options.Count; i++)
            {
                RectangleF optionBox = new RectangleF(_optionsBounds[index].X, _optionsBounds[index].Y + i * ItemHeight + offset, _optionsBounds[index].Width, ItemHeight);
                _optionBounds[index].Add(ClipToRegion(optionBox, _optionsBounds[index]));
            }
        }

        /// <summary>
        /// Helper to render the spacer text and its separator lines.
        /// </summary>
        /// <param name="graphics">Graphics object.</param>
        /// <param name="index">Current region.</param>
        /// <param name="spacerFont">Spacer text font.</param>
        /// <param name="drawingPen">Pen to draw the separator line.</param>
        private void RenderSpacer(Graphics graphics, int index, Font spacerFont, Pen drawingPen)
        {
            string text = _spacerTexts[index];
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            RectangleF spacerBox = _spacerBounds[index];
            float textWidth = GH_FontServer.StringWidth(text, spacerFont);
            float lineY = spacerBox.Y + spacerBox.Height / 2;
            float leftLineEnd = spacerBox.X + (spacerBox.Width - textWidth) / 2 - 4;
            float rightLineStart = spacerBox.X + (spacerBox.Width - textWidth) / 2 + textWidth + 4;

            graphics.DrawString(text, spacerFont, Palette3.BlackBrush, spacerBox, GH_TextRenderingConstants.CenterCenter);
            graphics.DrawLine(drawingPen, spacerBox.X, lineY, leftLineEnd, lineY);
            graphics.DrawLine(drawingPen, rightLineStart, lineY, spacerBox.Right, lineY);
        }

        /// <summary>
        /// Render upper allocation button.
        /// </summary>
        /// <param name="graphics">Graphics object.</param>
        /// <param name="index">Current region.</param>
        /// <param name="regularButtonFont">Regular button font.</param>
        /// <param name="mainButtonFont">Main button font.</param>
        /// <param name="disabledButtonFont">Disabled button font.</param>
        /// <param name="mainButtonBrush">Background brush.</param>
        /// <param name="buttonPen">Button pen.</param>
        private void RenderButton(Graphics graphics, int index, Font regularButtonFont, Font mainButtonFont, Font disabledButtonFont, Brush mainButtonBrush, Pen buttonPen)
        {
            Font font = ShowsInitialDescription(index) ? disabledButtonFont : mainButtonFont;
            Brush brush = ShowsInitialDescription(index) ? Brushes.LightGray : Palette3.WhiteBrush;
            using StringFormat stringFormat = CreateStringFormat();
            using GraphicsPath graphicsPath = CreateRoundedRectangle(_buttonBounds[index], CornerRadius);

            //Draw the upper button
            graphics.FillPath(mainButtonBrush, graphicsPath);
            DrawArrow(graphics, GetCenter(_arrowBounds[index]), Color.White, 16);
            graphics.DrawString(_selections[index], font, brush, _textBounds[index], stringFormat);
            RenderTopShade(graphics, _buttonBounds[index]);
            graphics.DrawPath(buttonPen, graphicsPath);
        }

        /// <summary>
        /// Render options region.
        /// </summary>
        /// <param name="graphics">Graphics object.</param>
        /// <param name="index">Current region.</param>
        /// <param name="regularOptionsFont">Regular options font</param>
        /// <param name="selectedOptionsFont">Font of the currently selected item.</param>
        /// <param name="backgroundBrush">Base background color.</param>
        /// <param name="optionBrush">Option brush.</param>
        /// <param name="selectedItemBrush">Background color of the selected item</param>
        /// <param name="pen">Pen for the borders.</param>
        /// <param name="scrollbarBrush">Brush for the scroll bar.</param>
        private void RenderOptions(Graphics graphics, int index, Font regularOptionsFont, Font selectedOptionsFont, Brush backgroundBrush, Brush optionBrush, Brush selectedItemBrush, Pen pen, Brush scrollbarBrush)
        {
            //Prepare the region
            using (GraphicsPath path = CreateRoundedRectangle(_optionsBounds[index], CornerRadius))
            using (Region region = graphics.Clip.Clone())
            using (Pen separatorPen = new Pen(Color.Gray) { Width = 0.5f })
            {
                graphics.FillPath(backgroundBrush, path);
                graphics.SetClip(path);
                RenderTopShade(graphics, _optionsBounds[index]);

                //Draw the options
                using (StringFormat stringFormat = CreateStringFormat())
                {
                    for (int i = 0; i < _optionBounds[index].Count; i++)
                    {
                        RectangleF optionBox = _optionBounds[index][i];
                        if (optionBox.IsEmpty || optionBox.Height <= 2)
                        {
                            continue;
                        }

                        //Are we looking at the currently selected item?
                        bool isSelected = _contents[index][i] == _selections[index];
                        Brush brush = isSelected ? selectedItemBrush : backgroundBrush;
                        graphics.FillRectangle(brush, optionBox);
                        graphics.DrawRectangle(separatorPen, optionBox.X, optionBox.Y, optionBox.Width, optionBox.Height);
                        RectangleF textBox = new RectangleF(optionBox.X + TextInset, optionBox.Y, optionBox.Width - 2 * TextInset, optionBox.Height);

                        //Render the text
                        graphics.DrawString(_contents[index][i], isSelected ? selectedOptionsFont : regularOptionsFont, Palette3.WhiteBrush, textBox, stringFormat);
                    }
                }

                //Reset the region
                graphics.Clip = region;
                graphics.DrawPath(pen, path);
            }

            if (!_scrollBar.IsEmpty)
            {
                using Pen scrollbarPen = new Pen(scrollbarBrush) { Width = _scrollBar.Width - 2 };
                scrollbarPen.StartCap = LineCap.Round;
                scrollbarPen.EndCap = LineCap.Round;
                graphics.DrawLine(scrollbarPen, _scrollBar.X + 4, _scrollBar.Y + 4, _scrollBar.X + 4, _scrollBar.Bottom - 4);
            }
        }

        /// <summary>
        /// Is the dropdown still showing its initial description (nothing chosen yet)?
        /// </summary>
        /// <param name="index">The index of the dropdown.</param>
        private bool ShowsInitialDescription(int index)
        {
            return _initialDescriptions != null && index < _initialDescriptions.Count && _selections[index] == _initialDescriptions[index];
        }

        /// <summary>
        /// Toggles the options box of the clicked dropdown and collapses all others.
        /// </summary>
        /// <param name="index">Clicked box to update.</param>
        private void ToggleOptions(int index)
        {
            bool expand = !_expanded[index];
            for (int i = 0; i < _expanded.Count; i++)
            {
                _expanded[i] = false;
            }
            _expanded[index] = expand;

            //Reset the scroll state
            _scrollPosition = 0;
            _dragOffset = 0;
        }

        /// <summary>
        /// Choose an option.
        /// </summary>
        /// <param name="index">Selected element.</param>
        /// <param name="option">New option.</param>
        private void SelectOption(int index, int option)
        {
            if (option < 0 || option >= _contents[index].Count)
            {
                return;
            }

            string text = _contents[index][option];
            if (_selections[index] != text)
            {
                //change the selection
                _selections[index] = text;
                Owner.RecordUndoEvent(StringLookup.j("", 62074) + text);

                //Reset the following dropdowns to their initial descriptions
                if (_initialDescriptions != null)
                {
                    for (int i = index + 1; i < _selections.Count && i < _initialDescriptions.Count; i++)
                    {
                        _selections[i] = _initialDescriptions[i];
                    }
                }

                //Trigger event -> wait for next solution
                _selectionAction?.Invoke(index, option);
            }

            //Close the options box regardless of whether the input changed or not
            _expanded[index] = false;
        }

        /// <summary>
        /// Returns the width needed to present the widest text.
        /// </summary>
        /// <returns>Width.</returns>
        private float GetRequiredWidth()
        {
            //Check spacer texts
            float spacerWidth = GetMaxStringWidth(_spacerTexts, GH_FontServer.Small);
            float contentWidth = 0f;

            //Check dropdown contents
            using (Font font = new Font(GH_FontServer.FamilyStandard, FontSize))
            {
                for (int k = 0; k < _contents.Count; k++)
                {
                    contentWidth = Math.Max(contentWidth, GetMaxStringWidth(_contents[k], font));
                }
            }

            //Return our width bounds
            return Math.Max(Math.Max(spacerWidth, contentWidth), 90f);
        }

        /// <summary>
        /// Widens the component to fit the widest text and moves the parameters accordingly.
        /// </summary>
        private void FitWidth()
        {
            //Calculate the bounds
            float width = Bounds.Width;
            float newWidth = Math.Max(width, GetRequiredWidth());
            float widthGain = newWidth - width;

            if (widthGain <= 0)
            {
                return;
            }

            Bounds = new RectangleF(Bounds.X - widthGain / 2, Bounds.Y, newWidth, Bounds.Height);
            foreach (IGH_Param att in Owner.Params.Output)
            {
                PointF pivot = att.Attributes.Pivot;
                RectangleF paramBounds = att.Attributes.Bounds;
                att.Attributes.Pivot = new PointF(pivot.X + widthGain / 2, pivot.Y);
                att.Attributes.Bounds = new RectangleF(paramBounds.X + widthGain / 2, paramBounds.Y, paramBounds.Width, paramBounds.Height);
            }

            //Calculate how much we need to offset inputs to align them all with the widest param
            float maxInputWidth = 0f;
            foreach (IGH_Param att in Owner.Params.Input)
            {
                maxInputWidth = Math.Max(maxInputWidth, att.Attributes.Bounds.Width);
            }
            foreach (IGH_Param att in Owner.Params.Input)
            {
                PointF pivot = att.Attributes.Pivot;
                RectangleF paramBounds = att.Attributes.Bounds;
                att.Attributes.Pivot = new PointF(pivot.X - widthGain / 2 + maxInputWidth, pivot.Y);
                att.Attributes.Bounds = new RectangleF(paramBounds.X - widthGain / 2, paramBounds.Y, paramBounds.Width, paramBounds.Height);
            }
        }

        /// <summary>
        /// Helper to trim an option box to the visible options region.
        /// </summary>
        /// <param name="option">Option box.</param>
        /// <param name="region">Visible region.</param>
        /// <returns>Trimmed options box.</returns>
        private static RectangleF ClipToRegion(RectangleF option, RectangleF region)
        {
            if (option.Bottom < region.Y || option.Y > region.Bottom)
            {
                return new RectangleF();
            }

            if (option.Y < region.Y)
            {
                option.Height -= region.Y - option.Y;
                option.Y = region.Y;
            }
            else if (option.Bottom > region.Bottom)
            {
                option.Height = region.Bottom - option.Y;
            }
            return option;
        }

        /// <summary>
        /// Helper to create a default list of default items whenever a spacer text list is expected, but not provided.
        /// </summary>
        /// <param name="spacerTexts">Correct list.</param>
        /// <param name="count">Desired length of the list.</param>
        /// <returns>The new list.</returns>
        private static List<string> CreateSpacerTexts(List<string> spacerTexts, int count)
        {
            List<string> list = new List<string>();
            for (int i = 0; i < count; i++)
            {
                list.Add((spacerTexts != null && i < spacerTexts.Count) ? spacerTexts[i] : string.Empty);
            }
            return list;
        }

        /// <summary>
        /// Helper to create a new default list of strings based on various parameter inputs.
        /// </summary>
        /// <param name="selections">Selections overwrite everything else.</param>
        /// <param name="initialDescriptions">If no selections are provided, the initial descriptions are the next thing to consider.</param>
        /// <param name="contents">If descriptions are not provided either, fall back to the contents.</param>
        /// <returns>Generated default list of strings.</returns>
        private static List<string> CreateSelections(List<string>? selections, List<string>? initialDescriptions, List<List<string>> contents)
        {
            List<string> list = new List<string>();
            for (int i = 0; i < contents.Count; i++)
            {
                if (selections != null && i < selections.Count)
                {
                    list.Add(selections[i]);
                }
                else if (initialDescriptions != null && i < initialDescriptions.Count)
                {
                    list.Add(initialDescriptions[i]);
                }
                else if (contents[i] != null && contents[i].Count > 0)
                {
                    list.Add(contents[i][0]);
                }
                else
                {
                    list.Add(string.Empty);
                }
            }
            return list;
        }

        /// <summary>
        /// Helper to calculate the width of the longest string in a list.
        /// </summary>
        /// <param name="strings">Strings to iterate over.</param>
        /// <param name="font">Font to use.</param>
        /// <returns>Width of the longest string.</returns>
        private static float GetMaxStringWidth(List<string> strings, Font font)
        {
            if (strings == null)
            {
                return 0;
            }

            float maxWidth = 0;
            using (Font scaledFont = new Font(font.FontFamily, font.Size / GH_GraphicsUtil.UiScale, FontStyle.Regular))
            {
                for (int i = 0; i < strings.Count; i++)
                {
                    maxWidth = Math.Max(maxWidth, GH_FontServer.StringWidth(strings[i] ?? string.Empty, scaledFont) + ItemHeight + 2 * TextInset);
                }
            }
            return maxWidth;
        }
        #region geometric helpers
        private static GraphicsPath CreateRoundedRectangle(RectangleF bounds, float radius)
        {
            //Create the complete rounded rectangle
            float diameter = Math.Min(radius * 2, Math.Min(bounds.Width, bounds.Height));
            GraphicsPath graphicsPath = new GraphicsPath();
            RectangleF corner = new RectangleF(bounds.X, bounds.Y, diameter, diameter);
            graphicsPath.AddArc(corner, 180, 90);
            corner.X = bounds.Right - diameter;
            graphicsPath.AddArc(corner, 270, 90);
            corner.Y = bounds.Bottom - diameter;
            graphicsPath.AddArc(corner, 0, 90);
            corner.X = bounds.X;
            graphicsPath.AddArc(corner, 90, 90);
            graphicsPath.CloseFigure();
            return graphicsPath;
        }

        private static void RenderTopShade(Graphics graphics, RectangleF bounds)
        {
            using GraphicsPath graphicsPath = CreateTopStrip(bounds, 1);
            //It is gray and has low opacity
            using Brush brush = new SolidBrush(Color.FromArgb(63, 10, 10, 10));
            graphics.FillPath(brush, graphicsPath);
        }

        private static GraphicsPath CreateTopStrip(RectangleF bounds, int radius)
        {
            int size = radius * 2;
            bool isFlat = radius == 0;
            RectangleF strip = new RectangleF(bounds.X, bounds.Y, bounds.Width, bounds.Height);
            strip.Height = size;
            GraphicsPath graphicsPath = new GraphicsPath();

            if (isFlat)
            {
                graphicsPath.AddRectangle(strip);
                return graphicsPath;
            }

            RectangleF corner = new RectangleF(strip.Location, new Size(size, size));
            graphicsPath.AddArc(corner, 180, 90);
            corner.X = strip.Right - size;
            graphicsPath.AddArc(corner, 270, 90);
            graphicsPath.AddLine(new PointF(strip.X + strip.Width, strip.Y + strip.Height), new PointF(strip.X, strip.Y + strip.Height));
            graphicsPath.CloseFigure();
            return graphicsPath;
        }

        private static StringFormat CreateStringFormat()
        {
            return new StringFormat
            {
                Alignment = StringAlignment.Near,
                LineAlignment = StringAlignment.Center,
                Trimming = StringTrimming.EllipsisCharacter,
                FormatFlags = StringFormatFlags.LineLimit | StringFormatFlags.NoWrap | StringFormatFlags.NoClip
            };
        }

        private static PointF GetCenter(RectangleF bounds)
        {
            return new PointF(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2);
        }
        #endregion geometric helpers

        #region static miscellaneous
        private static void DrawArrow(Graphics graph, PointF center, Color color, int width)//A coordinate, Arrow color, Arrow width/size
        {
            using (Pen pen = new Pen(new SolidBrush(color)) { Width = (float)width / TextInset })
            {
                graph.DrawLines(pen, new PointF[]
                {
                    new PointF(center.X - width / 4f, center.Y - (float)width / TextInset),
                    new PointF(center.X, center.Y + width / 4f),
                    new PointF(center.X + width / 4f, center.Y - (float)width / TextInset)
                });
            }
        }
        #endregion static miscellaneous
        #endregion helper methods

        #endregion methods
    }
}
