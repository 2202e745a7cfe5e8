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
using BellaNex.Agents;
using BellaNex.Models;
using BellaNex.Infrastructure.Network.PathGen;
using BellaNex.Infrastructure.Network.Utils;
using BellaNex.Analysis;
using BellaNex.Defaults.Network;
using Rhino;
using Rhino.Geometry;
using System.Drawing.Imaging;
using BellaNex.Infrastructure.Grasshopper;
using BellaNex.Infrastructure.Helpers;
using BellaNex.Infrastructure.Output;
using static BellaNex.Infrastructure.Network.Melvofen_Networking;
using GH_IO.Serialization;

namespace BellaNex.Components.Network
{
    /// <summary>
    /// Constructs a network of transition routes between different agent types.
    /// </summary>
    public class ConstructNetworkAgentType : Melvofen_ComponentTemplate
    {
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
            this.Key_Interval = pManager.AddIntervalParameter("Key Interval", "Key Interval", "Range of agent type indices to include in the network", GH_ParamAccess.item, new Interval(0, 59));
            this.Pedestrians_For_Salient_Estimation = pManager.AddIntegerParameter("Pedestrians for Salient Estimation", "Pedestrians for Salient Estimation", "Number of pedestrians to use for salient estimation", GH_ParamAccess.item, 1000);

            // List and multi-element access
            this.availableNetworks = pManager.AddGenericParameter("Agent Networks", "Agent Networks", "Agent networks from Melvofen_AGENTYPE or Melvofen_MERGE", GH_ParamAccess.list);
            this.transitionNetworks = pManager.AddGenericParameter("Transition Networks", "Transition Networks", "Transition networks from Melvofen_TRANS", GH_ParamAccess.list);
            this.networkIndex = pManager.AddGenericParameter("Index", "Index", "Index of the target network", GH_ParamAccess.item);
            this.networkTrigger = pManager.AddGenericParameter("Trigger", "Trigger", "Index of the target network", GH_ParamAccess.item);
            this.Weightable_Networks = pManager.AddGenericParameter("Weightable Networks", "Weightable Networks", "(Optional) Weightable networks from Melvofen_WEIGHT", GH_ParamAccess.list);
            pManager[this.networkIndex].Optional = true;
            pManager[this.networkTrigger].Optional = true;
            pManager[this.Weightable_Networks].Optional = true;
            pManager[this.Weightable_Networks].DataMapping = GH_DataMapping.Flatten;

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

        #endregion

        public override IEnumerable<string> Keywords
        {
            get
            {
                string[] array = new string[2];
                array[0] = "network path";
                array[1] = string.Empty;
                return array;
            }
        }

        public override GH_Exposure Exposure
        {
            get => GH_Exposure.primary;
        }


        protected override System.Drawing.Bitmap Icon => Properties.Resources.ResourceImage22;


        public override Guid ComponentGuid => new Guid("A7B8C9D0-E1F2-4567-890A-BCDEF0129273");
    }

}
