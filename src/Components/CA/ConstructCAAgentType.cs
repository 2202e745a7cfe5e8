/*
 * Grasshopper component that turns a UID, a list of target CA programs, a wayfinding interval,
 * group values and optional nodes into one CA agent type on its single output. RegisterInputParams
 * and RegisterOutputParams store each parameter's index in a field, and SolveInstance reads and
 * writes data through those indices. SolveInstance checks the inputs first and stops with a
 * runtime error before anything is built if a check fails. The agent's gates come from the nodes
 * when any are given, and otherwise from a copy of the targets.
 */
using Grasshopper.Kernel;
using BellaNex.Components;
using BellaNex.Defaults.CA;
using BellaNex.Domain.CA;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using BellaNex.Infrastructure.Grasshopper;


namespace BellaNex.Components.CA
{
    /// <summary>
    /// Compose
    /// Description:
    /// Generic agent type for CA simulation
    /// </summary>
    public class ConstructCAAgentType : Melvofen_ComponentTemplate
    {
        /// <summary>
        /// Input Parameters
        /// </summary>
        private int _UID;
        /// <summary>
        /// These fields hold the indices returned by the parameter managers, so they are only valid
        /// after registration has run and must match the order of the Add calls.
        /// </summary>
        private int _wayfinding;
        private int _replan_setting;
        private int _target;
        private int _cost;
        private int _nodes;
        private int _map;
        private int _group;
        private int _ghParamOut_AgentType;
        public ConstructCAAgentType()
        : base(name: "Create CA Agent", nickname: "CAAgent", description: "Create a generic agent for CA simulation",
          category: Melvofen_Wordings.Melvofen, subcategory: Melvofen_Wordings.Construct)
        {
            InitializeComponentState(false, false);
        }

        /// <summary>
        /// Register all input parameters:
        /// Required: UID, Target, Group
        /// Optional: Cost, Map, Nodes
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // The UID defaults to 0, so an unconnected UID input still yields a value for GetData.
            _UID = pManager.AddIntegerParameter("UID", "UID", "Unique identifier for the agent", GH_ParamAccess.item, 0);
            _target = pManager.AddGenericParameter("Target Location", "Target","The end location of the agent", GH_ParamAccess.list);
            _cost = pManager.AddGenericParameter("Cost Matrix", "Cost", "Optional, assign the environment cost", GH_ParamAccess.item);
            _map = pManager.AddGenericParameter("Clone CA Map", "Map", "Optional, clone the exit signage", GH_ParamAccess.item);
            _wayfinding = pManager.AddIntervalParameter("Wayfinding", "Wayfinding","Wayfinding performance, default as 1-1", GH_ParamAccess.item, new Interval(1, 1));
            // Replanning defaults to "more accurate" when the input is left empty.
            _replan_setting = pManager.AddTextParameter("Replan settings", "Replan", "Optional, Trigger setting of replaning in 5 options:['more accurate', 'more stable', 's-restricted', 'f-restricted', 'ss-restricted', 'sf-restricted', 'fs-restricted', 'ff-restricted']", GH_ParamAccess.item, "more accurate");
            _group = pManager.AddGenericParameter("Social force group", "Group", "Group parameters (count, rigid, speed_deviation, tendency)", GH_ParamAccess.list);
            _nodes = pManager.AddGenericParameter("Node List", "Nodes", "Optional, Navigatable nodes", GH_ParamAccess.list);
            

            // Mark optional parameters
            pManager[_nodes].Optional = true;
            // Cost and Map are marked optional alongside Nodes, so Grasshopper does not flag them
            // when they are unconnected.
            pManager[_cost].Optional = true;
            pManager[_map].Optional = true;

            // Draw all input wires faint
            for (int i = 0; i < pManager.ParamCount; i++)
                pManager[i].WireDisplay = GH_ParamWireDisplay.faint;

            // Set nodes as list mapping
            pManager[_nodes].DataMapping = GH_DataMapping.Flatten;
        }

        /// <summary>
        /// Register all output parameters
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // The output index is kept so SolveInstance can publish the agent with SetData.
            this._ghParamOut_AgentType = pManager.AddGenericParameter(Melvofen_Component.CAAgent, Melvofen_CA_Wordings.CAAgent, "Agent stream", GH_ParamAccess.item);
        }

        /// <summary>
        /// Handle pre-computation tasks
        /// </summary>
        protected override void BeforeSolveInstance()
        {
            // The Grasshopper document is not cached for this component.
            PrepareBeforeSolveInstance(cacheGrasshopperDocument: false);
            MessageLog.Write("", "");
        }

        /// <summary>
        /// Build the CA agent type: UID names it, the target locations are its targets, the nodes its gates
        /// (else agents enter at the targets), the wayfinding performance its awareness and the first group value its count
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            int uid = 0;
            List<Melvofen_CA_Program> targets = new List<Melvofen_CA_Program>();
            Interval wayfinding = new Interval(1, 1);
            List<double> group = new List<double>();
            List<Melvofen_CA_Program> nodes = new List<Melvofen_CA_Program>();

            // If the UID or the targets cannot be read, the method returns early and the output
            // stays empty for this solve.
            if (!DA.GetData(_UID, ref uid)) return;
            if (!DA.GetDataList(_target, targets)) return;
            // The return values of these reads are ignored: a failed read keeps the defaults,
            // which are a 1-1 wayfinding interval, an empty group list and an empty node list.
            DA.GetData(_wayfinding, ref wayfinding);
            DA.GetDataList(_group, group);
            DA.GetDataList(_nodes, nodes);

            // Rejects a target list that is empty or that holds only nulls.
            if (!ValueChecks.HasItems(targets) || !ValueChecks.ContainsNonNull(targets))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Target Location must hold CA programs.");
                return;
            }
            // Count is checked first so that reading group[0] cannot fail. The cast truncates, so
            // 2.7 becomes 2 agents, while 0.9 becomes 0 and is rejected.
            if (group.Count == 0 || !ValueChecks.IsPositive((int)group[0]))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Group must start with the agent count, greater than zero.");
                return;
            }
            // Each failed check adds one error and returns, so later checks are skipped and no
            // agent is emitted.
            if (!ValueChecks.IsOrdered(wayfinding))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Wayfinding must be an increasing interval.");
                return;
            }

            // The behaviour defaults are scaled to the model units, and then their awareness is
            // replaced by the wayfinding interval.
            Melvofen_CA_BehaviorDefaults behaviorDefaults = new Melvofen_CA_BehaviorDefaults(ModelUnits);
            behaviorDefaults._Awareness = wayfinding;

            // UID 7 becomes the name "7". When no nodes are given, the gates are a new list
            // holding the same programs as the targets, so the two lists are separate objects that
            // share their items.
            Melvofen_CA_AgentType agentType = new Melvofen_CA_AgentType(uid.ToString(), default(Interval), (int)group[0],
                nodes.Count > 0 ? nodes : new List<Melvofen_CA_Program>(targets), targets,
                behaviorDefaults, new Melvofen_CA_SociabilityDefaults(ModelUnits));

            // A single agent type is sent out as one item.
            DA.SetData(_ghParamOut_AgentType, agentType);
        }

        /// <summary>
        /// Handle post-computation tasks
        /// </summary>
        protected override void AfterSolveInstance()
        {
            // The base post-solve step runs before the message log is written.
            base.AfterSolveInstance();
            MessageLog.Write("", "");
        }

        /// <summary>
        /// Keywords
        /// </summary>
        public override IEnumerable<string> Keywords => new string[] { "create", "agent" };

        /// <summary>
        /// Exposure
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.secondary;

        /// <summary>
        /// Icon
        /// </summary>
        protected override Bitmap Icon => Properties.Resources.ResourceImage06;

        /// <summary>
        /// GUID
        /// </summary>
        public override Guid ComponentGuid => new Guid("39F8FBEC-88AA-489C-A6F0-DECCC701500C");
    }
}
