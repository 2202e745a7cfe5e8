/*
 * Builds the hidden main panel of the component's license window and opens a web page from it.
 * DefaultLayout creates labels and styled CustomButtons, wires each button to its click handler,
 * and arranges them into a two-level Eto TableLayout. The layout is passed to ch.Add and also
 * returned to the caller. The four Open*Link methods share one pattern: they hand a web address to
 * the operating system shell and then minimize cj if it exists.
 */
using System.Diagnostics;
using System.IO;
using System.Text.Json;
using Eto.Drawing;
using Eto.Forms;
using Grasshopper;
using Grasshopper.Kernel;
using GH_IO.Serialization;
using BellaNex.UIUX;
using BellaNex.Utilities;
using File = System.IO.File;
using BellaNex.Constructors.Network;
using BellaNex.Constructors;
using BellaNex.Components;
using BellaNex.Templates;
using Newtonsoft.Json.Linq;
using BellaNex.CustomObjectClasses;
using BellaNex.Placeholders;
using BellaNex.LogicalLogging;

namespace BellaNex.Templates
{
    public abstract partial class Melvofen_ComponentTemplate : GH_Component
    {
        /// <summary>
        /// Each call creates a fresh set of controls and event subscriptions, so calling it twice
        /// yields two independent panels, both registered through ch.Add. The panel is returned
        /// with Visible set to false, so another step must show it.
        /// </summary>
        private TableLayout DefaultLayout()
        {
            // UrlLabel and auth_keyLabel form the header pair that bm.TableLayout_Label_Right
            // places above the main table. That call is passed -1 as its third argument.
            var UrlLabel = bm.Label("server url", Global.SafeColorMap, null, TextAlignment.Left);
            var auth_keyLabel = bm.Label("server authentication key", Global.KeyLabelFont, null, TextAlignment.Left);
            var key1 = bm.Label("License Key", Global.KeyLabelColor, null, TextAlignment.Left);
            var enterurl = bm.Label("Enter server url address", Global.InfoLabelFont, Global.InfoLabelBackgroundColor, TextAlignment.Left);

            // Every button below uses this same style block: global width, height, corner radius,
            // font, text colour and the colour at index 13 of Global.ComponentIcons. To change the
            // look of all buttons, each of these blocks must be edited.
            var resetButton = new CustomButton(Global._buttonWidth, Global._buttonHeight, "Reset License", Global._CornerRadius)
            {
                _Font = Global.KeyLabelFont,
                _TextColor = Global.ButtonDefaultBackgroundColor,
                _BackgroundColor = Global.ComponentIcons[13]
            };
            resetButton.Click += OnResetButtonClick; // Kết nối sự kiện click

            var updateComponentLink = bm.Label("Update Component ?", Global.KeyLabelColor, null, TextAlignment.Left);
            var Maintenance = bm.Label("Under Maintenance", Global.InfoLabelFont, Global.InfoLabelBackgroundColor, TextAlignment.Left);

            var resetButton1 = new CustomButton(Global._buttonWidth, Global._buttonHeight, "Reset License", Global._CornerRadius)
            {
                _Font = Global.KeyLabelFont,
                _TextColor = Global.ButtonDefaultBackgroundColor,
                _BackgroundColor = Global.ComponentIcons[13]
            };
            resetButton1.Click += OnResetButton1Click; // Kết nối sự kiện click

            // These title and info labels start with empty text, so their rows show only a button
            // until some code assigns the labels' Text.
            var urlTitleLabel = bm.Label("", Global.KeyLabelColor, null, TextAlignment.Left);
            var urlInfoLabel = bm.Label("", Global.InfoLabelFont, Global.InfoLabelBackgroundColor, TextAlignment.Left);
            var urlButton = new CustomButton(Global._buttonWidth, Global._buttonHeight, "Open URL Link", Global._CornerRadius)
            {
                _Font = Global.KeyLabelFont,
                _TextColor = Global.ButtonDefaultBackgroundColor,
                _BackgroundColor = Global.ComponentIcons[13]
            };
            urlButton.Click += OnUrlButtonClicked; // Kết nối sự kiện click

            var updateTitleLabel = bm.Label("", Global.KeyLabelColor, null, TextAlignment.Left);
            var updateInfoLabel = bm.Label("", Global.InfoLabelFont, Global.InfoLabelBackgroundColor, TextAlignment.Left);
            var updateComponentButton = new CustomButton(Global._buttonWidth, Global._buttonHeight, "Open Link", Global._CornerRadius)
            {
                _Font = Global.KeyLabelFont,
                _TextColor = Global.ButtonDefaultBackgroundColor,
                _BackgroundColor = Global.ComponentIcons[13]
            };
            updateComponentButton.Click += OnUpdateComponentButtonClicked; // Kết nối sự kiện click

            var updateTitleLabel1 = bm.Label("", Global.KeyLabelColor, null, TextAlignment.Left);
            var updateInfoLabel1 = bm.Label("", Global.InfoLabelFont, Global.InfoLabelBackgroundColor, TextAlignment.Left);
            var updateComponentButton1 = new CustomButton(Global._buttonWidth, Global._buttonHeight, "Open Link", Global._CornerRadius)
            {
                _Font = Global.KeyLabelFont,
                _TextColor = Global.ButtonDefaultBackgroundColor,
                _BackgroundColor = Global.ComponentIcons[13]
            };
            updateComponentButton1.Click += OnUpdateComponentButton1Clicked; // Kết nối sự kiện click

            var updateTitleLabel2 = bm.Label("", Global.KeyLabelColor, null, TextAlignment.Left);
            var updateInfoLabel2 = bm.Label("", Global.InfoLabelFont, Global.InfoLabelBackgroundColor, TextAlignment.Left);
            var updateComponentButton2 = new CustomButton(Global._buttonWidth, Global._buttonHeight, "Open Link", Global._CornerRadius)
            {
                _Font = Global.KeyLabelFont,
                _TextColor = Global.ButtonDefaultBackgroundColor,
                _BackgroundColor = Global.ComponentIcons[13]
            };
            updateComponentButton2.Click += OnUpdateComponentButton2Clicked; // Kết nối sự kiện click

            var minimizeTitleLabel = bm.Label("", Global.KeyLabelColor, null, TextAlignment.Left);
            var minimizeInfoLabel = bm.Label("", Global.InfoLabelFont, Global.InfoLabelBackgroundColor, TextAlignment.Left);
            // The minimize button is created with an empty caption, unlike the other buttons,
            // which are given fixed captions.
            var minimizeButton = new CustomButton(Global._buttonWidth, Global._buttonHeight, "", Global._CornerRadius)
            {
                _Font = Global.KeyLabelFont,
                _TextColor = Global.ButtonDefaultBackgroundColor,
                _BackgroundColor = Global.ComponentIcons[13]
            };
            minimizeButton.Click += OnMinimizeButtonClick;

            // The inner table stacks three-cell rows built by bm.Table_2Column, with a 29-pixel
            // vertical gap between rows. The three ScaleHeight rows share any extra height, which
            // pushes the reset rows, the URL row, the update rows and the minimize row apart into
            // separate groups as the window grows.
            var tablemain = new TableLayout()
            {
                Padding = new Padding(0, 0),
                Spacing = new Size(0, 29),
                BackgroundColor = Colors.Transparent,
                Rows =
                {
                bm.Table_2Column(key1, enterurl, resetButton),
                bm.Table_2Column(updateComponentLink, Maintenance, resetButton1),
                new TableRow { ScaleHeight = true },
                bm.Table_2Column(urlTitleLabel, urlInfoLabel, urlButton),
                new TableRow { ScaleHeight = true },
                bm.Table_2Column(updateTitleLabel, updateInfoLabel, updateComponentButton),
                bm.Table_2Column(updateTitleLabel1, updateInfoLabel1, updateComponentButton1),
                bm.Table_2Column(updateTitleLabel2, updateInfoLabel2, updateComponentButton2),
                new TableRow { ScaleHeight = true },
                bm.Table_2Column(minimizeTitleLabel, minimizeInfoLabel, minimizeButton)
                }
            };
            // The outer table holds the header row and then the inner table. Its trailing
            // ScaleHeight row absorbs the leftover height, so the content stays pinned to the top.
            // The width is the window width minus four paddings: with a DefaultWindowWidth of 600
            // and a _padding of 10, the width is 600 - 40 = 560. The ID "main" lets code find this
            // layout by its identifier.
            var layout = new TableLayout
            {
                Spacing = new Size(0, 10),
                Padding = new Padding(37, 37),
                BackgroundColor = Colors.Transparent,
                Rows =
                {
                    new TableRow(bm.TableLayout_Label_Right(UrlLabel, auth_keyLabel, -1)),
                    new TableRow(tablemain),
                    new TableRow { ScaleHeight = true }
                },
                ID = "main",
                Width = Global.DefaultWindowWidth - 4 * Global._padding,
                Visible = false,
                Height = Global.DefaultWindowHeight,
            };

            // The layout is registered before it is returned, so the caller receives the same
            // instance that ch holds.
            ch.Add(layout);
            return layout;
        }

        /// <summary>
        /// UseShellExecute = true makes Process.Start hand the address to the shell, which opens it
        /// in the default browser. Without it, on .NET Core and later, Process.Start would try to
        /// run the address as an executable and throw.
        /// </summary>
        private void OpenUrlLink()
        {
            try
            {
                var psi = new System.Diagnostics.ProcessStartInfo
                {
                    FileName = "https://simulation-tools.example",
                    UseShellExecute = true
                };
                System.Diagnostics.Process.Start(psi);
                // Minimize runs only after Process.Start returns without throwing. If the start
                // fails, control jumps to the empty catch, nothing is reported, and cj stays as it
                // was.
                if (cj != null)
                    cj.Minimize();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Performs the same steps as OpenUrlLink, with the same address and the same minimize and
        /// catch behaviour.
        /// </summary>
        private void OpenUpdateComponentLink()
        {
            try
            {
                var psi = new System.Diagnostics.ProcessStartInfo
                {
                    FileName = "https://simulation-tools.example",
                    UseShellExecute = true
                };
                System.Diagnostics.Process.Start(psi);
                if (cj != null)
                    cj.Minimize();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Performs the same steps as OpenUrlLink. Despite the name, nothing here touches license
        /// data; it only opens the address and minimizes cj.
        /// </summary>
        private void OpenResetLicenseLink()
        {
            try
            {
                var psi = new System.Diagnostics.ProcessStartInfo
                {
                    FileName = "https://simulation-tools.example",
                    UseShellExecute = true
                };
                System.Diagnostics.Process.Start(psi);
                if (cj != null)
                    cj.Minimize();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Performs the same steps as OpenUrlLink. Any exception from starting the process or from
        /// cj.Minimize is caught and discarded.
        /// </summary>
        private void OpenMaintenanceLink()
        {
            try
            {
                var psi = new System.Diagnostics.ProcessStartInfo
                {
                    FileName = "https://simulation-tools.example",
                    UseShellExecute = true
                };
                System.Diagnostics.Process.Start(psi);
                if (cj != null)
                    cj.Minimize();
            }
            catch
            {
            }
        }
    }
}
