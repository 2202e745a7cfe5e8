using System;
using System.Collections.Generic;
using System.Linq;

using Rhino.Geometry;

/// <summary>
/// Container of geometry helper methods.
/// </summary>
internal class GeometryHelpers2
{
	internal GeometryHelpers2()
	{
	}

	/// <summary>
	/// Null gives Unset. An open curve gives its midpoint by length. A closed curve gives its area
	/// centroid, or the length midpoint when the area computation returns null.
	/// </summary>
	internal static Rhino.Geometry.Point3d CurveCentroid(Curve curve)
	{
		// Return varaiable
		Rhino.Geometry.Point3d Point = new Rhino.Geometry.Point3d();

		// The point is the midpoint of the curve (open) or the area centroid of the curve (closed)
		if (curve == null)
		{
			Point = Rhino.Geometry.Point3d.Unset;
		}
		else if (curve.IsClosed == false)
		{
			Point = curve.PointAtNormalizedLength(0.5);
		}
		else
		{
			var AMP = AreaMassProperties.Compute(curve);
			if (AMP != null)
			{
				Point = AMP.Centroid;
			}
			else
			{
				Point = curve.PointAtNormalizedLength(0.5);
			}
		}
		return Point;
	}

	/// <summary>
	/// When no area centroid can be computed, only the first face's bounding box center is used.
	/// </summary>
	internal static Rhino.Geometry.Point3d BrepCentroid(Brep brep)
	{
		Rhino.Geometry.Point3d Point = new Rhino.Geometry.Point3d();

		// If the geometry is null return null geometry point
		if (brep == null || brep.Faces.Count == 0)
		{
			Point = Rhino.Geometry.Point3d.Unset;
		}

		// If the geometry serves a valid area mass properties, return Area Centroid.
		else if (AreaMassProperties.Compute(brep) is AreaMassProperties AMP)
		{
			Point = AMP.Centroid;
		}

		// Else if the geometry does not serve a valid AMP get the geometry's center.
		else
		{
			var brepFace = brep.Faces[0];
			BoundingBox BBOX = brepFace.GetBoundingBox(true);
			Point = BBOX.Center;
		}
		return Point;
	}

	internal static Mesh CurveToQuadMesh(Curve boundary, List<Curve> holes, double quadSize, double tolerance = 0.001)
	{
		// Projects the caller's boundary and hole curves in place, so callers see them flattened
		// afterwards.
		boundary.Transform(xform: Transform.PlanarProjection(Plane.WorldXY));

		foreach (Curve curve in holes) curve.Transform(xform: Transform.PlanarProjection(Plane.WorldXY));

		Curve[] regions = (holes.Count <= 0) ? new Curve[] { boundary } : Curve.CreateBooleanDifference(boundary, holes, tolerance);

		// Mesh
		Brep[] planarbreps = Brep.CreatePlanarBreps(regions, tolerance);
		// Returns null when no planar region could be built.
		if (planarbreps == null || planarbreps.Length == 0) return null;

		var mesh = new Rhino.Geometry.Mesh();

		foreach (Brep brep in planarbreps)
		{
			if (Mesh.CreateFromBrep(brep, MeshingParameters.Default) is Mesh[] meshes && meshes.Length > 0)
			{
				foreach (Mesh m in meshes)
				{
					mesh.Append(m);
				}
			}
		}

		// Parameters
		var qrp = new QuadRemeshParameters
		{
			DetectHardEdges = true,
			PreserveMeshArrayEdgesMode = 1, // 0 (polyline), 1 (exposed edges), 2 (internal edges)	
			TargetEdgeLength = quadSize,
		};

		return mesh.QuadRemesh(qrp);
	}

	internal static Curve FilletCurveCorners(Curve curve, double radius, double tolerance, double angleToleranceRadiants)
	{

		// Ensure the points are valid
		if (curve == null || !curve.IsValid)
		{
			return null;
		}

		return Curve.CreateFilletCornersCurve(curve, radius, tolerance, angleToleranceRadiants);
	}

	// Closed curve: its copy projected to the world XY plane.
	internal static Curve Convert_ObstacleGeometryTo2DCurve(Curve curve)
	{
		if (curve == null) return null;
		// Works on a duplicate so the caller's curve is not changed.
		Curve flat = curve.DuplicateCurve();
		flat.Transform(Transform.PlanarProjection(Plane.WorldXY));
		return flat;
	}

	// Brep: the footprint of its render mesh.
	internal static Curve Convert_ObstacleGeometryTo2DCurve(Brep brep)
	{
		Mesh[] meshes = brep == null ? null : Mesh.CreateFromBrep(brep, MeshingParameters.Default);
		if (meshes == null || meshes.Length == 0) return null;
		Mesh mesh = new Mesh();
		foreach (Mesh m in meshes) mesh.Append(m);
		return Convert_ObstacleGeometryTo2DCurve(mesh, 0.001);
	}

	// Extrusion: the footprint of its mesh.
	internal static Curve Convert_ObstacleGeometryTo2DCurve(Extrusion extrusion)
	{
		return extrusion == null ? null : Convert_ObstacleGeometryTo2DCurve(Mesh.CreateFromSurface(extrusion, MeshingParameters.Default), 0.001);
	}

	// SubD: the footprint of its mesh.
	internal static Curve Convert_ObstacleGeometryTo2DCurve(SubD subD, double tolerance)
	{
		// Meshes the SubD at density 1.
		return subD == null ? null : Convert_ObstacleGeometryTo2DCurve(Mesh.CreateFromSubD(subD, 1), tolerance);
	}

	// Mesh: the footprint on the world XY plane, as the closed convex outline of its vertices.
	internal static Curve Convert_ObstacleGeometryTo2DCurve(Mesh mesh, double tolerance)
	{
		if (mesh == null || mesh.Vertices.Count < 3) return null;

		List<Point3d> points = new List<Point3d>();
		for (int i = 0; i < mesh.Vertices.Count; i++)
		{
			Point3d p = mesh.Vertices[i];
			points.Add(new Point3d(p.X, p.Y, 0));
		}
		points = points.OrderBy(p => p.X).ThenBy(p => p.Y).ToList();

		// monotone chain hull, counter-clockwise
		List<Point3d> hull = new List<Point3d>();
		// Pass 0 builds the lower hull from the sorted points; pass 1 builds the upper hull from
		// the same points reversed.
		for (int pass = 0; pass < 2; pass++)
		{
			int start = hull.Count;
			foreach (Point3d p in pass == 0 ? points : Enumerable.Reverse(points))
			{
				// Cross is twice the signed triangle area. Points making a clockwise or nearly
				// straight turn, within tolerance squared, are dropped.
				while (hull.Count >= start + 2 && Cross(hull[hull.Count - 2], hull[hull.Count - 1], p) <= tolerance * tolerance)
					hull.RemoveAt(hull.Count - 1);
				hull.Add(p);
			}
			// The last point of each pass is the first point of the next, so it is removed here.
			hull.RemoveAt(hull.Count - 1);
		}
		if (hull.Count < 3) return null;
		// Repeats the first point to close the polyline. A unit square gives 4 hull points plus
		// this one, 5 in all.
		hull.Add(hull[0]);
		return new PolylineCurve(hull);
	}

	private static double Cross(Point3d o, Point3d a, Point3d b)
	{
		return (a.X - o.X) * (b.Y - o.Y) - (a.Y - o.Y) * (b.X - o.X);
	}
}
