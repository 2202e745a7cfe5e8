/*
 * Builds the progress tab as a hidden Eto panel and adds it to PanelLayouts. The panel holds a
 * header (title plus description) above a three-column grid of caption, value and button rows, and
 * each button is wired to its own handler. Four helper methods each hand a string from loc to the
 * operating-system shell, then minimize HostWindow when it is set, and discard any exception along
 * the way.
 */
#nullable enable
using Eto.Drawing;
using Eto.Forms;
using Grasshopper.Kernel;
using BellaNex.Archive.v1._1._0.UIUX;

namespace BellaNex.Archive.v1._1._0.Templates
{
    public abstract partial class Melvofen_ComponentTemplate : GH_Component
    {
        /// <summary>
        /// Every call creates a new set of controls and appends a new panel to PanelLayouts, so
        /// calling it twice registers two separate panels. The returned object is the same instance
        /// that was added.
        /// </summary>
        private TableLayout BuildButtonLayout()
        {
            // The locals are declared first and assigned below in row order, which matches the
            // order of rows in statsTable.
            Label titleLabel; Label descriptionLabel; Label statusCaption;
            CustomButton statusButton;
            Label cpuCaption; Label cpuValue; CustomButton cpuButton;
            Label ramCaption; Label ramValue; CustomButton ramButton;
            Label elapsedCaption; Label elapsedValue; CustomButton elapsedButton;
            Label remainingCaption; Label remainingValue; CustomButton remainingButton;
            Label startedCaption; Label startedValue; CustomButton startedButton;
            Label finishedCaption; Label finishedValue; CustomButton detailsButton;
            TableLayout statsTable, panel, result;
            titleLabel = FormsUi.CreateWrappedLabel(loc.KOAProgressTabText, UiTheme.HeadingFont);
            descriptionLabel = FormsUi.CreateWrappedLabel(loc.KOAProgressTabCureentProgress, UiTheme.BodyFont);
            statusCaption = FormsUi.CreateWrappedLabel(loc.KOAProgressTabStatus, UiTheme.BoldBodyFont);
            Label statusValue;
            // Each value label starts with empty text in the gray link font. Each button uses the
            // theme thumbnail size and ColorPalette[14], so the palette must have at least 15
            // entries or building the tab throws.
            statusValue = FormsUi.CreateWrappedLabel("", UiTheme.LinkFont, UiTheme.GrayColor); statusButton = new CustomButton(UiTheme.ThumbWidth, UiTheme.ThumbHeight, loc.GeneralTextStart, 1)
            {
                _Font = UiTheme.BodyFont,
                _TextColor = UiTheme.WhiteColor,
                _BackgroundColor = UiTheme.ColorPalette[14]
            };
            // The status and CPU buttons show GeneralTextStart, the RAM, elapsed, remaining and
            // started buttons show GeneralTextStop, and the last button shows GeneralTextDetails.
            // Every button has its own handler, running from OnFirstEventRaised to
            // OnSeventhEventRaised in row order.
            statusButton.Click += OnFirstEventRaised;
            cpuCaption = FormsUi.CreateWrappedLabel(loc.KOAProgressCPUValue, UiTheme.BoldBodyFont);
            cpuValue = FormsUi.CreateWrappedLabel("", UiTheme.LinkFont, UiTheme.GrayColor); cpuButton = new CustomButton(UiTheme.ThumbWidth, UiTheme.ThumbHeight, loc.GeneralTextStart, 1)
            {
                _Font = UiTheme.BodyFont,
                _TextColor = UiTheme.WhiteColor,
                _BackgroundColor = UiTheme.ColorPalette[14]
            };
            cpuButton.Click += OnSecondEventRaised;

            // The RAM row follows the same pattern as the rows above, with a Stop label and the
            // third handler.
            ramCaption = FormsUi.CreateWrappedLabel(loc.KOAProgressRAMValue, UiTheme.BoldBodyFont);
            ramValue = FormsUi.CreateWrappedLabel("", UiTheme.LinkFont, UiTheme.GrayColor); ramButton = new CustomButton(UiTheme.ThumbWidth, UiTheme.ThumbHeight, loc.GeneralTextStop, 1)
            {
                _Font = UiTheme.BodyFont,
                _TextColor = UiTheme.WhiteColor,
                _BackgroundColor = UiTheme.ColorPalette[14]
            };
            ramButton.Click += OnThirdEventRaised;

            // The elapsed, remaining and started rows repeat the pattern, each with a Stop label
            // and its own handler.
            elapsedCaption = FormsUi.CreateWrappedLabel(loc.KOAProgressTabElapsedTimeAbb, UiTheme.BoldBodyFont);
            elapsedValue = FormsUi.CreateWrappedLabel("", UiTheme.LinkFont, UiTheme.GrayColor); elapsedButton = new CustomButton(UiTheme.ThumbWidth, UiTheme.ThumbHeight, loc.GeneralTextStop, 1)
            {
                _Font = UiTheme.BodyFont,
                _TextColor = UiTheme.WhiteColor,
                _BackgroundColor = UiTheme.ColorPalette[14]
            };
            elapsedButton.Click += OnFourthEventRaised;

            remainingCaption = FormsUi.CreateWrappedLabel(loc.KOAProgressTabEstRemainingTimeAbb, UiTheme.BoldBodyFont);
            remainingValue = FormsUi.CreateWrappedLabel("", UiTheme.LinkFont, UiTheme.GrayColor); remainingButton = new CustomButton(UiTheme.ThumbWidth, UiTheme.ThumbHeight, loc.GeneralTextStop, 1)
            {
                _Font = UiTheme.BodyFont,
                _TextColor = UiTheme.WhiteColor,
                _BackgroundColor = UiTheme.ColorPalette[14]
            };
            remainingButton.Click += OnFifthEventRaised;

            startedCaption = FormsUi.CreateWrappedLabel(loc.KOAProgressTabStartedAgentsSimulationAbb, UiTheme.BoldBodyFont);
            startedValue = FormsUi.CreateWrappedLabel("", UiTheme.LinkFont, UiTheme.GrayColor); startedButton = new CustomButton(UiTheme.ThumbWidth, UiTheme.ThumbHeight, loc.GeneralTextStop, 1)
            {
                _Font = UiTheme.BodyFont,
                _TextColor = UiTheme.WhiteColor,
                _BackgroundColor = UiTheme.ColorPalette[14]
            };
            startedButton.Click += OnSixthEventRaised;

            // The final row pairs the finished caption and value with the details button instead
            // of a Stop button.
            finishedCaption = FormsUi.CreateWrappedLabel(loc.KOAProgressTabFinishedAgentsSimulationAbb, UiTheme.BoldBodyFont);
            finishedValue = FormsUi.CreateWrappedLabel("", UiTheme.LinkFont, UiTheme.GrayColor); detailsButton = new CustomButton(UiTheme.ThumbWidth, UiTheme.ThumbHeight, loc.GeneralTextDetails, 1)
            {
                _Font = UiTheme.BodyFont,
                _TextColor = UiTheme.WhiteColor,
                _BackgroundColor = UiTheme.ColorPalette[14]
            };
            detailsButton.Click += OnSeventhEventRaised;

            // The grid has seven content rows and three empty rows with ScaleHeight set, and the
            // empty rows share any extra height. The 82-pixel vertical spacing applies between
            // every pair of rows, spacer rows included, so removing a spacer also removes one gap.
            statsTable = new TableLayout()
            {
                Padding = new Padding(0, 0),
                Spacing = new Size(0, 82),
                BackgroundColor = Colors.Transparent,
                Rows =
                {
                    FormsUi.CreateTableRow(statusCaption, statusValue, statusButton),
                    FormsUi.CreateTableRow(cpuCaption, cpuValue, cpuButton),
                    new TableRow { ScaleHeight = true },
                    FormsUi.CreateTableRow(ramCaption, ramValue, ramButton),
                      new TableRow { ScaleHeight = true },
                    FormsUi.CreateTableRow(elapsedCaption, elapsedValue, elapsedButton),
                    FormsUi.CreateTableRow(remainingCaption, remainingValue, remainingButton),
                    FormsUi.CreateTableRow(startedCaption, startedValue, startedButton),
                     new TableRow { ScaleHeight = true },
                    FormsUi.CreateTableRow(finishedCaption, finishedValue, detailsButton)
                }
            };
            // The outer panel stacks the header, the stats grid and a trailing filler row.
            panel = new TableLayout();
            // The ID comes from a localized string, so its value depends on the active language.
            // Any lookup by ID must use the same loc entry.
            panel.ID = loc.KOAProgressTabTitle;
            panel.Padding = new Padding(13, 13);
            panel.Spacing = new Size(0, 86);
            // The title and description are combined by the shared FormsUi helper into one header
            // cell.
            panel.Rows.Add(new TableRow(FormsUi.CreateTableLayout(titleLabel, descriptionLabel, -1)));
            panel.Rows.Add(new TableRow(statsTable));
            // This last ScaleHeight row takes up the leftover height, which keeps the header and
            // grid pinned to the top of the panel.
            panel.Rows.Add(new TableRow { ScaleHeight = true });
            ((Control)panel).Visible = false;
            ((Control)panel).Width = UiTheme.InnerWidth - 4 * UiTheme.RightInset;
            ((Control)panel).Height = UiTheme.InnerHeight;
            ((Control)panel).BackgroundColor = Colors.Transparent;
            // Before this point the panel is made invisible, so something else must show it later.
            // Its width is InnerWidth minus four RightInsets, so with InnerWidth 600 and
            // RightInset 10 the width would be 600 - 40 = 560.
            PanelLayouts.Add(panel);
            result = panel;
            return result;
        }

        /// <summary>
        /// Setting UseShellExecute to true lets the operating system open the target with its
        /// default handler instead of running it as an executable. HostWindow is minimized only
        /// after Start returns without throwing. The empty catch swallows errors from both Start
        /// and Minimize, so a failed launch gives the user no feedback.
        /// </summary>
        private void OpenFirstLinkAndMinimize()
        {
            try
            {
                var startInfo = new System.Diagnostics.ProcessStartInfo
                {
                    FileName = loc.ExternalLinkGithub,
                    UseShellExecute = true
                };
                System.Diagnostics.Process.Start(startInfo);
                // The null check lets the launch work even when no host window is attached.
                if (HostWindow != null)
                {
                    HostWindow.Minimize();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// This method follows the same launch-and-minimize pattern, using loc.ExternalLinkIssues
        /// as the target.
        /// </summary>
        private void OpenSecondLinkAndMinimize()
        {
            try
            {
                var startInfo = new System.Diagnostics.ProcessStartInfo
                {
                    FileName = loc.ExternalLinkIssues,
                    UseShellExecute = true
                };
                System.Diagnostics.Process.Start(startInfo);
                if (HostWindow != null)
                {
                    HostWindow.Minimize();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// This method follows the same launch-and-minimize pattern, using loc.ExternalLinkDocs as
        /// the target.
        /// </summary>
        private void OpenThirdLinkAndMinimize()
        {
            try
            {
                var startInfo = new System.Diagnostics.ProcessStartInfo
                {
                    FileName = loc.ExternalLinkDocs,
                    UseShellExecute = true
                };
                System.Diagnostics.Process.Start(startInfo);
                if (HostWindow != null)
                {
                    HostWindow.Minimize();
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// This method follows the same launch-and-minimize pattern, using loc.ExternalLinkYouTube
        /// as the target. Any exception is dropped here as well.
        /// </summary>
        private void OpenFourthLinkAndMinimize()
        {
            try
            {
                var startInfo = new System.Diagnostics.ProcessStartInfo
                {
                    FileName = loc.ExternalLinkYouTube,
                    UseShellExecute = true
                };
                System.Diagnostics.Process.Start(startInfo);
                if (HostWindow != null)
                {
                    HostWindow.Minimize();
                }
            }
            catch
            {
            }
        }
    }
}
