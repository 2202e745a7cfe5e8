/*
 * Builds a hidden capture-settings panel with two toggles, four numeric text boxes and an
 * output-folder row, each seeded from a value held in Cache. A single ControlBindings object keeps
 * references to the interactive controls and the labels beside them, and it supplies every event
 * handler, so user edits go to its methods rather than being read back here. The three section
 * tables are nested inside one outer table, which is registered in LayoutPanels and then returned.
 */
using Grasshopper.Kernel;

using Eto.Forms;
using Eto.Drawing;

using BellaNex.UI.Controls;

namespace BellaNex.Infrastructure.Grasshopper
{
    public abstract partial class Melvofen_ComponentTemplate : GH_Component
    {
        /// <summary>
        /// Each call creates a fresh ControlBindings and a new set of controls, and appends one
        /// more panel to LayoutPanels, so calling it twice leaves two separate panels registered.
        /// </summary>
        private TableLayout BuildCaptureLayout()
        {
            ControlBindings bindings = new ControlBindings();
            // Owner is set to this component before any control is created or wired, so the
            // bindings object already refers back to the component when handlers are attached.
            bindings.Owner = this;

            // Section title and description
            Label lbl_Title = FormsUi.CreateWrappedLabel("", AppTheme.HeaderFont, null, TextAlignment.Left);
            Label lbl_Description = FormsUi.CreateWrappedLabel("", AppTheme.BodyFont, AppTheme.DarkColor, TextAlignment.Left);

            // First toggle
            Label lbl_FirstToggle = FormsUi.CreateWrappedLabel("", AppTheme.SubheadingFont, null, TextAlignment.Left);
            Label lbl_FirstToggleItem = FormsUi.CreateWrappedLabel("", AppTheme.CaptionFont, AppTheme.MutedColor, TextAlignment.Left);

            // The toggle's starting state is Cache.SaveFrameFiles, and SeparatorWidth is cast to
            // float for the constructor. The handler is subscribed only after construction, so
            // anything raised while the toggle is being built cannot reach it.
            bindings.FirstToggle = new CustomToggle(AppTheme.ArrowWidth, AppTheme.ArrowHeight, (float)AppTheme.SeparatorWidth, Cache.SaveFrameFiles);
            bindings.FirstToggle.IsToggled += bindings.HandleFirstToggle;

            // Second toggle
            Label lbl_SecondToggle = FormsUi.CreateWrappedLabel("", AppTheme.SubheadingFont, null, TextAlignment.Left);
            Label lbl_SecondToggleItem = FormsUi.CreateWrappedLabel("", AppTheme.CaptionFont, AppTheme.MutedColor, TextAlignment.Left);

            // This toggle starts from Cache.KeepFramesForGif and follows the same
            // construct-then-subscribe order as the first one.
            bindings.SecondToggle = new CustomToggle(AppTheme.ArrowWidth, AppTheme.ArrowHeight, (float)AppTheme.SeparatorWidth, Cache.KeepFramesForGif);
            bindings.SecondToggle.IsToggled += bindings.HandleSecondToggle;

            // The button is created with empty text, body font, background-coloured text and the
            // first Palette entry as its fill.
            CustomButton btn_Output = new CustomButton(AppTheme.ButtonWidth, AppTheme.ButtonHeight, "", 1)
            {
                _Font = AppTheme.BodyFont,
                _TextColor = AppTheme.BackgroundColor,
                _BackgroundColor = AppTheme.Palette[0]
            };
            // The click is routed to bindings.ColorConverter; the button is placed beside the
            // output-folder label further down.
            btn_Output.Click += bindings.ColorConverter;

            // Zero padding and an 82-unit vertical gap separate the two toggle rows on a
            // transparent background.
            TableLayout table_Toggles = new TableLayout()
            {
                Padding = new Padding(0, 0),
                Spacing = new Size(0, 82),
                BackgroundColor = Colors.Transparent,
                Rows =
                {
                    FormsUi.CreateTableRow(lbl_FirstToggle, lbl_FirstToggleItem, bindings.FirstToggle, 1),
                    FormsUi.CreateTableRow(lbl_SecondToggle, lbl_SecondToggleItem, bindings.SecondToggle, 1)
                }
            };

            // First value
            Label lbl_FirstValue = FormsUi.CreateWrappedLabel("", AppTheme.SubheadingFont, null, TextAlignment.Left);
            // The key is assigned before the label is created because the label's text is taken
            // from it. The label is stored on bindings, unlike the local heading, so handlers can
            // reach it later.
            bindings.FirstKey = "";
            bindings.FirstLabel = FormsUi.CreateWrappedLabel(bindings.FirstKey, AppTheme.CaptionFont, AppTheme.MutedColor, TextAlignment.Left);
            // The box is seeded with Cache.DelayDivisor as text and accepts only numbers. Its
            // TextChanged handler is attached afterwards, so only edits made after this point
            // reach it.
            bindings.FirstTextBox = new CustomTextBox(Cache.DelayDivisor.ToString(), AppTheme.ThumbWidth, AppTheme.ThumbHeight, TextAlignment.Right, 1, CustomTextBox.InputFilter.Numbers);
            bindings.FirstTextBox.TextChanged += bindings.HandleFirstValueChanged;

            // Second value
            Label lbl_SecondValue = FormsUi.CreateWrappedLabel("", AppTheme.SubheadingFont, null, TextAlignment.Left);
            // The second row uses IdSource for its label text instead of a key field, but is wired
            // the same way as the other value rows.
            bindings.IdSource = "";
            bindings.SecondLabel = FormsUi.CreateWrappedLabel(bindings.IdSource, AppTheme.CaptionFont, AppTheme.MutedColor, TextAlignment.Left);
            bindings.SecondTextBox = new CustomTextBox(Cache.CaptureInterval.ToString(), AppTheme.ThumbWidth, AppTheme.ThumbHeight, TextAlignment.Right, 1, CustomTextBox.InputFilter.Numbers);
            bindings.SecondTextBox.TextChanged += bindings.HandleSecondValueChanged;

            // Third value
            Label lbl_ThirdValue = FormsUi.CreateWrappedLabel("", AppTheme.SubheadingFont, null, TextAlignment.Left);
            bindings.ThirdKey = "";
            bindings.ThirdLabel = FormsUi.CreateWrappedLabel(bindings.ThirdKey, AppTheme.CaptionFont, AppTheme.MutedColor, TextAlignment.Left);
            bindings.ThirdTextBox = new CustomTextBox(Cache.CaptureWidth.ToString(), AppTheme.ThumbWidth, AppTheme.ThumbHeight, TextAlignment.Right, 1, CustomTextBox.InputFilter.Numbers);
            bindings.ThirdTextBox.TextChanged += bindings.HandleThirdValueChanged;

            // Fourth value
            Label lbl_FourthValue = FormsUi.CreateWrappedLabel("", AppTheme.SubheadingFont, null, TextAlignment.Left);
            bindings.FourthKey = "";
            bindings.FourthLabel = FormsUi.CreateWrappedLabel(bindings.FourthKey, AppTheme.CaptionFont, AppTheme.MutedColor, TextAlignment.Left);
            bindings.FourthTextBox = new CustomTextBox(Cache.CaptureHeight.ToString(), AppTheme.ThumbWidth, AppTheme.ThumbHeight, TextAlignment.Right, 1, CustomTextBox.InputFilter.Numbers);
            bindings.FourthTextBox.TextChanged += bindings.HandleFourthValueChanged;

            // The four value rows share the toggle table's zero padding and 82-unit row gap.
            TableLayout table_Values = new TableLayout()
            {
                Padding = new Padding(0, 0),
                Spacing = new Size(0, 82),
                BackgroundColor = Colors.Transparent,
                Rows =
                {
                    FormsUi.CreateTableRow(lbl_FirstValue, bindings.FirstLabel, bindings.FirstTextBox, 1),
                    FormsUi.CreateTableRow(lbl_SecondValue, bindings.SecondLabel, bindings.SecondTextBox, 1),
                    FormsUi.CreateTableRow(lbl_ThirdValue, bindings.ThirdLabel, bindings.ThirdTextBox, 1),
                    FormsUi.CreateTableRow(lbl_FourthValue, bindings.FourthLabel, bindings.FourthTextBox, 1)
                }
            };

            // Output folder
            Label lbl_Output = FormsUi.CreateWrappedLabel("", AppTheme.SubheadingFont, null, TextAlignment.Left);
            // The label shows Cache.OutputFolder as its text.
            bindings.FifthLabel = FormsUi.CreateWrappedLabel(Cache.OutputFolder, AppTheme.CaptionFont, AppTheme.MutedColor, TextAlignment.Left);
            // Width is ContentWidth divided by 1.3 and truncated to int, so a ContentWidth of 520
            // gives 400. A height of -1 leaves the height to Eto's automatic sizing.
            bindings.FifthLabel.Size = new Size((int)(AppTheme.ContentWidth / 1.3), -1);
            // Wrapping is off, so a long path stays on one line within that width instead of
            // growing taller.
            bindings.FifthLabel.Wrap = WrapMode.None;

            TableLayout table_Output = new TableLayout()
            {
                Padding = new Padding(0, 0),
                Spacing = new Size(0, 82),
                BackgroundColor = Colors.Transparent,
                Rows =
                {
                    FormsUi.CreateTableRow(lbl_Output, bindings.FifthLabel, btn_Output, 1)
                }
            };

            // The outer table has 13-unit padding and an 86-unit gap between sections. The final
            // empty row with ScaleHeight takes up any spare height, which keeps the sections
            // packed at the top. The width is ContentWidth minus twice TopMargin. The panel starts
            // with Visible false, so it stays hidden until other code shows it.
            TableLayout table_Controls = new TableLayout()
            {
                ID = "",
                Padding = new Padding(13, 13),
                Spacing = new Size(0, 86),
                BackgroundColor = Colors.Transparent,
                Rows =
                {
                    new TableRow(FormsUi.CreateTableLayout(lbl_Title, lbl_Description, -1)),
                    new TableRow(table_Toggles),
                    new TableRow(table_Values),
                    new TableRow(table_Output),
                    new TableRow{ ScaleHeight = true }
                },
                Width = AppTheme.ContentWidth - 2 * AppTheme.TopMargin,
                Height = AppTheme.ContentHeight,
                Visible = false
            };

            // The panel is registered in LayoutPanels and also returned to the caller.
            LayoutPanels.Add(table_Controls);
            return table_Controls;
        }
    }
}
