/*
 * Defines a Grasshopper component with four inputs (resolution, boundary geometry, an agent and an
 * optional network) and one output for a physics environment. Each registration call returns a
 * parameter index, which is kept in an int field. The constructor resets the shared solution flags
 * and makes this instance the shared component. Before each solve it logs and refreshes its
 * version message and units, and after each solve it logs again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using BellaNex.Properties;
using BellaNex.Templates;

namespace BellaNex.Constructors.Physics
{
    public class ConstructPhysicsEnvironment : Melvofen_ComponentTemplate
    {
        public ConstructPhysicsEnvironment() : base(
            "Physics", 
            "Physics", 
            "Construct a physics environment for Melvofen agents", 
            "Melvofen", 
            "Constructors")
        {
            // Placing a new component clears both shared solution flags and replaces the shared
            // _Component with this instance, so the most recently constructed component owns that
            // shared state.
            Melvofen_ComponentTemplate.Shared.SolutionStarted = false;
            Melvofen_ComponentTemplate.Shared.SolutionFinished = false;
            Melvofen_ComponentTemplate.Shared._Component = this;
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // The Add calls return input indices that are stored in the int fields; Resolution
            // defaults to 50.0 when nothing is connected.
            Res = pManager.AddNumberParameter("Resolution", "Resolution", "Associate Physics Resolution", GH_ParamAccess.item, 50.0);
            // List access, so every boundary item wired in arrives together in one solve.
            PhysicsBounds = pManager.AddGeometryParameter("Physics Boundary", "Physics Boundary",
                "add boundary for physics model", GH_ParamAccess.list);

            Agents = pManager.AddGeometryParameter("MelvofenAgents", "MelvofenAgents", "Melvofen Agent",
                GH_ParamAccess.item);

            Network = pManager.AddGenericParameter("Associated Network", "Associated Network", "Network for Agent-Physics", GH_ParamAccess.item);

            // Only the network input is marked optional; the other three stay required.
            pManager[Network].Optional = true;
            // Runs after all inputs are added so that every one of them, including Network, gets
            // faint wires.
            for (int i = 0; i < pManager.ParamCount; i++)
            {
                pManager[i].WireDisplay = GH_ParamWireDisplay.faint;
            }
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            PhysicsEnvSimulation = pManager.AddGenericParameter("PhysicsEnvironment", "PhysicsEnvironment",
                "Melvofen PhysicsEnvironment Item", GH_ParamAccess.item);
        }

        protected override void BeforeSolveInstance()
        {
            Melvofen_ComponentTemplate.Shared.Log("Physics", "Before solve");
            // Message is shown beneath the component on the canvas and is refreshed before each
            // solve.
            Message = GetVersion();
            Units = GetUnits();
        }

        protected override void AfterSolveInstance()
        {
            // The base logic runs before this component adds its own log entry.
            base.AfterSolveInstance();
            Melvofen_ComponentTemplate.Shared.Log("Check Value Lists as list is empty", "After solve");
        }

        #region Properties

        public override IEnumerable<string> Keywords => new[] {"Physics", "Agents" };

        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        protected override Bitmap Icon => Resources.ic_ok2;


        //custom component guid: make sure to alter this is you want to create a duplicate instance of this Pedsim component - otherwise,
        //you should be copy/pasting it directly in grasshopper
        public override Guid ComponentGuid => new Guid("{25567ce3-a742-4a3c-acd1-177b07565fcb}");
        #endregion


        // Physics

        private int Network;
        /// <summary>
        /// These hold parameter indices, not data, and are valid only after registration has run.
        /// </summary>
        private int PhysicsBounds;
        private int Agents;
        private int Res;

        private int PhysicsEnvSimulation;
    }
}
