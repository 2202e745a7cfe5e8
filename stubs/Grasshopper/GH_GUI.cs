// Stand-in for Grasshopper (not served here): canvas and attributes as plain objects (Grasshopper.GUI, GUI.Canvas, Kernel.Attributes, Kernel.Special). Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;

namespace Grasshopper.GUI.Canvas
{
    public enum GH_CanvasChannel { First = 0, Groups = 10, Wires = 20, Objects = 30, Overlay = 40, Last = 50 }
    public enum GH_ObjectResponse { Ignore = 0, Capture = 1, Release = 2, Handled = 3 }

    // A plain object (Grasshopper's canvas is a WinForms control, which Mono cannot make without a display).
    public class GH_Canvas
    {
        public GH_Document Document { get; set; }
        public Cursor Cursor { get; set; }
    }

    public static class GH_FontServer
    {
        private static Font s_standardBold, s_small;
        public static Font StandardBold => s_standardBold ?? (s_standardBold = new Font(FontFamily.GenericSansSerif, 8f, FontStyle.Bold));
        public static FontFamily FamilyStandard => FontFamily.GenericSansSerif;
        public static Font Small => s_small ?? (s_small = new Font(FontFamily.GenericSansSerif, 6f));
        /// <summary>
        /// Estimated at 0.6 × font size per character and rounded up (5 characters at 8 pt gives
        /// 24), whereas Grasshopper measures the rendered text.
        /// </summary>
        public static int StringWidth(string text, Font font) => (int)Math.Ceiling((text ?? "").Length * font.Size * 0.6f);
    }

    public static class GH_GraphicsUtil
    {
        /// <summary>
        /// Fixed at 1 here, whereas Grasshopper derives it from the display scaling.
        /// </summary>
        public static float UiScale => 1f;
    }
}

namespace Grasshopper.GUI
{
    public class GH_CanvasMouseEvent
    {
        // Host entry point: a mouse event at a canvas location.
        public GH_CanvasMouseEvent(PointF canvasLocation, MouseButtons button = MouseButtons.Left)
        {
            CanvasLocation = canvasLocation; Button = button;
        }
        public PointF CanvasLocation { get; }
        public MouseButtons Button { get; }
    }

    public class GH_CursorServer
    {
        public void ResetCursor(GH_Canvas canvas) { if (canvas != null) canvas.Cursor = null; }
    }

    public static class GH_TextRenderingConstants
    {
        private static StringFormat s_centerCenter;
        public static StringFormat CenterCenter => s_centerCenter ?? (s_centerCenter = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center });
    }
}

namespace Grasshopper.GUI.HTML
{
    // Namespace placeholders (this one and the three below): callers import the namespace without using its types.
    // Grasshopper.Kernel.Geometry resolves through its Delaunay namespace.
    internal static class GH_HtmlFormatter { }
}

namespace Grasshopper.GUI.Base
{
    internal static class GH_DigitScroller { }
}

namespace Grasshopper.Kernel.Expressions
{
    internal static class GH_ExpressionParser { }
}

namespace Grasshopper.Kernel.Geometry.Delaunay
{
    internal static class Solver { }
}

namespace Grasshopper.Kernel
{
    public interface IGH_Attributes
    {
        RectangleF Bounds { get; set; }
        PointF Pivot { get; set; }
        void PerformLayout();
        GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e);
        GH_ObjectResponse RespondToMouseUp(GH_Canvas sender, GH_CanvasMouseEvent e);
    }
}

namespace Grasshopper.Kernel.Attributes
{
    public abstract class GH_Attributes<T> : IGH_Attributes where T : class, IGH_DocumentObject
    {
        protected GH_Attributes(T owner) { Owner = owner; }
        public T Owner { get; }
        public IGH_Attributes Parent { get; set; }
        public virtual RectangleF Bounds { get; set; }
        public virtual PointF Pivot { get; set; }
        public void PerformLayout() => Layout();
        protected virtual void Layout() { Bounds = new RectangleF(Pivot.X, Pivot.Y, 50f, 24f); }
        // Nothing renders here: the canvas draws nothing.
        protected virtual void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel) { }
        public virtual GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e) => GH_ObjectResponse.Ignore;
        public virtual GH_ObjectResponse RespondToMouseUp(GH_Canvas sender, GH_CanvasMouseEvent e) => GH_ObjectResponse.Ignore;
        public virtual GH_ObjectResponse RespondToMouseMove(GH_Canvas sender, GH_CanvasMouseEvent e) => GH_ObjectResponse.Ignore;
        public virtual GH_ObjectResponse RespondToMouseDoubleClick(GH_Canvas sender, GH_CanvasMouseEvent e) => GH_ObjectResponse.Ignore;
    }

    public class GH_FloatingParamAttributes : GH_Attributes<IGH_Param>
    {
        public GH_FloatingParamAttributes(IGH_Param owner) : base(owner) { }
    }

    public class GH_LinkedParamAttributes : GH_Attributes<IGH_Param>
    {
        public GH_LinkedParamAttributes(IGH_Param owner, IGH_Attributes parent) : base(owner) { Parent = parent; }
        protected override void Layout() { }
    }

    // Lays a component out as Grasshopper does in outline: a 24 px body around the pivot, inputs left, outputs right, 20 px per parameter.
    public class GH_ComponentAttributes : GH_Attributes<IGH_Component>
    {
        public GH_ComponentAttributes(IGH_Component owner) : base(owner) { }

        /// <summary>
        /// Sizes are fixed here (24 px body, 40 px parameter strips), whereas Grasshopper widens
        /// them to fit the parameter names; e.g. 3 inputs and 1 output give h = 60, so each input
        /// strip is 20 px tall and the single output strip spans all 60.
        /// </summary>
        protected override void Layout()
        {
            var ins = Owner.Params.Input; var outs = Owner.Params.Output;
            float h = Math.Max(24f, Math.Max(ins.Count, outs.Count) * 20f);
            var body = new RectangleF(Pivot.X - 12f, Pivot.Y - h / 2f, 24f, h);
            LayoutParams(ins, body.Left - 40f, body.Top, h);
            LayoutParams(outs, body.Right, body.Top, h);
            Bounds = RectangleF.FromLTRB(body.Left - 40f, body.Top, body.Right + 40f, body.Bottom);
        }

        private void LayoutParams(List<IGH_Param> ps, float x, float top, float h)
        {
            for (int i = 0; i < ps.Count; i++)
            {
                if (ps[i].Attributes == null) ps[i].Attributes = new GH_LinkedParamAttributes(ps[i], this);
                float step = h / ps.Count;
                ps[i].Attributes.Bounds = new RectangleF(x, top + i * step, 40f, step);
                ps[i].Attributes.Pivot = new PointF(x + 20f, top + (i + 0.5f) * step);
            }
        }
    }
}

namespace Grasshopper.Kernel.Special
{
    public class GH_Group : GH_DocumentObject
    {
        public GH_Group() : base("Group", "Group", "A group of objects", "Params", "Util") { }
        public override Guid ComponentGuid => new Guid("c552a431-af5b-46a9-a8a4-cf5f7bba5da0");
        public Color Colour { get; set; }
        public List<Guid> ObjectIDs { get; } = new List<Guid>();
        public void AddObject(Guid id) { if (!ObjectIDs.Contains(id)) ObjectIDs.Add(id); }
        public override void CreateAttributes() { m_attributes = new GH_GroupAttributes(this); }

        private class GH_GroupAttributes : GH_Attributes<GH_Group>
        {
            public GH_GroupAttributes(GH_Group owner) : base(owner) { }
        }
    }
}
