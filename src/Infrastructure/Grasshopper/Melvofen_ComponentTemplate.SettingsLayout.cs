/*
 * Builds the component's settings panel as an Eto.Forms table and registers it with the component.
 * One handlers object receives the owning component and every interactive control. Each control's
 * change event is subscribed to a method on that object right after the control is created. The
 * controls start from the component's current values: FirstPickerColor, SecondPickerColor,
 * DoubleValue, FirstToggleOn, SecondToggleOn, GradientColors, FirstIntValue and MaximumIndex. They
 * are grouped into three section tables inside an outer table that also carries the header, and
 * the outer table is added to LayoutPanels before it is returned.
 */
using System.Globalization;
using Eto.Drawing;
using Eto.Forms;
using BellaNex.UI.Controls;

namespace BellaNex.Infrastructure.Grasshopper
{
    public abstract partial class Melvofen_ComponentTemplate 
        : global::Grasshopper.Kernel.GH_Component
    {
        /// <summary>
        /// Builds a fresh panel on every call and reuses nothing from an earlier one, so each call
        /// creates new controls, new event subscriptions and a new entry in LayoutPanels.
        /// </summary>
        private TableLayout BuildSettingsLayout()
        {
            Label headerLabel, descriptionLabel, firstColorTitle, firstColorDescription, secondColorTitle, secondColorDescription, doubleValueTitle;
            Label firstToggleTitle, firstToggleDescription, secondToggleTitle, secondToggleDescription, gradientTitle, gradientDescription, firstValueTitle, secondValueTitle;
            TableLayout colorTable, optionsTable, gradientTable, layout;

            // The handlers object is the state the controls share. It keeps a reference to each
            // control so that a handler can reach the sibling controls and labels it needs, and
            // Owner points back to this component.
            var handlers = new ColorAndGradientHandlers();
            handlers.Owner = this;

            headerLabel = FormsUi.CreateWrappedLabel(StringLookup.j("", 58586), AppTheme.HeaderFont, null, (TextAlignment)ConstantSource.a(0));
            descriptionLabel = FormsUi.CreateWrappedLabel(StringLookup.j("", 63711), AppTheme.BodyFont, null, (TextAlignment)ConstantSource.a(0));
            firstColorTitle = FormsUi.CreateWrappedLabel(StringLookup.j("", 60536), AppTheme.SubheadingFont, null, (TextAlignment)ConstantSource.a(0));

            firstColorDescription = FormsUi.CreateWrappedLabel(StringLookup.j("", 58111), AppTheme.CaptionFont, AppTheme.MutedColor, (TextAlignment)ConstantSource.a(0));
            // The picker starts from FirstPickerColor, converted to an Eto color, and its
            // ColorChanged event is routed to the handlers on the next line.
            handlers.FirstColorPicker = new CustomColorPicker(AppTheme.ButtonWidth, AppTheme.ButtonHeight, AppTheme.ToEtoColor(FirstPickerColor), ConstantSource.c(1)) { _BorderThickness = ConstantSource.c(2) };
            handlers.FirstColorPicker.ColorChanged += handlers.HandleFirstColorChanged;
            secondColorTitle = FormsUi.CreateWrappedLabel(StringLookup.j("", 58637), AppTheme.SubheadingFont, null, (TextAlignment)ConstantSource.a(0));

            secondColorDescription = FormsUi.CreateWrappedLabel(StringLookup.j("", 60445), AppTheme.CaptionFont, AppTheme.MutedColor, (TextAlignment)ConstantSource.a(0));
            handlers.SecondColorPicker = new CustomColorPicker(AppTheme.ButtonWidth, AppTheme.ButtonHeight, AppTheme.ToEtoColor(SecondPickerColor), ConstantSource.c(1)) { _BorderThickness = ConstantSource.c(2) };
            handlers.SecondColorPicker.ColorChanged += handlers.HandleSecondColorChanged;
            doubleValueTitle = FormsUi.CreateWrappedLabel(StringLookup.j("", 59645), AppTheme.SubheadingFont, null, (TextAlignment)ConstantSource.a(0));

            // The string is stored on the handlers and also used as the label's initial text, so
            // the handlers still hold that text after the label is created.
            handlers.GradientKey = StringLookup.j("", 63478);
            handlers.GradientValueLabel = FormsUi.CreateWrappedLabel(handlers.GradientKey, AppTheme.CaptionFont, AppTheme.MutedColor, (TextAlignment)ConstantSource.a(0));
            // DoubleValue is formatted with the current culture, so 2.5 appears as "2,5" under a
            // culture that uses a comma as its decimal separator. Text read back from this box has
            // to be parsed with the same culture for the value to round-trip.
            handlers.GradientValueBox = new CustomTextBox(DoubleValue.ToString(CultureInfo.CurrentCulture), AppTheme.ThumbWidth, AppTheme.ThumbHeight, (TextAlignment)ConstantSource.a(4), ConstantSource.c(1), (CustomTextBox.InputFilter)ConstantSource.a(1));
            handlers.GradientValueBox.TextChanged += handlers.HandleDoubleValueChanged;

            firstToggleTitle = FormsUi.CreateWrappedLabel(StringLookup.j("", 61055), AppTheme.SubheadingFont, null, (TextAlignment)ConstantSource.a(0));
            firstToggleDescription = FormsUi.CreateWrappedLabel(StringLookup.j("", 61938), AppTheme.CaptionFont, AppTheme.MutedColor, (TextAlignment)ConstantSource.a(0));
            // The toggle starts in the state given by FirstToggleOn. The second toggle below is
            // built the same way from SecondToggleOn but is wired to a different handler,
            // OnToggleChanged.
            handlers.RedrawToggle = new CustomToggle(AppTheme.ArrowWidth, AppTheme.ArrowHeight, (float)AppTheme.SeparatorWidth, FirstToggleOn);
            handlers.RedrawToggle.IsToggled += handlers.HandleRedrawToggle;

            secondToggleTitle = FormsUi.CreateWrappedLabel(StringLookup.j("", 63330), AppTheme.SubheadingFont, null, (TextAlignment)ConstantSource.a(0));
            secondToggleDescription = FormsUi.CreateWrappedLabel(StringLookup.j("", 60358), AppTheme.CaptionFont, AppTheme.MutedColor, (TextAlignment)ConstantSource.a(0));
            handlers.SecondRedrawToggle = new CustomToggle(AppTheme.ArrowWidth, AppTheme.ArrowHeight, (float)AppTheme.SeparatorWidth, SecondToggleOn);
            handlers.SecondRedrawToggle.IsToggled += handlers.OnToggleChanged;

            gradientTitle = FormsUi.CreateWrappedLabel(StringLookup.j("", 59999), AppTheme.SubheadingFont, null, (TextAlignment)ConstantSource.a(0));
            gradientDescription = FormsUi.CreateWrappedLabel(StringLookup.j("", 58171), AppTheme.CaptionFont, AppTheme.MutedColor, (TextAlignment)ConstantSource.a(0));
            // The editor is seeded with GradientColors. Its width is ContentWidth reduced by a
            // multiple of TopMargin, so changing either theme value resizes the editor.
            handlers.GradientEditor = new CustomGradientEditor(GradientColors, AppTheme.ContentWidth - ConstantSource.a(68) * AppTheme.TopMargin, ConstantSource.a(87));
            handlers.GradientEditor.GradientChanged += handlers.OnGradientChanged;

            firstValueTitle = FormsUi.CreateWrappedLabel(StringLookup.j("", 59517), AppTheme.SubheadingFont, null, (TextAlignment)ConstantSource.a(0));
            // As with GradientKey, the text is kept on the handlers and shown as the initial
            // caption. The box next to it starts from FirstIntValue, and the second pair below
            // starts from MaximumIndex.
            handlers.FirstDefault = StringLookup.j("", 59752);
            handlers.FirstValueLabel = FormsUi.CreateWrappedLabel(handlers.FirstDefault, AppTheme.CaptionFont, AppTheme.MutedColor, (TextAlignment)ConstantSource.a(0));
            handlers.FirstValueBox = new CustomTextBox(FirstIntValue.ToString(), AppTheme.ThumbWidth, AppTheme.ThumbHeight, (TextAlignment)ConstantSource.a(4), ConstantSource.c(1), (CustomTextBox.InputFilter)ConstantSource.a(16));
            handlers.FirstValueBox.TextChanged += handlers.OnFirstValueChanged;

            secondValueTitle = FormsUi.CreateWrappedLabel(StringLookup.j("", 59283), AppTheme.SubheadingFont, null, (TextAlignment)ConstantSource.a(0));
            handlers.SecondDefault = StringLookup.j("", 60879);
            handlers.SecondValueLabel = FormsUi.CreateWrappedLabel(handlers.SecondDefault, AppTheme.CaptionFont, AppTheme.MutedColor, (TextAlignment)ConstantSource.a(0));
            handlers.SecondValueBox = new CustomTextBox(MaximumIndex.ToString(), AppTheme.ThumbWidth, AppTheme.ThumbHeight, (TextAlignment)ConstantSource.a(4), ConstantSource.c(1), (CustomTextBox.InputFilter)ConstantSource.a(16));
            handlers.SecondValueBox.TextChanged += handlers.OnSecondValueChanged;

            // Each row pairs a title and a caption with a control. The third row uses
            // GradientValueLabel as its caption, so the label the handlers hold is the one shown
            // here.
            colorTable = new TableLayout
            {
                Padding = new Padding(ConstantSource.a(0), ConstantSource.a(0)),
                Spacing = new Size(ConstantSource.a(0), ConstantSource.a(82)),
                BackgroundColor = Colors.Transparent,
                Rows =
                {
                    FormsUi.CreateTableRow(firstColorTitle, firstColorDescription, handlers.FirstColorPicker, ConstantSource.a(1)),
                    FormsUi.CreateTableRow(secondColorTitle, secondColorDescription, handlers.SecondColorPicker, ConstantSource.a(1)),
                    FormsUi.CreateTableRow(doubleValueTitle, handlers.GradientValueLabel, handlers.GradientValueBox, ConstantSource.a(1))
                }
            };

            // The same local is reused for each section table and then for the outer table. Each
            // section is copied into its own variable before the local is reassigned, so these
            // assignments must stay in this order.
            layout = new TableLayout();
            layout.Padding = new Padding(ConstantSource.a(0), ConstantSource.a(0));
            layout.Spacing = new Size(ConstantSource.a(0), ConstantSource.a(82));
            layout.BackgroundColor = Colors.Transparent;
            layout.Rows.Add(new TableRow(FormsUi.CreateTableRow(firstToggleTitle, firstToggleDescription, handlers.RedrawToggle, ConstantSource.a(1))));
            layout.Rows.Add(new TableRow(FormsUi.CreateTableRow(secondToggleTitle, secondToggleDescription, handlers.SecondRedrawToggle, ConstantSource.a(1))));
            layout.Rows.Add(new TableRow(FormsUi.CreateTableRow(firstValueTitle, handlers.FirstValueLabel, handlers.FirstValueBox, ConstantSource.a(1))));
            layout.Rows.Add(new TableRow(FormsUi.CreateTableRow(secondValueTitle, handlers.SecondValueLabel, handlers.SecondValueBox, ConstantSource.a(1))));
            optionsTable = layout;

            layout = new TableLayout();
            layout.Padding = new Padding(ConstantSource.a(0), ConstantSource.a(0));
            layout.Spacing = new Size(ConstantSource.a(0), ConstantSource.a(82));
            layout.BackgroundColor = Colors.Transparent;
            // The title row gets null for its control slot because the gradient editor is given a
            // row of its own on the next line.
            layout.Rows.Add(FormsUi.CreateTableRow(gradientTitle, gradientDescription, null, ConstantSource.a(1)));
            layout.Rows.Add(new TableRow(handlers.GradientEditor));
            gradientTable = layout;

            // The outer table stacks the header block and the three sections. Its width, like the
            // editor's, is ContentWidth minus a multiple of TopMargin, and its height is the full
            // ContentHeight.
            layout = new TableLayout();
            layout.ID = StringLookup.j("", 57898);
            layout.Padding = new Padding(ConstantSource.a(13), ConstantSource.a(13));
            layout.Spacing = new Size(ConstantSource.a(0), ConstantSource.a(86));
            layout.Width = AppTheme.ContentWidth - ConstantSource.a(4) * AppTheme.TopMargin;
            layout.Height = AppTheme.ContentHeight;
            layout.BackgroundColor = Colors.Transparent;
            layout.Rows.Add(new TableRow(FormsUi.CreateTableLayout(headerLabel, descriptionLabel, -1)));
            layout.Rows.Add(new TableRow(colorTable));
            layout.Rows.Add(new TableRow(optionsTable));
            layout.Rows.Add(new TableRow(gradientTable));
            // In Eto a row whose ScaleHeight is true takes the table's spare height, which leaves
            // the sections above it at their natural heights.
            layout.Rows.Add(new TableRow { ScaleHeight = ConstantSource.a(1) != 0 });
            layout.Visible = ConstantSource.a(0) != 0;

            // The panel is registered before it is returned, so LayoutPanels holds every panel
            // this method has built.
            LayoutPanels.Add(layout);
            return layout;
        }
    }
}
