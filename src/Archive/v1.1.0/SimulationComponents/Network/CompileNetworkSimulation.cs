/*
 * Grasshopper component that declares the inputs for a network simulation (seed, population
 * archetypes, weightings, starting networks, a run toggle and an optional map vector) and three
 * outputs (compiled parameters, insights and CSV boundaries). The register methods store the index
 * that each Add call returns in a field, so other code can refer to a parameter by field rather
 * than by a fixed number. BeforeSolveInstance refreshes the status text and message and logs
 * before each solve, and AfterSolveInstance logs after the base class finishes. The class is
 * marked obsolete and hidden from the toolbar.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Runtime.InteropServices;
using System.Windows;
using System.Xml.Serialization;

using Rhino;
using Rhino.UI;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Display;
using Grasshopper;
using Grasshopper.Documentation;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Special;
using Grasshopper.GUI.Canvas;
using Grasshopper.GUI.Gradient;

using Plane = Rhino.Geometry.Plane;

using BellaNex.Defaults.Network;
using BellaNex.Properties;
using BellaNex.Archive.v1._1._0.Templates;
using BellaNex.Archive.v1._1._0.DefaultParameters;
using BellaNex.Archive.v1._1._0.CustomObjectClasses;
using BellaNex.Archive.v1._1._0.FrontEndUI;
using BellaNex.Archive.v1._1._0.MelvofenGrasshopperAttributes;
using BellaNex.Archive.v1._1._0.MelvofenGrasshopperAttributes.NetworkPhysics;
using BellaNex.Archive.v1._1._0.Interfaces;
using BellaNex.Archive.v1._1._0.UIUX;
using BellaNex.Archive.v1._1._0.Utilities;
using BellaNex.Components.Network;

using static BellaNex.Archive.v1._1._0.Templates.Melvofen_ComponentTemplate;

namespace BellaNex.Archive.v1._1._0.SimulationComponents.Network

{
    /// <summary>
    /// The Obsolete attribute only warns code that references this class, while the hidden exposure
    /// below keeps the component off the toolbar so that only existing definitions still load it.
    /// </summary>
    [Obsolete("This component is deprecated and will be removed in a future version. Please use the Compile Simulation component instead.")]
    public class CompileNetworkSimulation : Melvofen_ComponentTemplate
    {
        //Declaring Variables
        private int runSimulationIndex;
        /// <summary>
        /// Each index field holds the position that Grasshopper assigned when the parameter was
        /// registered, so the fields are only valid after RegisterInputParams and
        /// RegisterOutputParams have run.
        /// </summary>
        private int populationArchetypesIndex;
        private int startingNetworksIndex;
        private int networkWeightingsIndex;
        private int randomSeedIndex;
        private int mapUVMIndex;
        private int insightsIndex;
        private int boundariesIndex;
        private int compiledSimulationIndex;

        /// <summary>
        /// Initializes a new instance of the CompileNetworkSimulation class.
        /// </summary>
        public CompileNetworkSimulation()
      : base("Save Network Simulation Parameters", "Save...", "Combines all needed data and parameters to run a network simulation.", Backend.PluginName, Backend.CategoryNetwork2)
        {
            // The component registers itself with the template's static AssignComponent helper
            // when it is constructed.
            Melvofen_ComponentTemplate.AssignComponent(this);
        }

        public override void CreateAttributes()
        {
            // Grasshopper calls CreateAttributes to build the canvas attributes, and this override
            // replaces the default attributes with NetworkComponentAttributes.
            m_attributes = new NetworkComponentAttributes(this);
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {

            //Registering Input Parameters

            randomSeedIndex = pManager.AddIntegerParameter("Random Seed", "tn", "Random seed of the simulation.", GH_ParamAccess.item, 100);
            // The seed input above is added first and gets index 0 with a default of 100, so this
            // input is index 1; weightings, starting networks, run toggle and map vector follow as
            // indices 2 to 5.
            populationArchetypesIndex = pManager.AddGenericParameter("Population Genetic Archetypes", "Pop", "Collection of Population Archetypes", GH_ParamAccess.list);



            networkWeightingsIndex = pManager.AddGenericParameter("Network Weightings", "Δ", "The Various weightings of the influences at work in the network", GH_ParamAccess.item);
            startingNetworksIndex = pManager.AddGenericParameter("Starting Networks", "Nets", "The networks that the agents will initially be on.", GH_ParamAccess.list);
            runSimulationIndex = pManager.AddBooleanParameter("Run Simulation", "R", "Should the simulation be running?", GH_ParamAccess.item, false);

            mapUVMIndex = pManager.AddGenericParameter("Map Undirected Vector", "UVM", "The media for how to nudge people along a path", GH_ParamAccess.item);
            // The map vector input is looked up by its stored index and is the only input marked
            // optional, so the component can solve without it while every other input must be
            // supplied.
            pManager[mapUVMIndex].Optional = true;



            // The loop runs after all Add calls because it only visits the inputs registered so
            // far, and any input added later would keep the default wire display.
            for (int i = 0; i < pManager.ParamCount; i++)
            {
                pManager[i].WireDisplay = GH_ParamWireDisplay.faint;
            }

        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // Output indices follow registration order: compiled parameters 0, insights 1,
            // boundaries 2.
            compiledSimulationIndex = pManager.AddGenericParameter("Compiled Simulation Parameters", "CSim", "All the information for running a network simulation.", GH_ParamAccess.item);
            insightsIndex = pManager.AddGenericParameter("Melvofen Insights", "Ki", "Prerun data about the environment in the simulation to assist with calibration, etc.", GH_ParamAccess.item);
            boundariesIndex = pManager.AddGenericParameter("Csv Boundaries", "Boundaries", "A 2D CSV file with headers for the boundaries of the simulation.  Only gets exported on the first frame or the run condition toggles to true", GH_ParamAccess.list);
        }

        protected override void BeforeSolveInstance()
        {
            // The status text and message are refreshed before every solve, so a change in units
            // or version shows on the next run.
            statusText = GetUnits();
            Message = GetVersion();
            SharedLogger.Log("", "");
        }

        protected override void AfterSolveInstance()
        {
            // The base class handles its own after-solve step before this component writes its log
            // entry.
            base.AfterSolveInstance();
            SharedLogger.Log("", "");
        }

        #region Nickname
        /// <summary>
        /// These keywords give extra search terms for finding the component on the canvas.
        /// </summary>
        public override IEnumerable<string> Keywords => new[] { "run-network", "network sim" };
        #endregion

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Resources.ResourceImage24;

        #region Exposure
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        #endregion

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("f239e9be-6415-4598-a1ab-b011ca894df1");
    }
}
