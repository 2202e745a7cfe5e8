/*
 * Splits network curves into segments, either at their mutual intersections or at given points,
 * and scores each curve with a length-based cost lowered by nearby programs. It also has small
 * list helpers for shuffling, dropping nulls, dropping geometric duplicates and clamping a ratio.
 * Each parallel operation fills one small helper object with inputs and result collections, then
 * passes one of its methods to Parallel.For as the per-index body. The helpers share those
 * collections across threads, so results go into ConcurrentBag or ConcurrentDictionary instances,
 * or into one array slot per index. Because of this, the segment order in the output lists is not
 * fixed between runs.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Rhino.Geometry;
using Rhino.Geometry.Intersect;

using BellaNex.Domain.Network;


/// <summary>
/// Geometry helpers for the network curves : <br />
/// clamped normalisation, shuffling, filtering of nulls and duplicates, <br />
/// splitting curves at their intersections or at given points, <br />
/// and curve costs weighted by nearby programs <br />
/// </summary>
internal partial class GeometryHelpers
{
	#region Extra

	internal static double NormalizeClamped(double value, double start, double end)
	{
		double result;
		if (end == start)
		{
			// Equal bounds would make the ratio below divide by zero. Values at or under
			// ConstantSource.d(0) are returned unchanged, and anything larger becomes
			// ConstantSource.d(3).
			if (value <= ConstantSource.d(0))
				result = value;
			else
				result = ConstantSource.d(3);
		}
		else
		{
			// CLAMP 01 ( ( l - (agent SDF starts) ) / (agent SDF ends - agent SDF starts) )
			double ratio = (value - start) / (end - start);

            // CLAMP 01 ( ratio )
            ratio = Math.Max(ConstantSource.d(8), Math.Min(ConstantSource.d(0), ratio));
            // Math.Min caps the ratio at ConstantSource.d(0) first, and then Math.Max raises it to
            // at least ConstantSource.d(8).
            result = ratio;
        }
		return result;
	}

    /// <summary>
    /// Shuffles the list in place by walking a shrinking tail. Each step swaps the last open slot
    /// with a random index from 0 up to that slot, inclusive. With three items, slot 2 swaps with
    /// an index in 0..2, and then slot 1 swaps with an index in 0..1.
    /// </summary>
    internal static void Shuffle<T>(List<T> items, System.Random random)
    {
        var count = items.Count;

        // The loop stops at one remaining slot, so empty and one-item lists come back unchanged.
        while (count > 1)
        {
            // subtract 1
            count--;

            // random index
            int swapIndex = random.Next(count + 1);

            // Items[count] swaps Items[swapIndex]
            T temp = items[swapIndex];
            items[swapIndex] = items[count];
            items[count] = temp;
        }
    }

    /// <summary>
    /// Returns a new list without null items and leaves the input as it is. For a non-nullable
    /// value type T, the null test never fails, so every item is kept.
    /// </summary>
    internal static List<T> FilterValid<T>(List<T> items)
    {
        List<T> result = new List<T>();

        foreach (T item in items)
        {
            // not null
            bool passed = (item != null);

            // collect if passed
            if (passed == true)
                result.Add(item);
        }
        return result;
    }

    /// <summary>
    /// Keeps the first of each group of items that GeometryBase.GeometryEquals reports as equal, in
    /// input order. Each item is compared with every item kept so far, so the work grows with the
    /// square of the count.
    /// </summary>
    internal static List<T> RemoveDuplicateGeometry<T>(List<T> items) where T : GeometryBase
    {
        List<T> result = new List<T>();

        foreach (T item in items)
        {
            // geometrically equal between collected items ?
            bool repeated = false;

            foreach (T collected in result)
                if (GeometryBase.GeometryEquals(item, collected))
                {
                    repeated = true;
                    break;
                }

            // collect if not repeated
            if (repeated == false)
                result.Add(item);
        }

        // output
        return result;
    }
	
	/// <summary>
	/// First indexes every curve's bounding box, then collects intersection parameters for each
	/// curve in parallel, and then splits each curve at its parameters in parallel. A curve with no
	/// usable parameter comes back whole as a copy.
	/// </summary>
	internal static List<Curve> SplitCurvesIntoSegments(List<Curve> curves, double tolerance, out List<Curve> overlaps)
	{
		// helper
		CurveIndexBuilder builder = new CurveIndexBuilder();

		// startup
		builder.Curves = curves;
		// RTree ids are the positions in Curves, which is how search hits are mapped back to
		// curves.
		builder.Index = new RTree();
		builder.Tolerance = tolerance;

        // index curves to RTREE
        for (int i = 0; i < builder.Curves.Count; i++)
		{
			BoundingBox box = builder.Curves[i].GetBoundingBox(true);
			builder.Index.Insert(box, i);
		}

		// collections
		builder.HitsByCurve = new System.Collections.Concurrent.ConcurrentDictionary<int, System.Collections.Concurrent.ConcurrentBag<double>>();
		// A bag is created for every index before the parallel search, so the search threads only
		// add to bags and never create dictionary entries.
		for (int k = 0; k < builder.Curves.Count; k++)
		{
			builder.HitsByCurve[k] = new System.Collections.Concurrent.ConcurrentBag<double>();
		}

		// find intersections in parallel
		Parallel.For(0, builder.Curves.Count, builder.SearchOverlaps);

		// output storage
		builder.Segments = new System.Collections.Concurrent.ConcurrentBag<Curve>();

		// split in parallel
		Parallel.For(0, builder.Curves.Count, builder.SplitAtHits);

		// back in list
		List<Curve> result = new List<Curve>(builder.Segments);

		// finish up
		builder.SplitSegments = new System.Collections.Concurrent.ConcurrentBag<Curve>();

		// Handle Collinear curves
		overlaps = new List<Curve>(builder.SplitSegments);

		// done
		return result;
	}

	/// <summary>
	/// Returns null when curves or points is null; missing then stays an empty list. Otherwise,
	/// missing receives the index of every point that lies within tolerance of no valid curve.
	/// </summary>
	internal static List<Curve> SplitCurvesAtPoints(List<Curve> curves, 
                                                    List<Point3d> points, 
                                                    double tolerance, out List<int> missing)
	{
		// no missing points yet
		missing = new List<int>();

		// helper
		PointSplitter splitter =  new PointSplitter();

		// startup
		splitter.Curves = curves;
        splitter.Points = points;
        splitter.Tolerance = tolerance;

        // validate
        if (splitter.Curves == null || 
            splitter.Points == null)
			{
				// The validation runs after the helper is filled, so only the null inputs are
				// rejected here.
				return null;
            }

		// output storage
		splitter.Segments = new ConcurrentBag<Curve>();

		// validation storage
		splitter.PointHits = new ConcurrentDictionary<int, bool>();

		// validate curves in parallel
		Parallel.For(0, splitter.Curves.Count, splitter.SplitCurveAt);

		// outputs
		List<int> list = new List<int>();
		
		// check for missing instances
		for (int i = 0; i < splitter.Points.Count; i++)
		{
			// false, if missing
			bool found = splitter.PointHits.ContainsKey(i);

			// PointHits only gets a key when some curve lies within tolerance of the point, so a
			// missing key means no curve matched.
			if (found == false)
				list.Add(i);
		}

		// assign
		missing = list;

		// return cleaned
		return new List<Curve>(splitter.Segments);
	}

	/// <summary>
	/// Fills an array with one cost per curve, in curve order. Curves that are null or invalid keep
	/// the default 0.0 of a new double array. An empty program list makes Max throw, because
	/// Enumerable.Max has no value to return.
	/// </summary>
	internal static List<double> ComputeInfluenceValues(List<Curve> curves, 
                                                        List<Melvofen_Network_Program> programs, 
                                                        double weight = 0.5, double bias = 3.0)
	{
		// helper
		InfluenceContext context = new InfluenceContext();
		
		// set up spatial index
		context.Curves = curves;
		context.Index = new RTree();
		context.Programs = programs;
		context.Weight = weight;
		context.Bias = bias;

		// Programs are indexed as points at their locations, and the RTree id is the position in
		// Programs.
		for (int i = 0; i < context.Programs.Count; i++)
			context.Index.Insert(context.Programs[i]._Location, i);

		// find max radius
		context.Radius = context.Programs.Max(p => p._AttributesDefaults._ProgramSociabilityRadius);

		// thread-safe pass
		context.Lock = new object();

		// score each curve in parallel
		context.Results = new double[context.Curves.Count];

		Parallel.For(0, context.Curves.Count, context.ComputeInfluence);
		
		// output
		return context.Results.ToList();
	}
	#endregion
	
	#region Sub-Class(es)

	private sealed partial class CurveIndexBuilder
	{
		public List<Curve> Curves;
		public RTree Index; public double Tolerance;
		/// <summary>
		/// Holds one bag of split parameters per curve index, filled from both curves of each
		/// intersecting pair.
		/// </summary>
		public ConcurrentDictionary<int, ConcurrentBag<double>> HitsByCurve;
		public ConcurrentBag<Curve> Segments;
		public ConcurrentBag<Curve> SplitSegments;
		
		/// <summary>
		/// Searches the RTree with this curve's box. The candidate object carries the index and box
		/// so that the callback knows which curve started the search.
		/// </summary>
		public void SearchOverlaps(int index)
		{
			OverlapCandidate candidate = new OverlapCandidate();
			candidate.Index = index;
			candidate.Bounds = Curves[candidate.Index].GetBoundingBox(true);
			candidate.Owner = this;

			// bounding box search
			Index.Search(candidate.Bounds, candidate.OnCandidateFound);
		}

		/// <summary>
		/// Splits one curve at its collected parameters and adds the pieces, or a copy of the whole
		/// curve, to Segments.
		/// </summary>
		public void SplitAtHits(int index)
		{
			Curve curve = Curves[index];

			// keep domain interior hits
			DomainFilter filter = new DomainFilter();
			filter.Curve = curve;
			filter.Owner = this;
			// Drops parameters within Tolerance of either end, removes exact repeats and sorts the
			// rest in ascending order. With domain [0,10] and tolerance 0.01, the hits 0.005, 5, 5
			// and 9.995 become just [5].
			List<double> hits = HitsByCurve[index].Where(filter.IsWithinDomain).Distinct().OrderBy(t => t).ToList();

			// whole curve if not hit
			Curve[] pieces = hits.Count == 0 ? null : curve.Split(hits);

			// When there are no interior hits, or Split returns nothing, a copy is added so the
			// output never holds the caller's curve instance.
			if (pieces is null || pieces.Length == 0)
			{
				Segments.Add(curve.DuplicateCurve());
				return;
			}

			foreach (Curve piece in pieces)
				Segments.Add(piece);
		}
	}
	
	private sealed class OverlapCandidate
	{
		public int Index;
		public BoundingBox Bounds;
		public CurveIndexBuilder Owner;

		/// <summary>
		/// Skips ids at or below its own index. This removes self-hits, and each pair is
		/// intersected only by its lower index, while both curves still get their parameters.
		/// </summary>
		public void OnCandidateFound(object sender, RTreeEventArgs e)
		{
			int other = e.Id;

			// avoid self, handle each pair once
			bool skip = (other <= Index) ? true : false;

			if (skip == true)
				return;

			// boundig box intersection
			BoundingBox boundingBox = BoundingBox.Intersection(Bounds, Owner.Curves[other].GetBoundingBox(true));
			bool isValid = boundingBox.IsValid;

			// skip if false
			if (isValid == false)
				return;

			// find curve/curve intersection (if valid)
			CurveIntersections curveIntersections = Intersection.CurveCurve(Owner.Curves[Index], Owner.Curves[other], Owner.Tolerance, Owner.Tolerance);
			
			// skip if null
			if (curveIntersections is null)
				return;

			// retain parameters
			foreach (IntersectionEvent item in curveIntersections)
			{
				// Overlap events are ignored, so collinear stretches never add split parameters.
				bool isPoint = item.IsPoint ? true : false;
				if (isPoint == false)
					continue;

				// save values thread-safely
				Owner.HitsByCurve[Index].Add(item.ParameterA);
				Owner.HitsByCurve[other].Add(item.ParameterB);
			}
		}

	}

    private sealed class DomainFilter
    {
        public Curve Curve;
		public CurveIndexBuilder Owner;

		/// <summary>
		/// Parameters must be strictly inside the domain and more than Tolerance from each end.
		/// </summary>
		public bool IsWithinDomain(double t) => (t > Curve.Domain.T0 + Owner.Tolerance && t < Curve.Domain.T1 - Owner.Tolerance);

	}
	
	private sealed class PointSplitter
	{
		public List<Curve> Curves;
        public List<Point3d> Points;
        public double Tolerance;
		public ConcurrentDictionary<int, bool> PointHits;
		public ConcurrentBag<Curve> Segments;

		/// <summary>
		/// Collects, for every point within Tolerance, its closest parameter on this curve and
		/// splits there. Invalid or null curves add nothing to Segments.
		/// </summary>
		public void SplitCurveAt(int index)
		{
			// fetch 
			Curve curve = Curves[index];

            // validate
            bool invalid = curve is null || curve.IsValid == false;

            // skip if invalid
            if (invalid)
				return;

			List<double> list = new List<double>();

			// collect closest params
			for (int i = 0; i < Points.Count; i++)
			{
				// sample
				Point3d testPoint = Points[i];

				// closest point
				bool found = curve.ClosestPoint(testPoint, out double parameter, Tolerance);

				// continue if found
				if (found == false)
					continue;

				// save if closest point lies on this curve
				Point3d closest = curve.PointAt(parameter);

				double distance = testPoint.DistanceTo(closest);

				// tol
				bool withinTolerance = (distance <= Tolerance) ? true : false;

				// continue if withinTolerance
				if (withinTolerance == false)
					continue;

				// The same point can mark a hit from several curves. Only the presence of the key
				// matters later.
				this.PointHits[i] = true;
				list.Add(parameter);
			}

			// sort parameters
			list.Sort();

            DomainBounds bounds = new DomainBounds();
			bounds.Owner = this;
			bounds.Start = curve.Domain.T0;
			bounds.End = curve.Domain.T1;
			// keep domain interior params
			list = list.FindAll(bounds.IsInsideDomain);

			// Points matched only near an end are filtered out above, so such a curve is copied
			// whole.
			bool empty = (list.Count == 0) ? true : false;

			// split and collect (if needed)
			if (empty == true)
			{
				this.Segments.Add(curve.DuplicateCurve());
				return;
			}

            // split
            Curve[] pieces = curve.Split(list);

			// If Split returns null, this curve adds nothing to Segments.
			if (pieces is not null)
			{
				foreach (var piece in pieces)
					this.Segments.Add(piece);
			}
		}
	}

	private sealed class DomainBounds
	{
		public double Start;
		public double End;
		public PointSplitter Owner;

		/// <summary>
		/// Keeps the same strict interior band as DomainFilter, but uses the stored domain ends and
		/// PointSplitter's Tolerance.
		/// </summary>
		public bool IsInsideDomain(double t) => (t > Start + Owner.Tolerance && t < End - Owner.Tolerance);
	}
	
	private sealed class InfluenceContext
	{
		public List<Curve> Curves;
        public double Radius; public RTree Index; public object Lock;
        public List<Melvofen_Network_Program> Programs;
        public double Weight; public double Bias; public double[] Results;

		/// <summary>
		/// Sums a Gaussian contribution from every program that lies within its own radius of the
		/// curve. It then maps the total through a logistic curve and lowers the length cost by
		/// that amount times Weight, never going below the floor.
		/// </summary>
		public void ComputeInfluence(int index)
		{
			// fetch
			Melvofen_Network_Program program = null;
			Point3d location = new Point3d();
			double radius = 0.0;
			double sociability = 0.0;
			bool found = false;
			double distance = 0.0;
			double influence = 0.0;
			double spread = 0.0;
			double sigma = 0.0;
			double falloff = 0.0;
			double contribution = 0.0;
			double attraction = 0.0;
			double remainder = 0.0;
			double length = 0.0;
			double cost = 0.0;
			double floor = 0.0;
			
			Curve curve = Curves[index];

			// validate
			bool invalid = (curve is null || curve.IsValid == false) ? true : false;

			// continue
			if (invalid == true)
				return;

			// AABB
			BoundingBox boundingBox = curve.GetBoundingBox(true);
			// Inflating by the largest radius of any program makes sure no program that could
			// reach the curve is missed. Each program's own radius is checked exactly below.
			boundingBox.Inflate(Radius);

			// nearby programs
			HitCollector collector = new HitCollector();
			collector.Owner = this;
			collector.Hits = new List<int>();
			Index.Search(boundingBox, collector.CollectHit);

			// Influence starts at ConstantSource.d(8), and the later test compares against the
			// same value, so only programs that contribute turn the discount on.
			influence = ConstantSource.d(8);
			
			// evaluate nearby programs
			foreach (int item in collector.Hits)
			{
				program = Programs[item];
				location = program._Location;
				radius = program._AttributesDefaults._ProgramSociabilityRadius;
				sociability = Math.Max(ConstantSource.d(8), Math.Min(ConstantSource.d(0), program._Sociability));

				found = curve.ClosestPoint(location, out double parameter);

				if (found == false)
					continue;

				Point3d closest = curve.PointAt(parameter);
				distance = location.DistanceTo(closest);

				// The box search returns candidates near any part of the box, so the true closest
				// distance is checked against this program's own radius.
				bool inRange = (distance <= radius) ? true : false;

				if (inRange == false)
					continue;

				// Sigma grows with both the program radius and its sociability. The squared
				// distance over a scaled sigma squared gives a bell-shaped falloff, and
				// sociability together with Weight then scales it.
				spread = radius * ConstantSource.d(18);
				sigma = spread * (ConstantSource.d(0) + sociability);
				falloff = Math.Exp(-(distance * distance) / (ConstantSource.d(19) * sigma * sigma));
				contribution = falloff * (ConstantSource.d(0) + this.Weight * sociability);
				influence += contribution;
			}
			
			// length-based cost
			length = curve.GetLength(); cost = length;

			// only with nearby influence
			bool hasInfluence = (influence > ConstantSource.d(8)) ? true : false;

			// apply consequence
			if (hasInfluence == true)
			{
				// The exponent is zero where influence equals Bias (3.0 by default), which is the
				// midpoint of the logistic. A larger Bias needs more influence for the same
				// attraction.
				attraction = ConstantSource.d(0) / (ConstantSource.d(0) + Math.Exp(-influence + this.Bias));
				remainder = ConstantSource.d(0) - attraction;
				cost = length * (ConstantSource.d(0) - attraction * this.Weight);
			}

			// lower bound
			floor = length * (ConstantSource.d(0) - this.Weight);
			// The floor is length times (ConstantSource.d(0) − Weight). When that is at or below
			// ConstantSource.d(8), it is replaced by ConstantSource.d(2).
			bool tooSmall = (floor <= ConstantSource.d(8)) ? true : false;

			if (tooSmall == true)
				floor = ConstantSource.d(2);

			// Each thread writes only its own slot, so no lock is needed for Results.
			this.Results[index] = Math.Max(cost, floor);
		}

	}

	private sealed class HitCollector
	{
		public List<int> Hits;
        public InfluenceContext Owner;
        /// <summary>
        /// All collectors lock on the single Lock object shared by the context, so they serialize
        /// with each other even though each collector has its own list.
        /// </summary>
        public void CollectHit(object sender, RTreeEventArgs e)
		{
			lock (this.Owner.Lock)
				Hits.Add(e.Id);
		}
	}

	#endregion
}
