/*
 * Turns simulation results into flat display records for picking and labelling.
 * SimulationViewFactory checks the runtime type of the incoming simulation object and wraps it in
 * the matching view. Each view's GetAgents then builds a fresh list of AgentRecord values, each
 * holding the source object, a point, a Guid and a label. Network and physics views make one
 * record per complete agent at a valid location, while the cellular view makes one record per mesh
 * index of its ground cells. FieldKeyAttribute tags fields with a PersistMode2 value that HasKey
 * checks through reflection.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Rhino.Display;
using Rhino.Geometry;

using BellaNex.Domain.Network;
using BellaNex.Domain.Physics;
using BellaNex.Domain.CA;
using BellaNex.Infrastructure.Grasshopper;

// Marks a field or property with a persistence mode.
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
internal sealed class FieldKeyAttribute : Attribute
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] private readonly PersistMode2 _SettingType;
    public PersistMode2 Key => _SettingType;
    public FieldKeyAttribute(PersistMode2 settingType)
        => _SettingType = settingType;

    /// <summary>
    /// Only an attribute declared directly on the field counts, because inherit is false. A field
    /// without the attribute returns false for every mode.
    /// </summary>
    internal static bool HasKey(System.Reflection.FieldInfo fi, PersistMode2 type)
    {
        var attribute = fi.GetCustomAttribute<FieldKeyAttribute>(inherit: false);
        return attribute != null && attribute.Key == type;
    }
}

// Tiny, display-only record.
internal sealed class AgentRecord
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] private readonly object _Model;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] private readonly Point3d _Point;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] private readonly Guid _Guid;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] private readonly string _Summary;

    internal object Agent => _Model;
    internal Point3d Location => _Point;
    internal Guid Guid => _Guid;
    internal string Label => _Summary;

    internal AgentRecord(object model, Point3d point, Guid guid, string summary)
    {
        _Model = model;
        _Point = point;
        _Guid = guid;
        _Summary = summary;
    }
}

// Minimal factory exposing the receiver view.
internal static class SimulationViewFactory
{
    /// <summary>
    /// A null input matches none of the type patterns and falls to the default case, so it returns
    /// false with the receiving error message and a null view. On success, error is set to null
    /// after the switch.
    /// </summary>
    internal static bool TryCreate(object possibleSim, out ElementSet view, out string error)
    {
        switch (possibleSim)
        {
            case Melvofen_Network_SimulationData: view = new NetworkSimulationView((Melvofen_Network_SimulationData) possibleSim); break;
            case Melvofen_Physics_SimulationData: view = new PhysicsSimulationView((Melvofen_Physics_SimulationData) possibleSim); break;
            case Melvofen_CA_SimulationData: view = new CellularSimulationView((Melvofen_CA_SimulationData) possibleSim); break;
            default: view = null; error = Melvofen_CompilerMessageStorage.ForVisualisationModelReceiving; return false;
        }
        error = null;
        return true;
    }
}

// Concrete - exposes only the read-only view.
internal sealed partial class NetworkSimulationView : ElementSet
{
    private readonly Melvofen_Network_SimulationData _Source;

    public object Data => _Source;

    /// <summary>
    /// The interface member forwards to the public method, so callers using the concrete type get
    /// an IReadOnlyList while interface callers get the same list as an IEnumerable.
    /// </summary>
    IEnumerable<AgentRecord> ElementSet.GetAgents() => GetAgents();

    internal NetworkSimulationView(Melvofen_Network_SimulationData source)
        => _Source = source;

    public IReadOnlyList<AgentRecord> GetAgents()
    {
        // A missing source or a null agent list gives an empty result instead of throwing.
        if (_Source?._SimulationAgents == null) return Array.Empty<AgentRecord>();
        // Incomplete agents are dropped before Select because Select dereferences _State and
        // _Characteristics. A null _History is allowed and reports 0 social interactions. ToList
        // makes each call return a separate snapshot.
        return _Source._SimulationAgents
            .Where(NotNullAndComplete)
            .Select(a => new AgentRecord(
                a,
                a._State._CurrentLocation,
                a._Characteristics._Guid,
                TupleLabelBuilder.BuildLabel(
                    a._Characteristics._AgentType,
                    a._Characteristics._ID,
                    StateTextExtensions.ToDisplayText(a._State._CurrentStatus),
                    a._State._CurrentLocation,
                    a._Characteristics._Age,
                    a._Characteristics._Sociability,
                    a._History?._SocialInteractions ?? 0
                )
            ))
            .Where(RecordFilter)
            .ToList();

        static bool NotNullAndComplete(Melvofen_Network_AgentInstance a)
            => a != null && a._State != null && a._Characteristics != null;
    }

    // Only records at a valid location can be picked (agents not yet spawned or already gone have none).
    private static bool RecordFilter(AgentRecord record) => record.Location.IsValid;
}
internal sealed partial class PhysicsSimulationView : ElementSet
{
    private readonly Melvofen_Physics_SimulationData _Source;

    public object Data => _Source;

    IEnumerable<AgentRecord> ElementSet.GetAgents() => GetAgents();

    internal PhysicsSimulationView(Melvofen_Physics_SimulationData source)
        => _Source = source;

    /// <summary>
    /// The same pipeline as the network view, applied to physics agents. Null or incomplete agents
    /// are skipped, a null history counts as 0 interactions, and records at invalid locations are
    /// removed.
    /// </summary>
    public IReadOnlyList<AgentRecord> GetAgents()
    {
        if (_Source?._SimulationAgents == null) return Array.Empty<AgentRecord>();
        return _Source._SimulationAgents
            .Where(NotNullAndComplete)
            .Select(a => new AgentRecord(
                a,
                a._State._CurrentLocation,
                a._Characteristics._Guid,
                TupleLabelBuilder.BuildLabel(
                    a._Characteristics._AgentType,
                    a._Characteristics._ID,
                    StateTextExtensions.ToDisplayText(a._State._CurrentStatus),
                    a._State._CurrentLocation,
                    a._Characteristics._Age,
                    a._Characteristics._Sociability,
                    a._History?._SocialInteractions ?? 0
                )
            ))
            .Where(RecordFilter)
            .ToList();

        static bool NotNullAndComplete(Melvofen_Physics_AgentInstance a)
            => a != null && a._State != null && a._Characteristics != null;
    }

    // Only records at a valid location can be picked (agents not yet spawned or already gone have none).
    private static bool RecordFilter(AgentRecord record) => record.Location.IsValid;
}
/// <summary>
/// Cells are not agents, so this view makes one record per distinct mesh index of the ground grid.
/// </summary>
internal sealed class CellularSimulationView : ElementSet
{
    private readonly Melvofen_CA_SimulationData _Source;

    public object Data => _Source;

    IEnumerable<AgentRecord> ElementSet.GetAgents() => GetAgents();

    internal CellularSimulationView(Melvofen_CA_SimulationData source)
        => _Source = source;

    public IReadOnlyList<AgentRecord> GetAgents()
    {
        // Derive a point per cell from the ground grid.
        if (_Source?._GroundCells == null) return Array.Empty<AgentRecord>();

        // Null cells are skipped, and cells sharing a _MeshIndex collapse into one record placed
        // at the first cell's location. Unlike the other views, no location filter is applied
        // here.
        var sample = _Source._GroundCells
            .Where(c => c != null)
            .GroupBy(c => c._MeshIndex)
            .Select(g => new AgentRecord(
                g.Key,
                g.First()._Location,
                new Guid(g.Key, 0, 0, new byte[8]),
                Melvofen_CompilerMessageStorage.ForMark
            ))
            .ToList();

        return sample;
    }
}
