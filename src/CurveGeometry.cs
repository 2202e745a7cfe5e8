/*
 * Static helpers that turn Rhino curves and breps into a single representative point, a quad mesh
 * of a planar region with holes cut out, or a curve with filleted corners. Each method stands
 * alone and shares no state. The centroid methods return Point3d.Unset for null or empty input and
 * otherwise fall back to a simpler point when area properties cannot be computed. The meshing and
 * fillet methods read their tolerances from RhinoDoc.ActiveDoc, so a document must be active when
 * they run.
 */
using System;
using System.Collections.Generic;
using Rhino;
using Rhino.Geometry;

internal class CurveGeometry
{
    #region Original

    /// <summary>
    /// An open curve gets the point at half its arc length; a closed curve gets its area centroid.
    /// A null curve gives Point3d.Unset.
    /// </summary>
    internal static Point3d CurveCentroid(Curve sourceCurve)
    {
        if (sourceCurve == null) return Point3d.Unset;

        // Computes curve centroid for closed curves else Computes alternate point for open curves
        if (!sourceCurve.IsClosed)
        {
            return sourceCurve.PointAtNormalizedLength(0.5);
        }
        else
        {
            var areaMassProperties = AreaMassProperties.Compute(sourceCurve);
            // If area properties cannot be computed for the closed curve, this falls back to the
            // same half-length point that open curves use.
            return areaMassProperties != null ? areaMassProperties.Centroid : sourceCurve.PointAtNormalizedLength(0.5);
        }
    }

    internal static Point3d BrepCentroid(Brep sourceBrep)
    {
        // Null input and breps with no faces give Point3d.Unset instead of a point.
        if (sourceBrep == null || sourceBrep.Faces.Count == 0)
        {
            return Point3d.Unset;
        }

        var areaMassProperties = AreaMassProperties.Compute(sourceBrep);
        if (areaMassProperties != null)
        {
            return areaMassProperties.Centroid;
        }
        else
        {
            // The fallback uses only the first face's bounding-box center, so any other faces do
            // not affect the result.
            var face = sourceBrep.Faces[0];
            var boundingBox = face.GetBoundingBox(true);
            return boundingBox.Center;
        }
    }

    /// <summary>
    /// Take a planar outline with holes and convert the enclosed area to a quad mesh.
    /// </summary>
    internal static Mesh RemeshBooleanDifference(Curve curve, List<Curve> holes, double edgeLength)
    {
        // Projecting onto world XY flattens the outline and holes into one plane for the boolean
        // and planar-brep steps; Transform changes the caller's curves in place.
        var xform = Transform.PlanarProjection(Plane.WorldXY);
        curve.Transform(xform);
        foreach (var item in holes)
            item.Transform(xform);

        var breps = Curve.CreateBooleanDifference(curve, holes, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);

        var testBrep = Brep.CreatePlanarBreps(breps, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);
        // Returns null when no planar region results from the difference.
        if (testBrep == null || testBrep.Length == 0) return null;

        // Meshes from every planar brep are appended into this one mesh so a single quad remesh
        // covers the whole region.
        var meshes = new Mesh();
        // Convert each Brep to a Mesh
        foreach (Brep brep in testBrep)
        {
            var cmeshes = Mesh.CreateFromBrep(brep, MeshingParameters.Default);
            // A brep that produces no mesh is skipped rather than ending the method.
            if (cmeshes == null || cmeshes.Length == 0) continue;
            foreach (Mesh cmesh in cmeshes)
                meshes.Append(cmesh);
        }

        var meshPrams = new QuadRemeshParameters()
        {
            DetectHardEdges = true,
            PreserveMeshArrayEdgesMode = 1,
            TargetEdgeLength = edgeLength
        };

        Mesh returnMesh = meshes.QuadRemesh(meshPrams);
        return returnMesh;
    }

    internal static Curve FilletCorners(Curve curve, double wallFillet)
    {
        // A null or invalid curve gives null; otherwise corners are rounded with radius
        // wallFillet.
        return curve == null || !curve.IsValid ? null : Curve.CreateFilletCornersCurve(curve, wallFillet, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, RhinoDoc.ActiveDoc.ModelAngleToleranceRadians);
    }

    #endregion Original
}
