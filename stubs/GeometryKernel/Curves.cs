// Stand-in for the geometry kernel: curves are polylines (a line is two points) whose parameter
// runs from 0 to 1 in proportion to length. One curve entity serves as curve, poly-curve and
// degree-1 NURBS curve.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.DesignScript.Interfaces;

namespace GeometryKernel
{
    /// <summary>
    /// In this stub every curve is a polyline, and its parameter grows in proportion to length. So
    /// PointAtParameter and PointAtSegmentLength give the same point. On the library's curves in
    /// general the parameter is not proportional to length, and the two differ.
    /// </summary>
    public class CurveEntity : IPolyCurveEntity, INurbsCurveEntity
    {
        private readonly double[] lengths;

        public CurveEntity(params PointEntity[] points) : this(points, 1)
        {
        }

        internal CurveEntity(IEnumerable<PointEntity> points, int numberOfCurves)
        {
            Points = points.ToArray();
            if (Points.Length < 2)
                throw new ArgumentException("A curve needs two points or more.");
            NumberOfCurves = numberOfCurves;
            lengths = new double[Points.Length];
            for (int i = 1; i < Points.Length; i++)
                lengths[i] = lengths[i - 1] + Points[i - 1].DistanceTo(Points[i]);
        }

        internal PointEntity[] Points { get; }

        public int NumberOfCurves { get; }

        /// <summary>
        /// Fixed at 1 because every curve here is a polyline, whereas the library's NURBS curves
        /// can have a higher degree.
        /// </summary>
        public int Degree => 1;

        public double Length => lengths[^1];

        public bool IsClosed => Points.Length > 2 && Points[0].DistanceTo(Points[^1]) < Kernel.Tolerance;

        /// <summary>A straight line is planar too, though it lies in no single plane.</summary>
        public bool IsPlanar => Kernel.PlaneThrough(Points) is not PlaneEntity plane || Points.All(p => Kernel.OnPlane(plane, p));

        public IPointEntity StartPoint => Points[0];

        public IPointEntity EndPoint => Points[^1];

        public IVectorEntity Normal => Plane.Normal;

        /// <summary>The curve's plane: a straight line lies in no single one.</summary>
        internal PlaneEntity Plane
        {
            get
            {
                var plane = Kernel.PlaneThrough(Points);
                if (plane == null || !Points.All(p => Kernel.OnPlane(plane, p)))
                    throw new InvalidOperationException("The curve lies in no single plane.");
                return plane;
            }
        }

        private int SegmentAt(double length)
        {
            int i = Array.FindLastIndex(lengths, l => l <= length);
            return Math.Clamp(i, 0, Points.Length - 2);
        }

        internal PointEntity At(double param)
        {
            var length = Math.Clamp(param, 0, 1) * Length;
            int i = SegmentAt(length);
            var segment = lengths[i + 1] - lengths[i];
            return segment < Kernel.Tolerance ? Points[i] : Points[i].Lerp(Points[i + 1], (length - lengths[i]) / segment);
        }

        internal VectorEntity Tangent(double param)
        {
            int i = SegmentAt(Math.Clamp(param, 0, 1) * Length);
            return (Points[i + 1] - Points[i]).Normalized();
        }

        public IPointEntity PointAtParameter(double param) => At(param);

        public IVectorEntity TangentAtParameter(double param) => Tangent(param);

        public IVectorEntity NormalAtParameter(double param) => NormalAtParameter(param, false);

        public IVectorEntity NormalAtParameter(double param, bool side) => Plane.Normal.Cross(Tangent(param)).Normalized() * (side ? -1 : 1);

        public ICoordinateSystemEntity CoordinateSystemAtParameter(double param)
        {
            var x = Tangent(param);
            var y = (VectorEntity)NormalAtParameter(param);
            return new CoordinateSystemEntity(At(param), x, y, x.Cross(y));
        }

        public ICoordinateSystemEntity HorizontalFrameAtParameter(double param)
        {
            var tangent = Tangent(param);
            var x = Math.Abs(tangent.X) + Math.Abs(tangent.Y) < Kernel.Tolerance ? new VectorEntity(1, 0, 0) : new VectorEntity(tangent.X, tangent.Y, 0).Normalized();
            var z = new VectorEntity(0, 0, 1);
            return new CoordinateSystemEntity(At(param), x, z.Cross(x), z);
        }

        public IPlaneEntity PlaneAtParameter(double param) => new PlaneEntity(At(param), Tangent(param));

        public IPointEntity PointAtSegmentLength(double segmentLength) => At(ParameterAtSegmentLength(segmentLength));

        public IPointEntity PointAtDistance(double segmentLength) => PointAtSegmentLength(segmentLength);

        public IPointEntity[] PointsAtEqualSegmentLength(int divisions) => Enumerable.Range(1, divisions - 1).Select(k => At(k / (double)divisions)).ToArray<IPointEntity>();

        public IPointEntity[] PointsAtEqualChordLength(int divisions) => EqualChordParameters(divisions).Select(At).ToArray<IPointEntity>();

        /// <summary>The parameters that cut the curve into pieces with equal chords.</summary>
        private double[] EqualChordParameters(int divisions)
        {
            double low = 0, high = Points[0].DistanceTo(Points[^1]) + Length;
            var found = new List<double>();
            double[] kept = [];
            for (int iteration = 0; iteration < 100; iteration++)
            {
                double chord = (low + high) / 2, t = 0;
                found.Clear();
                for (int k = 1; k < divisions && !double.IsNaN(t); k++)
                {
                    t = ChordParameter(chord, t, true);
                    found.Add(t);
                }
                if (double.IsNaN(t) || At(t).DistanceTo(Points[^1]) < chord)
                    high = chord;
                else
                {
                    low = chord;
                    kept = found.ToArray();
                }
            }
            return kept;
        }

        /// <summary>
        /// The first parameter after (or before) the given one whose point lies the chord's length
        /// away in a straight line; NaN when the curve ends first.
        /// </summary>
        private double ChordParameter(double chord, double from, bool forward)
        {
            const int steps = 400;
            var origin = At(from);
            double previous = from;
            // Distance from a point has no peak inside a straight leg, so the corners are tried too.
            var trials = Enumerable.Range(1, steps).Select(k => forward ? from + (1 - from) * k / steps : from - from * k / steps)
                .Concat(lengths.Select(l => l / Length).Where(c => forward ? c > from : c < from));
            foreach (var t in forward ? trials.Order() : trials.OrderDescending())
            {
                if (At(t).DistanceTo(origin) >= chord - Kernel.Tolerance)
                {
                    double low = previous, high = t;
                    for (int i = 0; i < 60; i++)
                    {
                        var mid = (low + high) / 2;
                        if (At(mid).DistanceTo(origin) >= chord) high = mid; else low = mid;
                    }
                    return high;
                }
                previous = t;
            }
            return double.NaN;
        }

        public IPointEntity PointAtChordLength(double chordLength, double parameterLocation, bool forward) => At(ParameterAtChordLength(chordLength, parameterLocation, forward));

        public IPointEntity[] PointsAtSegmentLengthFromPoint(IPointEntity point, double segmentLength) => LengthParameters(point, segmentLength).Select(At).ToArray<IPointEntity>();

        private double[] LengthParameters(IPointEntity point, double segmentLength)
        {
            ArgumentOutOfRangeException.ThrowIfNegativeOrZero(segmentLength);
            var from = ParameterAtPoint(point) * Length;
            var first = from - Math.Floor(from / segmentLength + Kernel.Tolerance) * segmentLength;
            var found = new List<double>();
            for (var length = first; length <= Length + Kernel.Tolerance; length += segmentLength)
                found.Add(length / Length);
            return found.ToArray();
        }

        public IPointEntity[] PointsAtChordLengthFromPoint(IPointEntity point, double chordLength) => ChordParameters(point, chordLength).Select(At).ToArray<IPointEntity>();

        private double[] ChordParameters(IPointEntity point, double chordLength)
        {
            ArgumentOutOfRangeException.ThrowIfNegativeOrZero(chordLength);
            var from = ParameterAtPoint(point);
            var found = new List<double> { from };
            for (var t = ChordParameter(chordLength, from, true); !double.IsNaN(t); t = ChordParameter(chordLength, t, true))
                found.Add(t);
            for (var t = ChordParameter(chordLength, from, false); !double.IsNaN(t); t = ChordParameter(chordLength, t, false))
                found.Insert(0, t);
            return found.ToArray();
        }

        public ICoordinateSystemEntity CoordinateSystemAtSegmentLength(double segmentLength) => CoordinateSystemAtParameter(ParameterAtSegmentLength(segmentLength));

        public ICoordinateSystemEntity CoordinateSystemAtDistance(double segmentLength) => CoordinateSystemAtSegmentLength(segmentLength);

        public IPlaneEntity PlaneAtSegmentLength(double segmentLength) => PlaneAtParameter(ParameterAtSegmentLength(segmentLength));

        public IPlaneEntity PlaneAtDistance(double segmentLength) => PlaneAtSegmentLength(segmentLength);

        public double SegmentLengthAtParameter(double parameter) => Math.Clamp(parameter, 0, 1) * Length;

        public double DistanceAtParameter(double param) => SegmentLengthAtParameter(param);

        public double ParameterAtSegmentLength(double segmentLength) => Math.Clamp(segmentLength / Length, 0, 1);

        public double ParameterAtDistance(double segmentLength) => ParameterAtSegmentLength(segmentLength);

        public double ParameterAtChordLength(double chordLength, double parameter, bool forward)
        {
            var t = ChordParameter(chordLength, parameter, forward);
            return double.IsNaN(t) ? (forward ? 1 : 0) : t;
        }

        public double StartParameter() => 0;

        public double EndParameter() => 1;

        public double SegmentLengthBetweenParameters(double startParam, double endParam) => Math.Abs(SegmentLengthAtParameter(endParam) - SegmentLengthAtParameter(startParam));

        public double LengthBetweenParameters(double startParam, double endParam) => SegmentLengthBetweenParameters(startParam, endParam);

        /// <summary>The parameter of the curve's point closest to the given one.</summary>
        public double ParameterAtPoint(IPointEntity point)
        {
            var p = PointEntity.From(point);
            double best = double.MaxValue, parameter = 0;
            for (int i = 0; i + 1 < Points.Length; i++)
            {
                var segment = Points[i + 1] - Points[i];
                var span = segment.Dot(segment);
                var f = span < Kernel.Tolerance ? 0 : Math.Clamp((p - Points[i]).Dot(segment) / span, 0, 1);
                var distance = Points[i].Lerp(Points[i + 1], f).DistanceTo(p);
                if (distance < best - Kernel.Tolerance)
                {
                    best = distance;
                    parameter = (lengths[i] + f * (lengths[i + 1] - lengths[i])) / Length;
                }
            }
            return parameter;
        }

        public ICurveEntity Reverse() => new CurveEntity(Points.Reverse(), NumberOfCurves);

        public ICurveEntity Offset(double distance) => OffsetMany(distance, null)[0];

        /// <summary>
        /// Each segment moves sideways in the plane, to the right of its direction seen from the
        /// plane normal's tip; corners are mitred.
        /// </summary>
        public ICurveEntity[] OffsetMany(double signedDistance, IVectorEntity planeNormal)
        {
            var normal = planeNormal == null ? Plane.Normal : VectorEntity.From(planeNormal).Normalized();
            var sides = Enumerable.Range(0, Points.Length - 1).Select(i => (Points[i + 1] - Points[i]).Normalized().Cross(normal)).ToArray();
            var moved = new PointEntity[Points.Length];
            for (int j = 0; j < Points.Length; j++)
            {
                VectorEntity before = j > 0 ? sides[j - 1] : IsClosed ? sides[^1] : null;
                VectorEntity after = j < sides.Length ? sides[j] : IsClosed ? sides[0] : null;
                var shift = before == null ? after : after == null ? before : (before + after) * (1 / (1 + before.Dot(after)));
                moved[j] = Points[j] + shift * signedDistance;
            }
            return [new CurveEntity(moved, NumberOfCurves)];
        }

        public ICurveEntity PullOntoPlane(IPlaneEntity plane) => Pull((PlaneEntity)plane);

        /// <summary>
        /// This stub pulls onto the plane through the surface's corners and throws when the surface
        /// is not planar. The library's PullOntoSurface also works on curved surfaces.
        /// </summary>
        public ICurveEntity PullOntoSurface(ISurfaceEntity surface) => Pull(((SurfaceEntity)surface).Plane);

        private CurveEntity Pull(PlaneEntity plane) => new CurveEntity(Points.Select(plane.Pull), NumberOfCurves);

        public ICurveEntity[] DivideEqually(int divisions) => Split(Enumerable.Range(1, divisions - 1).Select(k => k / (double)divisions));

        public ICurveEntity[] DivideByDistance(int divisions) => Split(EqualChordParameters(divisions));

        public ICurveEntity[] DivideByLengthFromParameter(double length, double parameter) => Split(LengthParameters(At(parameter), length));

        public ICurveEntity[] DivideByDistanceFromParameter(double distance, double parameter) => Split(ChordParameters(At(parameter), distance));

        /// <summary>The piece between two parameters.</summary>
        internal CurveEntity Piece(double from, double to)
        {
            if (from > to)
                (from, to) = (to, from);
            var inner = Enumerable.Range(1, Points.Length - 2).Where(i => lengths[i] > from * Length + Kernel.Tolerance && lengths[i] < to * Length - Kernel.Tolerance).Select(i => Points[i]);
            return new CurveEntity(inner.Prepend(At(from)).Append(At(to)), 1);
        }

        public ICurveEntity TrimByStartParameter(double startParameter) => Piece(startParameter, 1);

        public ICurveEntity ParameterTrimStart(double startParameter) => TrimByStartParameter(startParameter);

        public ICurveEntity TrimByEndParameter(double endParameter) => Piece(0, endParameter);

        public ICurveEntity ParameterTrimEnd(double endParameter) => TrimByEndParameter(endParameter);

        public ICurveEntity TrimByParameter(double startParameter, double endParameter) => Piece(startParameter, endParameter);

        public ICurveEntity ParameterTrim(double startParameter, double endParameter) => TrimByParameter(startParameter, endParameter);

        public ICurveEntity[] TrimInteriorByParameter(double startParameter, double endParameter) => [Piece(0, Math.Min(startParameter, endParameter)), Piece(Math.Max(startParameter, endParameter), 1)];

        public ICurveEntity[] ParameterTrimInterior(double startParameter, double endParameter) => TrimInteriorByParameter(startParameter, endParameter);

        public ICurveEntity[] TrimSegmentsByParameter(double[] parameters) => TrimSegmentsByParameter(parameters, true);

        public ICurveEntity[] ParameterTrimSegments(double[] parameters) => TrimSegmentsByParameter(parameters);

        /// <summary>Splits at the parameters and keeps every other piece: the 1st, 3rd... when even pieces are discarded.</summary>
        public ICurveEntity[] TrimSegmentsByParameter(double[] parameters, bool discardEvenSegments) => Split(parameters).Where((_, i) => i % 2 == (discardEvenSegments ? 0 : 1)).ToArray();

        public ICurveEntity[] SplitByParameter(double parameter) => Split([parameter]);

        public ICurveEntity[] ParameterSplit(double parameter) => SplitByParameter(parameter);

        public ICurveEntity[] SplitByParameter(double[] parameters) => Split(parameters);

        public ICurveEntity[] ParameterSplit(double[] parameters) => SplitByParameter(parameters);

        public ICurveEntity[] SplitByPoints(IPointEntity[] points) => Split(points.Select(ParameterAtPoint));

        private ICurveEntity[] Split(IEnumerable<double> parameters)
        {
            var cuts = parameters.Where(t => t > Kernel.Tolerance && t < 1 - Kernel.Tolerance).Distinct().OrderBy(t => t).Prepend(0.0).Append(1.0).ToList();
            return cuts.Zip(cuts.Skip(1), Piece).ToArray<ICurveEntity>();
        }

        public IPolyCurveEntity Join(ICurveEntity curve) => Join([curve]);

        /// <summary>Chains the curves onto either end, reversing those that run the other way.</summary>
        public IPolyCurveEntity Join(ICurveEntity[] curves)
        {
            var chain = Points.ToList();
            var left = curves.Cast<CurveEntity>().ToList();
            while (left.Count > 0)
            {
                bool Meets(CurveEntity c, PointEntity end) => c.Points[0].DistanceTo(end) < Kernel.Tolerance || c.Points[^1].DistanceTo(end) < Kernel.Tolerance;
                var next = left.FirstOrDefault(c => Meets(c, chain[^1])) ?? left.FirstOrDefault(c => Meets(c, chain[0]))
                    ?? throw new InvalidOperationException("The curves don't meet end to end.");
                left.Remove(next);
                var atEnd = Meets(next, chain[^1]);
                var end = atEnd ? chain[^1] : chain[0];
                var points = next.Points[0].DistanceTo(end) < Kernel.Tolerance ? next.Points : next.Points.Reverse().ToArray();
                if (atEnd)
                    chain.AddRange(points.Skip(1));
                else
                    chain.InsertRange(0, points.Skip(1).Reverse());
            }
            return new CurveEntity(chain, NumberOfCurves + curves.Length);
        }

        public ISurfaceEntity Extrude(double distance) => Extrude(Plane.Normal, distance);

        public ISurfaceEntity Extrude(IVectorEntity direction) => new RuledSurfaceEntity(this, VectorEntity.From(direction));

        public ISurfaceEntity Extrude(IVectorEntity direction, double distance) => Extrude(VectorEntity.From(direction).Normalized() * distance);

        public ISolidEntity ExtrudeAsSolid(double distance) => ExtrudeAsSolid(Plane.Normal, distance);

        public ISolidEntity ExtrudeAsSolid(IVectorEntity direction) => new SolidEntity(this, VectorEntity.From(direction));

        public ISolidEntity ExtrudeAsSolid(IVectorEntity direction, double distance) => ExtrudeAsSolid(VectorEntity.From(direction).Normalized() * distance);

        public ICurveEntity Extend(double distance, IPointEntity pickSide)
        {
            var side = PointEntity.From(pickSide);
            return side.DistanceTo(Points[0]) < side.DistanceTo(Points[^1]) ? ExtendStart(distance) : ExtendEnd(distance);
        }

        public ICurveEntity ExtendStart(double distance) => new CurveEntity(Points.Skip(1).Prepend(Points[0] + Tangent(0) * -distance), NumberOfCurves);

        public ICurveEntity ExtendEnd(double distance) => new CurveEntity(Points.SkipLast(1).Append(Points[^1] + Tangent(1) * distance), NumberOfCurves);

        /// <summary>
        /// Gives one straight line per polyline segment and never an arc. The library's
        /// approximation can return arcs as well as lines.
        /// </summary>
        public ICurveEntity[] ApproximateWithArcAndLineSegments() => Enumerable.Range(0, Points.Length - 1).Select(i => new CurveEntity(Points[i], Points[i + 1])).ToArray<ICurveEntity>();

        public INurbsCurveEntity ToNurbsCurve() => new CurveEntity(Points, 1);

        public ISurfaceEntity Patch()
        {
            if (!IsClosed)
                throw new InvalidOperationException("Only a closed curve bounds a patch.");
            return new PolygonSurfaceEntity(Points.SkipLast(1).ToArray(), Plane);
        }

        /// <summary>Projects the curve onto a planar surface along a direction.</summary>
        public IGeometryEntity[] Project(IGeometryEntity baseGeometry, IVectorEntity projectionDirection)
        {
            // Only a planar surface is accepted as the base geometry here, and its plane stands in
            // for it. The library also projects onto curved surfaces and other geometry.
            var plane = ((SurfaceEntity)baseGeometry).Plane;
            var direction = VectorEntity.From(projectionDirection);
            return [new CurveEntity(Points.Select(p => plane.Intersect(p, direction)), NumberOfCurves)];
        }

        public ISurfaceEntity SweepAsSurface(ICurveEntity path) => Extrude(SweepVector(path));

        public ISolidEntity SweepAsSolid(ICurveEntity path) => SweepAsSolid(path, false);

        /// <summary>
        /// The cutEndOff argument is ignored in this stub, while the library uses it to decide how
        /// the end of the sweep is cut.
        /// </summary>
        public ISolidEntity SweepAsSolid(ICurveEntity path, bool cutEndOff) => ExtrudeAsSolid(SweepVector(path));

        /// <summary>Profiles are swept along straight paths only.</summary>
        private static VectorEntity SweepVector(ICurveEntity path)
        {
            var line = (CurveEntity)path;
            // The library also sweeps along curved paths, which this stub refuses.
            if (!Kernel.Collinear(line.Points))
                throw new InvalidOperationException("Only a straight path can be swept along.");
            return line.Points[^1] - line.Points[0];
        }

        /// <summary>Drops the corners that lie closer than the tolerance to the line past them.</summary>
        public ICurveEntity Simplify(double tolerance)
        {
            var kept = new List<PointEntity> { Points[0] };
            for (int i = 1; i + 1 < Points.Length; i++)
            {
                var chord = Points[i + 1] - kept[^1];
                var offset = Points[i] - kept[^1];
                var distance = chord.Length < Kernel.Tolerance ? offset.Length : offset.Cross(chord).Length / chord.Length;
                if (distance >= tolerance)
                    kept.Add(Points[i]);
            }
            kept.Add(Points[^1]);
            return new CurveEntity(kept, NumberOfCurves);
        }
    }
}
