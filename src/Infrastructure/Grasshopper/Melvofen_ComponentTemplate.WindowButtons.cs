/*
 * Creates the window's clickable chrome and its info page: a column of four side buttons stacked
 * down from the top, two bottom buttons stacked up from the bottom edge, two toolbar buttons at
 * the top right, and a centred table with an image and captions. Each button method places its
 * buttons into the given PixelLayout at positions computed from the panel's current Width and
 * Height, so the panel must be sized before these methods run. The side and bottom buttons are
 * also added to the shared Buttons collection, and the info table is added to LayoutPanels.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using Eto.Drawing;
using Eto.Forms;
using Grasshopper.Kernel;
using BellaNex.Defaults.Network;
using BellaNex.UI.Controls;
using Bitmap = System.Drawing.Bitmap;
using Color = Eto.Drawing.Color;
using Image = Eto.Drawing.Image;
using Point = Eto.Drawing.Point;
using Size = Eto.Drawing.Size;

namespace BellaNex.Infrastructure.Grasshopper;

// ReSharper disable once InconsistentNaming
public abstract partial class Melvofen_ComponentTemplate : GH_Component
{
    #region [MISC]EDIT
    
    /// <summary>
    /// Builds the side buttons from five parallel lists read at the same index, so each list must
    /// keep the same count; the loop is bounded by bitmaps1.Count and indexes the others directly.
    /// </summary>
    private List<CustomButton> CreateSideButtons(PixelLayout layout, CustomPanel customPanel)
    {
        // Each index selects one button's three images; bitmaps3, bitmaps1 and bitmaps2 are passed
        // to the constructor in that order.
        List<Bitmap> 
            bitmaps1 = new List<Bitmap> { Properties.Resources.ResourceImage47, Properties.Resources.ResourceImage41, Properties.Resources.ResourceImage50, Properties.Resources.ResourceImage17 },
            bitmaps2 = new List<Bitmap> { Properties.Resources.ResourceImage48, Properties.Resources.ResourceImage42, Properties.Resources.ResourceImage51, Properties.Resources.ResourceImage18 },
            bitmaps3 = new List<Bitmap> { Properties.Resources.ResourceImage46, Properties.Resources.ResourceImage40, Properties.Resources.ResourceImage49, Properties.Resources.ResourceImage16 };
        
        // Button width equals height: the left margin minus one icon width on each side, so the
        // button fits inside that margin.
        int 
            buttonSize = AppTheme.LeftMargin - 2 * AppTheme.IconWidth;
        
        // Clicking the button at index j runs the action at index j.
        List<Action> actions = new List<Action> { ShowAgentPanel, ShowNetworkPanel, RefreshPanels, ShowLogPanel };
        
        List<string> strings = new List<string> { "", AppTheme.SettingsToolTip, AppTheme.DashboardToolTip, AppTheme.LogToolTip };
        
        List<CustomButton> bs = new List<CustomButton>();
        
        int 
            j = 00000000;
        
        while (j < bitmaps1.Count)
        {
            CustomButton Melvofen_CompCatButton = new CustomButton(buttonSize, buttonSize, CustomControls.ToEtoBitmap(bitmaps3[j]), CustomControls.ToEtoBitmap(bitmaps1[j]), CustomControls.ToEtoBitmap(bitmaps2[j]), (float)AppTheme.SeparatorWidth)
            {
                _BackgroundColor = Colors.Transparent, _BorderColor = Colors.White, ToolTip = strings[j]    
            };
            
            // Copying the action into a local declared inside the loop gives each click handler
            // its own captured action instead of a shared loop variable.
            Action action = actions[j];
            
            if (action != null)
            {
                Melvofen_CompCatButton.Click += delegate { action(); };
            }
            
            bs.Add(Melvofen_CompCatButton);
            
            // Horizontally centred in the panel; vertically the buttons step down from RowHeight
            // by one button plus IconHeight each, so with RowHeight 60, buttonSize 40 and
            // IconHeight 10 the third button (j = 2) sits at y = 60 + 2 × 50 = 160.
            layout.Add(Melvofen_CompCatButton, new Point((((Control)customPanel).Width - buttonSize) / 2, AppTheme.RowHeight + j * (buttonSize + AppTheme.IconHeight)));
            
            Buttons.Add(Melvofen_CompCatButton);
            
            j++;
        }
        
        return bs;
    }
    
    /// <summary>
    /// Builds the bottom buttons the same way as the side buttons, but two of them, anchored to the
    /// bottom edge and stacked upward.
    /// </summary>
    private List<CustomButton> CreateBottomButtons(PixelLayout layout, CustomPanel customPanel)
    {
        List<Bitmap> bitmaps1 = new List<Bitmap> { Properties.Resources.ResourceImage21, Properties.Resources.ResourceImage43 }, bitmaps2 = new List<Bitmap> { Properties.Resources.ResourceImage19, Properties.Resources.ResourceImage44 }, bitmaps3 = new List<Bitmap> { Properties.Resources.ResourceImage20, Properties.Resources.ResourceImage45 };
        
        int
            buttonSize = AppTheme.LeftMargin - 2 * AppTheme.IconWidth;
        
        List<Action> actions = new List<Action> { OpenGuideLink, ShowHelpPanel };
        
        List<string> strings = new List<string> { AppTheme.GuideToolTip, AppTheme.HelpToolTip };
        
        List<CustomButton> bs = new List<CustomButton>();
        
        int 
            j = 00000000;
        
        while (j < bitmaps1.Count)
        {
            // The image order differs from the side buttons: bitmaps1, bitmaps2 and bitmaps3 are
            // passed in that order here.
            CustomButton Melvofen_CompCatButton = new CustomButton(buttonSize, buttonSize, CustomControls.ToEtoBitmap(bitmaps1[j]), CustomControls.ToEtoBitmap(bitmaps2[j]), CustomControls.ToEtoBitmap(bitmaps3[j]), (float)AppTheme.SeparatorWidth)
            {
                _BackgroundColor = Colors.Transparent, _BorderColor = Colors.White, ToolTip = strings[j]    
            };
            
            Action action = actions[j];
            
            if (action != null)
            {
                Melvofen_CompCatButton.Click += delegate { action(); };
            }
            
            bs.Add(Melvofen_CompCatButton);
            
            // The first button (j = 0) ends RowPadding above the bottom edge, and each later one
            // moves up by buttonSize + IconHeight; for a panel 800 tall with RowPadding 20 and
            // buttonSize 40, j = 0 sits at y = 740.
            layout.Add(Melvofen_CompCatButton, new Point((((Control)customPanel).Width - buttonSize) / 2, ((Control)customPanel).Height - AppTheme.RowPadding -  buttonSize - j * (buttonSize + AppTheme.IconHeight)));
            
            Buttons.Add(Melvofen_CompCatButton);
            
            j++;
        }
        
        return bs;
    }
    
    /// <summary>
    /// Creates two fixed 82 × 82 toolbar buttons whose clicks go to one ToolbarButtonContext that
    /// holds the form and this component; they are returned but not added to Buttons.
    /// </summary>
    private List<CustomButton> CreateToolbarButtons(Form form, PixelLayout layout, CustomPanel customPanel)
    {
        ToolbarButtonContext context = new ToolbarButtonContext { Window = form, Owner = this };
        
        List<CustomButton>
            bs = new List<CustomButton>();
        
        CustomButton actionButton = new CustomButton(82, 82, "β‘", 4)
        {
            _BackgroundColor = AppTheme.Palette[ConstantSource.a(69)]   
        };
        
        actionButton.Click += context.HandleAction;
        
        // The action button is right-aligned: its left edge is the panel width minus its own width
        // minus RightMargin.
        layout.Add(actionButton, ((Control)customPanel).Width - ((Control)actionButton).Width - AppTheme.RightMargin, AppTheme.RowHeight);
        
        bs.Add(actionButton);
        
        CustomButton minimizeButton = new CustomButton(82, 82, "β‘", 4)
        {
            _BackgroundColor = AppTheme.Palette[ConstantSource.a(72)]
        };

        minimizeButton.Click += context.HandleMinimize;
        
        // The minimize button sits to the left of the action button, offset by the action button's
        // width plus an IconWidth gap, so the action button must be created first.
        layout.Add(minimizeButton, ((Control)customPanel).Width - ((Control)actionButton).Width - ((Control)minimizeButton).Width - AppTheme.RightMargin - AppTheme.IconWidth, AppTheme.RowHeight);
        
        bs.Add(minimizeButton);
        
        return bs;
    }
    
    #endregion
    
    /// <summary>
    /// Builds the info page as a table whose side cells scale in width to centre the image and the
    /// labels, while three height-scaling empty rows take up the vertical slack above, between and
    /// below the content.
    /// </summary>
    private TableLayout BuildInfoLayout()
    {
        TableLayout t;
        
        t = new TableLayout { ID = AppTheme.InfoPanelId };
        
        ImageView imageView = new ImageView { Image = (Image)CustomControls.ToEtoBitmap(BellaNex.Properties.Resources.ResourceImage59), Width = 85, Height = 58 };
        
        Label label1 = this.FormsUi.CreateWrappedLabel(AppTheme.InfoPanelCaption, AppTheme.BodyFont, new Color?(AppTheme.DarkColor), TextAlignment.Center);
        Label label2 = this.FormsUi.CreateWrappedLabel(Melvofen_ComponentTemplate.LabelText, AppTheme.BodyFont, new Color?(AppTheme.DarkColor), TextAlignment.Center);
        // This third label starts with no text.
        Label label3 = this.FormsUi.CreateWrappedLabel("", AppTheme.EmphasisFont, new Color?(AppTheme.DarkColor), TextAlignment.Center);
        
        ((Control)t).BackgroundColor = Colors.Transparent;
        ((Control)t).Height = AppTheme.ContentHeight;
        ((Control)t).Width = AppTheme.ContentWidth - 2 * AppTheme.RightMargin;
        // Spacing of 45 applies only between rows; columns get no horizontal gap.
        t.Padding = new Padding(13, 13);
        t.Spacing = new Size(0, 45);
        
        t.Rows.Add(new TableRow(new TableCell())
        {
            ScaleHeight = true
        });
        
        t.Rows.Add(new TableRow(new TableCell()
        {
            ScaleWidth = true
        }, (TableCell)(Control)imageView, new TableCell()
        {
            ScaleWidth = true
        }));
        
        t.Rows.Add(new TableRow(new TableCell()
        {
            ScaleWidth = true
        }, (TableCell)(Control)label1, new TableCell()
        {
            ScaleWidth = true
        }));
        
        t.Rows.Add(new TableRow(new TableCell()
        {
            ScaleWidth = true
        }, (TableCell)(Control)label2, new TableCell()
        {
            ScaleWidth = true
        }));
        
        t.Rows.Add(new TableRow(new TableCell())
        {
            ScaleHeight = true
        });
        
        t.Rows.Add(new TableRow(new TableCell()
        {
            ScaleWidth = true
        }, label3, new TableCell()
        {
            ScaleWidth = true
        }));
        
        t.Rows.Add(new TableRow(new TableCell())
        {
            ScaleHeight = true
        });
        
        t.Visible = true;
        
        // Registering the table in LayoutPanels makes it part of the shared set of panels kept by
        // this component.
        LayoutPanels.Add(t);
        
        return t;
    }
    
}
