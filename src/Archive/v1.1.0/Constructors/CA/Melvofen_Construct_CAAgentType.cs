/*
 * Defines a deprecated Grasshopper component that declares the inputs for a CA agent type:
 * neighborhood dimension, radius limits, optional scaling and clearance, two weight lists and a
 * text ID. It also declares one generic output. Registration stores each parameter's returned
 * index in a field, so other code can refer to parameters through these fields. The constructor
 * and the pre- and post-solve hooks handle debug setup, logging and the version and unit text
 * shown on the component.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using BellaNex.Defaults.Network;
using BellaNex.Archive.v1._1._0.Templates;
using BellaNex.Obstacles;
using BellaNex.Archive.v1._1._0.UIUX;
using BellaNex.Components.Network;

namespace BellaNex.Archive.v1._1._0.Constructors.CA
{
    [Obsolete("This component is deprecated and will be removed in a future version. Please use the Construct Agent Type component instead.")]
    public class ConstructCAAgentType : Melvofen_ComponentTemplate
    {
        /// <summary>
        /// Each index field holds the position returned when its parameter was registered, not the
        /// position of the field in this list.
        /// </summary>
        int dimensionIndex;
        int minAgentRadiusIndex;
        int radiusRangeIndex;
        int scalingFactorIndex;
        int clearanceDistanceIndex;
        int agentWeightsIndex;
        int valueWeightsIndex;
        int aIndex;
        int agentTypeParametersIndex;


        public ConstructCAAgentType()
          : base("Construct CA Agent Type", //Name
                "CAAgent", //NickName
                "Constructor for Cellular Automata (CA) Dynamic Exploration simulation agents.", //Description
                "Melvofen", //Category
                "Agent Constructors") //SubCategory
        {
            // In debug mode the instance is assigned to SharedLogger._Component, so each newly
            // constructed component overwrites the one stored before it.
            if (MelvofenUI.DebugMode)
            {
                MelvofenUI.Show_DebugWarning();
                SharedLogger._Component = this;
            }
            // Passing false marks the solution expired without asking Grasshopper to recompute
            // immediately.
            if (MelvofenUI.DebugAutoComputeComponents) ExpireSolution(false);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            this.dimensionIndex = pManager.AddIntegerParameter("Dimension", "D", "Dimension of the Moore Neighborhood. 1 for Moore, 2 for Extended Moore.", GH_ParamAccess.item, 1);
            this.minAgentRadiusIndex = pManager.AddIntegerParameter("Minimum Agent Radius", "RMin", "Constricts the minimum radius a CA agent can have, when 'Agent Radius Range' = 0.", GH_ParamAccess.item, MelvofenD.Physics_AgentRadius);
            this.radiusRangeIndex = pManager.AddIntervalParameter("Agent Radius Range", "RRange", "Constricts the minimum and maximum radii a PED agent can have.", GH_ParamAccess.item, new Interval(0, 300));
            this.scalingFactorIndex = pManager.AddGenericParameter("Agent Scaling Factor", "SFactor", "Maximum scaling value allowed.", GH_ParamAccess.item);
            // Optional is set through Params.Input using the index just returned, so it must
            // follow its Add call; an unconnected scaling input is then not reported as missing.
            this.Params.Input[this.scalingFactorIndex].Optional = true;
            this.clearanceDistanceIndex = pManager.AddGenericParameter("Agent Clearance Distance", "C", "Minimum distance CA agent must maintain from others and environment.", GH_ParamAccess.item);
            this.Params.Input[this.clearanceDistanceIndex].Optional = true;
            // Value weights are registered before agent weights. With dimension 0, minimum radius
            // 1, range 2, scaling 3 and clearance 4, valueWeightsIndex becomes 5 and
            // agentWeightsIndex 6, which differs from the field declaration order.
            this.valueWeightsIndex = pManager.AddGenericParameter("Value Weighting", "VWeights", "List of number ranging from to 0-1, where all weighting values sum to 1, for discretionary value evaluation. \n 0 will mean that CA agent do not use DE (Discretionary Exploration) for motivation, while 1 means they solely do.\n Input either a static number, a list of numbers for each agent, or a matrix of CA agents by their value weights. If using an array of numbers, it should match the order of the agent types using this component, otherwise, using the default value of 0, or any negatives.", GH_ParamAccess.list);
            this.agentWeightsIndex = pManager.AddGenericParameter("Agent Weighting", "aWeights", "List of numbers ranging from 0-infinity where all weighting values sum to 1, for agent value evaluation. \n 0 will mean that CA agents do not use contextual weighting to evaluate the values of agents, while 1 means solely."
                + "\nInput either a static number, a list of numbers for each agent, or a matrix of CA agents by their value weights. If using an array of numbers, it should match the order of the agent types using this component, otherwise, using the default value of 0, or any negatives.", GH_ParamAccess.list);
            this.aIndex = pManager.AddTextParameter("Agent ID", "a", "Assigns an ID for an agent. This is only used for users to distinguish agent types in the final simulation. Otherwise, it is recomended to just leave as 0.", GH_ParamAccess.item, "0");
            // The loop runs after every Add call, so all eight inputs get faint wires; an input
            // registered below it would keep the default wire display.
            for (int i = 0; i < this.Params.Input.Count; i++)
            {
                pManager[i].WireDisplay = GH_ParamWireDisplay.faint;
            }
        }


        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // There is only one output, so agentTypeParametersIndex is 0.
            this.agentTypeParametersIndex = pManager.AddGenericParameter("Agent Type Parameters", "ATp", "Outputs a single constructed Agent Types' Parameters for CA agents.", GH_ParamAccess.item);
        }


        protected override void BeforeSolveInstance()
        {
            // Message is the text Grasshopper draws under the component; it is refreshed from
            // GetVersion before every solve.
            base.Message = GetVersion();
            statusText = GetUnits();

            SharedLogger.a("ConstructCAAgentType", "BeforeSolveInstance");
        }





        /// <summary>
        /// The base hook runs before the log entry, so the logger records the end of the solve
        /// after the template's own post-solve work.
        /// </summary>
        protected override void AfterSolveInstance()
        {
            base.AfterSolveInstance();
            SharedLogger.a("ConstructCAAgentType", "AfterSolveInstance");
        }






        public override IEnumerable<string> Keywords
        {
            get
            {
                // These two terms are what Grasshopper's search matches against for this
                // component.
                string[] item = new string[2] { "construct", "agent" };
                return item;
            }
        }

        /// <summary>
        /// Hidden exposure keeps the component off the toolbar, while definitions that already
        /// contain it can still load it.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        protected override Bitmap Icon => Properties.Resources.ResourceImage06;
        /// <summary>
        /// Saved definitions find this component by this fixed GUID, so changing it would break
        /// existing files that use it.
        /// </summary>
        public override Guid ComponentGuid => new Guid("c086395e-5dc4-46c1-8194-2d5a7b8067f0");
    }
}
