/*
 * Builds a layout of labelled action rows for the component and provides helpers that hand targets
 * to the operating system shell. BuildHelpLayout creates seven rows, each a heading, a muted note
 * and a themed button wired to a click handler. It groups them in an inner table separated by
 * empty spacer rows and places that table under a title block in an outer layout. The outer layout
 * is added to LayoutPanels before it is returned, so it sits in the same collection as the class's
 * other panels. The five Open...Link methods each start a process from a looked-up target through
 * the shell and then call MinimizeMainWindow; any exception is caught and ignored, which also
 * skips the minimize call.
 */
using System;
using System.Diagnostics;
using Eto.Drawing;
using Eto.Forms;
using Grasshopper.Kernel;
using BellaNex.UI.Controls;

namespace BellaNex.Infrastructure.Grasshopper
{
    public abstract partial class Melvofen_ComponentTemplate : GH_Component
    {
        /// <summary>
        /// Every call builds a new set of controls and adds another layout to LayoutPanels, so
        /// calling this more than once leaves several panels registered.
        /// </summary>
        private TableLayout BuildHelpLayout()
        {
            // The three local helpers keep the rows consistent: headings use the subheading font,
            // notes use the caption font in the muted color, and every row button shares the theme
            // button size, the body font, one palette color and text drawn in the background
            // color.
            Label CreateHeading(string text)
            {
                return FormsUi.CreateWrappedLabel(text, AppTheme.SubheadingFont, null, TextAlignment.Left);
            }

            Label CreateNote(string text)
            {
                return FormsUi.CreateWrappedLabel(text, AppTheme.CaptionFont, AppTheme.MutedColor, TextAlignment.Left);
            }

            CustomButton CreateRowButton(string text, EventHandler onClick)
            {
                CustomButton button = new CustomButton(AppTheme.ButtonWidth, AppTheme.ButtonHeight, text, ConstantSource.c(1)) { _Font = AppTheme.BodyFont, _TextColor = AppTheme.BackgroundColor, _BackgroundColor = AppTheme.Palette[ConstantSource.a(14)] };
                button.Click += onClick;
                return button;
            }

            // The title and subtitle are not rows of the content table; they are stacked into
            // their own block, which becomes the first row of the outer layout.
            Label titleLabel = FormsUi.CreateWrappedLabel(StringLookup.j("", 58737), AppTheme.HeaderFont, null, TextAlignment.Left);
            Label subtitleLabel = FormsUi.CreateWrappedLabel(StringLookup.j("", 59040), AppTheme.BodyFont, null, TextAlignment.Left);

            Label firstLabel = CreateHeading(StringLookup.j("", 57870));
            Label firstNote = CreateNote(StringLookup.j("", 58220));
            // Each group below repeats this pattern of heading, note and a button bound to its own
            // handler. The first and retry buttons share one caption lookup, and the reset, help
            // and export buttons share another.
            CustomButton firstButton = CreateRowButton(StringLookup.j("", 60278), new EventHandler(HandleFirstClick));

            Label retryLabel = CreateHeading(StringLookup.j("", 60751));
            Label retryNote = CreateNote(StringLookup.j("", 57579));
            CustomButton retryButton = CreateRowButton(StringLookup.j("", 60278), new EventHandler(HandleRetryClick));

            Label stopLabel = CreateHeading(StringLookup.j("", 58270));
            Label stopNote = CreateNote(StringLookup.j("", 60580));
            CustomButton stopButton = CreateRowButton(StringLookup.j("", 62427), new EventHandler(HandleStopClick));

            Label resetLabel = CreateHeading(StringLookup.j("", 62958));
            Label resetNote = CreateNote(StringLookup.j("", 58424));
            CustomButton resetButton = CreateRowButton(StringLookup.j("", 61700), new EventHandler(HandleResetClick));

            Label helpLabel = CreateHeading(StringLookup.j("", 61261));
            Label helpNote = CreateNote(StringLookup.j("", 57787));
            CustomButton helpButton = CreateRowButton(StringLookup.j("", 61700), new EventHandler(HandleHelpClick));

            Label exportLabel = CreateHeading(StringLookup.j("", 60147));
            Label exportNote = CreateNote(StringLookup.j("", 60815));
            CustomButton exportButton = CreateRowButton(StringLookup.j("", 61700), new EventHandler(HandleExportClick));

            Label releaseNotesLabel = CreateHeading(StringLookup.j("", 62413));
            Label releaseNotesNote = CreateNote(StringLookup.j("", 59354));
            CustomButton releaseNotesButton = CreateRowButton(StringLookup.j("", 58714), new EventHandler(HandleReleaseNotesClick));

            TableLayout layout = new TableLayout();
            // Rows appear in display order. The empty TableRow entries hold no controls, and when
            // their ScaleHeight is true they take up leftover height, which spreads the button
            // groups apart.
            TableLayout content = new TableLayout()
            {
                Padding = new Padding(ConstantSource.a(0), ConstantSource.a(0)),
                Spacing = new Size(ConstantSource.a(0), ConstantSource.a(82)),
                BackgroundColor = Colors.Transparent,
                Rows =
                {
                    FormsUi.CreateTableRow(firstLabel, firstNote, firstButton, ConstantSource.a(1)),
                    FormsUi.CreateTableRow(retryLabel, retryNote, retryButton, ConstantSource.a(1)),
                    new TableRow() { ScaleHeight = ConstantSource.a(1) != 0 },
                    FormsUi.CreateTableRow(stopLabel, stopNote, stopButton, ConstantSource.a(1)),
                    new TableRow() { ScaleHeight = ConstantSource.a(1) != 0 },
                    FormsUi.CreateTableRow(resetLabel, resetNote, resetButton, ConstantSource.a(1)),
                    FormsUi.CreateTableRow(helpLabel, helpNote, helpButton, ConstantSource.a(1)),
                    FormsUi.CreateTableRow(exportLabel, exportNote, exportButton, ConstantSource.a(1)),
                    new TableRow() { ScaleHeight = ConstantSource.a(1) != 0 },
                    FormsUi.CreateTableRow(releaseNotesLabel, releaseNotesNote, releaseNotesButton, ConstantSource.a(1))
                }
            };

            // The outer layout is configured after the inner table exists. Its width is
            // AppTheme.ContentWidth minus a multiple of AppTheme.TopMargin, so the panel is
            // narrower than the content area by that many margins.
            layout.ID = StringLookup.j("", 59545);
            layout.Padding = new Padding(ConstantSource.a(13), ConstantSource.a(13));
            layout.Spacing = new Size(ConstantSource.a(0), ConstantSource.a(86));
            layout.BackgroundColor = Colors.Transparent;
            layout.Width = AppTheme.ContentWidth - ConstantSource.a(4) * AppTheme.TopMargin;
            layout.Height = AppTheme.ContentHeight;
            layout.Visible = ConstantSource.a(0) != 0;

            // The outer layout has three rows: the title block, the content table and a trailing
            // spacer. The spacer absorbs the remaining height, so the first two rows stay at the
            // top.
            layout.Rows.Add(new TableRow(new TableCell(FormsUi.CreateTableLayout(titleLabel, subtitleLabel, -1))));
            layout.Rows.Add(new TableRow(new TableCell(content)));
            layout.Rows.Add(new TableRow() { ScaleHeight = ConstantSource.a(1) != 0 });

            // Registering the layout here is what makes it part of LayoutPanels; the caller only
            // receives the same reference.
            LayoutPanels.Add(layout);
            return layout;
        }

        /// <summary>
        /// MinimizeMainWindow runs only if Process.Start returns without throwing. A failure to
        /// start leaves the window as it was and shows no message.
        /// </summary>
        private void OpenGuideLink()
        {
            try
            {
                // With UseShellExecute true, the shell opens FileName through its registered
                // handler instead of running it directly as an executable.
                ProcessStartInfo processStartInfo = new ProcessStartInfo() { FileName = StringLookup.j("", 62310), UseShellExecute = ConstantSource.a(1) != 0 };
                Process.Start(processStartInfo);
                MinimizeMainWindow();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Uses the same start-then-minimize sequence as OpenGuideLink, with a different looked-up
        /// target.
        /// </summary>
        private void OpenContactLink()
        {
            try
            {
                ProcessStartInfo processStartInfo = new ProcessStartInfo() { FileName = StringLookup.j("", 63607), UseShellExecute = ConstantSource.a(1) != 0 };
                Process.Start(processStartInfo);
                MinimizeMainWindow();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Has the same structure as the other Open methods; exceptions from starting the process
        /// are ignored here too.
        /// </summary>
        private void OpenSiteLink()
        {
            try
            {
                ProcessStartInfo processStartInfo = new ProcessStartInfo() { FileName = StringLookup.j("", 61156), UseShellExecute = ConstantSource.a(1) != 0 };
                Process.Start(processStartInfo);
                MinimizeMainWindow();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Uses the same shell start followed by MinimizeMainWindow, and the window is not
        /// minimized if the start throws.
        /// </summary>
        private void OpenHelpLink()
        {
            try
            {
                ProcessStartInfo processStartInfo = new ProcessStartInfo() { FileName = StringLookup.j("", 60093), UseShellExecute = ConstantSource.a(1) != 0 };
                Process.Start(processStartInfo);
                MinimizeMainWindow();
            }
            catch
            {
            }
        }

        /// <summary>
        /// This is the last of the five helpers that share this try-start-minimize body; only the
        /// looked-up target differs.
        /// </summary>
        private void OpenIssuesLink()
        {
            try
            {
                ProcessStartInfo processStartInfo = new ProcessStartInfo() { FileName = StringLookup.j("", 62052), UseShellExecute = ConstantSource.a(1) != 0 };
                Process.Start(processStartInfo);
                MinimizeMainWindow();
            }
            catch
            {
            }
        }
    }
}
