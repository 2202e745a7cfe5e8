/*
 * Declares a Grasshopper component that gathers the inputs for a network-based agent simulation
 * and offers three outputs for downstream components. The constructor switches off two flags on
 * the shared ComponentState and points that state at this instance. The registration methods then
 * store each parameter's index in a field, so later code can reach inputs and outputs by position.
 * Before each solution the component refreshes its version message and unit multiplier and posts a
 * status pair; after the solution it posts a second pair through the same state object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper;
using Grasshopper.Kernel;
using BellaNex.CustomObjectClasses;
using BellaNex.Templates;
using BellaNex.DefaultParameters;
using BellaNex.Properties;
using Rhino.Geometry;
using BellaNex.Constructors.Network;
using Path = System.IO.Path;

namespace BellaNex.SimulationComponents.Network
{
    public class CompileNetworkSimulation : Melvofen_ComponentTemplate
    {
        /// <summary>
        /// Each index field holds the position the parameter manager returned, so it is only valid
        /// after RegisterInputParams or RegisterOutputParams has run.
        /// </summary>
        int _maxTripsIndex;
        
        int _simulationTimeoutIndex;
        
        int _maximumAgentSpawnIndex;
        
        int _allowMultiOutEdgesIndex;
        
        int _networkSetupsIndex;
        
        int _networkProgramsIndex;
        
        int _settingsIndex;
        
        int _agentIndex;
        
        int _spatialInfoIndex;
        
        public CompileNetworkSimulation() : base(ComponentName, ComponentName, ComponentSubCategory,Subject, ComponentDescription)
        {
            // Both flags start off, and the state object is pointed at this instance, before any
            // solve hook runs.
            ComponentState.IsStartSimulationParameter = false;
            ComponentState.IsSpatialInfoParameter = false;
            ComponentState._Component = this;
        }
        
        public override void CreateAttributes()
        {
            m_attributes = new Melvofen_ComponentAttributes_FullPreview(this);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Each Add call returns the new parameter's index, so the order of these calls fixes
            // the indices; with an empty manager this input gets 0 and the timeout, added last,
            // gets 5. The boolean and integer inputs carry defaults (false and 15), so they
            // deliver a value even when unwired.
            _allowMultiOutEdgesIndex = pManager.AddBooleanParameter("Allow Multiple Out-Edges", "Allow Multiple Out-Edges", "*VOLUME* // Allow Agents to choose from multiple outgoing Edges when passig a node (Distributed evenly, not chance based) // Default:  false", GH_ParamAccess.item, false);

            _networkSetupsIndex = pManager.AddGenericParameter("Network Setups", "Network Setups", "*LIST* // The Network Setups to be simulated.", GH_ParamAccess.list);
            
            _networkProgramsIndex = pManager.AddGenericParameter("Network Programs", "Network Programs", "*LIST* // The Programs placed on the Network.", GH_ParamAccess.list);
            
            // Generic, optional and without a default, so an unwired input yields no data, which
            // the description treats as unlimited trips; the timeout below follows the same
            // pattern.
            _maxTripsIndex = pManager.AddGenericParameter("Maximum Number of Trips", "Maximum Number of Trips", "*VOLUME* // Maximum number of trips Agents will take before despawning (renews only either on Goal arrival or during Transition). // Default: Infinite trips", GH_ParamAccess.item);
            pManager[_maxTripsIndex].Optional = true;

            _maximumAgentSpawnIndex = pManager.AddIntegerParameter("Target Agent Number", "Target Agent Number", "*VOLUME* // How many Agents should be in the Simulation at all times. If no Maximum Agent Spawns are given, the number of Agents will stabilize at this amount. // Default: 15", GH_ParamAccess.item, 15);
            
            _simulationTimeoutIndex = pManager.AddGenericParameter("Simulation Timeout", "Simulation Timeout", "*VOLUME* // Seconds Agents can live before being removed from Simulation. // Default: undefined (as long as the simulation exists)", GH_ParamAccess.item);
            pManager[_simulationTimeoutIndex].Optional = true;
            
            // Runs after all six inputs are added, so every input wire is drawn faint; an input
            // added below this loop would keep the default wire display.
            for (int i = 0; i < pManager.ParamCount; i++)
            {
                pManager[i].WireDisplay = GH_ParamWireDisplay.faint;
            }
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // Output indices are kept the same way as input ones; settings and spatial info are
            // single items, while agents go out as a list.
            _settingsIndex = pManager.AddGenericParameter(SettingsName, SettingsName, SettingDescription, GH_ParamAccess.item);
            
            _agentIndex = pManager.AddGenericParameter(AgentParameterName, AgentParameterName, AgentParameterDescription, GH_ParamAccess.list);
            
            _spatialInfoIndex = pManager.AddGenericParameter(SpatialParameterName, SpatialParameterName, SpatialParameterDescription, GH_ParamAccess.item);
        }

        protected override void BeforeSolveInstance()
        {
            Message = GetVersion();
            
            // The status pair is posted before every solution, and AfterSolveInstance posts its
            // own pair through the same call.
            ComponentState.ReportStatus("Required Files Not Found", "Melvofen's PedSim.exe - File was not found within your file directory. Confirm that Melvofen's PedSim.exe is present, or reinstall from V_Files to fix issues.");

            // The multiplier is read again on each solution rather than kept from construction, so
            // a change of document units takes effect on the next solve.
            UnitScaleMultiplier = GetUnits();
        }

        protected override void AfterSolveInstance()
        {
            // The base hook runs before the concluding status pair is posted.
            base.AfterSolveInstance();

            ComponentState.ReportStatus("Simulation Concluded. Time Steps: ", "Simulation Cancelled. To start, please set \n \"_Start\" to \"True\"");
        }
        
        public override IEnumerable<string> Keywords {
            get
            {
                var keywords = new[] { "melvofen", "ped" };
                return keywords;
            } 
        }

        public override GH_Exposure Exposure => GH_Exposure.primary;
        
        protected override Bitmap Icon =>
            Resources.main_compile_network;
        
        public override Guid ComponentGuid =>
            new Guid("d250ef5b-3093-4af2-8708-0fcfcfacd1c0");
    }
}
