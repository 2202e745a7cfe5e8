/*
 * Grasshopper component that gathers a network description text, a spawning-rate interval, a
 * boundary point, optional agent attributes and a flattened list of rulesets, checks them in a
 * fixed order, and outputs one Melvofen_Network_Program built from them. The parameter indices
 * captured during registration are the only link between RegisterInputParams, RegisterOutputParams
 * and SolveInstance. Progress goes to MessageLog from BeforeSolveInstance, SolveInstance and
 * AfterSolveInstance. Most failed checks report an error and return before construction, which
 * leaves the output unset for that solve.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using BellaNex.Defaults.Network;
using BellaNex.Domain.Common;
using BellaNex.Domain.Network;
using BellaNex.Infrastructure.Grasshopper;
using BellaNex.Properties;
using Rhino.Geometry;

namespace BellaNex.Components.Network;

public class ConstructNetworkProgram : Melvofen_ComponentTemplate
{
    /// <summary>
    /// These hold the indices returned by the parameter managers, and SolveInstance reads and
    /// writes through them instead of fixed positions, so reordering the registrations needs no
    /// other change.
    /// </summary>
    private int _networkDescriptionInput;
    private int _minMaxSpawningRangeInput;
    private int _boundariesInput;
    private int _attributesInput;
    private int _rulesetsInput;
    private int _programOutput;
    
    public override IEnumerable<string> Keywords => new[] { "network", "melvofen" };

    public override GH_Exposure Exposure => GH_Exposure.primary;

    protected override Bitmap Icon => Resources.ResourceImage29;

    /// <inheritdoc />
    public override Guid ComponentGuid => new("22a0c1c4-09a7-41ac-8bd3-b73301d78de1");

    public ConstructNetworkProgram() : base(
        "Melvofen Construct Network Program",
        "Melvofen Construct Network Program",
        "Constructs a network program",
        "Melvofen",
        "Network")
    {
        InitializeComponentState(false, false);
    }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
        // The empty default means an unconnected input still yields a value, so it skips the early
        // return in SolveInstance and reaches the text check instead.
        _networkDescriptionInput = pManager.AddTextParameter("Network Description", "Network Description",
            "The Network Description as a string.", GH_ParamAccess.item, "");

        // The default is the full 0 to 1 range that the description asks for.
        _minMaxSpawningRangeInput = pManager.AddIntervalParameter("Spawning Rate", "Spawning Rate", "The minimum and maximum spawning rate, within 0 to 1.",
            GH_ParamAccess.item, new Interval(0, 1));

        // There is no default here, so with nothing connected GetData fails and SolveInstance
        // returns without any runtime message.
        _boundariesInput = pManager.AddPointParameter("Boundaries Area", "Boundaries Area",
            "A rectangular area defining the maximum boundaries for the simulation.", GH_ParamAccess.item);

        _attributesInput = pManager.AddGenericParameter("Attributes", "Attributes", "Agent properties.",
            GH_ParamAccess.item);
        // When this is left unconnected, SolveInstance keeps the attribute defaults it builds from
        // the model units.
        pManager[_attributesInput].Optional = true;

        _rulesetsInput = pManager.AddGenericParameter("Rulesets", "Rulesets", "Rulesets applied to the network program.",
            GH_ParamAccess.list);
        pManager[_rulesetsInput].Optional = true;
        // Flattening merges a tree of rulesets into one list, so a single solve receives every
        // ruleset instead of running once per branch.
        pManager[_rulesetsInput].DataMapping = GH_DataMapping.Flatten;

        // The loop runs after all registrations, so it covers every input above.
        for (var i = 0; i < pManager.ParamCount; i++)
        {
            pManager[i].WireDisplay = GH_ParamWireDisplay.faint;
        }
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
        _programOutput = pManager.AddGenericParameter("Program Output", "Program Output", "A Melvofen Network program",
            GH_ParamAccess.item);
    }

    protected override void BeforeSolveInstance()
    {
        MessageLog.Write("Preparing network program construction.", "BeforeSolveInstance");
        PrepareBeforeSolveInstance(false);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
        MessageLog.Write("Reading network program inputs.", "ConstructNetworkProgram");
        
        var networkDescriptionInput = string.Empty;
        // A missing description ends the solve with only a log entry and no runtime message on the
        // canvas.
        if (!DA.GetData(_networkDescriptionInput, ref networkDescriptionInput))
        {
            MessageLog.Write("No network description received.", "ConstructNetworkProgram");
            return;
        }
        
        var spawningRateInput = new Interval();
        if (!DA.GetData(_minMaxSpawningRangeInput, ref spawningRateInput))
        {
            return;
        }
        
        var boundariesInput = new Point3d();
        if (!DA.GetData(_boundariesInput, ref boundariesInput))
        {
            return;
        }
        
        // The defaults are built before reading, so they stay in place when the optional
        // Attributes input provides nothing.
        var attributesInput = new Melvofen_Network_AttributesDefaults(ModelUnits);
        DA.GetData(_attributesInput, ref attributesInput);
        
        var rulesetsInput = new List<Melvofen_Ruleset>();
        // This input is optional, so with nothing connected the list simply stays empty.
        DA.GetDataList(_rulesetsInput, rulesetsInput);
        MessageLog.Write("Validating network program inputs.", "ConstructNetworkProgram");
        
        // Each of the next five checks returns on failure, so only the earliest one that fails is
        // reported.
        var navigationTarget = ValueChecks.HasText(networkDescriptionInput);
        
        //Validate Inputs
        if (!navigationTarget)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No Network description Input");
            return;
        }
        
        if (!ValueChecks.IsWithinUnitRange(spawningRateInput))
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Not a valid maximumSpawningRange.");
            return;
        }

        // An interval such as (0.8, 0.2) is rejected here even though both ends lie within 0 to 1,
        // because its minimum exceeds its maximum.
        if (!ValueChecks.IsOrdered(spawningRateInput))
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The minimum spawning rate must not exceed the maximum.");
            return;
        }

        if (!ValueChecks.IsValidPoint(boundariesInput))
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Not a valid Sink Zone Input.");
            return;
        }

        if (!ValueChecks.ContainsNonNull(rulesetsInput))
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The rulesets contain invalid entries.");
            return;
        }

        if (rulesetsInput.Count <= 0)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No rulesets were provided.");
        }

        MessageLog.Write("The minimum and maximum spawning rate in ms.", "ConstructNetworkProgram");
        MessageLog.Write("Constructing network program.", "ConstructNetworkProgram");

        // The program receives the interval and the boundary point exactly as read, plus either
        // the connected attributes or the unit-based defaults.
        var program = new Melvofen_Network_Program(networkDescriptionInput, spawningRateInput, boundariesInput,
            attributesInput, rulesetsInput);
        MessageLog.Write("Network program constructed.", "ConstructNetworkProgram");

        DA.SetData(_programOutput, program);
    }

    protected override void AfterSolveInstance()
    {
        // The template's after-solve work runs before the closing log entry is written.
        base.AfterSolveInstance();

        MessageLog.Write("Network program construction finished.", "AfterSolveInstance");
    }
}
