/*
 * Builds two hidden Eto panels for the component template. The first is a settings card with
 * color, size, toggle, numeric and gradient editors; the second is a selector panel with a title,
 * a line and a centered info label. Each editor is seeded from a field of the component, and its
 * change event writes the edited value back to that same field, so panel and component stay in
 * step with no separate save step. Both methods add the finished panel to ch and return it with
 * Visible set to false, so the caller decides when it is shown.
 */
using System;
using Grasshopper;
using Grasshopper.Kernel;
using BellaNex.UIUX;
using Newtonsoft.Json;
using Rhino;
using Rhino.Geometry;

namespace BellaNex.Templates
{
    public abstract partial class Melvofen_ComponentTemplate : GH_Component
    {
        private Eto.Forms.TableLayout GetUICardContainer()
        {
            // The card opens with a heading label and a separator label; near the end of the
            // method these two are joined into the first row of the outer container.
            var _AgentShape = bm.ul("Agent Color", v.ix, null);
            var _AgentShapeLine = bm.ul("-", v.iy, null);

            #region UIUX 2.1  Color
            var _AxesZeroColorLabel = bm.ul("Axes-Zero Color", v.iz, null);
            var _AxesZeroColorInfo = bm.ul("", v.e, new Eto.Drawing.Color?(v.g), Eto.Forms.TextAlignment.Left);

            // The stored value goes through v.d on the way into the picker, and the picker's
            // current color goes through v.d again before it replaces the stored value.
            var _AxesZeroColorField = new CustomColorPicker(v.x, v.y, v.d(this.bo), (int)v.f(16))
            {
                _BorderThickness = (int)v.f(1),
            };
            _AxesZeroColorField.ColorChanged += (s, e) => {
                this.bo = v.d(_AxesZeroColorField._CurrentColor);
            };

            var _AgentColorLabel = bm.ul("Agent Color", v.iz, null);
            var _AgentColorInfo = bm.ul("", v.e, new Eto.Drawing.Color?(v.g), Eto.Forms.TextAlignment.Left);

            var _AgentColorField = new CustomColorPicker(v.x, v.y, v.d(this.bp), (int)v.f(16))
            {
                _BorderThickness = (int)v.f(1),
            };

            _AgentColorField.ColorChanged += (s, e) => {
                this.bp = v.d(_AgentColorField._CurrentColor);
            };
            #endregion

            #region UIUX 2.2  Simulation
            var _AgentSizeLabel = bm.ul("Agent Size", v.iz, null);
            var _AgentSizeInfo = bm.ul("", v.e, new Eto.Drawing.Color?(v.g), Eto.Forms.TextAlignment.Left);

            // The box shows the current size as text and filters input to decimals. When
            // double.TryParse rejects partial text, such as a lone decimal point, the last
            // accepted size stays in place, so a half-typed entry is never written.
            var _AgentSizeField = new CustomTextBox((this.br).ToString(), v.z, v.aa,
                Eto.Forms.TextAlignment.Center, fontSize: (int)v.f(16),
                inputFilter: CustomTextBox.InputFilter.Decimal);

            _AgentSizeField.TextChanged += (s, r) => {
                if (double.TryParse(_AgentSizeField.Text, out double size)) this.br = size;
            };
            #endregion

            #region UIUX 2.3
            var ColorByAxesLabel = bm.ul("Use Distance Area-Based Color", v.iz, null);
            var ColorByAxesInfo = bm.ul("", v.e, new Eto.Drawing.Color?(v.g), Eto.Forms.TextAlignment.Left);

            var _ColorByAxesField = new CustomToggle(
            v.ab,
            v.ac,
            (float)v.ad,
            bu
            );

            // The two toggles start from their stored states and report changes through named
            // handlers, whereas the color and text editors use inline lambdas.
            _ColorByAxesField.IsToggled += OnColorByAxesToggled;

            var PathAttractionLabel = bm.ul("Enable Agent Attraction to Path", v.iz, null);
            var PathAttractionInfo = bm.ul("", v.e, new Eto.Drawing.Color?(v.g), Eto.Forms.TextAlignment.Left);

            var _PathAttractionField = new CustomToggle(
            v.ab,
            v.ac,
            (float)v.ad,
            bv
            );

            _PathAttractionField.IsToggled += OnPathAttractionToggled;
            #endregion

            #region dynamic input fields
            var _AgentShapeNR = bm.ul("Agent Bullet Shape", v.iz, null);
            var _AgentShapeInfo = bm.ul("", v.e, new Eto.Drawing.Color?(v.g), Eto.Forms.TextAlignment.Left);

            // The gradient editor starts from the stored gradient and sends its changes to
            // OnGradientChanged.
            var _GradientEditor = new CustomGradientEditor(bw, v.p - (int)v.f(18) * v.u, (int)v.f(10));

            _GradientEditor.GradientChanged += OnGradientChanged;
            #endregion

            var _AccelatorPeriodLabel = bm.ul("Acceleration Period", v.iz, null);
            var _AccelatorPeriodInfo = bm.ul("", v.e, new Eto.Drawing.Color?(v.g), Eto.Forms.TextAlignment.Left);

            // Period and range accept whole numbers only. Any text that int.TryParse rejects is
            // ignored and the old value kept; this includes values past the Int32 range such as
            // 3000000000.
            var _AccelatorPeriodField = new CustomTextBox((this.bs).ToString(), v.z, v.aa,
                Eto.Forms.TextAlignment.Center, fontSize: (int)v.f(16),
                inputFilter: CustomTextBox.InputFilter.Int);

            _AccelatorPeriodField.TextChanged += (s, r) => {
                if (int.TryParse(_AccelatorPeriodField.Text, out int period)) this.bs = period;
            };

            var _SimRangeLabel = bm.ul("In-Frame Data Range", v.iz, null);
            var _SimRangeInfo = bm.ul("", v.e, new Eto.Drawing.Color?(v.g), Eto.Forms.TextAlignment.Left);

            var _SimRangeField = new CustomTextBox((this.bt).ToString(), v.z, v.aa,
                Eto.Forms.TextAlignment.Center, fontSize: (int)v.f(16),
                inputFilter: CustomTextBox.InputFilter.Int);

            _SimRangeField.TextChanged += (s, r) => {
                if (int.TryParse(_SimRangeField.Text, out int range)) this.bt = range;
            };

            #region UIUX LEVEL 2
            // Each color row pairs a label, an info label and its editor; the rows are spaced
            // vertically by v.f(29).
            var _RowColorBlock = new Eto.Forms.TableLayout()
            {
                Padding = new Eto.Drawing.Padding((int)v.f(0), (int)v.f(0)),
                Spacing = new Eto.Drawing.Size((int)v.f(0), (int)v.f(29)),
                BackgroundColor = Eto.Drawing.Colors.Transparent,
                Rows =
                {
                    bm.Cx(_AxesZeroColorLabel, _AxesZeroColorInfo, _AxesZeroColorField, 1),
                    bm.Cx(_AgentColorLabel, _AgentColorInfo, _AgentColorField, 1),
                    bm.Cx(_AgentSizeLabel, _AgentSizeInfo, _AgentSizeField, 1)
                }
            };

            // The simulation block is filled with Rows.Add after construction; the order of these
            // calls is the on-screen order from top to bottom.
            var _RowSimBlock = new Eto.Forms.TableLayout()
            {
                Padding = new Eto.Drawing.Padding((int)v.f(0), (int)v.f(0)),
                Spacing = new Eto.Drawing.Size((int)v.f(0), (int)v.f(29))
            };
            _RowSimBlock.BackgroundColor = Eto.Drawing.Colors.Transparent;
            _RowSimBlock.Rows.Add(new Eto.Forms.TableRow(bm.Cx(ColorByAxesLabel, ColorByAxesInfo, _ColorByAxesField, 1)));
            _RowSimBlock.Rows.Add(new Eto.Forms.TableRow(bm.Cx(PathAttractionLabel, PathAttractionInfo, _PathAttractionField, 1)));
            _RowSimBlock.Rows.Add(new Eto.Forms.TableRow(bm.Cx(_AccelatorPeriodLabel, _AccelatorPeriodInfo, _AccelatorPeriodField, 1)));
            _RowSimBlock.Rows.Add(new Eto.Forms.TableRow(bm.Cx(_SimRangeLabel, _SimRangeInfo, _SimRangeField, 1)));

            var _GradientBlock = new Eto.Forms.TableLayout()
            {
                Padding = new Eto.Drawing.Padding((int)v.f(0), (int)v.f(0)),
                Spacing = new Eto.Drawing.Size((int)v.f(0), (int)v.f(29))
            };
            _GradientBlock.BackgroundColor = Eto.Drawing.Colors.Transparent;
            // The gradient heading row has no editor of its own, and the gradient editor fills the
            // whole row beneath it.
            _GradientBlock.Rows.Add(bm.Cx(_AgentShapeNR, _AgentShapeInfo, null, 1));
            _GradientBlock.Rows.Add(new Eto.Forms.TableRow(_GradientEditor));
            #endregion

            #region UIUX LEVEL 3
            // The selector panel below uses the same width expression and the same height v.q, so
            // the two panels come out the same size.
            int contentWidth = v.p - (int)v.f(4) * v.u;

            var _SimSettings = new Eto.Forms.TableLayout()
            {
                ID = "_SimSettings",
                Padding = new Eto.Drawing.Padding((int)v.f(37), (int)v.f(37)),
                Spacing = new Eto.Drawing.Size((int)v.f(0), (int)v.f(43)),
            };// main setting container

            _SimSettings.Width = contentWidth;
            _SimSettings.Height = v.q;
            _SimSettings.BackgroundColor = Eto.Drawing.Colors.Transparent;

            // Rows appear in the order they are added here: heading, color block, simulation
            // block, gradient block.
            _SimSettings.Rows.Add(new Eto.Forms.TableRow(bm.Cx(_AgentShape, _AgentShapeLine, -1)));
            _SimSettings.Rows.Add(new Eto.Forms.TableRow(_RowColorBlock));
            _SimSettings.Rows.Add(new Eto.Forms.TableRow(_RowSimBlock));
            _SimSettings.Rows.Add(new Eto.Forms.TableRow(_GradientBlock));

            // This empty row absorbs any spare height, so the content rows stay packed at the top
            // instead of stretching.
            _SimSettings.Rows.Add(new Eto.Forms.TableRow() { ScaleHeight = true });

            // The panel is created hidden and added to ch before it is returned, so the caller
            // receives a panel that is already registered but not shown.
            _SimSettings.Visible = false;
            ch.Add(_SimSettings);
            #endregion

            return _SimSettings;
        }

        private Eto.Forms.TableLayout GetPNGSelectorContainer()
        {
            var _PNGTitle = bm.ul("", v.ix, null, Eto.Forms.TextAlignment.Left);
            var _PNGLine = bm.ul("", v.iy, null, Eto.Forms.TextAlignment.Left);
            var _PNGInfo = bm.ul("", v.ix, new Eto.Drawing.Color?(v.h), Eto.Forms.TextAlignment.Center);

            var mainUi = new Eto.Forms.TableLayout()
            {
                ID = "Agent_Shape_PNG_",
                Padding = new Eto.Drawing.Padding((int)v.f(37), (int)v.f(37)),
                Spacing = new Eto.Drawing.Size((int)v.f(37), (int)v.f(37))

            };// this is main tool container

            mainUi.Width = v.p - (int)v.f(4) * v.u;
            mainUi.Height = v.q;
            mainUi.BackgroundColor = Eto.Drawing.Colors.Transparent;

            mainUi.Rows.Add(new Eto.Forms.TableRow(_PNGTitle));
            mainUi.Rows.Add(new Eto.Forms.TableRow(_PNGLine));
            // The two empty ScaleHeight rows share the spare height above and below the info
            // label, which keeps it vertically centered between the line and the bottom edge.
            mainUi.Rows.Add(new Eto.Forms.TableRow(new Eto.Forms.TableCell()) { ScaleHeight = true });
            mainUi.Rows.Add(new Eto.Forms.TableRow(_PNGInfo));
            mainUi.Rows.Add(new Eto.Forms.TableRow(new Eto.Forms.TableCell()) { ScaleHeight = true });

            mainUi.Visible = false;
            ch.Add(mainUi);
            return mainUi;
        }
    }
}
