using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using System;
using BellaNex.DefaultParameters;

namespace BellaNex.CustomObjectClasses;

/// <summary>
/// Represents a Cellular Automata Program in the BellaNex simulation framework.
/// </summary>
public class Melvofen_CA_Program
{
    internal int iDNumber = -1;
    
    /// <summary>
    /// Initializes a new, empty instance of the <see cref="Melvofen_CA_Program"/> class.
    /// </summary>
    public Melvofen_CA_Program() {}

    /// <summary>
    /// Initializes a new instance of the <see cref="Melvofen_CA_Program"/> class.
    /// </summary>
    /// <param name="name">The name of the cellular automata program.</param>
    /// <param name="sociability">The sociability range of the cellular automata program.</param>
    /// <param name="location">The location of the cellular automata program.</param>
    /// <param name="attributesDefaults">The attribute defaults of the cellular automata program.</param>
    /// <exception cref="ArgumentException">Thrown when the location is not a valid point, curve, or brep.</exception>
    public Melvofen_CA_Program(string name, Interval sociability, IGH_Goo location, Melvofen_CA_AttributesDefaults attributesDefaults)
    {
        _Name = name;
        sociabilityRange = sociability;
        _Location = Location(location, out _LocationGeometry);
        _AttributesDefaults = attributesDefaults;
    }

    private Point3d Location(IGH_Goo goo, out GeometryBase locationGeometry)
    {
        Point3d location;

        switch (goo)
        {
            case GH_Point gHPoint:
                location = gHPoint.Value;
                locationGeometry = new Point(gHPoint.Value);
                break;
            case GH_Curve ghCurve:
                location = ghCurve.Value.Centroid();
                locationGeometry = ghCurve.Value;
                break;
            case GH_Brep ghBrep2:
                location = ghBrep2.Value.Centroid();
                locationGeometry = ghBrep2.Value;
                break;
            default:
                throw new ArgumentException("Location was not a valid point, curve, or brep");
        }

        return location;
    }
    
    /// <summary>
    /// Makes a copy of the instance.
    /// </summary>
    /// <returns>A copy of the instance.</returns>
    internal Melvofen_CA_Program Clone()
    {
        var newProgram = new Melvofen_CA_Program
        {
            _Name = _Name,
            sociabilityRange = new Interval(sociabilityRange),
            _Sociability = _Sociability,
            _Location = new Point3d(_Location),
            _LocationGeometry = _LocationGeometry?.Duplicate(),
            isGate = isGate,
            isTarget = isTarget,
            _AttributesDefaults = _AttributesDefaults
        };

        return newProgram;
    }
    
    /// <summary>
    /// Overrides the default ToString method to return a string representation of the instance.
    /// </summary>
    /// <returns>A string representation of the instance.</returns>
    public override string ToString()
    {
        return $"";
    }
    
    // Fields
    
    /// <summary>
    /// Represents the name of the cellular automata program.
    /// </summary>
    [SerializableMember(SerializationScope.Default)]
    internal string _Name;
    
    /// <summary>
    /// Represents the sociability value of the cellular automata program.
    /// </summary>
    [SerializableMember(SerializationScope.Default)]
    internal double _Sociability;
    
    /// <summary>
    /// Represents the sociability range of the cellular automata program.
    /// </summary>
    internal Interval sociabilityRange;

    /// <summary>
    /// Represents the location of the cellular automata program.
    /// </summary>
    [SerializableMember(SerializationScope.Default)]
    internal Point3d _Location;
    
    /// <summary>
    /// Represents the location geometry of the instance.
    /// </summary>
    [SerializableMember(SerializationScope.Default)]
    internal GeometryBase _LocationGeometry;

    /// <summary>
    /// Represents the value indicating whether the source is a gate.
    /// </summary>
    internal bool isGate;

    /// <summary>
    /// Represents the target value of the Melvofen_CA_Program.
    /// </summary>
    internal bool isTarget;

    /// <summary>
    /// Represents the default attributes for a Melvofen_CA_Program.
    /// </summary>
    [SerializableMember(SerializationScope.Default)]
    internal Melvofen_CA_AttributesDefaults _AttributesDefaults;

    /// <summary>
    /// Initializes a new instance of the <see cref="Melvofen_CA_Program"/> class with gate and target flags.
    /// </summary>
    [Obsolete("v1.0.2: Use the constructor with attributes defaults parameter instead.")]
    public Melvofen_CA_Program(string name, Interval sociability, IGH_Goo location, bool gate, bool target, Melvofen_CA_AttributesDefaults attributesDefaults)
    {
        _Name = name;
        sociabilityRange = sociability;
        isGate = gate;
        isTarget = target;
        _Location = Location(location, out _LocationGeometry);
        _AttributesDefaults = attributesDefaults;
    }
}
