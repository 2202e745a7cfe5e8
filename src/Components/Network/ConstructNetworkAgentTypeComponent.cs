/*
 * Grasshopper component that reads agent types and transition path networks, keeps the first agent
 * type of each name whose list position falls inside the key interval, and asks each eligible
 * network for a weighted path for every gate-to-target pair of those types. Found routes are
 * summarised with their node count and polyline length into one multi-line status string on the
 * single output, and pairs without a route are counted into a warning. Registration stores each
 * parameter's index in a field, and SolveInstance reads and writes data through those fields, so
 * registration must run before any solve.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;
using Eto.Drawing;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.GUI.HTML;
using Grasshopper.GUI.Canvas;
using BellaNex.Defaults.Network;
using BellaNex.Domain.Common;
using BellaNex.Domain.Network;
using Rhino;
using Rhino.Geometry;
using System.Drawing.Imaging;
using BellaNex.Infrastructure.Grasshopper;
using GH_IO.Serialization;

namespace BellaNex.Components.Network
{
    /// <summary>
    /// Constructs a network of transition routes between different agent types.
    /// </summary>
    public class ConstructNetworkAgentType : Melvofen_ComponentTemplate
    {
        /// <summary>
        /// Each of these fields holds the index that pManager returned when the matching parameter
        /// was registered, and is passed to DA.GetData, GetDataList or SetData.
        /// </summary>
        private int networkModifier;
        private int Key_Interval;
        private int Pedestrians_For_Salient_Estimation;
        private int availableNetworks;
        private int transitionNetworks;
        private int networkIndex;
        private int networkTrigger;
        private int Weightable_Networks;
        private int networks;

        #region Registration

        public ConstructNetworkAgentType()
            : base(
                   "Construct Network Agent Type",
                   "Construct Network Agent Type",
                   "Constructs transition routes between all unique agent types in the network. This should be the last network construction component before running the simulation.",
                   "Melvofen",
                   "Networking"
                   )
        {
            InitializeComponentState(false, false);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Single-element inputs
            this.networkModifier = pManager.AddTextParameter("Modifier", "Modifier", "Modifier to apply from the Melvofen_WEIGHT component", GH_ParamAccess.item, string.Empty);
            // The default interval 0 to 59 matches the fallback set in SolveInstance; both ends
            // are compared inclusively against list positions of the agent types.
            this.Key_Interval = pManager.AddIntervalParameter("Key Interval", "Key Interval", "Range of agent type indices to include in the network", GH_ParamAccess.item, new Interval(0, 59));
            this.Pedestrians_For_Salient_Estimation = pManager.AddIntegerParameter("Pedestrians for Salient Estimation", "Pedestrians for Salient Estimation", "Number of pedestrians to use for salient estimation", GH_ParamAccess.item, 1000);

            // List and multi-element access
            this.availableNetworks = pManager.AddGenericParameter("Agent Networks", "Agent Networks", "Agent networks from Melvofen_AGENTYPE or Melvofen_MERGE", GH_ParamAccess.list);
            this.transitionNetworks = pManager.AddGenericParameter("Transition Networks", "Transition Networks", "Transition networks from Melvofen_TRANS", GH_ParamAccess.list);
            this.networkIndex = pManager.AddGenericParameter("Index", "Index", "Index of the target network", GH_ParamAccess.item);
            this.networkTrigger = pManager.AddGenericParameter("Trigger", "Trigger", "Index of the target network", GH_ParamAccess.item);
            this.Weightable_Networks = pManager.AddGenericParameter("Weightable Networks", "Weightable Networks", "(Optional) Weightable networks from Melvofen_WEIGHT", GH_ParamAccess.list);
            // When Index is left unwired, SolveInstance keeps targetIndex at -1 and searches every
            // transition network.
            pManager[this.networkIndex].Optional = true;
            pManager[this.networkTrigger].Optional = true;
            pManager[this.Weightable_Networks].Optional = true;
            // Flatten mapping collapses any data tree on this input into a single list before
            // solving.
            pManager[this.Weightable_Networks].DataMapping = GH_DataMapping.Flatten;

            // This loop must come after every Add call above so that each input gets the faint
            // wire display.
            for (int idx = 0; idx < pManager.ParamCount; idx++)
            {
                pManager[idx].WireDisplay = GH_ParamWireDisplay.faint;
            }
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // Networks
            this.networks = pManager.AddGenericParameter("Status", "Status", "Status of the network construction", GH_ParamAccess.item);
        }
        protected override void BeforeSolveInstance()
        {
            MessageLog.Write("ConstructNetworkAgentType", "BeforeSolveInstance");
            this.PrepareBeforeSolveInstance(false);
        }

        protected override void AfterSolveInstance()
        {
            MessageLog.Write("ConstructNetworkAgentType", "AfterSolveInstance");
            base.AfterSolveInstance();
        }

        /// <summary>
        /// Looks up the route from every gate to every target of each unique agent type (by name, within the key interval)
        /// on the transition networks (all of them, or the one at the given index) and reports them as the status.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // This fallback stays in effect if Key Interval yields no data, because the GetData
            // result below is not checked.
            Interval keyInterval = new Interval(0, 59);
            List<Melvofen_Network_AgentType> agentTypes = new List<Melvofen_Network_AgentType>();
            List<Melvofen_PathNetwork> pathNetworks = new List<Melvofen_PathNetwork>();
            // -1 means no index was supplied; any negative value leads to all networks being
            // searched.
            int targetIndex = -1;

            DA.GetData(this.Key_Interval, ref keyInterval);
            // If either list input cannot be read, solving stops without a message and the output
            // stays unset.
            if (!DA.GetDataList(this.availableNetworks, agentTypes)) return;
            if (!DA.GetDataList(this.transitionNetworks, pathNetworks)) return;
            DA.GetData(this.networkIndex, ref targetIndex);

            // Stops when the list is empty or holds no non-null agent type.
            if (!ValueChecks.HasItems(agentTypes) || !ValueChecks.ContainsNonNull(agentTypes))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Agent Networks contain no valid agent type.");
                return;
            }
            if (!ValueChecks.HasItems(pathNetworks) || !ValueChecks.ContainsNonNull(pathNetworks))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Transition Networks contain no valid path network.");
                return;
            }
            // Only the upper bound is checked here, since negative indices are handled as "all
            // networks" in the route loop.
            if (targetIndex >= pathNetworks.Count)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Index lies outside the transition networks.");
                return;
            }

            List<Melvofen_Network_AgentType> uniqueTypes = new List<Melvofen_Network_AgentType>();
            HashSet<string> names = new HashSet<string>();
            for (int i = 0; i < agentTypes.Count; i++)
            {
                // Names outside the interval never reach names.Add, so they reserve nothing; null
                // names count as empty, so all unnamed types merge into one. Example: names A, B,
                // A, C with interval 1 to 3 keep B, A (position 2) and C.
                if (i >= keyInterval.Min && i <= keyInterval.Max && names.Add(agentTypes[i]._Name ?? string.Empty))
                    uniqueTypes.Add(agentTypes[i]);
            }

            List<string> routes = new List<string>();
            int missing = 0;
            for (int n = 0; n < pathNetworks.Count; n++)
            {
                // With a valid index set, every other network is skipped.
                if (targetIndex >= 0 && n != targetIndex) continue;
                Melvofen_PathNetwork network = pathNetworks[n];
                // Networks without adjacency are skipped entirely, so their pairs are neither
                // searched nor counted as missing.
                if (network.Adjacency == null || network.Adjacency.Count == 0) continue;

                foreach (Melvofen_Network_AgentType agentType in uniqueTypes)
                {
                    // Null gate or target lists are treated as empty and produce no pairs.
                    foreach (Melvofen_Network_Program gate in agentType._Gates ?? new List<Melvofen_Network_Program>())
                    {
                        foreach (Melvofen_Network_Program target in agentType._Targets ?? new List<Melvofen_Network_Program>())
                        {
                            // Each pair is searched once per eligible network: 2 gates and 3
                            // targets on 2 networks give 12 searches.
                            List<Point3d> route = network.FindWeightedPath(gate._Location, target._Location);
                            // An empty result means no path was found; a pair that fails on two
                            // networks adds 2 to missing.
                            if (route.Count == 0)
                            {
                                missing += 1;
                                continue;
                            }

                            // Length of the polyline through the route points in order.
                            double length = new PolylineCurve(route).GetLength();

                            // The length keeps at most two decimals, so 12.3456 prints as 12.35
                            // and 10 as 10.
                            routes.Add($"{agentType._Name}: '{gate._Name}' -> '{target._Name}' on network {n}: {route.Count} nodes, length {length:0.##}");
                        }
                    }
                }
            }

            if (missing > 0)
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"{missing} gate/target pairs have no route on the transition networks.");

            // The status is set even when no route was found, giving a header with 0 routes; each
            // found route follows on its own line.
            string status = $"Transition routes: {uniqueTypes.Count} unique agent types, {routes.Count} routes";
            foreach (string route in routes)
                status += "\n" + route;

            DA.SetData(this.networks, status);
        }

        #endregion

        /// <summary>
        /// Search terms Grasshopper offers when users look this component up by name.
        /// </summary>
        public override IEnumerable<string> Keywords
        {
            get
            {
                string[] keywords = new string[2];
                keywords[0] = "network path";
                keywords[1] = string.Empty;
                return keywords;
            }
        }

        public override GH_Exposure Exposure
        {
            get => GH_Exposure.primary;
        }


        /// <summary>
        /// Icon drawn on the component and in the toolbar.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.ResourceImage22;


        /// <summary>
        /// A fixed GUID lets Grasshopper recognise this component type in saved definitions, so it
        /// must not change.
        /// </summary>
        public override Guid ComponentGuid => new Guid("A7B8C9D0-E1F2-4567-890A-BCDEF0129273");
    }

}
