/*
 * Defines a deprecated Grasshopper component that takes an optional name, optional path finding
 * weightings, agent spawn points and a time interval, and exposes one generic Program output. On
 * construction it points the shared logger at itself and clears the logger's warning and error
 * flags. Before each solve it logs and refreshes its unit status text and version message, and
 * after each solve it logs again.
 */
using System.Drawing;
using Grasshopper.Kernel;
using BellaNex.Archive.v1._1._0.Templates;
using Rhino.Geometry;

namespace BellaNex.Archive.v1._1._0.Constructors.Network;

/// <summary>
/// Marking the class obsolete makes the compiler warn wherever it is referenced, while the hidden
/// exposure keeps the component out of the toolbar.
/// </summary>
[Obsolete(
    "This component is deprecated and will be removed in a future version. Please use the Construct Program component instead.")]
public class ConstructNetworkProgram : Melvofen_ComponentTemplate
{
    #region Component Instantiation

    public ConstructNetworkProgram()
        : base("Construct Network Program", "Net_Program",
            "Constructs a simulation program from modular components.", "Network", "Constructor")
    {
        // The logger ends up bound to whichever instance was constructed most recently, and both
        // flags start false for it.
        SharedLogger._Component = this;
        SharedLogger.WarningLogged = false;
        SharedLogger.ErrorLogged = false;
        statusText = GetUnits();
        Message = GetVersion();
    }

    public override IEnumerable<string> Keywords =>
        ["Construct Network Program", "Net Program"];

    public override GH_Exposure Exposure => GH_Exposure.primary | GH_Exposure.hidden;

    protected override Bitmap Icon => Properties.Resources.ResourceImage29;

    /// <summary>
    /// This GUID identifies the component in saved definitions, so changing it stops existing files
    /// from resolving it.
    /// </summary>
    public override Guid ComponentGuid => new("{B4BFBF79-FF71-4CB9-9327-656ECE4163E5}");

    #endregion

    #region Input and Output

    /// <summary>
    /// These hold the positions returned by the Add calls, so the parameters can be looked up
    /// without hard-coded indices.
    /// </summary>
    private int _inNameIndex;
    private int _inWeightingsIndex;
    private int _inAgentsIndex;
    private int _inIntervalIndex;
    private int _outOutputIndex;

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
        for (var i = 0; i < pManager.ParamCount; i++)
        {
            pManager[i].WireDisplay = GH_ParamWireDisplay.hidden;
        }

        //Optional _Name   
        _inNameIndex =
            pManager.AddTextParameter("Name", "Name", "Optional name of the constructed program.", GH_ParamAccess.item,
                "NetworkProgram");

        //Optional Weightings
        _inWeightingsIndex = pManager.AddGenericParameter("Weightings", "Weightings",
            "Optional Melvofen path finding weightings. If null, default values from the physics component are used.",
            GH_ParamAccess.item);
        // Only Weightings is marked optional. Name and Time Interval have defaults, so Agents is
        // the one input that must be supplied.
        pManager[_inWeightingsIndex].Optional = true;

        //_Agents Initialiser
        _inAgentsIndex = pManager.AddPointParameter("Agents", "Agents", "The spawn points of the agents.",
            GH_ParamAccess.list);

        //_Time Interval
        _inIntervalIndex = pManager.AddIntervalParameter("Time Interval", "Time",
            "The start-, end- and deltatime of the simulation. It is recommended to use a deltatime smaller than 0.5 seconds.",
            GH_ParamAccess.item,
            new Interval(0, 30));

        statusText = GetUnits();
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
        //_Program
        _outOutputIndex =
            pManager.AddGenericParameter("Program", "Program", "The program containing the simulation informations.",
                GH_ParamAccess.item);
    }

    #endregion

    #region Working

    protected override void BeforeSolveInstance()
    {
        SharedLogger.Log("ConstructNetworkProgram", "BeforeSolveInstance");
        // Recomputing these before every solve means the status text and version message reflect
        // the current values rather than those from construction.
        statusText = GetUnits();
        Message = GetVersion();
    }

    protected override void AfterSolveInstance()
    {
        base.AfterSolveInstance();
        SharedLogger.Log("ConstructNetworkProgram", "AfterSolveInstance");
    }
    #endregion
}
