/*
 * Builds Eto windows and controls for the plugin's simulation panels, giving each the shared text
 * colour, font and white or transparent background from Colours so callers get consistent styling
 * without setting it themselves. NetworkUI and AttractorUI return a top-most form placed near the
 * middle of the primary screen; both clear formActivated when closed and close on Escape. The
 * small factories (Button, Label, CheckBox, TextBox, NumericStepper, ColourPicker) make leaf
 * controls. Row, Column and GroupBox compose them into TableLayout structures, so a typical panel
 * is Column or Row results placed inside a GroupBox.
 */
using Grasshopper.Kernel;
using RH = Rhino.UI;
using Rhino;
using BellaNex;
using Eto.Drawing;
using Eto.Forms;
using Menu = Eto.Forms.Menu;
using Color = Eto.Drawing.Color;
using Colors = Eto.Drawing.Colors;
using Button = Eto.Forms.Button;
using Label = Eto.Forms.Label;
using CheckBox = Eto.Forms.CheckBox;
using TextBox = Eto.Forms.TextBox;
using BellaNex.DefaultParameters;
using BellaNex.Constructors.Network;
using BellaNex.CustomObjectClasses;
using BellaNex.Constructors.Physics;
using rdColor = System.Drawing.Color;
using etoColor = Eto.Drawing.Color;

namespace BellaNex.UIUX
{
    public class EtoFormsUI
    {
        /// <summary>
        /// Cleared by the Closed handler of either form built here, so callers can read it to tell
        /// whether a window from this instance is still open.
        /// </summary>
        internal bool formActivated;

        public EtoFormsUI()
        {
            this.formActivated = false;
        }

        internal Form NetworkUI(string title, int width, int height) { 
            

            Form networkSimForm = new Form();
            networkSimForm.Title = title;
            networkSimForm.Padding = new Padding(0);
            networkSimForm.Size = new Size(width, height);
            networkSimForm.Resizable = false;
            networkSimForm.MovableByWindowBackground = true;
            networkSimForm.BackgroundColor = Colors.White;
            // With no title bar or border, dragging relies on MovableByWindowBackground, and the
            // Escape handler below gives a keyboard way to close.
            networkSimForm.WindowStyle = WindowStyle.None;

            networkSimForm.Topmost = true;
            networkSimForm.ShowInTaskbar = true;

            var screenWidth = Screen.PrimaryScreen.WorkingArea;
            // The top-left corner is offset a quarter of the form's size from the screen centre,
            // and width / 4 uses integer division. For a 1920x1080 working area and an 800x600
            // form this gives (960 - 200, 540 - 150) = (760, 390).
            networkSimForm.Location = new Point((int)(screenWidth.Width / 2 - width / 4), (int)(screenWidth.Height / 2 - height / 4));
            // Runs on every close, whether from Escape or otherwise.
            networkSimForm.Closed += (sender, e) => { formActivated = false; };

            networkSimForm.KeyDown += (sender, e) =>
            {
                if (e.IsKeyDown(Keys.Escape))
                {
                    networkSimForm.Close();
                }
            };


            return networkSimForm;
        }

        internal Form AttractorUI(string title, int width, int height)
        {

            Form attractorSimForm = new Form();
            attractorSimForm.Title = title;
            attractorSimForm.Padding = new Padding(0);
            attractorSimForm.Size = new Size(width, height);
            attractorSimForm.Resizable = false;
            attractorSimForm.MovableByWindowBackground = true;
            attractorSimForm.BackgroundColor = Colors.Transparent;
            // Unlike NetworkUI, this form keeps standard window chrome and a transparent
            // background.
            attractorSimForm.WindowStyle = WindowStyle.Default;

            attractorSimForm.Topmost = true;
            attractorSimForm.ShowInTaskbar = true;

            var screenWidth = Screen.PrimaryScreen.WorkingArea;
            attractorSimForm.Location = new Point((int)(screenWidth.Width / 2 - width / 4), (int)(screenWidth.Height / 2 - height / 4));
            attractorSimForm.Closed += (sender, e) => { formActivated = false; };
            attractorSimForm.KeyDown += (sender, e) =>
            {
                if (e.IsKeyDown(Keys.Escape))
                {
                    // Close runs first so the Closed handler resets formActivated before Dispose
                    // releases the form.
                    attractorSimForm.Close();
                    attractorSimForm.Dispose();
                }
            };


            return attractorSimForm;
        }

        /// <summary>
        /// Fixed-size button with the shared dark text and small font; callers attach their own
        /// Click handlers.
        /// </summary>
        internal Button Button(string text, int width, int height) {
            Button button = new Button
            {
                Text = text,
                TextColor = Colours.col_text_dark,
                Font = Colours.default_small,
                BackgroundColor = Colors.White,
                Size = new Size(width, height),
            };

            return button;
        }

        /// <summary>
        /// Centred, non-wrapping label in the default small font, used where a short caption is
        /// needed.
        /// </summary>
        internal Label Label(string text)
        {
            Label label = new Label
            {
                Text = text,
                TextColor = Colours.col_text_dark,
                Font = Colours.default_small,
                VerticalAlignment = VerticalAlignment.Center,
                TextAlignment = TextAlignment.Center
            };

            return label;
        }

        internal Label Label(string text, Font fontLabel, Color? displayColour = null, TextAlignment aligment = TextAlignment.Left)
        {
            // A null colour falls back to the shared dark text colour, so callers only pass a
            // colour to override it.
            Color labelColour = displayColour ?? Colours.col_text_dark;

            Label label = new Label
            {
                Text = text,
                TextColor = labelColour,
                Font = fontLabel,
                Wrap = WrapMode.Word,
                VerticalAlignment = VerticalAlignment.Center,
                TextAlignment = aligment,
            };

            return label;
        }
        
        internal ColorPicker ColourPicker(System.Drawing.Color displayColour)
        {
            // Converts the System.Drawing colour through the Colours helper, and AllowAlpha lets
            // the picker show and edit transparency as well as RGB.
            ColorPicker colourPicker = new ColorPicker { Value = Colours.getColorFromRdColorToEtoColour(displayColour), AllowAlpha = true };

            return colourPicker;
        }

        /// <summary>
        /// The bool is passed by value, so it only sets the initial state; later toggles do not
        /// write back and must be read from Checked or handled through an event.
        /// </summary>
        internal CheckBox CheckBox(string text, bool boolReference)
        {
            CheckBox checkBox = new CheckBox
            {
                Text = text,
                TextColor = Colours.col_text_dark,
                Font = Colours.default_small,
                Checked = boolReference
            };

            return checkBox;
        }
        
        internal TextBox TextBox(string initialText)
        {
            TextBox textBox = new TextBox
            {
                Text = initialText,
                TextColor = Colours.col_text_dark,
                Font = Colours.default_small,
                BackgroundColor = Colors.White
            };

            return textBox;
        }

        /// <summary>
        /// With the defaults the stepper shows one decimal place and moves in steps of 0.1 from a
        /// floor of 0.1.
        /// </summary>
        internal NumericStepper NumericStepper(double initialText, int decimalPlaces = 1, double increment = 0.1, double minValue = 0.1, double maxValue = 1)
        {
            NumericStepper numericStepper = new NumericStepper()
            {
                TextColor = Colours.col_text_dark,
                Font = Colours.default_small,
                MinValue = minValue,
                Increment = increment,
                DecimalPlaces = decimalPlaces,
                Value = initialText, // Initial value
            };

            return numericStepper;
        }

        internal GroupBox GroupBox(string title, TableLayout content)
        {
            GroupBox groupBox = new GroupBox()
            {
                Text = title,
                TextColor = Colours.col_text_dark,
                Font = Colours.default_medium
            };


            // 10 pixels on every side keep the content away from the group box frame and its
            // title.
            groupBox.Padding = new Padding(10);

            // Set the background color of the group box
            groupBox.BackgroundColor = Colors.Transparent;
            // The given table becomes the group box content, so that table should not also be
            // placed in another container.
            groupBox.Content = content;

            return groupBox;
        }

        /// <summary>
        /// Builds a row whose first cell stacks control1 above control2, with sizePadding pixels
        /// between them.
        /// </summary>
        internal TableRow Row(Control control1, Control control2, Control control3, int sizePadding = 1) // sizePadding = 1, as default
        {
            // Labels in the stacked cell wrap by word so long text grows downward instead of
            // widening the non-scaling cell.
            if (control1 is Label testControlForWrap1)
            {
                testControlForWrap1.Wrap = WrapMode.Word;
            }

            if (control2 is Label testControlForWrap2)
            {
                testControlForWrap2.Wrap = WrapMode.Word;
            }
    
            // Layout both controls in a StackLayout
            var layout = new StackLayout
            {
                Spacing = sizePadding, // Default is 1, if not specified
                Orientation = Orientation.Vertical,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Left,
                Items = { control1, control2 } // Add controls directly as StackLayoutItems
            };
            
            // Return a new TableRow containing a TableCell with StackLayout
            TableRow tableRow = new TableRow(
                new TableCell(layout, false) { ScaleWidth = false }
            );
    
            // Add a spacer and the third control when one is given
            if (control3 != null)
            {
                // The empty scaling cell takes up the spare width, pushing control3 to the right
                // edge. Without control3 the row holds only the stacked cell.
                tableRow.Cells.Add(new TableCell { ScaleWidth = true });
                tableRow.Cells.Add(new TableCell(control3, false) { ScaleWidth = false });
            }

            return tableRow;
        }

        /// <summary>
        /// Width defaults to -1, which Eto treats as automatic sizing. Both labels are set to wrap
        /// so a fixed width keeps long text on several lines.
        /// </summary>
        internal TableLayout Column(Label titleLabel, Label keyDescriptorLabel, int width = -1)
        {
            titleLabel.Wrap = WrapMode.Word;
            keyDescriptorLabel.Wrap = WrapMode.Word;

            // Create a TableLayout
            var tableLayout = new TableLayout();

            // Set the background color of the table layout
            tableLayout.BackgroundColor = Colors.Transparent;

            // Set the width of the table layout
            tableLayout.Width = width;

            // Add the control1 to the first row
            tableLayout.Rows.Add(new TableRow(titleLabel));

            // Add the control2 to the second row
            tableLayout.Rows.Add(new TableRow(keyDescriptorLabel));

            // Add some spacing between the rows
            tableLayout.Spacing = new Size(13, 13);

            // Add some padding around the control
            tableLayout.Padding = new Padding(0, 0);
           
            // The returned layout has the title row above the descriptor row, 13 pixels apart and
            // with no outer padding, ready to pass to GroupBox.
            return tableLayout;
        }
    }
}
