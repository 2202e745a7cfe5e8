/*
 * Describes one program placed in the CA model: its name, sociability value and range, and its
 * location as a single point plus the geometry it came from. It also holds shared attribute
 * defaults and a list of rulesets. Both constructors with arguments turn a Grasshopper point,
 * curve or Brep into that point and geometry through GetLocationPoint. Clone gives an independent
 * copy of everything except the attribute defaults, which stay shared.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel.Types;
using BellaNex.Defaults.CA;
using BellaNex.Domain.Common;
using Rhino.Geometry;

namespace BellaNex.Domain.CA;

public class Melvofen_CA_Program
{
    [FieldKey(PersistMode2.Default2)] internal string _Name;

    [FieldKey(PersistMode2.Default2)] internal double _Sociability;

    [FieldKey(PersistMode2.Default2)] internal Point3d _Location;

    [FieldKey(PersistMode2.Default2)]
    internal GeometryBase _LocationGeometry;

    [FieldKey(PersistMode2.Default2)]
    internal Melvofen_CA_AttributesDefaults _AttributesDefaults;

    [FieldKey(PersistMode2.Default2)]
    internal List<Melvofen_Ruleset> _Rulesets = new List<Melvofen_Ruleset>();

    internal Interval SociabilityRange;

    internal bool IsGate;

    internal bool IsTarget;

    /// <summary>
    /// Starts at -1; Clone does not copy it, so every copy also starts at -1.
    /// </summary>
    internal int Index = -1;

    public Melvofen_CA_Program()
    {
    }

    [Obsolete("v1.0.2: Use the constructor with attributes defaults parameter instead.")]
    public Melvofen_CA_Program(string name, Interval sociability, IGH_Goo location, bool gate, bool target, Melvofen_CA_AttributesDefaults attributesDefaults)
    {
        _Name = name;
        SociabilityRange = sociability;
        IsGate = gate;
        IsTarget = target;
        _Location = this.GetLocationPoint(location, out _LocationGeometry);
        _AttributesDefaults = attributesDefaults;
    }

    /// <summary>
    /// Leaves IsGate and IsTarget false; a null rulesets argument becomes an empty list, so
    /// _Rulesets is not null afterwards.
    /// </summary>
    public Melvofen_CA_Program(string name, Interval sociability, IGH_Goo location, Melvofen_CA_AttributesDefaults attributesDefaults, List<Melvofen_Ruleset> rulesets = null)
    {
        _Name = name;
        SociabilityRange = sociability;
        _Location = this.GetLocationPoint(location, out _LocationGeometry);
        _AttributesDefaults = attributesDefaults;
        _Rulesets = rulesets ?? new List<Melvofen_Ruleset>();
    }

    /// <summary>
    /// Reduces goo to one point: a point gives itself and a new Point geometry, while a curve or
    /// Brep gives its centroid and its own value as geometry. Any other type, null included, throws
    /// ArgumentException.
    /// </summary>
    private Point3d GetLocationPoint(IGH_Goo goo, out GeometryBase geometryBase)
    {
        Point3d locationPoint;
        if (!(goo is GH_Point location))
        {
            if (!(goo is GH_Curve curve))
            {
                if (!(goo is GH_Brep brep))
                {
                    throw new ArgumentException("Argument \"location\" must be of type Point, Curve or Brep.");
                }

                locationPoint = GeometryHelpers2.BrepCentroid(brep.Value);
                geometryBase = brep.Value;
            }
            else
            {
                locationPoint = GeometryHelpers2.CurveCentroid(curve.Value);
                geometryBase = curve.Value;
            }
        }
        else
        {
            locationPoint = location.Value;
            geometryBase = new Point(location.Value);
        }

        return locationPoint;
    }

    internal Melvofen_CA_Program Clone()
    {
        Melvofen_CA_Program result = new Melvofen_CA_Program
        {
            _Name = _Name,
            SociabilityRange = new Interval(SociabilityRange),
            _Sociability = _Sociability,
            _Location = new Point3d(_Location)
        };
        // Geometry is duplicated so the copy can be changed without touching the original; a null
        // geometry stays null.
        result._LocationGeometry = _LocationGeometry?.Duplicate();
        result.IsGate = IsGate;
        result.IsTarget = IsTarget;
        // Defaults are shared by reference, while each ruleset below is cloned into a new list.
        result._AttributesDefaults = _AttributesDefaults;
        result._Rulesets = new List<Melvofen_Ruleset>();
        foreach (Melvofen_Ruleset ruleset in _Rulesets)
        {
            result._Rulesets.Add(ruleset.Clone());
        }

        return result;
    }

    public override string ToString()
    {
        return "CA: " + _Name;
    }
}
