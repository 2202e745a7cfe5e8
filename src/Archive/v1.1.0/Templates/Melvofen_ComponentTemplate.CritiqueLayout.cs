/*
 * Builds one hidden panel of the component's settings UI from Eto table layouts: a heading block,
 * an input section (wrapped labels, a text box and a button wired to SetAgeFromText), and an
 * action section (a scrollable status area, a button wired to LoadSimulationData and a row of
 * three buttons). One ClickHandlers instance is shared by the click handlers and holds this
 * component, the text box and the status label. The finished panel is registered in PanelLayouts
 * and also returned to the caller.
 */
using Eto.Drawing;
using Eto.Forms;
using Grasshopper.Kernel;
using BellaNex.Archive.v1._1._0.UIUX;

namespace BellaNex.Archive.v1._1._0.Templates
{
    /// <summary>
    /// Melvofen Component Template 컴포넌트의 기본 구조를 정의하는 추상 클래스
    /// 모든 Melvofen 컴포넌트는 이 클래스를 상속받아 구현
    /// </summary>
    public abstract partial class Melvofen_ComponentTemplate : GH_Component
    {
        /// <summary>
        /// 사용자 인터페이스 생성
        /// </summary>
        /// <returns>TableLayout</returns>
        private TableLayout BuildLayout2()
        {
            // Each call creates its own handler object. Its fields are filled in below before any
            // button can be clicked, so the handlers wired here see this build's controls, not
            // those of an earlier build.
            ClickHandlers handlers = new ClickHandlers();
            // Gives the handler object a reference to this component instance.
            handlers.owner = this;

            // The heading and body labels are combined by FormsUi.CreateTableLayout into the
            // panel's first row.
            Label label = FormsUi.CreateWrappedLabel(StringLookup.j("", 62141), UiTheme.HeadingFont, null, TextAlignment.Left);
            Label label2 = FormsUi.CreateWrappedLabel(StringLookup.j("", 63164), UiTheme.BodyFont, null, TextAlignment.Left);

            Label label3 = FormsUi.CreateWrappedLabel(StringLookup.j("", 57496), UiTheme.BoldBodyFont, null, TextAlignment.Left);
            // The width matches the panel's content width, so the wrapped text breaks within it.
            // For example, InnerWidth 300 and RightInset 10 give 280.
            Label label4 = FormsUi.CreateWrappedLabel(StringLookup.j("", 60301), UiTheme.LinkFont, new Color?(UiTheme.GrayColor), TextAlignment.Left);
            label4.Width = UiTheme.InnerWidth - 2 * UiTheme.RightInset;

            // The text box starts with the component's age value. It is stored on the handler
            // object so the button's click handler can read whatever the user has typed.
            handlers.nameTextBox = new CustomTextBox(age, UiTheme.ThumbWidth, UiTheme.ThumbHeight, TextAlignment.Left, ConstantSource.c(1), CustomTextBox.InputFilter.None);
            CustomButton customButton = new CustomButton(UiTheme.ThumbWidth, UiTheme.ThumbHeight, StringLookup.j("", 62356), ConstantSource.c(1))
                { _Font = UiTheme.BodyFont, _TextColor = UiTheme.WhiteColor, _BackgroundColor = UiTheme.ColorPalette[ConstantSource.a(14)] };
            // The value is applied only when this button is clicked, not as the text changes.
            customButton.Click += handlers.SetAgeFromText;

            // The status label starts with the current LabelText. Storing it on the handler object
            // keeps it reachable after this method returns.
            handlers.statusLabel = FormsUi.CreateWrappedLabel(LabelText, UiTheme.BodyFont, null, TextAlignment.Left);

            // The width is the inner width minus a multiple of RightInset, rather than the 2 *
            // RightInset used for the other full-width elements.
            handlers.statusLabel.Width = UiTheme.InnerWidth - ConstantSource.a(45) * UiTheme.RightInset;

            // The height is InnerHeight divided by a double. The int cast truncates toward zero,
            // so a fractional result loses its remainder.
            CustomPanel customPanel = new CustomPanel(UiTheme.InnerWidth - 2 * UiTheme.RightInset, (int)(UiTheme.InnerHeight / ConstantSource.d(90)), ConstantSource.c(1))
            {
                // The Scrollable expands the label's width but not its height. Long status text
                // therefore wraps and scrolls vertically inside a panel of fixed size, instead of
                // growing the layout.
                _BackgroundColor = UiTheme.ColorPalette[3],
                Padding = UiTheme.RightInset,
                Content = new Scrollable()
                {
                    Content = handlers.statusLabel,
                    ExpandContentWidth = true,
                    ExpandContentHeight = false,
                    Border = BorderType.None
                }
            };

            // Heading and gray description for the action section, laid out the same way as label3
            // and label4.
            Label label5 = FormsUi.CreateWrappedLabel(StringLookup.j("", 61715), UiTheme.BoldBodyFont, null, TextAlignment.Left);
            Label label6 = FormsUi.CreateWrappedLabel(StringLookup.j("", 59421), UiTheme.LinkFont, new Color?(UiTheme.GrayColor), TextAlignment.Left);
            CustomButton loadButton = new CustomButton(UiTheme.ThumbWidth, UiTheme.ThumbHeight, StringLookup.j("", 60744), ConstantSource.c(1))
                { _Font = UiTheme.BodyFont, _TextColor = UiTheme.WhiteColor, _BackgroundColor = UiTheme.ColorPalette[ConstantSource.a(76)] };
            // This button is the only control in the action section given a click handler here.
            loadButton.Click += handlers.LoadSimulationData;

            // The three buttons share one size and style. Each is placed later in a ScaleWidth
            // cell, so they split the row width equally.
            CustomButton firstButton = new CustomButton(UiTheme.ThumbWidth, UiTheme.ThumbHeight, StringLookup.j("", 59085), ConstantSource.c(1))
                { _Font = UiTheme.BodyFont, _TextColor = UiTheme.WhiteColor, _BackgroundColor = UiTheme.ColorPalette[ConstantSource.a(14)] };
            CustomButton secondButton = new CustomButton(UiTheme.ThumbWidth, UiTheme.ThumbHeight, StringLookup.j("", 58885), ConstantSource.c(1))
                { _Font = UiTheme.BodyFont, _TextColor = UiTheme.WhiteColor, _BackgroundColor = UiTheme.ColorPalette[ConstantSource.a(14)] };
            CustomButton thirdButton = new CustomButton(UiTheme.ThumbWidth, UiTheme.ThumbHeight, StringLookup.j("", 59154), ConstantSource.c(1))
                { _Font = UiTheme.BodyFont, _TextColor = UiTheme.WhiteColor, _BackgroundColor = UiTheme.ColorPalette[ConstantSource.a(14)] };

            // Input section. In the nested row, the text box cell scales to take the spare width,
            // while the button cell keeps its natural width.
            TableLayout tableLayout = new TableLayout {
                Padding = new Padding(0, 0),
                Spacing = new Size(0, ConstantSource.a(13)),
                BackgroundColor = Colors.Transparent,
                Rows =
                {
                    FormsUi.CreateTableRow(label3, label4, null, 1),
                    new TableRow(
                        new TableLayout
                        {
                            Spacing = new Size(ConstantSource.a(45), 0),
                            Rows =
                            {
                                new TableRow(
                                    new TableCell(handlers.nameTextBox, false) { ScaleWidth = true },
                                    new TableCell(customButton, false) { ScaleWidth = false })
                            }
                        })
                }
            };

            // Action section. The status panel row has ScaleHeight set, so it takes the extra
            // vertical space of this table. The buttons sit below it: the load button on its own
            // row, then the three equal-width buttons.
            TableLayout actionLayout = new TableLayout()
            {
                Padding = new Eto.Drawing.Padding(0, 0),
                Spacing = new Eto.Drawing.Size(0, ConstantSource.a(102)),
                BackgroundColor = Eto.Drawing.Colors.Transparent,
                Rows =
                {
                    FormsUi.CreateTableRow(label5, label6, null, 1),
                    new TableRow(customPanel) { ScaleHeight = true },
                    new TableRow(
                        new TableLayout {
                            Spacing = new Size(0, ConstantSource.a(13)),
                            Rows =
                            {
                                new TableRow(loadButton),
                                new TableRow(
                                    new TableLayout
                                    {
                                        Spacing = new Size(ConstantSource.a(13), 0),
                                        Rows = {
                                            new TableRow(
                                                new TableCell (firstButton, false) {ScaleWidth = true },
                                                new TableCell (secondButton, false) {ScaleWidth = true },
                                                new TableCell (thirdButton, false) {ScaleWidth = true }
                                            )}})}})
                }
            };

            // Stacks the input section above the action section, with vertical spacing between
            // them.
            TableLayout contentLayout = new TableLayout()
            {
                Padding = new Padding(0, 0),
                Spacing = new Size(0, ConstantSource.a(87)),
                BackgroundColor = Colors.Transparent,
                Rows =
                {
                    new TableRow(tableLayout),
                    new TableRow(actionLayout)
                }
            };

            // Outer panel of fixed size. In Eto, when no row sets ScaleHeight, the last row
            // scales, so the trailing empty cell absorbs the leftover height and the content stays
            // top-aligned. The panel starts hidden and nothing here shows it.
            TableLayout panelLayout = new TableLayout()
            {
                ID = StringLookup.j("", 61250),
                Padding = new Padding(ConstantSource.a(13), ConstantSource.a(13)),
                Spacing = new Size(0, ConstantSource.a(43)),
                Width = UiTheme.InnerWidth - 2 * UiTheme.RightInset,
                Height = UiTheme.InnerHeight,
                BackgroundColor = Colors.Transparent,
                Rows =
                {
                    new TableRow(FormsUi.CreateTableLayout(label, label2, -1)),
                    new TableRow(contentLayout),
                    new TableRow(new TableCell())
                },
                Visible = false
            };

            // Every call adds another panel to PanelLayouts, so building twice registers two
            // panels.
            PanelLayouts.Add(panelLayout);
            return panelLayout;
        }
    }
}
