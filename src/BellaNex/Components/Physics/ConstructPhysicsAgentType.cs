using BellaNex.Infrastructure.Grasshopper;
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace BellaNex.Components.Physics;

public class ConstructPhysicsAgentType : Melvofen_ComponentTemplate
{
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

        pManager[_isGhostIndex].Optional = true;
        pManager[_groupSize].Optional = true;
        pManager[_modifiersIndex].Optional = true;
        pManager[_modifiersIndex].DataMapping = GH_DataMapping.Flatten;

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
        MessageLog.a("Physics Agent Type", "Before solve instance");
        PrepareBeforeSolveInstance(false);
    }
    protected override void AfterSolveInstance()
    {
        base.AfterSolveInstance();
        MessageLog.a("Physics Agent Type", "After solve instance");
    }
    #region Melvofen_Infrastructure
    public override IEnumerable<string> Keywords => new[] { "Physics", "Agent" };
    #endregion

    #region GH

    protected override Bitmap Icon => Properties.Resources.ResourceImage31;

    public override GH_Exposure Exposure => GH_Exposure.secondary;

    public override Guid ComponentGuid => new("3f6a2c1e-7b4d-4e8a-9c21-5d0b8e7f4a61");
    #endregion
}
