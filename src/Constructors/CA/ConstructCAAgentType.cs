/*
 * Sets up a Grasshopper component that collects agent-type settings through eight inputs (profile
 * and size indices, a name, geometry, a radius interval, bandwidth, and two optional generic
 * lists) and exposes one generic output. Input defaults come from
 * Melvofen_Network_SimulationDefaults. The integer fields store the positions returned when each
 * parameter is registered. Around each solve it logs an event, and before the solve it refreshes
 * the units and shows the version in the message bar.
 */
using System;
using System.Collections.Generic;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using BellaNex.CustomObjectClasses;
using BellaNex.Templates;
using BellaNex.Processors;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;
using BellaNex.Attributes;
using BellaNex.Properties;
using BellaNex.ApplicationSettings;
using Rhino.UI;
using Eto;
using Newtonsoft.Json;
using BellaNex.DefaultParameters;
using BellaNex.Visualisation;
using BellaNex.IO;
using BellaNex.Constructors.Network;
using BellaNex.Constructors.CA;

namespace BellaNex.Constructors.CA
{
    public class ConstructCAAgentType : Melvofen_ComponentTemplate
    {
        /// <summary>
        /// Hands the template a reference to this instance and sets the HydrateUnits and
        /// HydrateVersion flags.
        /// </summary>
        public ConstructCAAgentType(): base("", "", "", "", "")
        {
            Melvofen_Component = this;
            HydrateUnits = true;
            HydrateVersion = true;
        }

        protected override void RegisterInputParams(
            GH_Component.GH_InputParamManager pManager
        )
        {
            // Each Add call returns the new parameter's position, and that position is stored in a
            // field so later lookups use the index rather than a hard-coded number.
            AgentProfileIndex = pManager.AddIntegerParameter(
                "",
                "",
                "",
                GH_ParamAccess.item,
                BellaNex.DefaultParameters.Melvofen_Network_SimulationDefaults.AgentProfileNumber
            );

            AgentSizeIndex = pManager.AddIntegerParameter(
                "",
                "",
                "",
                GH_ParamAccess.item,
                BellaNex.DefaultParameters.Melvofen_Network_SimulationDefaults.AgentSizeNumber
            );

            AgentTypeName = pManager.AddTextParameter(
                "",
                "",
                "",
                GH_ParamAccess.item,
                ""
            );

            // List access delivers every connected geometry item in one call, and no default value
            // is supplied for this input.
            AgentGeometry = pManager.AddGenericParameter(
                "",
                "",
                "",
                GH_ParamAccess.list
            );

            // With nothing connected, the input falls back to an interval running from
            // MinAgentRadius to MaxAgentRadius.
            AgentRadiusRange = pManager.AddIntervalParameter(
                "",
                "",
                "",
                GH_ParamAccess.item,
                new Rhino.Geometry.Interval(
                    Melvofen_Network_SimulationDefaults.MinAgentRadius,
                    Melvofen_Network_SimulationDefaults.MaxAgentRadius
                )
            );

            AgentBandwidth = pManager.AddIntegerParameter(
                "",
                "",
                "",
                GH_ParamAccess.item,
                Melvofen_Network_SimulationDefaults.AgentMaximumBandwidth
            );

            // This input is marked optional through its stored index right after it is added, so
            // the component can solve with it left unconnected.
            AgentTypeGH = pManager.AddGenericParameter(
                "",
                "",
                "",
                GH_ParamAccess.list
            );

            (pManager[AgentTypeGH]).Optional = true;

            // This input is made optional in the same way as the previous one.
            AgentArea = pManager.AddGenericParameter(
                "",
                "",
                "",
                GH_ParamAccess.list
            );

            (pManager[AgentArea]).Optional = true;

            // The loop runs after all inputs are registered, so every input gets a faint wire. A
            // parameter added after this loop would keep its default wire display.
            for (int i = 0; i < pManager.ParamCount; i++)
            {
                pManager[i].WireDisplay = GH_ParamWireDisplay.faint;
            }
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            AgentType = pManager.AddGenericParameter(
                "",
                "",
                "",
                GH_ParamAccess.item
            );
        }

        /// <summary>
        /// Before each solve, the component logs an event, reads Units from GetUnits and shows
        /// GetVersion in the message bar.
        /// </summary>
        protected override void BeforeSolveInstance()
        {
            LogComponentEvent("", "");
            Units = GetUnits();
            base.Message = GetVersion();
        }

        protected override void AfterSolveInstance()
        {
            // The base cleanup runs before the closing log entry.
            base.AfterSolveInstance();
            LogComponentEvent("", "");
        }

        public override IEnumerable<string> Keywords => new[] { "", "" };

        public override GH_Exposure Exposure => GH_Exposure.secondary;

        protected override System.Drawing.Bitmap Icon => BellaNex.Properties.Resources.AgentType;

        /// <summary>
        /// Grasshopper identifies the component by this fixed GUID in saved definitions, so
        /// changing it would stop existing files from finding it.
        /// </summary>
        public override Guid ComponentGuid => new Guid("5900f576-a788-11ee-882c-f820475efc8f");

        /// <summary>
        /// These integers are parameter indices filled during registration, not the parameter
        /// values themselves.
        /// </summary>
        private int AgentTypeName;
        private int AgentRadiusRange;
        private int AgentProfileIndex;
        private int AgentGeometry;
        private int AgentBandwidth;
        private int AgentSizeIndex;
        private int AgentTypeGH;
        private int AgentArea;
        private int AgentType;
    }
}
