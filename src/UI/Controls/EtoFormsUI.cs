/*
 * Builds Eto.Forms windows, controls and small layouts, styled with the AppTheme colours and fonts
 * so callers get matching widgets. The two window factories differ only in background, border
 * style and what the close shortcut does; windows from both clear the shared IsOpen flag when they
 * close. The layout helpers put two controls one above the other, either in a table row or in a
 * two-row table, and switch any Label among them to word wrap. No code in this class sets IsOpen
 * to true.
 */
using Eto.Drawing;
using Eto.Forms;

namespace BellaNex.UI.Controls
{
    public class EtoFormsUI
    {
        /// <summary>
        /// Shared by every window this instance creates, so closing any one of them clears it, even
        /// while another stays open.
        /// </summary>
        internal bool IsOpen = false;

        internal Form CreateWindow(string title, int width, int height)
        {
            var Platform_Platform = Eto.Platform.Detect;

            // The location subtracts a quarter of the window size from the centre of the primary
            // screen's working area. For example, a 1920x1080 area and an 800x600 window give (960
            // - 200, 540 - 150) = (760, 390); width / 4 is integer division, so 802 also gives
            // 200.
            var UI_Form = new Form
            {
                Title = title,
                Padding = new Padding(0, 0),
                Size = new Size(width, height),
                Resizable = false,
                MovableByWindowBackground = true,
                BackgroundColor = Colors.White,
                WindowStyle = WindowStyle.Default,
                Topmost = true,
                ShowInTaskbar = true,
                Location = new Point(
                    (int)(Screen.PrimaryScreen.WorkingArea.Width / 2 - width / 4),
                    (int)(Screen.PrimaryScreen.WorkingArea.Height / 2 - height / 4)),
                        };

            // Fires however the window is closed, whether by the shortcut below or by the system
            // close button.
            UI_Form.Closed += (sender, e) => IsOpen = false;

            // Key Commands on Window
            UI_Form.KeyDown += (sender, e_1) =>
            {
                // The handler runs on every key press but acts only when the Application modifier
                // and W are held together.
                if (e_1.IsKeyDown(Keys.Application | Keys.W)) // Cross Platform
                {
                    UI_Form.Close();
                }
            };

            return UI_Form;
        }

        internal Form CreateTransparentWindow(string title, int width, int height)
        {
            var Platform_Platform = Eto.Platform.Detect;

            // Has a transparent background and no window frame, so MovableByWindowBackground is
            // the way to drag it.
            var UI_Form = new Form
            {
                Title = title,
                Padding = new Padding(0, 0),
                Size = new Size(width, height),
                Resizable = false,
                MovableByWindowBackground = true,
                BackgroundColor = Colors.Transparent,
                WindowStyle = WindowStyle.None,
                Topmost = true,
                ShowInTaskbar = true,
                Location = new Point(
                    (int)(Screen.PrimaryScreen.WorkingArea.Width / 2 - width / 4),
                    (int)(Screen.PrimaryScreen.WorkingArea.Height / 2 - height / 4)),
            };

            UI_Form.Closed += (sender, e) => IsOpen = false;

            // Key Commands on Window
            UI_Form.KeyDown += (sender, e_1) =>
            {
                if (e_1.IsKeyDown(Keys.Application | Keys.W)) // Cross Platform
                {
                    UI_Form.Close();
                    // Unlike CreateWindow, the shortcut also disposes the form right after closing
                    // it, so the caller must not use the form afterwards.
                    UI_Form.Dispose();
                }
            };

            return UI_Form;
        }

        internal Button CreateButton(string text, int width, int height)
        {
            Button button = new Button
            {
                Text = text,
                TextColor = AppTheme.DarkColor,
                Font = AppTheme.BodyFont,
                BackgroundColor = Colors.White,
                Size = new Size(width, height),
            };

            return button;
        }

        internal Label CreateLabel(string text)
        {
            Label label = new Label
            {
                Text = text,
                TextColor = AppTheme.DarkColor,
                Font = AppTheme.BodyFont,
                VerticalAlignment = VerticalAlignment.Top,
                TextAlignment = TextAlignment.Left
            };

            return label;
        }

        /// <summary>
        /// When colour is null, the text falls back to AppTheme.DarkColor, and the caller's font
        /// replaces the theme body font.
        /// </summary>
        internal Label CreateWrappedLabel(string text, Font font, Color? colour = null, Eto.Forms.TextAlignment textAlignment = TextAlignment.Left)
        {
            var label = new Label
            {
                Text = text,
                TextColor = (colour != null) ? colour.GetValueOrDefault() : AppTheme.DarkColor,
                Font = font,
                Wrap = WrapMode.Word,
                VerticalAlignment = VerticalAlignment.Top,
                TextAlignment = textAlignment,
            };

            return label;
        }

        internal ColorPicker CreateColorPicker(System.Drawing.Color colour)
        {
            // The System.Drawing colour goes through AppTheme.ToEtoColor, and AllowAlpha lets the
            // user edit transparency as well.
            var colourPicker = new ColorPicker
            {
                Value = AppTheme.ToEtoColor(colour),
                AllowAlpha = true,
            };

            return colourPicker;
        }

        internal CheckBox CreateCheckBox(string label, bool boolean)
        {
            var checkBox = new CheckBox
            {
                Text = label,
                TextColor = AppTheme.DarkColor,
                Font = AppTheme.BodyFont,
                Checked = boolean,
            };

            return checkBox;
        }

        internal TextBox CreateTextBox(string text)
        {
            var textBox = new TextBox
            {
                Text = text,
                TextColor = AppTheme.DarkColor,
                Font = AppTheme.BodyFont,
                BackgroundColor = Colors.White,
            };

            return textBox;
        }

        /// <summary>
        /// By default it steps by 0.1, shows one decimal place and has a minimum of 0.1; Value is
        /// assigned after those settings in the initializer.
        /// </summary>
        internal NumericStepper CreateNumericStepper(double amount, int decimalPlaces = 1, double increment = 0.1, double minValue = 0.1, double maxValue = 1.0)
        {
            var numericStepper = new NumericStepper
            {
                TextColor = AppTheme.DarkColor,
                Font = AppTheme.BodyFont,
                MinValue = minValue,
                Increment = increment,
                DecimalPlaces = decimalPlaces,
                Value = amount,
            };

            return numericStepper;
        }

        internal GroupBox CreateGroupBox(string text, TableLayout items)
        {
            // A transparent background lets the parent's colour show around the given table.
            var groupBox = new GroupBox
            {
                Text = text,
                TextColor = AppTheme.DarkColor,
                Font = AppTheme.SubheadingFont,
                Padding = new Padding(5),
                BackgroundColor = Colors.Transparent,
                Content = items,
            };

            return groupBox;
        }

        internal TableRow CreateTableRow(Control lhs, Control rhs, Control more = null, int spacing = 1)
        {
            // A null control fails the type pattern, so only real Labels get word wrap; the
            // caller's label objects are changed in place.
            if (lhs is Label leftLabel && lhs is not null)
            {
                leftLabel.Wrap = WrapMode.Word;
            }

            if (rhs is Label rightLabel && rhs is not null)
            {
                rightLabel.Wrap = WrapMode.Word;
            }

            // lhs is placed above rhs, and both are stretched to the width of the stack.
            StackLayout stackLayout = new()
            {
                Spacing = spacing,
                Orientation = Orientation.Vertical,
                VerticalContentAlignment = VerticalAlignment.Top,
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                Items = { lhs, rhs },
            };

            // ScaleWidth = false keeps this cell at the width of its content rather than sharing
            // extra space.
            TableRow tableRow = new TableRow
                (new TableCell(stackLayout, false) { ScaleWidth = false });

            // When a third control is given, it goes in its own fixed-width cell, followed by an
            // empty scaling cell that takes up the spare width. Without a third control, the row
            // has only one cell.
            if (more is not null)
            {
                tableRow.Cells.Add(new TableCell(more, false) { ScaleWidth = false });
                tableRow.Cells.Add(new TableCell() { ScaleWidth = true });
            }

            return tableRow;
        }

        internal TableLayout CreateTableLayout(Eto.Forms.Label lhs, Eto.Forms.Label rhs, int width = -1)
        {
            var tableLayout = new TableLayout();

            // These lines set word wrap on the caller's own labels, changing them in place.
            lhs.Wrap = WrapMode.Word;
            rhs.Wrap = WrapMode.Word;

            tableLayout.Rows.Add(new TableRow(lhs));

            tableLayout.Rows.Add(new TableRow(rhs));

            // The default of -1 leaves the width to Eto's automatic sizing.
            tableLayout.Width = width;

            tableLayout.Padding = new Eto.Drawing.Padding(0, 0);
            tableLayout.Spacing = new Eto.Drawing.Size(5, 5);

            tableLayout.BackgroundColor = Eto.Drawing.Colors.Transparent;

            return tableLayout;
        }
    }
}
