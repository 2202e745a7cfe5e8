/*
 * Provides an abstract Grasshopper component base that holds simulation, colour and frame-capture
 * settings, reports a preview box built from its parameters, and builds an Eto.Forms settings
 * window. OpenMelvofenSettings builds the window in one pass: close and minimise buttons, five
 * submenu tables stacked at one spot and all hidden, a strip of menu buttons down the left edge,
 * and two footer buttons. Each submenu and each strip button is added to two shared lists.
 * EnableColumn walks those lists to show one table by its ID and to clear button selection.
 * Controls write their values straight back into the instance fields and the ImageCapture object.
 * PlaySimulation and StepSimulation schedule a new solution through the owning document, then set
 * flags or bump a counter and expire the component.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Eto.Drawing;
using Eto.Forms;
using Grasshopper.Kernel;
using BellaNex.Infrastructure.Diagnostics;
using BellaNex.Properties;
using BellaNex.UI.Controls;
using Rhino;
using Rhino.Geometry;
using Bitmap = System.Drawing.Bitmap;
using Color = Eto.Drawing.Color;
using Control = Eto.Forms.Control;
using Label = Eto.Forms.Label;

namespace BellaNex.Archive.v1._0._0;

/// <summary>
/// Abstract base for components: concrete subclasses pass their name and category through the
/// constructor. The Obsolete attribute makes the compiler warn wherever this type is referenced.
/// </summary>
[Obsolete("This component is deprecated and will be removed in future versions. Please use the latest Melvofen Component Template.")]
public abstract class Melvofen_ComponentTemplate : GH_Component
{
    #region Instance properties
    //FORMATTING
    internal ImageCapture Settings = new();

    //DEBUG
    internal static readonly Logger DiagnosticLog = new( false , false );
    /// <summary>
    /// Static, so one logger and one timer are shared by every instance of every subclass.
    /// </summary>
    internal static readonly Benchmark PerformanceTimer = new();

    //PATH
    internal static readonly string VersionTag = "1.0.0";
    internal string Note;

    /// <summary>
    /// Window factory that also tracks whether the settings window is open. OpenMelvofenSettings
    /// refuses to build a second window while IsOpen is true.
    /// </summary>
    internal EtoFormsUI Ui = new();

    // SETTINGS
    internal string Message;
    /// <summary>
    /// Edited by the first colour picker in the Visual submenu, which converts the Eto colour back
    /// to System.Drawing on each change.
    /// </summary>
    internal System.Drawing.Color PrimaryColor;
    internal System.Drawing.Color SecondaryColor;
    internal System.Drawing.Color OutlineColor;
    /// <summary>
    /// Bound to the "Element Padding" box in the Visual submenu. It is stored as a double, but each
    /// edit is truncated to a whole number before it is stored.
    /// </summary>
    internal double Threshold;
    internal int RowCount;
    internal int ColumnWidth;
    /// <summary>
    /// Counts single steps: each scheduled StepSimulation callback adds one.
    /// </summary>
    internal int StepCount;
    internal int RowHeight;
    /// <summary>
    /// PlaySimulation and StepSimulation do anything only while IsDisabled is true and
    /// IsSolutionEnabled is false.
    /// </summary>
    internal bool IsDisabled;
    internal bool IsSolutionEnabled;
    internal bool IsLocked;

    //BUTTONS
    private List<TableLayout> _groupsUI;
    /// <summary>
    /// Every strip and footer button, kept so EnableColumn can clear the selected state of all of
    /// them before the clicked one is marked again.
    /// </summary>
    private List<CustomButton> _groupButtons;
    #endregion


    #region Constructor
    /// <summary>
    /// Passes the component metadata to GH_Component and sets default settings. The two colours
    /// come from palette entries 0 and 45 of the shared theme.
    /// </summary>
    public Melvofen_ComponentTemplate( string name, string nickname, string description, string category, string subcategory ) 
        : base( name , nickname , description , category , subcategory )
    {
        // SETTINGS
        Message = "";
        PrimaryColor = AppTheme.SystemPalette[ 0 ];
        SecondaryColor = AppTheme.SystemPalette[ 45 ];
        OutlineColor = System.Drawing.Color.Black;
        Threshold = 10.0;
        RowCount = 0;
        ColumnWidth = 85;
        StepCount = 0;
        RowHeight = 85;
        IsDisabled = false;
        IsSolutionEnabled = true;
        IsLocked = false;

        //BUTTONS
        _groupsUI = new();
        // Both lists start empty and are cleared again each time the settings window is built, so
        // rebuilding never keeps controls from an earlier window.
        _groupButtons = new();
    }
    #endregion


    #region Methods
    /// <summary>
    /// Defers to GH_Component unchanged; a subclass that overrides this should call base to keep
    /// the standard behaviour.
    /// </summary>
    public override void ComputeData()
    {
        base.ComputeData();
    }
    public override void AppendAdditionalMenuItems( System.Windows.Forms.ToolStripDropDown menu )
    {
        base.AppendAdditionalMenuItems( menu );
    }
    /// <summary>
    /// The preview box is the union of the clipping boxes of every parameter that is a preview
    /// object and reports itself preview-capable. It starts from BoundingBox.Empty, so with no such
    /// parameter the empty box is returned.
    /// </summary>
    public override BoundingBox ClippingBox
    {
        get
        {
            BoundingBox boundingBox = BoundingBox.Empty;
            foreach ( IGH_PreviewObject item in Params.OfType<IGH_PreviewObject>() )
            {
                if ( item.IsPreviewCapable )
                {
                    boundingBox.Union( item.ClippingBox );
                }
            }
            return boundingBox;
        }
    }
    public override bool IsPreviewCapable
    {
        get
        {
            // Always claims preview capability, so Grasshopper asks for ClippingBox and drawing
            // even when no parameter contributes geometry.
            return true;
        }
    }


    /// <summary>
    /// Builds the returned string by concatenating VersionTag onto an empty string, so it yields
    /// "1.0.0".
    /// </summary>
    protected string GetVersion()
    {
        string versionTry = "" + VersionTag;
        return versionTry;
    }
    /// <summary>
    /// Maps the active Rhino document's model unit system to a short label. Only metres,
    /// millimetres, inches and feet are mapped; any other unit system falls through to null, so
    /// callers must handle a null result.
    /// </summary>
    protected string? GetUnits()
    {
        switch ( RhinoDoc.ActiveDoc.ModelUnitSystem )
        {
            case ( Rhino.UnitSystem.Meters ):
                return "meters";

            case ( Rhino.UnitSystem.Millimeters ):
                return "mm";

            case ( Rhino.UnitSystem.Inches ):
                return "inches";

            case ( Rhino.UnitSystem.Feet ):
                return "feet";

        }
        return null;
    }
    protected void PlaySimulation()
    {
        // Returns early unless IsDisabled is true and IsSolutionEnabled is false. For example,
        // with IsDisabled false the method does nothing, whatever IsSolutionEnabled holds.
        if ( IsDisabled == false || IsSolutionEnabled )
        {
            return;
        }

        // OnPingDocument returns null when the component is not attached to a document; in that
        // case nothing is scheduled.
        GH_Document doc = OnPingDocument();
        if ( doc != null )
        {
            // ScheduleSolution waits 85 ms and runs the callback just before that solution.
            // Expiring with false marks the component stale without starting a solution of its
            // own, so the scheduled one picks it up.
            doc.ScheduleSolution( 85 , ( document ) =>
            {
                IsSolutionEnabled = true;
                ExpireSolution( false );
            } );
        }
    }
    /// <summary>
    /// Uses the same guard as PlaySimulation, but the scheduled callback sets IsLocked and advances
    /// StepCount by one instead of enabling solving. Two quick calls that both pass the guard
    /// schedule two callbacks and add two steps.
    /// </summary>
    protected void StepSimulation()
    {
        if ( IsDisabled == false || IsSolutionEnabled )
        {
            return;
        }

        GH_Document doc = OnPingDocument();
        if ( doc != null )
        {
            doc.ScheduleSolution( 85 , ( document ) =>
            {
                IsLocked = true;
                StepCount += 1;
                ExpireSolution( false );
            } );
        }
    }
    /// <summary>
    /// Flips the shared capture flag. The General submenu toggles also overwrite this same flag, so
    /// the last action wins.
    /// </summary>
    protected void ToggleRecorder()
    {
        Settings.IsCapturing = !Settings.IsCapturing;
    }


    #region UI
    //Opening Melvofen Settings
    protected void OpenMelvofenSettings()
    {
        // Only one settings window at a time: the flag is set after Show and reset only by the
        // header close button.
        if ( Ui.IsOpen )
        {
            return;
        }

        //Define Dimensions
        float cornerRadius = 4f;
        int windowWidth = 720;
        int windowHeight = 780;
        // Content height is 90% of the window height, truncated: 0.9 × 780 = 702.
        int contentHeight = (int)( 0.9 * windowHeight );
        // Clears the registries before any builder runs, because each builder appends to them and
        // EnableColumn walks all entries.
        _groupButtons.Clear();
        _groupsUI.Clear();

        //Position Values
        int paddingTop = 13;
        int paddingBottom = 13;
        int paddingLeft = 13;
        int paddingRight = 13;
        int buttonMargin = 8;
        int buttonSpacing = 13;
        int menuWidth = 41;

        // Create Form
        Form melvofenSettingFrame = Ui.CreateTransparentWindow(
            "Melvofen Settings" ,
            windowWidth ,
            windowHeight
        );


        //Create Containers
        CustomPanel panelContent = new CustomPanel(
            windowWidth ,
            contentHeight ,
            cornerRadius
        );
        // Footer caption; it is placed last, once the content panel height is known.
        Label column_ContentL0 = Ui.CreateWrappedLabel(
            "Melvofen Pedestrian Simulation" ,
            AppTheme.BodyFont ,
            AppTheme.MutedColor ,
            TextAlignment.Left
        );

        // The left menu strip rounds only its two left corners and has no border, so it reads as
        // one edge of the rounded content panel.
        CustomPanel panelMenu = new CustomPanel(
            menuWidth ,
            contentHeight ,
            0f
        )
        {
            _NWCornerRadius = cornerRadius ,
            _SWCornerRadius = cornerRadius ,
            _BorderThickness = 0f ,
            _BackgroundColor = AppTheme.Palette[ 0 ]
        };

        // Absolute-position container for the whole window body; every submenu and button below is
        // added to it at pixel coordinates.
        PixelLayout layoutContent = new PixelLayout()
        {
            Width = windowWidth ,
            Height = contentHeight ,
            BackgroundColor = Colors.Transparent
        };


        //Add Containers
        layoutContent.Add( panelContent , 0 , 0 );
        // Both panels share the origin. The submenus are later offset by menuWidth plus
        // paddingLeft, so they start to the right of the strip.
        layoutContent.Add( panelMenu , 0 , 0 );


        //Header Buttons
        CreateLayoutSubmenuOptions(
            melvofenSettingFrame ,
            layoutContent ,
            panelContent ,
            paddingTop ,
            paddingRight ,
            buttonMargin
        );

        //Submenus
        CreateLayoutVisual(
            layoutContent ,
            panelContent ,
            menuWidth ,
            paddingTop ,
            paddingBottom ,
            paddingRight ,
            paddingLeft
        );
        // All five submenus are placed at the same point, (menuWidth + paddingLeft, 15 ×
        // paddingTop) = (54, 195), and start hidden. Each builder registers its table so
        // EnableColumn can switch between them.
        CreateLayoutGeneral(
            layoutContent ,
            panelContent ,
            menuWidth ,
            paddingTop ,
            paddingBottom ,
            paddingRight ,
            paddingLeft ,
            cornerRadius
        );
        // Each submenu ID must match the string its ButtonPress_ handler passes to EnableColumn. A
        // mismatch leaves that menu button hiding every table.
        CreateLayoutLive(
            layoutContent ,
            panelContent ,
            menuWidth ,
            paddingTop ,
            paddingBottom ,
            paddingRight ,
            paddingLeft
        );
        // The Menu and Demo tables use IDs without the "sub" prefix; their handlers use the same
        // bare strings.
        CreateLayoutMenu(
            layoutContent ,
            panelContent ,
            menuWidth ,
            paddingTop ,
            paddingBottom ,
            paddingRight ,
            paddingLeft
        );
        // Builders run in a fixed order, and that order decides the order of _groupsUI. Only the
        // ID lookup in EnableColumn depends on it, so reordering is harmless.
        CreateLayoutDemo(
            layoutContent ,
            panelContent ,
            menuWidth ,
            paddingTop ,
            paddingBottom ,
            paddingRight ,
            paddingLeft
        );

        //Menu Buttons
        CreateMenuButtons(
            layoutContent ,
            panelMenu ,
            menuWidth ,
            cornerRadius ,
            buttonMargin ,
            buttonSpacing ,
            paddingTop
        );
        // Footer buttons are also added to _groupButtons, so they take part in the same selection
        // clearing as the menu buttons.
        CreateFooterButtons(
            layoutContent ,
            panelMenu ,
            menuWidth ,
            cornerRadius ,
            buttonMargin ,
            buttonSpacing ,
            paddingBottom
        );

        //Footer Label
        layoutContent.Add(
            column_ContentL0 ,
            paddingLeft + menuWidth ,
            panelContent.Height - ( paddingBottom + (int)column_ContentL0.GetPreferredSize().Height )
        );
        // The window content is set only after every control has been added to the layout.
        melvofenSettingFrame.Content = layoutContent;


        //Toggle form active state
        melvofenSettingFrame.Show();
        // The flag is set after Show, so an exception while building leaves IsOpen false and a
        // later call can try again.
        Ui.IsOpen = true;
    }


    //Column Toggle
    private List<CustomButton> CreateMenuButtons(
        PixelLayout layout ,
        CustomPanel panel ,
        int elementWidth ,
        float cornerRadius ,
        int elementMargin ,
        int elementSpacing ,
        int spacingHeader
    )
    {
        //Menu Button
        List<Bitmap> buttonIconsIdle = new List<Bitmap>()
        {
            Resources.ResourceImage46    ,
            Resources.ResourceImage40    ,
            Resources.ResourceImage49    ,
            Resources.ResourceImage01    ,
            Resources.ResourceImage16
        };
        // The three icon lists, the tooltip list and the action list are indexed together by
        // position. All must hold at least as many entries as buttonIconsIdle, or indexing throws.
        List<Bitmap> buttonIconsHover = new List<Bitmap>()
        {
            Resources.ResourceImage47    ,
            Resources.ResourceImage41    ,
            Resources.ResourceImage50    ,
            Resources.ResourceImage02    ,
            Resources.ResourceImage17
        };
        List<Bitmap> buttonIconsSelected = new List<Bitmap>()
        {
            Resources.ResourceImage48    ,
            Resources.ResourceImage42    ,
            Resources.ResourceImage51    ,
            Resources.ResourceImage03    ,
            Resources.ResourceImage18
        };
        List<String> buttonToolTips = new List<String>()
        {
            "General"   ,
            "Live"   ,
            "Menu"   ,
            "Visual",
            "Demo"
        };
        // Each action only switches the visible submenu. The click handler below then marks its
        // own button as selected.
        List<Action> buttonActions = new List<Action>()
        {
            () => ButtonPress_GroupGeneral()   ,
            () => ButtonPress_GroupLive()   ,
            () => ButtonPress_GroupMenu()   ,
            () => ButtonPress_GroupVisual(),
            () => ButtonPress_GroupDemo()
        };
        List<CustomButton> buttonList = new();
        // Square buttons fill the strip minus a margin on each side. For a 41-wide strip and
        // margin 8, 41 − 16 = 25.
        int buttonSize = elementWidth - 2 * elementMargin;
        for ( int i = 0 ; i < buttonIconsIdle.Count ; i++ )
        {
            // Copies the loop counter into a fresh local for each iteration.
            int columnIndex = i;

            CustomButton b_Button = new CustomButton(
                buttonSize ,
                buttonSize ,
                CustomControls.ToEtoBitmap( buttonIconsIdle[ columnIndex ] ) ,
                CustomControls.ToEtoBitmap( buttonIconsHover[ columnIndex ] ) ,
                CustomControls.ToEtoBitmap( buttonIconsSelected[ columnIndex ] ) ,
                cornerRadius
            )
                { _BackgroundColor = Colors.Transparent , _BorderColor = Colors.White , ToolTip = buttonToolTips[ columnIndex ] };
            Action buttonAction = buttonActions[ columnIndex ];

            if ( buttonAction != null )
            {
                // The order matters: the action runs EnableColumn, which clears _Selected on every
                // registered button. Setting it true afterwards leaves only the clicked button
                // selected.
                b_Button.Click += ( sender , e ) =>
                {
                    buttonAction();
                    b_Button._Selected = true;
                };
            }
            buttonList.Add( b_Button );
            // Centred in the strip and stacked downward from the top padding. With size 25,
            // spacing 13 and a 41-wide strip, x = (41 − 25) / 2 = 8 and y = 13, 51, 89, 127, 165.
            layout.Add( b_Button , ( panel.Width - buttonSize ) / 2 , spacingHeader + columnIndex * ( buttonSize + elementSpacing ) );
            _groupButtons.Add( b_Button );
        }
        return buttonList;
    }
    /// <summary>
    /// Same construction as CreateMenuButtons, but with two buttons stacked upward from the bottom
    /// of the strip.
    /// </summary>
    private List<CustomButton> CreateFooterButtons(
        PixelLayout layout ,
        CustomPanel panel ,
        int elementWidth ,
        float cornerRadius ,
        int elementMargin ,
        int elementSpacing ,
        int spacingFooter
    )
    {
        //Menu Button
        List<Bitmap> buttonIconsIdle = new List<Bitmap>()
        {
            Resources.ResourceImage21    ,
            Resources.ResourceImage43    
        };
        List<Bitmap> buttonIconsHover = new List<Bitmap>()
        {
            Resources.ResourceImage19    ,
            Resources.ResourceImage44    
        };
        List<Bitmap> buttonIconsSelected = new List<Bitmap>()
        {
            Resources.ResourceImage20    ,
            Resources.ResourceImage45    
        };
        List<String> buttonToolTips = new List<String>()
        {
            "Toggle Window",
            "Close Form"
        };
        // The first footer button opens a web page through the shell. The second calls
        // EnableColumn with an ID that no submenu here carries, so it hides every table.
        List<Action> buttonActions = new List<Action>()
        {
            () => OpenWebsite()   ,
            () => ButtonPress_GroupInfo()  
        };
        List<CustomButton> buttonList = new List<CustomButton>();
        int buttonSize = elementWidth - 2 * elementMargin;
        for ( int i = 0 ; i < buttonIconsIdle.Count ; i++ )
        {
            int columnIndex = i;

            CustomButton b_Button = new CustomButton(
                buttonSize ,
                buttonSize ,
                CustomControls.ToEtoBitmap( buttonIconsIdle[ columnIndex ] ) ,
                CustomControls.ToEtoBitmap( buttonIconsHover[ columnIndex ] ) ,
                CustomControls.ToEtoBitmap( buttonIconsSelected[ columnIndex ] ) ,
                cornerRadius
            )
                { _BackgroundColor = Colors.Transparent , _BorderColor = Colors.White , ToolTip = buttonToolTips[ columnIndex ] };
            Action buttonAction = buttonActions[ columnIndex ];

            if ( buttonAction != null )
            {
                b_Button.Click += ( sender , e ) =>
                {
                    buttonAction();
                    b_Button._Selected = true;
                };
            }
            buttonList.Add( b_Button );
            // Placed from the bottom up. For a strip 702 high with bottom padding 13 and button
            // size 25, y = 702 − 13 − 25 = 664 for the first button and 664 − 38 = 626 for the
            // second.
            layout.Add( b_Button , ( panel.Width - buttonSize ) / 2 , panel.Height - spacingFooter - buttonSize - columnIndex * ( buttonSize + elementSpacing ) );
            _groupButtons.Add( b_Button );
        }
        return buttonList;
    }
    /// <summary>
    /// Builds the text buttons that close or minimise the window and right-aligns them in the
    /// header. The returned list is not needed for the buttons to work.
    /// </summary>
    private List<CustomButton> CreateLayoutSubmenuOptions(
        Form windowFrame ,
        PixelLayout layout ,
        CustomPanel panel ,
        int spacingHeader ,
        int spacingRight ,
        int spacingButtons
    )
    {
        List<CustomButton> buttonList = new List<CustomButton>();

        CustomButton button_CloseForm = new CustomButton(
            82 ,
            82 ,
            "X" ,
            4f
        )
            { _BackgroundColor = AppTheme.Palette[ 16 ] };
        CustomButton button_ToggleWindow = new CustomButton(
            82 ,
            82 ,
            "-" ,
            4f
        )
            { _BackgroundColor = AppTheme.Palette[ 4 ] };

        // Right-aligned in the header row. On a 720-wide panel the close button lands at x = 720 −
        // 82 − 13 = 625 and the minimise button at 720 − 82 − 82 − 13 − 8 = 535, both at y = 13.
        layout.Add( button_CloseForm , panel.Width - button_CloseForm.Width - spacingRight , spacingHeader );
        layout.Add( button_ToggleWindow , panel.Width - button_CloseForm.Width - button_ToggleWindow.Width - spacingRight - spacingButtons , spacingHeader );
        buttonList.Add( button_CloseForm );
        buttonList.Add( button_ToggleWindow );

        //Add Button_Palette Events
        button_CloseForm.Click += ( sender , e ) =>
        {
            // The open flag is cleared before closing so the next OpenMelvofenSettings call can
            // build a fresh window.
            Ui.IsOpen = false;
            windowFrame.Close();
        };
        button_ToggleWindow.Click += ( sender , e ) =>
        {
            // Minimising leaves IsOpen true, so OpenMelvofenSettings returns early while the
            // window is minimised.
            windowFrame.Minimize();
        };

        return buttonList;
    }


    //Create Layouts
    private TableLayout CreateLayoutGeneral(
        PixelLayout layout ,
        CustomPanel panel ,
        int menuWidth ,
        int paddingTop ,
        int paddingBottom ,
        int paddingRight ,
        int paddingLeft ,
        float cornerRadius
    )
    {
        // Inner width and height of a submenu. For a 720 × 702 panel: width 720 − (41 + 13 + 13) =
        // 653; height 702 − (15 × 13 + 13) = 494, since the submenu starts 195 down.
        int tableWidth = panel.Width - ( menuWidth + paddingRight + paddingLeft );
        int tableHeight = panel.Height - ( 15 * paddingTop + paddingBottom );
        int toggleWidth = 44;
        int toggleHeight = 43;
        // Value boxes are twice as wide as a toggle: 2 × 44 = 88.
        int valueBoxWidth = 2 * toggleWidth;
        int valueBoxHeight = toggleHeight;

        //Headings
        Label column_HeadingL0 = Ui.CreateWrappedLabel( "General" , AppTheme.HeaderFont , null , TextAlignment.Left );
        Label column_ContentL0 = Ui.CreateWrappedLabel( "Recording of the simulation view" , AppTheme.BodyFont , AppTheme.DarkColor , TextAlignment.Left );

        //Toggles
        Label column_HeadingL1 = Ui.CreateWrappedLabel( "Skip File Save" , AppTheme.SubheadingFont , null , TextAlignment.Left );
        Label column_ContentL1 = Ui.CreateWrappedLabel( "Captured frames are not written to files" , AppTheme.CaptionFont , AppTheme.MutedColor , TextAlignment.Left );
        CustomToggle column_CT0 = new CustomToggle(
            toggleWidth ,
            toggleHeight ,
            cornerRadius ,
            Settings.SaveFrameFiles
        );
        // Each toggle sets both its own capture option and the shared IsCapturing flag to its new
        // state, so switching either toggle also switches capturing.
        column_CT0.IsToggled += ( sender , state ) =>
        {
            Settings.SaveFrameFiles = column_CT0._ToggleState;
            Settings.IsCapturing = column_CT0._ToggleState;
        };
        Label column_HeadingL2 = Ui.CreateWrappedLabel( "Skip Memory Cache" , AppTheme.SubheadingFont , null , TextAlignment.Left );
        Label column_ContentL2 = Ui.CreateWrappedLabel( "Captured frames are not kept in memory" , AppTheme.CaptionFont , AppTheme.MutedColor , TextAlignment.Left );
        CustomToggle column_CT1 = new CustomToggle(
            toggleWidth ,
            toggleHeight ,
            cornerRadius ,
            Settings.KeepFramesForGif
        );
        column_CT1.IsToggled += ( sender , state ) =>
        {
            Settings.KeepFramesForGif = column_CT1._ToggleState;
            Settings.IsCapturing = column_CT1._ToggleState;
        };

        //Values
        Label column_HeadingL3 = Ui.CreateWrappedLabel( "Capture Delay" , AppTheme.SubheadingFont , null , TextAlignment.Left );
        Label column_ContentL3 = Ui.CreateWrappedLabel( "Divisor of the capture delay" , AppTheme.CaptionFont , AppTheme.MutedColor , TextAlignment.Left );
        CustomTextBox column_TB0 = new CustomTextBox(
            Settings.DelayDivisor.ToString() ,
            valueBoxWidth ,
            valueBoxHeight ,
            TextAlignment.Right ,
            1f ,
            CustomTextBox.InputFilter.NUMERIC
        );
        // Parses on every text change. Text the parser rejects leaves the setting unchanged, and
        // accepted values are truncated toward zero, so 2.9 stores 2.
        column_TB0.TextChanged += ( sender , e ) =>
        {
            string text = column_TB0.currentText;
            bool isValid = GooConverter.TryParseNumber( text , out double value );

            if ( isValid )
            {
                Settings.DelayDivisor = (int)value;
            }
        };

        Label column_HeadingL4 = Ui.CreateWrappedLabel( "Capture Width" , AppTheme.SubheadingFont , null , TextAlignment.Left );
        Label column_ContentL4 = Ui.CreateWrappedLabel( "Width of the captured frames" , AppTheme.CaptionFont , AppTheme.MutedColor , TextAlignment.Left );
        CustomTextBox column_TB1 = new CustomTextBox(
            Settings.CaptureWidth.ToString() ,
            valueBoxWidth ,
            valueBoxHeight ,
            TextAlignment.Right ,
            1f ,
            CustomTextBox.InputFilter.NUMERIC
        );
        column_TB1.TextChanged += ( sender , e ) =>
        {
            string text = column_TB1.currentText;
            bool isValid = GooConverter.TryParseNumber( text , out double value );

            if ( isValid )
            {
                Settings.CaptureWidth = (int)value;
            }
        };

        Label column_HeadingL5 = Ui.CreateWrappedLabel( "Capture Height" , AppTheme.SubheadingFont , null , TextAlignment.Left );
        Label column_ContentL5 = Ui.CreateWrappedLabel( "Height of the captured frames" , AppTheme.CaptionFont , AppTheme.MutedColor , TextAlignment.Left );
        CustomTextBox column_TB2 = new CustomTextBox(
            Settings.CaptureHeight.ToString() ,
            valueBoxWidth ,
            valueBoxHeight ,
            TextAlignment.Right ,
            1f ,
            CustomTextBox.InputFilter.NUMERIC
        );
        column_TB2.TextChanged += ( sender , e ) =>
        {
            string text = column_TB2.currentText;
            bool isValid = GooConverter.TryParseNumber( text , out double value );

            if ( isValid )
            {
                Settings.CaptureHeight = (int)value;
            }
        };

        //File Path
        Label column_HeadingL6 = Ui.CreateWrappedLabel( "Change File Path" , AppTheme.SubheadingFont , null , TextAlignment.Left );
        Label column_ValueL6 = Ui.CreateWrappedLabel( Settings.OutputFolder , AppTheme.CaptionFont , AppTheme.MutedColor , TextAlignment.Left );
        // The path label gets a fixed third of the table width (653 / 3 → 217) with auto height.
        // Wrapping is turned off, so long paths stay on one line.
        column_ValueL6.Size = new Size( (int)( tableWidth / 3.0 ) , -1 );
        column_ValueL6.Wrap = WrapMode.None;

        CustomButton column_buttonL6 = new CustomButton(
            valueBoxWidth ,
            valueBoxHeight ,
            "Change File Path" ,
            1f
        )
        {
            _Font = AppTheme.BodyFont ,
            _TextColor = AppTheme.BackgroundColor ,
            _BackgroundColor = AppTheme.Palette[ 8 ]
        };
        column_buttonL6.Click += ( sender , e ) =>
        {
            SaveFileDialog saveDialog = new SaveFileDialog()
            {
                Title = "Select the file path of the results" ,
                FileName = "capture"
            };

            // Only a confirmed dialog changes anything; cancelling keeps the previous folder and
            // prefix.
            if ( saveDialog.ShowDialog( (Window)null ) == DialogResult.Ok )
            {
                string filePath = saveDialog.FileName;
                // The chosen path is split into folder and file name, which become the output
                // folder and frame file prefix. The label shows the full path.
                string folderPath = Path.GetDirectoryName( filePath );
                string fileName = Path.GetFileName( filePath );
                Settings.OutputFolder = folderPath;
                Settings.FileNamePrefix = fileName;
                column_ValueL6.Text = filePath;
                column_ValueL6.Invalidate();
            }
        };

        //Create Layouts
        TableLayout layoutToggles = new TableLayout()
        {
            Padding = new Padding( 0 , 0 ) ,
            Spacing = new Size( 0 , 82 ) ,
            Width = tableWidth - 2 * paddingRight ,
            BackgroundColor = Colors.Transparent ,
            Rows = {
                Ui.CreateTableRow( column_HeadingL1 , column_ContentL1 , column_CT0 , 1 ) ,
                Ui.CreateTableRow( column_HeadingL2 , column_ContentL2 , column_CT1 , 1 )
            }
        };
        TableLayout layoutValues = new TableLayout()
        {
            Padding = new Padding( 0 , 0 ) ,
            Spacing = new Size( 0 , 82 ) ,
            Width = tableWidth - 2 * paddingRight ,
            BackgroundColor = Colors.Transparent ,
            Rows = {
                Ui.CreateTableRow( column_HeadingL3 , column_ContentL3 , column_TB0 , 1 ) ,
                Ui.CreateTableRow( column_HeadingL4 , column_ContentL4 , column_TB1 , 1 ) ,
                Ui.CreateTableRow( column_HeadingL5 , column_ContentL5 , column_TB2 , 1 )
            }
        };
        TableLayout layoutFilepath = new TableLayout()
        {
            Padding = new Padding( 0 , 0 ) ,
            Spacing = new Size( 0 , 82 ) ,
            Width = tableWidth - 2 * paddingRight ,
            BackgroundColor = Colors.Transparent ,
            Rows = {
                Ui.CreateTableRow( column_HeadingL6 , column_ValueL6 , column_buttonL6 , 1 )
            }
        };

        // Stacks the heading, toggles, value boxes and file path rows. The final ScaleHeight row
        // takes the leftover height, so the rows above keep their natural size.
        TableLayout layoutSubmenuGeneral = new TableLayout();
        layoutSubmenuGeneral.Spacing = new Size( 0 , 86 );
        layoutSubmenuGeneral.Width = tableWidth;
        layoutSubmenuGeneral.Height = tableHeight;
        layoutSubmenuGeneral.BackgroundColor = Colors.Transparent;
        layoutSubmenuGeneral.ID = "subGeneral";
        layoutSubmenuGeneral.Padding = new Padding( 13 , 13 );
        layoutSubmenuGeneral.Rows.Add( new TableRow( Ui.CreateTableLayout( column_HeadingL0 , column_ContentL0 , tableWidth ) ) );
        layoutSubmenuGeneral.Rows.Add( new TableRow( layoutToggles ) );
        layoutSubmenuGeneral.Rows.Add( new TableRow( layoutValues ) );
        layoutSubmenuGeneral.Rows.Add( new TableRow( layoutFilepath ) );
        layoutSubmenuGeneral.Rows.Add( new TableRow() { ScaleHeight = true } );
        // Starts hidden; it appears only when EnableColumn is called with "subGeneral".
        layoutSubmenuGeneral.Visible = false;

        layout.Add( layoutSubmenuGeneral , new Point( menuWidth + paddingLeft , 15 * paddingTop ) );
        _groupsUI.Add( layoutSubmenuGeneral );

        return layoutSubmenuGeneral;
    }
    /// <summary>
    /// Builds the colour and padding controls. Each control writes back to PrimaryColor,
    /// SecondaryColor or Threshold as soon as it changes.
    /// </summary>
    private TableLayout CreateLayoutVisual(
        PixelLayout layout ,
        CustomPanel panel ,
        int menuWidth ,
        int paddingTop ,
        int paddingBottom ,
        int paddingRight ,
        int paddingLeft
    )
    {
        int tableWidth = panel.Width - ( menuWidth + paddingRight + paddingLeft );
        int tableHeight = panel.Height - ( 15 * paddingTop + paddingBottom );
        int pickerWidth = 42;
        int pickerHeight = 43;
        // Value boxes here are the same size as a colour picker, 42 × 43, half the width used in
        // the General submenu.
        int valueBoxWidth = pickerWidth;
        int valueBoxHeight = pickerHeight;

        //Headings
        Label column_HeadingL0 = Ui.CreateWrappedLabel( "Color Palette" , AppTheme.HeaderFont , null , TextAlignment.Left );
        Label column_ContentL0 = Ui.CreateWrappedLabel( "Environment Colors" , AppTheme.BodyFont , null , TextAlignment.Left );

        //Row 0 - Color Cell 1
        Label column_HeadingL1 = Ui.CreateWrappedLabel( "Bright color" , AppTheme.SubheadingFont , null , TextAlignment.Left );
        Label column_ContentL1 = Ui.CreateWrappedLabel( "UI elements labels" , AppTheme.CaptionFont , AppTheme.MutedColor , TextAlignment.Left );
        CustomColorPicker column_CP0 = new CustomColorPicker(
            pickerWidth ,
            pickerHeight ,
            AppTheme.ToEtoColor( PrimaryColor ) ,
            1f
        )
        {
            _BorderThickness = 2f
        };
        column_CP0.ColorChanged += ( sender , e ) =>
        {
            PrimaryColor = AppTheme.ToSystemColor( column_CP0._Color );
        };

        //Row 1 - Color Cell 2
        Label column_HeadingL2 = Ui.CreateWrappedLabel( "Light color" , AppTheme.SubheadingFont , null , TextAlignment.Left );
        Label column_ContentL2 = Ui.CreateWrappedLabel( "UI elements labels" , AppTheme.CaptionFont , AppTheme.MutedColor , TextAlignment.Left );
        CustomColorPicker column_CP1 = new CustomColorPicker(
            pickerWidth ,
            pickerHeight ,
            AppTheme.ToEtoColor( SecondaryColor ) ,
            1f
        )
        {
            _BorderThickness = 2f
        };
        column_CP1.ColorChanged += ( sender , e ) =>
        {
            SecondaryColor = AppTheme.ToSystemColor( column_CP1._Color );
        };

        //Row 2 - Padding
        Label column_HeadingL3 = Ui.CreateWrappedLabel( "Element Padding" , AppTheme.SubheadingFont , null , TextAlignment.Left );
        Label column_ContentL3 = Ui.CreateWrappedLabel( "Cell padding of UI elements" , AppTheme.CaptionFont , AppTheme.MutedColor , TextAlignment.Left );
        CustomTextBox column_TB0 = new CustomTextBox(
            Threshold.ToString() ,
            valueBoxWidth ,
            valueBoxHeight ,
            TextAlignment.Right ,
            1f ,
            CustomTextBox.InputFilter.NUMERIC
        );
        column_TB0.TextChanged += ( sender , e ) =>
        {
            string text = column_TB0.currentText;
            bool isValid = GooConverter.TryParseNumber( text , out double value );

            if ( isValid )
            {
                // The value is truncated to an int before being stored in the double field, so
                // fractional input is dropped: 7.5 stores 7.0.
                Threshold = (int)value;
            }
        };

        //Row 3 - Gradient Editor
        Label column_HeadingL4 = Ui.CreateWrappedLabel( "Heat map colors" , AppTheme.SubheadingFont , null , TextAlignment.Left );
        Label column_ContentL4 = Ui.CreateWrappedLabel( "Simulation requirement percentage" , AppTheme.CaptionFont , AppTheme.MutedColor , TextAlignment.Left );

        //Create Layouts
        TableLayout layoutColors = new TableLayout()
        {
            Padding = new Padding( 0 , 0 ) ,
            Spacing = new Size( 0 , 82 ) ,
            Width = tableWidth - 2 * paddingRight ,
            BackgroundColor = Colors.Transparent ,
            Rows = {
                Ui.CreateTableRow( column_HeadingL1 , column_ContentL1 , column_CP0 , 1 ) ,
                Ui.CreateTableRow( column_HeadingL2 , column_ContentL2 , column_CP1 , 1 ) ,
                Ui.CreateTableRow( column_HeadingL3 , column_ContentL3 , column_TB0 , 1 )
            }
        };

        // Holds a heading row with no control, followed by a gradient editor as wide as the other
        // inner tables and 86 high.
        TableLayout layoutGradientEditor = new TableLayout();
        layoutGradientEditor.Padding = new Padding( 0 , 0 );
        layoutGradientEditor.Spacing = new Size( 0 , 82 );
        layoutGradientEditor.Width = tableWidth - 2 * paddingRight;
        layoutGradientEditor.BackgroundColor = Colors.Transparent;
        layoutGradientEditor.Rows.Add( Ui.CreateTableRow( column_HeadingL4 , column_ContentL4 , null , 1 ) );
        layoutGradientEditor.Rows.Add( new TableRow( 
            new CustomGradientEditor(
                tableWidth - 2 * paddingRight ,
                86
            )
        ) );

        TableLayout layoutSubmenuVisual = new TableLayout();
        layoutSubmenuVisual.ID = "subVisual";
        layoutSubmenuVisual.Padding = new Padding( 13 , 13 );
        layoutSubmenuVisual.Spacing = new Size( 0 , 86 );
        layoutSubmenuVisual.Width = tableWidth;
        layoutSubmenuVisual.Height = tableHeight;
        layoutSubmenuVisual.BackgroundColor = Colors.Transparent;
        layoutSubmenuVisual.Rows.Add( new TableRow( Ui.CreateTableLayout( column_HeadingL0 , column_ContentL0 , tableWidth ) ) );
        layoutSubmenuVisual.Rows.Add( new TableRow( layoutColors ) );
        layoutSubmenuVisual.Rows.Add( new TableRow( layoutGradientEditor ) );
        layoutSubmenuVisual.Rows.Add( new TableRow() { ScaleHeight = true } );
        layoutSubmenuVisual.Visible = false;

        layout.Add( layoutSubmenuVisual , new Point( menuWidth + paddingLeft , 15 * paddingTop ) );
        _groupsUI.Add( layoutSubmenuVisual );

        return layoutSubmenuVisual;
    }
    /// <summary>
    /// Builds a table with only a heading, a description and an empty cell, sized and placed
    /// exactly like the other submenus.
    /// </summary>
    private TableLayout CreateLayoutLive(
        PixelLayout layout ,
        CustomPanel panel ,
        int menuWidth ,
        int paddingTop ,
        int paddingBottom ,
        int paddingRight ,
        int paddingLeft
    )
    {
        //Create Layouts
        Label column_HeadingL0 = Ui.CreateWrappedLabel( "Live" , AppTheme.HeaderFont , null , TextAlignment.Left );
        Label column_ContentL0 = Ui.CreateWrappedLabel( "Toggle Advanced Features" , AppTheme.BodyFont , null , TextAlignment.Left );
        TableLayout layout_ColumnContent = new TableLayout()
        {
            ID = "subLive" ,
            Padding = new Padding( 13 , 13 ) ,
            Spacing = new Size( 13 , 13 ) ,
            Width = panel.Width - ( menuWidth + paddingRight + paddingLeft ) ,
            Height = panel.Height - ( 15 * paddingTop + paddingBottom ) ,
            BackgroundColor = Colors.Transparent ,
            Rows = {
                new TableRow( column_HeadingL0 ),
                new TableRow( column_ContentL0 ),
                new TableRow( new TableCell() )
            } ,
            Visible = false
        };

        layout.Add( layout_ColumnContent , new Point( menuWidth + paddingLeft , 15 * paddingTop ) );
        _groupsUI.Add( layout_ColumnContent );
        return layout_ColumnContent;
    }
    /// <summary>
    /// Builds a heading-and-description table with the ID "Menu", which ButtonPress_GroupMenu uses
    /// to show it.
    /// </summary>
    private TableLayout CreateLayoutMenu(
        PixelLayout layout ,
        CustomPanel panel ,
        int menuWidth ,
        int paddingTop ,
        int paddingBottom ,
        int paddingRight ,
        int paddingLeft
    )
    {
        //Create Layouts
        Label column_HeadingL0 = Ui.CreateWrappedLabel( "Menu" , AppTheme.HeaderFont , null , TextAlignment.Left );
        Label column_ContentL0 = Ui.CreateWrappedLabel( "Displays selected object(s) as an icon" , AppTheme.BodyFont , null , TextAlignment.Left );
        TableLayout layout_ColumnContent = new TableLayout()
        {
            ID = "Menu" ,
            Padding = new Padding( 13 , 13 ) ,
            Spacing = new Size( 13 , 13 ) ,
            Width = panel.Width - ( menuWidth + paddingRight + paddingLeft ) ,
            Height = panel.Height - ( 15 * paddingTop + paddingBottom ) ,
            BackgroundColor = Colors.Transparent ,
            Rows = {
                new TableRow( column_HeadingL0 ),
                new TableRow( column_ContentL0 ),
                new TableRow( new TableCell() )
            } ,
            Visible = false
        };

        layout.Add( layout_ColumnContent , new Point( menuWidth + paddingLeft , 15 * paddingTop ) );
        _groupsUI.Add( layout_ColumnContent );
        return layout_ColumnContent;
    }
    /// <summary>
    /// Builds a heading-and-description table with the ID "Demo", which ButtonPress_GroupDemo uses
    /// to show it.
    /// </summary>
    private TableLayout CreateLayoutDemo(
        PixelLayout layout ,
        CustomPanel panel ,
        int menuWidth ,
        int paddingTop ,
        int paddingBottom ,
        int paddingRight ,
        int paddingLeft
    )
    {
        //Create Layouts
        Label column_HeadingL0 = Ui.CreateWrappedLabel( "Demo" , AppTheme.HeaderFont , null , TextAlignment.Left );
        Label column_ContentL0 = Ui.CreateWrappedLabel( "Changes how model units measure space" , AppTheme.BodyFont , null , TextAlignment.Left );
        TableLayout layout_ColumnContent = new TableLayout()
        {
            ID = "Demo" ,
            Padding = new Padding( 13 , 13 ) ,
            Spacing = new Size( 13 , 13 ) ,
            Width = panel.Width - ( menuWidth + paddingRight + paddingLeft ) ,
            Height = panel.Height - ( 15 * paddingTop + paddingBottom ) ,
            BackgroundColor = Colors.Transparent ,
            Rows = {
                new TableRow( column_HeadingL0 ),
                new TableRow( column_ContentL0 ),
                new TableRow( new TableCell() )
            } ,
            Visible = false
        };

        layout.Add( layout_ColumnContent , new Point( menuWidth + paddingLeft , 15 * paddingTop ) );
        _groupsUI.Add( layout_ColumnContent );
        return layout_ColumnContent;
    }


    //General Buttons
    private void OpenWebsite()
    {
        // UseShellExecute lets the operating system open the address in the default browser.
        try
        {
            ProcessStartInfo processStartInfo = new ProcessStartInfo
            {
                FileName = "https://demo.example/" ,
                UseShellExecute = true
            };

            System.Diagnostics.Process.Start( processStartInfo );
        }

        catch
        {

        }
    }


    //Table Layout
    private void ButtonPress_GroupGeneral()
    {
        EnableColumn( "subGeneral" );
    }
    private void ButtonPress_GroupLive()
    {
        EnableColumn( "subLive" );
    }
    private void ButtonPress_GroupMenu()
    {
        EnableColumn( "Menu" );
    }
    private void ButtonPress_GroupVisual()
    {
        EnableColumn( "subVisual" );
    }
    private void ButtonPress_GroupDemo()
    {
        EnableColumn( "Demo" );
    }
    private void ButtonPress_GroupInfo()
    {
        EnableColumn( "subInfo" );
    }
    /// <summary>
    /// Shows the registered table whose ID exactly matches activeID and hides every other one. An
    /// ID that matches no table hides all of them. It then clears the selected state on every strip
    /// and footer button; the click handler re-marks the clicked button afterwards.
    /// </summary>
    private void EnableColumn( string activeID )
    {
        foreach ( TableLayout s in _groupsUI )
        {
            if ( s.ID == activeID )
            {
                s.Visible = true;
            }
            else
            {
                s.Visible = false;
            }
        }
        foreach ( CustomButton b in _groupButtons )
        {
            // Invalidate asks each button to redraw, so a cleared selection is repainted.
            b.Invalidate();
            b._Selected = false;
        }
    }
    #endregion
    #endregion
}
