/*
 * Event handlers that link Eto panel controls to the state of a Melvofen_ComponentTemplate. Most
 * numeric handlers parse a text box with double.TryParse, return on failure and otherwise store
 * the value truncated to int. The display handlers also redraw the active Rhino document's views
 * so the change shows at once. The output handler opens a save dialog on the UI thread and splits
 * the chosen path into directory and file name. The statistics handler builds an AI query from
 * stored text and the simulation data selected by bl, then shows the processed answer in a label.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text.Json;
using System.Runtime.CompilerServices;

using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;
using Rhino.UI;

using Newtonsoft.Json;
using BellaNex.UIUX;
using BellaNex.Utilities;
using BellaNex.CustomObjectClasses;
using Eto.Forms;
using Eto.Drawing;

namespace BellaNex.Templates
{
    public abstract partial class Melvofen_ComponentTemplate : GH_Component
    {
        /// <summary>
        /// Explicit values 0 to 3; in eo.b, b, c and d each pick one simulation data set, while a
        /// picks none.
        /// </summary>
        internal enum ei
        {
            a = 0x0,
            b = 0x1,
            c = 0x2,
            d = 0x3,
        }

        #region AB_UI_Option_Management

        private sealed partial class em
        {
            internal void c(object sender, EventArgs e)
            {
                // TryParse reads the text in the current culture, so "3.7" parses and is stored as
                // 3 and "-2.9" as -2.
                double value; bool parsed = double.TryParse(nw.hu, out value);

                if (!parsed)
                {
                    return;
                }

                // Text that fails to parse leaves the stored value unchanged.
                nt.bg.f = (int)value;
            }

            internal void d(object sender, EventArgs e)
            {
                double value; bool parsed = double.TryParse(nx.hu, out value);

                switch (parsed)
                {
                    case true:
                        nt.bg.hf = (int)value;
                        break;
                }
            }

            internal void e(object sender, EventArgs e)
            {
                double value; bool parsed = double.TryParse(ny.hu, out value);

                if (!parsed)
                {
                    return;
                }

                nt.bg.e = (int)value;
            }

            internal void f(object sender, EventArgs e)
            {
                // AsyncInvoke queues g on the UI thread, so this handler returns before the dialog
                // opens.
                Application.Instance.AsyncInvoke(new Action(g));
            }

            internal void g()
            {
                Eto.Forms.SaveFileDialog dialog = null;

                try
                {
                    dialog = new Eto.Forms.SaveFileDialog
                    {
                        Title = global::ab.j("䕠䕁", 61909),
                        FileName = global::ab.j("䕡䕏䕢䕂䕣", 62110)
                    };

                    // The null owner means the dialog has no parent window; any result other than
                    // Ok leaves all settings unchanged.
                    bool confirmed = dialog.ShowDialog((Window)null) == DialogResult.Ok;

                    if (!confirmed)
                    {
                        return;
                    }

                    string filePath = dialog.FileName; string directory = Path.GetDirectoryName(filePath); string fileName = Path.GetFileName(filePath);

                    // The directory goes both to the settings and to the nz display box, while the
                    // file name is kept only in the settings.
                    nt.bg.g = directory;
                    nz.Text = directory;
                    nt.bg.h = fileName;
                    nz.Invalidate();
                }
                catch (Exception ex) { RhinoApp.WriteLine(global::ab.j("䕉䕊䕋䕌䕍䕎䕏䕐䕑䕒", 58052) + ex.Message); }
            }
        }

        #endregion

        #region AB_Color_Picker_Management

        private sealed class en
        {
            /// <summary>
            /// Every handler reads these fields without a null check, so each one a handler uses
            /// must be set before that handler can fire.
            /// </summary>
            public CustomColorPicker oa;
            public Melvofen_ComponentTemplate ob;
            public CustomColorPicker oc;
            public CustomTextBox od;
            public CustomToggle oe;
            public CustomToggle of;
            public CustomGradientEditor og;
            public CustomTextBox oh;
            public CustomTextBox i;

            public en() { }

            internal void a(object sender, EventArgs e)
            {
                Eto.Drawing.Color color = oa._Color;

                // Eto colors are converted to System.Drawing colors before being stored on the
                // component.
                ob.bo = color.ToSystemColor();
            }

            internal void b(object sender, EventArgs e)
            {
                Eto.Drawing.Color color = oc._Color;

                ob.bp = color.ToSystemColor();
            }

            internal void c(object sender, EventArgs e)
            {
                double value; bool parsed = double.TryParse(od.hu, out value);

                if (!parsed)
                {
                    return;
                }

                ob.br = (int)value;
                // Redrawing the viewports lets the new value appear without waiting for the next
                // solve.
                RhinoDoc.ActiveDoc.Views.Redraw();
            }

            internal void d(object sender, bool state)
            {
                // bu and bv are static, so these toggles change the state shared by every
                // component of this type. The value comes from the control's _ToggleState, not
                // from the state argument.
                Melvofen_ComponentTemplate.bu = oe._ToggleState;
                RhinoDoc.ActiveDoc.Views.Redraw();
            }

            internal void e(object sender, bool state)
            {
                Melvofen_ComponentTemplate.bv = of._ToggleState;
                RhinoDoc.ActiveDoc.Views.Redraw();
            }

            internal void f(object sender, EventArgs e)
            {
                List<Eto.Drawing.Color> colors = new List<Eto.Drawing.Color>();

                // Stop colors are copied in editor order. An editor with no stops stores an empty
                // list in place of the old one.
                foreach (var stop in og.io)
                {
                    Eto.Drawing.Color color = stop.b;
                    colors.Add(color);
                }

                ob.bw = colors;
                Rhino.RhinoDoc.ActiveDoc.Views.Redraw();
            }

            internal void g(object sender, EventArgs e)
            {
                double value; bool parsed = double.TryParse(oh.hu, out value);

                if (parsed)
                {
                    // Unlike the other numeric handlers, this one does not redraw the views.
                    ob.bs = (int)value;
                }
            }

            internal void h(object sender, EventArgs e)
            {
                double value; bool parsed = double.TryParse(i.hu, out value);

                if (!parsed)
                {
                    return;
                }

                ob.bt = (int)value;
            }
        }

        #endregion

        #region AB_STATS_Management

        private sealed class eo
        {
            public Melvofen_ComponentTemplate oi;
            public CustomTextBox oj;
            public Label c;

            public eo() { }

            internal void a(object sender, EventArgs e)
            {
                // The stored text is what b later passes to the AI constructor.
                oi.cc = oj.hu;
            }

            internal void b(object sender, EventArgs e)
            {
                AI assistant = new AI(oi.cc, (AI.ck)1);

                // Only b, c and d run a query. Any other value returns before a request is made,
                // so cd and the label keep their old content.
                switch (bl)
                {
                    case ei.b:
                        assistant.c<Melvofen_Network_SimulationData>(oi.ce, oi.bk);
                        break;
                    case ei.c:
                        assistant.c<Melvofen_CA_SimulationData>(oi.cf, oi.bk);
                        break;
                    case ei.d:
                        assistant.c<Melvofen_Physics_SimulationData>(oi.cg, oi.bk);
                        break;
                    default:
                        return;
                }

                string response = assistant.b();

                // The raw response is passed through d before being stored in cd and shown.
                // Invalidate makes the label repaint with the new text.
                oi.cd = assistant.d(response);
                this.c.Text = oi.cd;
                this.c.Invalidate();
            }
        }

        #endregion
    }
}
