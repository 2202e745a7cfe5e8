/*
 * Grasshopper component that reads a name, an interval, an integer, two lists of physics programs
 * and optional modifiers, checks them and emits one Melvofen_Physics_AgentType per solve.
 * RegisterInputParams stores each parameter's position in the index fields, and SolveInstance
 * reads data only through those fields, so the two must stay in step. A missing required input
 * ends the solve with no output and no message, while a failed check ends it with an error
 * message. Modifiers are sorted by runtime type into default objects and rulesets before
 * construction, and each solve is bracketed by log entries.
 */
using BellaNex.Infrastructure.Grasshopper;
using BellaNex.Defaults.Physics;
using BellaNex.Domain.Common;
using BellaNex.Domain.Physics;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace BellaNex.Components.Physics;

public class ConstructPhysicsAgentType : Melvofen_ComponentTemplate
{
    /// <summary>
    /// Positions returned by the parameter managers; every read in SolveInstance goes through
    /// these, so registration order can change without breaking the reads.
    /// </summary>
    private int _nameIndex;
    private int _maxFpsIndex;
    private int _maxNearbyIndex;
    private int _physicsIndex;
    private int _attributesIndex;
    private int _isGhostIndex;
    private int _groupSize;
    private int _modifiersIndex;
    private int _outIndex;

    public ConstructPhysicsAgentType()
        : base("Physics Agent Type",
                "Physics Agent Type",
                "Create and customize physics agents for pedestrian flow simulations.",
                General.Melvofen, MelvofenCategory.Physics)
    {
        InitializeComponentState(false, false);
    }
    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
        _nameIndex = pManager.AddTextParameter(
            "AgentTypeName",
            "AgentTypeName",
            "Specifies the name of the physics agent type identified by its guid.",
            GH_ParamAccess.item,
            "PhysicsAgentType");

        // The default interval is built from two ConstantSource values; SolveInstance still
        // rejects any interval that is not increasing and within 0 to 1.
        _maxFpsIndex = pManager.AddIntervalParameter("MaxFPS",
            "MaxFPS",
            "Maximum FPS interval. Controls the fastest possible update rate of the simulator.\nLower values enable faster simulations but are more computationally demanding.",
            GH_ParamAccess.item,
            new Interval(ConstantSource.d(18), ConstantSource.d(59)));

        _maxNearbyIndex = pManager.AddIntegerParameter(
            "MaxNearby",
            "MaxNearby",
            "Specifies the maximum number of nearby agents to be considered in the pedestrian movement model. This parameter determines the neighborhood extent used for computing interactions between agents, influencing agents’ proximity-based behaviors. For example, in the Social Force Model (SFM), it governs how many neighboring agents are evaluated when applying social and overlapping forces, adjusting the computational complexity and realism of crowd simulations.",
            GH_ParamAccess.item,
            ConstantSource.a(85));

        // List access hands SolveInstance the whole branch at once; items are read as
        // Melvofen_Physics_Program, and an empty or all-null list ends the solve with an error.
        _physicsIndex = pManager.AddGenericParameter("PhysicsModel", "PhysicsModel",
            "The pedestrian movement model 'SFM' | 'CA'. Check Melvofen PhysicsModels in components library to learn more.",
            GH_ParamAccess.list);

        _attributesIndex = pManager.AddGenericParameter(
            "PhysicsModelAttributes",
            "PhysicsModelAttributes",
            "Connect the physic model properties customizer component here.",
            GH_ParamAccess.list);

        _isGhostIndex = pManager.AddGenericParameter("IsGhost",
            "IsGhost",
            "Optional agent setting.",
            GH_ParamAccess.item);

        _groupSize = pManager.AddGenericParameter(
            "GroupSize",
            "GroupSize",
            "Optional agent setting.",
            GH_ParamAccess.item);

        _modifiersIndex = pManager.AddGenericParameter(
            "Modifiers",
            "Modifiers",
            "Optional modifiers applied to the physics agent type.",
            GH_ParamAccess.list);

        // Only these three inputs may be left unconnected; the rest are required.
        pManager[_isGhostIndex].Optional = true;
        pManager[_groupSize].Optional = true;
        pManager[_modifiersIndex].Optional = true;
        // Flattening merges every branch of the Modifiers tree into one list, so modifiers from
        // all branches reach a single solve.
        pManager[_modifiersIndex].DataMapping = GH_DataMapping.Flatten;

        // ParamCount is read after all registrations, so the faint wire style reaches every input.
        for (int i = 0, upper = pManager.ParamCount; i < upper; ++i)
        {
            pManager[i].WireDisplay = GH_ParamWireDisplay.faint;
        }
    }

    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
        _outIndex = pManager.AddGenericParameter(
            "PhysicsAgentType", "PhysicsAgentType", "Melvofen physics agent type", GH_ParamAccess.item);
    }
    protected override void BeforeSolveInstance()
    {
        MessageLog.Log("Physics Agent Type", "Before solve instance");
        PrepareBeforeSolveInstance(false);
    }
    protected override void SolveInstance(IGH_DataAccess DA)
    {
        // Placeholders only; each is overwritten when its GetData call succeeds.
        string name = string.Empty;
        Interval sociability = new Interval();
        int count = 0;
        List<Melvofen_Physics_Program> gates = new List<Melvofen_Physics_Program>();
        List<Melvofen_Physics_Program> targets = new List<Melvofen_Physics_Program>();
        List<IGH_Goo> modifierItems = new List<IGH_Goo>();

        if (!DA.GetData(_nameIndex, ref name)) return;
        // The MaxFPS interval lands here and is then range-checked and passed to the agent type
        // constructor as its sociability interval.
        if (!DA.GetData(_maxFpsIndex, ref sociability)) return;
        // The MaxNearby value lands here and must be positive to pass the later check.
        if (!DA.GetData(_maxNearbyIndex, ref count)) return;
        // programs: the first list holds the gates (entries), the second the targets
        if (!DA.GetDataList(_physicsIndex, gates)) return;
        if (!DA.GetDataList(_attributesIndex, targets)) return;
        // The result is ignored: with no modifiers the list stays empty and both defaults fall
        // back to new objects built from ModelUnits.
        DA.GetDataList(_modifiersIndex, modifierItems);

        // modifiers: defaults that replace the unit defaults, and rulesets (IsGhost and GroupSize have no field in the agent type)
        List<object> modifiers = modifierItems.Where(item => item != null).Select(item => item.ScriptVariable()).ToList();
        // With several BehaviorDefaults connected, only the first in flattened order is used.
        Melvofen_Physics_BehaviorDefaults behaviorDefaults = modifiers.OfType<Melvofen_Physics_BehaviorDefaults>().FirstOrDefault() ?? new Melvofen_Physics_BehaviorDefaults(ModelUnits);
        Melvofen_Physics_SociabilityDefaults sociabilityDefaults = modifiers.OfType<Melvofen_Physics_SociabilityDefaults>().FirstOrDefault() ?? new Melvofen_Physics_SociabilityDefaults(ModelUnits);
        // Every ruleset is kept in input order; modifiers of any other type are ignored.
        List<Melvofen_Ruleset> rulesets = modifiers.OfType<Melvofen_Ruleset>().ToList();

        // Checks run in this order and stop at the first failure, so at most one error appears per
        // solve.
        if (!ValueChecks.HasText(name))
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No name assigned to the agent type.");
            return;
        }
        if (!ValueChecks.IsPositive(count))
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The agent count must be greater than zero.");
            return;
        }
        // A list whose items are all null fails too, for example two empty entries giving [null,
        // null].
        if (!ValueChecks.HasItems(gates) || !ValueChecks.ContainsNonNull(gates))
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "PhysicsModel must hold the physics programs the agents start from.");
            return;
        }
        if (!ValueChecks.HasItems(targets) || !ValueChecks.ContainsNonNull(targets))
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "PhysicsModelAttributes must hold the physics programs the agents walk to.");
            return;
        }
        // For example [0.2, 0.8] passes, [0.8, 0.2] fails the ordering check and [0.2, 1.5] fails
        // the range check.
        if (!ValueChecks.IsWithinUnitRange(sociability) || !ValueChecks.IsOrdered(sociability))
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The sociability interval must be increasing and within 0 to 1.");
            return;
        }

        // The gate and target lists are passed as read, including any null entries that sit beside
        // non-null ones.
        Melvofen_Physics_AgentType agentType = new Melvofen_Physics_AgentType(name, sociability, count, gates, targets, behaviorDefaults, sociabilityDefaults, rulesets);

        // a journey length below zero means: all targets
        if (agentType._JourneyLength < 0)
            agentType._JourneyLength = targets.Count;

        // Output is set only after every check has passed, so a failed solve leaves this output
        // empty.
        DA.SetData(_outIndex, agentType);
        MessageLog.Log("Physics Agent Type", "Agent type created");
    }

    protected override void AfterSolveInstance()
    {
        // The base handling runs before the log entry, so the entry marks the end of the whole
        // solve cycle.
        base.AfterSolveInstance();
        MessageLog.Log("Physics Agent Type", "After solve instance");
    }
    #region Melvofen_Infrastructure
    public override IEnumerable<string> Keywords => new[] { "Physics", "Agent" };
    #endregion

    #region GH

    protected override Bitmap Icon => Properties.Resources.ResourceImage31;

    public override GH_Exposure Exposure => GH_Exposure.secondary;

    /// <summary>
    /// Grasshopper matches saved component instances by this fixed identifier; changing it breaks
    /// documents that already contain the component.
    /// </summary>
    public override Guid ComponentGuid => new("3f6a2c1e-7b4d-4e8a-9c21-5d0b8e7f4a61");
    #endregion
}
