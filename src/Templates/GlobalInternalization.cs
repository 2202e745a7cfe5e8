/*
 * Groups document objects for internalization when the single boolean input is true. On each solve
 * it walks every object in the hosting Grasshopper document. It keeps standalone parameters that
 * pass FilterByNickname, and components with at least one input that passes it. It then wraps each
 * kept object in its own colored group named "Internalization" and records an undo event for that
 * group. The shared init-progress object is set up in the constructor and gets a log step at each
 * stage of the solve. The component has no outputs, so its only effect is on the document.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using BellaNex.Constructors.General_010_Technics.Agent_Spawner;
using BellaNex.Constructors.General_010_Technics.Instance_Controller;
using BellaNex.Constructors.General_010_Technics.Release_Manager;
using BellaNex.CustomObjectClasses.Obstacles;
using BellaNex.UTILITIES.Network;
using BellaNex.UTILITIES.RunningSims;
using BellaNex.Constructors.Forces;
using Grasshopper;
using System.Drawing.Printing;
using Rhino.Runtime;
using Rhino.Render;
using System.Text.Json.Nodes;
using BellaNex.CustomObjectClasses;
using BellaNex.CustomObjectClasses.Outputs;
using static BellaNex.Constructors.ExitsAndEntries.ExitsAndEntrances;
using RTree;
using Rhino.UI.Gumball;
using Rhino.UI.Controls.ExpandablePanel;
using BellaNex.Constructors.Network;
using BellaNex.Properties;
using Rhino;
using BellaNex.UTILITIES.Network.NavMesh;
using Color = System.Drawing.Color;
using Rhino.FileIO;
using BellaNex.CustomObjectClasses.InteractionObjects;
using Rhino.Collections;
using System.Collections.Concurrent;
using BellaNex.Constructors.General;
using BellaNex.Constructors.General_010_Technics.InfluenceInteract;
using BellaNex.Constructors.General_040_Internalization.InternalizationManager;
using BellaNex.Constructors.General_040_Internalization.InternalizationDisplay;

namespace BellaNex.Templates
{
    public partial class GlobalInternalization : Melvofen_ComponentTemplate
    {

        /// <summary>
        /// Holds the index the parameter manager returned for the Collect_Data input; SolveInstance
        /// reads the flag through it.
        /// </summary>
        int no;

        public GlobalInternalization()
                  : base("Global_Internalization", "GlobInt", "Manages Internalization settings.", Settings.PLUGIN_REPORTING_HEADER, "060 Distance Internalization")
        {
            // When the component is created, the shared progress state is pointed at this instance
            // and reset to not running and not completed. Units and the version message are read
            // here and again before every solve.
            Melvofen_ComponentTemplate.MELVOFEN_INIT_PROGRESS._Component = this;
            this.Units = GetUnits();
            Melvofen_ComponentTemplate.MELVOFEN_INIT_PROGRESS.IsRunning = false;
            this.Message = GetVersion();
            Melvofen_ComponentTemplate.MELVOFEN_INIT_PROGRESS.IsCompleted = false;
        }

        // /// <summary> Registers all the input parameters for this component. </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            this.no = pManager.AddBooleanParameter("Collect_Data", "Collect_Data", "If true the plugin will collect internalization-data this means that is will record all global and visit-inernalization. This can be used to generate heatmaps of areas.", GH_ParamAccess.item, false);
            pManager[no].WireDisplay = GH_ParamWireDisplay.faint;

        }

        // /// <summary>Registers all the output parameters for this component.</summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
        }

        protected override void BeforeSolveInstance()
        {
            this.Units = GetUnits();
            this.Message = GetVersion();
            Melvofen_ComponentTemplate.MELVOFEN_INIT_PROGRESS.LogStep("Preparing solution", "BeforeSolveInstance");
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Melvofen_ComponentTemplate.MELVOFEN_INIT_PROGRESS.LogStep("Solve started", "GlobalInternalization");
            Melvofen_ComponentTemplate.MELVOFEN_INIT_PROGRESS.LogStep("Reading inputs", "GlobalInternalization");

            //read all params
            bool collectData = false;

            // Returns when no value arrives or the value is false, so an unset or false input
            // leaves the document unchanged and writes no further log steps.
            if (!DA.GetData(no, ref collectData)) return;
            if (collectData != true) return;   //no display - no need for other actioin etc.. return

            // OnPingDocument returns the document that hosts this component; without one there is
            // nothing to group, so the solve stops after a warning.
            GH_Document doc = base.OnPingDocument();
            if(doc == null)
            {
                Melvofen_ComponentTemplate.MELVOFEN_INIT_PROGRESS.LogStep("Document missing", "GlobalInternalization");
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "No document found");
                return;
            }

            Melvofen_ComponentTemplate.MELVOFEN_INIT_PROGRESS.LogStep("Collecting objects", "GlobalInternalization");
            List<IGH_DocumentObject> toBakeObjects = new List<IGH_DocumentObject>();

            // This pass only gathers objects. Groups are added in a separate loop afterwards, so
            // the document's object collection is not changed while it is being enumerated here.
            foreach (IGH_DocumentObject obj in doc.Objects)
            {
                // A parameter is tested on its own and then skipped with continue, so it is never
                // also handled as a component.
                IGH_Param param = obj as IGH_Param;
                if (param != null)
                {
                    if (this.FilterByNickname(param))
                    {
                        toBakeObjects.Add(param);
                    }
                    continue;
                }
                IGH_Component comp = obj as IGH_Component;

                if (comp == null)
                    continue;

                // Only input parameters are tested. The break after the first match adds a
                // component at most once, even when several of its inputs pass the filter.
                foreach (IGH_Param inputparam in comp.Params.Input)
                {
                    if (this.FilterByNickname(inputparam))
                    {
                        toBakeObjects.Add(comp);
                        break;
                    }
                }
            }

            Melvofen_ComponentTemplate.MELVOFEN_INIT_PROGRESS.LogStep("Grouping objects", "GlobalInternalization");

            //Undo for insertions
            foreach (IGH_DocumentObject obj in toBakeObjects)
            {
                // Each collected object is passed separately, so every object gets its own group
                // rather than sharing one; for example, three matches give three groups.
                this.createDefaultUndoString(doc, obj);
            }
        }

        protected override void AfterSolveInstance()
        {
            // The base hook runs before the final log step is written.
            base.AfterSolveInstance();
            Melvofen_ComponentTemplate.MELVOFEN_INIT_PROGRESS.LogStep("Solution finished", "AfterSolveInstance");
        }

        // ader toolbar exposure tab
        public override IEnumerable<string> Keywords => new[] { "" };

        public override GH_Exposure Exposure => GH_Exposure.primary;

        protected override System.Drawing.Bitmap Icon => BellaNex.Properties.Resources.InternalizationSettings_icon;

        public override System.Guid ComponentGuid
        {
            get { return new Guid("a0b847fa-5b7c-4ca4-8b8c-de1c8964f6d0"); }
        }

        // HELP FUNCTIONS

        private void createDefaultUndoString(GH_Document doc, IGH_DocumentObject obj)
        {
            //An object grouped on an earlier solution keeps that group
            foreach (IGH_DocumentObject existing in doc.Objects)
            {
                // Finding a group with this name that already lists the object's InstanceGuid
                // returns early. Without this check, each solve with Collect_Data still true would
                // add another group around the same object.
                Grasshopper.Kernel.Special.GH_Group existingGroup = existing as Grasshopper.Kernel.Special.GH_Group;
                if (existingGroup != null && existingGroup.Name == "Internalization" && existingGroup.ObjectIDs.Contains(obj.InstanceGuid)) return;
            }

            //Add item to new group
            Grasshopper.Kernel.Special.GH_Group ghGroup = new Grasshopper.Kernel.Special.GH_Group();
            // This name is also the key the scan above matches on, so a different name here would
            // make every solve add a fresh group.
            ghGroup.Name = "Internalization";
            ghGroup.NickName = "Int";
            ghGroup.CreateAttributes();
            ghGroup.AddObject(obj.InstanceGuid);

            //Assign group a colour
            ghGroup.Colour = BellaNex.Constructors.DataReceivers.Melvofen_GroupColors.INPUTS;
            //Add group to document
            doc.AddObject(ghGroup, false, doc.ObjectCount + 1);
            // The group's addition is recorded under a fixed label, so undoing that step removes
            // the group while the grouped object stays in the document.
            doc.UndoUtil.RecordAddObjectEvent("DECOMPOSE_NETWORK GOAL POINTS", ghGroup);
        }
    }
}
