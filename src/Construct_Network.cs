/*
 * Adds a double-click action to a Grasshopper component. A double-click inside the component's box
 * looks through the document for other components that have outputs with three fixed names, and
 * wires those outputs into the owner's inputs 1, 2 and 3. The search runs at the time of the
 * click. The wiring is deferred to a scheduled solution callback, which records undo steps and
 * then expires the owner. Layout must run before a double-click can hit, because the hit test uses
 * the bounds cached there.
 */
using System.Collections.Generic;
using System.Drawing;

using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Undo;
using Grasshopper.Kernel.Undo.Actions;

internal partial class NetworkComponentAttributes2 : GH_ComponentAttributes
{
    /// <summary>
    /// Copied from base.Bounds on each Layout. It stays an empty rectangle until the first Layout,
    /// so until then no double-click counts as a hit.
    /// </summary>
    RectangleF componentBounds;
    private GH_Component component;
    internal NetworkComponentAttributes2(GH_Component owner) : base(owner) { this.component = owner; }

    protected override void Layout() {
        base.Layout();
        componentBounds = base.Bounds;
    }
    protected override void Render(GH_Canvas canvas, System.Drawing.Graphics graphics, GH_CanvasChannel channel)
    {
        // render regular GH component shell
        base.Render(canvas, graphics, channel);
    }
    public override GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e)
    {
        var result = base.RespondToMouseDown(sender, e);

        return result;
    }

    public override GH_ObjectResponse RespondToMouseUp(GH_Canvas sender, GH_CanvasMouseEvent e)
    {
        var result = base.RespondToMouseUp(sender, e);

        return result;
    }
    public override GH_ObjectResponse RespondToMouseMove(GH_Canvas sender, GH_CanvasMouseEvent e)
    {
        var result = base.RespondToMouseMove(sender, e);

        return result;
    }


    /// <summary>
    /// A click inside the cached box is fully handled here and redraws the owner. A click outside
    /// it falls through to the default Grasshopper behaviour.
    /// </summary>
    public override GH_ObjectResponse RespondToMouseDoubleClick(GH_Canvas sender, GH_CanvasMouseEvent e)
    {
        if (componentBounds.Contains(e.CanvasLocation)) // check if canvas location is in the component box area
        {
            HandleDoubleClick();
            ((GH_DocumentObject)Owner).OnDisplayExpired(false);
            return GH_ObjectResponse.Handled;
        }
        return base.RespondToMouseDoubleClick(sender, e);
    }

    /// <summary>
    /// Wires the outputs named "Free walk parameter", "Desti Setting Walk parameter" and "Field Observe Desti Setting walk"
    /// of the components in the document to the owner's agent types, programs and environment inputs that have no source yet.
    /// </summary>
    private void HandleDoubleClick()
    {
        GH_Document document = component.OnPingDocument();
        if (document == null)
            return;

        // Holds every component in the document except the owner, so the owner is never wired to
        // itself.
        List<GH_Component> components = new List<GH_Component>();
        foreach (IGH_DocumentObject obj in document.Objects)
        {
            if (obj is GH_Component other && !ReferenceEquals(other, component))
                components.Add(other);
        }

        // Indexes 1 to 3 of Input require the owner to have at least four inputs. Each candidate
        // list keeps a component that has at least one output with the exact, case-sensitive name.
        WireSourceRewirer rewirer = new WireSourceRewirer
        {
            Document = document,
            Attributes = this,
            FirstTarget = component.Params.Input[1],
            FirstComponents = components.FindAll(gc => gc.Params.Output.Exists(p => p.Name == "Free walk parameter")),
            SecondTarget = component.Params.Input[2],
            SecondComponents = components.FindAll(gc => gc.Params.Output.Exists(p => p.Name == "Desti Setting Walk parameter")),
            ThirdTarget = component.Params.Input[3],
            ThirdComponents = components.FindAll(gc => gc.Params.Output.Exists(p => p.Name == "Field Observe Desti Setting walk"))
        };

        // The wiring runs in the callback that the document invokes before its next solution,
        // about 5 ms later, rather than during this mouse event.
        document.ScheduleSolution(5, rewirer.Rewire);
    }

    /// <summary>
    /// Snapshot of the candidate lists and target inputs, taken at click time and used later by the
    /// scheduled callback.
    /// </summary>
    private sealed class WireSourceRewirer
    {
        public List<GH_Component> FirstComponents;
        public IGH_Param FirstTarget;
        public GH_Document Document;
        public List<GH_Component> SecondComponents;
        public IGH_Param SecondTarget;
        public List<GH_Component> ThirdComponents;
        public IGH_Param ThirdTarget;
        public NetworkComponentAttributes2 Attributes;

        /// <summary>
        /// Each block wires only when it has candidates and its target has no sources, so existing
        /// wires are kept and a second double-click adds nothing. For example, if two components
        /// expose "Free walk parameter" and input 1 is unwired, both are connected under one undo
        /// record with two actions. After the blocks run, the owner's solution is expired so it
        /// recomputes with the new sources.
        /// </summary>
        internal void Rewire(GH_Document doc)
        {
            if (FirstComponents.Count > 0 && FirstTarget.SourceCount == 0)
            {
                GH_UndoRecord record = new GH_UndoRecord("Free Walk Destination");
                foreach (GH_Component gc in FirstComponents)
                {
                    // The action is created before AddSource, so it captures the wire state that
                    // undo restores.
                    GH_WireAction action = new GH_WireAction(FirstTarget);
                    record.AddAction(action);
                    // FindIndex finds the first output with this name. That output was present
                    // when the list was built, so this relies on the component's outputs not
                    // changing between the click and the callback.
                    FirstTarget.AddSource(gc.Params.Output[gc.Params.Output.FindIndex((p) => p.Name == "Free walk parameter")]);
                }
                Document.UndoUtil.RecordEvent(record);
            }

            if (SecondComponents.Count > 0 && SecondTarget.SourceCount == 0)
            {
                GH_UndoRecord record = new GH_UndoRecord("Desti Setting Walk Destination");
                foreach (GH_Component gc in SecondComponents)
                {
                    GH_WireAction action = new GH_WireAction(SecondTarget);
                    record.AddAction(action);
                    SecondTarget.AddSource(gc.Params.Output[gc.Params.Output.FindIndex((p) => p.Name == "Desti Setting Walk parameter")]);
                }
                Document.UndoUtil.RecordEvent(record);
            }

            if (ThirdComponents.Count > 0 && ThirdTarget.SourceCount == 0)
            {
                GH_UndoRecord record = new GH_UndoRecord("FO Desti Setting walk");
                foreach (GH_Component gc in ThirdComponents)
                {
                    GH_WireAction action = new GH_WireAction(ThirdTarget);
                    record.AddAction(action);
                    ThirdTarget.AddSource(gc.Params.Output[gc.Params.Output.FindIndex((p) => p.Name == "Field Observe Desti Setting walk")]);
                }
                Document.UndoUtil.RecordEvent(record);
            }

            ((GH_DocumentObject)Attributes.component).ExpireSolution(false);
        }
    }
}
