/*
 * A Grasshopper component that declares the inputs for an agent type (profile index, free velocity
 * and acceleration lists, a size interval, a name, an optional color and instance, and firmness)
 * and one generic output. The constructor and BeforeSolveInstance both refresh Message from
 * GetVersion and units from GetUnits. Around each solve it calls Shared.SetVisibility twice:
 * before with "PED.Melvofen_Network" and "true", after with "PED.Melvofen_Network_Done" and
 * "false". Each parameter's position is kept in a field, taken from the value its Add call
 * returns.
 */
using Grasshopper.Kernel;
using BellaNex.DefaultParameters;
using BellaNex.Templates;
using Rhino.Geometry;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Drawing;

namespace BellaNex.Constructors.Network
{
    public class ConstructNetworkAgentType : Melvofen_ComponentTemplate
    {
        /// <summary>
        /// Position of the only output, filled in when RegisterOutputParams adds it.
        /// </summary>
        private int agentTypeIndex;

        public ConstructNetworkAgentType()
            : base("Build Agent Type", "Build Agent Type",
                  "Specifies various agent parameters.\n\nThe model used is the Extended Optimal Steps Model (E-OSM) published by Seitz and Köster in: M. J. Seitz and G. Köster, “Simulating Gait-Adjustments to Overcome Obstacles,” IEEE Transactions on Intelligent Transportation Systems 17(10), 2877–2887 (2016).",
                  "Melvofen", "Network")
        {
            Message = GetVersion();
            Shared.useParameterNames = false;
            Shared.useVariableNames = false;
            // Each constructor call assigns this, so Shared._Component refers to the most recently
            // constructed instance.
            Shared._Component = this;
            units = GetUnits();
        }

        // Input parameter indices
        private int agentNameIndex;
        private int agentSizeIndex;
        private int firmnessIndex;
        private int freeVelocityIndex;
        private int freeAccelerationIndex;
        private int profileIndex;
        private int agentInstanceIndex;
        private int agentColorIndex;

        // Override for RegisterInputParams method
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Positions follow the order of the Add calls: profile 0, free velocity 1, free
            // acceleration 2, agent size 3, agent name 4, color 5, instance 6, firmness 7.
            // Reordering these lines shifts every stored index.
            profileIndex = pManager.AddIntegerParameter("Profile Name", "Profile Name", "Index of the agent profile.", GH_ParamAccess.item, 1);
            // Velocity and acceleration use list access with no default and are not marked
            // optional, so Grasshopper reports them as missing when unwired.
            freeVelocityIndex = pManager.AddGenericParameter("Free Velocity", "Free Velocity", "Level set of free walking velocities.", GH_ParamAccess.list);
            freeAccelerationIndex = pManager.AddGenericParameter("Free Acceleration", "Free Acceleration", "Level set of free accelerations.", GH_ParamAccess.list);
            // The default range comes from the shared defaults, cast to double for the Interval
            // constructor.
            agentSizeIndex = pManager.AddIntervalParameter("Agent Size", "Agent Size", "Range of agent sizes.", GH_ParamAccess.item, new Interval((double)AgentTypeModelDefaultParameters.MinAgentSize, (double)AgentTypeModelDefaultParameters.MaxAgentSize));
            agentNameIndex = pManager.AddTextParameter("Agent Name", "Agent Name", "Name of the agent type.", GH_ParamAccess.item, "Agent");

            agentColorIndex = pManager.AddGenericParameter("Agent Color", "Agent Color", "Optional input.", GH_ParamAccess.item);
            // Optional can only be set after adding, through the index the Add call just returned.
            pManager.get_Param(agentColorIndex).Optional = true;
            agentInstanceIndex = pManager.AddGenericParameter("Agent Instance", "Agent Instance", "Optional input.", GH_ParamAccess.item);
            pManager.get_Param(agentInstanceIndex).Optional = true;
            firmnessIndex = pManager.AddIntegerParameter("Firmness", "Firmness", "Firmness parameter.", GH_ParamAccess.item, 88);

            units = GetUnits();

            // Runs over every registered input, here indices 0 to 7, so each input wire draws
            // faint.
            for (int ak = 0; ak < pManager.ParamCount; ak++)
            {
                pManager.get_Param(ak).WireDisplay = GH_ParamWireDisplay.faint;
            }
        }

        // Override for RegisterOutputParams method
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            agentTypeIndex = pManager.AddGenericParameter("Agent Type", "Agent Type", "The constructed agent type.", GH_ParamAccess.item);
        }

        // Override for BeforeSolveInstance method
        protected override void BeforeSolveInstance()
        {
            Message = GetVersion();

            Shared.SetVisibility("PED.Melvofen_Network", "true");
            units = GetUnits();
        }

        // Override for AfterSolveInstance method
        protected override void AfterSolveInstance()
        {
            // The base implementation runs first, then the visibility call.
            base.AfterSolveInstance();
            Shared.SetVisibility("PED.Melvofen_Network_Done", "false");
        }

        // Keywords used to find the component
        public override IEnumerable<string> Keywords
        {
            get
            {
                // Search terms are lowercase.
                return new string[] { "melvofen", "ped" };
            }
        }

        // Exposure of the component in its tab
        public override GH_Exposure Exposure => GH_Exposure.secondary;

        // Fetch icon for the component from the project resources
        protected override Bitmap Icon => BellaNex.Properties.Resources.aa;

        // Overriding setting a new unique ID for the component
        public override Guid ComponentGuid => new Guid("C7B98B06-7ABB-42B4-8ED0-B8446B78AEB9");
    }
}
