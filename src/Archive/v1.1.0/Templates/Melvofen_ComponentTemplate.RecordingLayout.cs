using Eto.Drawing;
using Eto.Forms;
using Grasshopper.Kernel;
using BellaNex.Archive.v1._1._0.UIUX;
using Color = Eto.Drawing.Color;
using Colors = Eto.Drawing.Colors;
using Size = Eto.Drawing.Size;

namespace BellaNex.Archive.v1._1._0.Templates
{
    public abstract partial class Melvofen_ComponentTemplate : GH_Component
    {
        /// <summary>
        /// Constructs the interface UI panel holding the recording settings.
        /// </summary>
        /// <returns>UI panel</returns>
        private TableLayout BuildLayout()
        {
            //Holder of the interactive UI elements and their event handlers.
            ComponentControls controls = new ComponentControls();
            controls.OwnerComponent = this;

            //Label 1: Title of the UI panel.
            Label titleLabel = FormsUi.CreateWrappedLabel("Label 1", UiTheme.HeadingFont, null, TextAlignment.Left);
            //Label 2: Description of the UI panel.
            Label descriptionLabel = FormsUi.CreateWrappedLabel("Label 2", UiTheme.BodyFont, UiTheme.BlackColor, TextAlignment.Left);

            //Label 3: Toggle name.
            Label toggleNameLabel = FormsUi.CreateWrappedLabel("Label 3", UiTheme.BoldBodyFont, null, TextAlignment.Left);
            //Label 4: Toggle description.
            Label toggleValueLabel = FormsUi.CreateWrappedLabel("Label 4", UiTheme.LinkFont, UiTheme.GrayColor, TextAlignment.Left);

            //Slideable toggle for saving images.
            controls.ToggleFirst = new CustomToggle(UiTheme.LabelWidth, UiTheme.LabelHeight, (float)UiTheme.ExtraOffset, Parameters.SavePngEnabled);
            controls.ToggleFirst.IsToggled += controls.OnFirstToggleChanged;

            //Slideable toggle for exporting an animation.
            controls.ToggleSecond = new CustomToggle(UiTheme.LabelWidth, UiTheme.LabelHeight, (float)UiTheme.ExtraOffset, Parameters.GifEnabled);
            controls.ToggleSecond.IsToggled += controls.OnSecondToggleChanged;

            //Custom text box: Frame time value.
            controls.TextFirst = new CustomTextBox(Parameters.FrameTime.ToString(), UiTheme.IconWidth, UiTheme.IconHeight, TextAlignment.Center, true, CustomTextBox.InputFilter.Numeric);
            controls.TextFirst.TextChanged += controls.ApplyValueF;

            //Label 5: Width name.
            Label widthNameLabel = FormsUi.CreateWrappedLabel("Label 5", UiTheme.BoldBodyFont, null, TextAlignment.Left);
            //Label 6: Width description.
            Label widthValueLabel = FormsUi.CreateWrappedLabel("Label 6", UiTheme.LinkFont, UiTheme.GrayColor, TextAlignment.Left);

            //Custom text box: Width value.
            controls.TextSecond = new CustomTextBox(Parameters.Width.ToString(), UiTheme.IconWidth, UiTheme.IconHeight, TextAlignment.Center, true, CustomTextBox.InputFilter.Numeric);
            controls.TextSecond.TextChanged += controls.ApplyValueAdm;

            //Label 7: Height name.
            Label heightNameLabel = FormsUi.CreateWrappedLabel("Label 7", UiTheme.BoldBodyFont, null, TextAlignment.Left);
            //Label 8: Height description.
            Label heightValueLabel = FormsUi.CreateWrappedLabel("Label 8", UiTheme.LinkFont, UiTheme.GrayColor, TextAlignment.Left);
            //Custom text box: Height value.
            controls.TextThird = new CustomTextBox(Parameters.Height.ToString(), UiTheme.IconWidth, UiTheme.IconHeight, TextAlignment.Center, true, CustomTextBox.InputFilter.Numeric);
            controls.TextThird.TextChanged += controls.ApplyValueE;

            //Label 9: Output name.
            Label outputNameLabel = FormsUi.CreateWrappedLabel("Label 9", UiTheme.BoldBodyFont, null, TextAlignment.Left);

            //Status label showing the output folder.
            controls.StatusLabel = FormsUi.CreateWrappedLabel(Parameters.OutputFolder, UiTheme.LinkFont, UiTheme.GrayColor, TextAlignment.Left);
            controls.StatusLabel.Size = new Size((int)(UiTheme.InnerWidth / ConstantSource.d(13)), -1);
            controls.StatusLabel.Wrap = WrapMode.None;

            //Custom button that starts the output action.
            CustomButton actionButton = new CustomButton(UiTheme.ThumbWidth, UiTheme.ThumbHeight, "Button 1", true)
            {
                _Font = UiTheme.BodyFont,
                _TextColor = UiTheme.WhiteColor,
                _BackgroundColor = UiTheme.ColorPalette[14],
            };
            actionButton.Click += controls.InvokeOnUiThread;

            //Variable that holds the toggle UI group.
            TableLayout toggleUI = new TableLayout()
            {
                Padding = new Padding(0, 0),
                Spacing = new Size(0, 82),
                BackgroundColor = Colors.Transparent,
                //Collection of horizontal rows which comprise the toggle UI group.
                Rows = {
                    //New row 1
                    FormsUi.CreateTableRow(toggleNameLabel, toggleValueLabel, controls.ToggleFirst, 1)
                }
            };

            //Variable that holds the size UI group.
            TableLayout sizeUI = new TableLayout()
            {
                Padding = new Padding(0, 0),
                Spacing = new Size(0, 82),
                BackgroundColor = Colors.Transparent,
                //Collection of horizontal rows which comprise the size UI group.
                Rows = {
                    //New row 1
                    FormsUi.CreateTableRow(widthNameLabel, widthValueLabel, controls.TextSecond, 1),
                    //New row 2
                    FormsUi.CreateTableRow(heightNameLabel, heightValueLabel, controls.TextThird, 1)
                }
            };

            //Variable that holds the output UI group.
            TableLayout outputUI = new TableLayout()
            {
                Padding = new Padding(0, 0),
                Spacing = new Size(0, 82),
                BackgroundColor = Colors.Transparent,
                //Collection of horizontal rows which comprise the output UI group.
                Rows = {
                    //New row 1
                    FormsUi.CreateTableRow(outputNameLabel, controls.StatusLabel, actionButton, 1)
                }
            };

            //Variable that holds the interface UI mask.
            TableLayout interfaceUIMask = new TableLayout()
            {
                //ID of the interface UI mask.
                ID = "interfaceUI_TableLayout",
                Padding = new Padding(13, 13),
                Spacing = new Size(0, 86),
                //Set the interface UI mask physical size
                Width = UiTheme.InnerWidth - 4 * UiTheme.RightInset,
                Height = UiTheme.InnerHeight,
                BackgroundColor = Colors.Transparent,
            };

            //Add the title row in the interface UI mask.
            interfaceUIMask.Rows.Add(new TableRow(FormsUi.CreateTableLayout(titleLabel, descriptionLabel, -1)));
            //Add a new horizontal UI element in the interface UI mask.
            interfaceUIMask.Rows.Add(new TableRow(toggleUI));
            //Add a new horizontal UI element in the interface UI mask.
            interfaceUIMask.Rows.Add(new TableRow(sizeUI));
            //Add a new horizontal UI element in the interface UI mask.
            interfaceUIMask.Rows.Add(new TableRow(outputUI));
            //Add a new horizontal UI element in the interface UI mask.
            interfaceUIMask.Rows.Add(new TableRow() { ScaleHeight = true });

            //The interface UI mask starts hidden.
            interfaceUIMask.Visible = false;

            //Store the interface UI mask with the other panels.
            PanelLayouts.Add(interfaceUIMask);

            //Return the build interface UI mask to be displayed as the interface UI for the component.
            return interfaceUIMask;
        }
    }
}
