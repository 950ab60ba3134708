// Stand-in for the geometry kernel: surfaces (ruled patches and planar polygons), prisms, the
// factory a geometry library calls, and the shared arithmetic.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.DesignScript.Interfaces;

namespace GeometryKernel
{
    public static class Kernel
    {
        internal const double Tolerance = 1e-9;

        /// <summary>
        /// The plane through the first three points that don't lie on one line, its normal on the
        /// side the whole polyline winds about; null when all points lie on one line.
        /// </summary>
        internal static PlaneEntity PlaneThrough(IReadOnlyList<PointEntity> points)
        {
            var winding = Winding(points);
            for (int i = 1; i < points.Count; i++)
                for (int j = i + 1; j < points.Count; j++)
                {
                    var normal = (points[i] - points[0]).Cross(points[j] - points[0]);
                    if (normal.Length > 1e-6)
                        return new PlaneEntity(points[0], winding.Dot(normal) < 0 ? normal * -1 : normal);
                }
            return null;
        }

        /// <summary>The sum of the cross products of successive points about the first (Newell's method).</summary>
        private static VectorEntity Winding(IReadOnlyList<PointEntity> points)
        {
            var sum = new VectorEntity(0, 0, 0);
            for (int i = 0; i < points.Count; i++)
                sum += (points[i] - points[0]).Cross(points[(i + 1) % points.Count] - points[0]);
            return sum;
        }

        internal static bool Collinear(IReadOnlyList<PointEntity> points) => PlaneThrough(points) == null;

        internal static bool OnPlane(PlaneEntity plane, PointEntity point) => Math.Abs((point - plane.Origin).Dot(plane.Normal)) < 1e-6;

        /// <summary>Area of a planar polygon.</summary>
        internal static double PolygonArea(IReadOnlyList<PointEntity> points) => Winding(points).Length / 2;
    }

    public abstract class SurfaceEntity : ISurfaceEntity
    {
        public abstract double Area { get; }

        /// <summary>The point at the surface parameters, each from 0 to 1.</summary>
        internal abstract PointEntity At(double u, double v);

        /// <summary>The parameters along U where the surface has a crease.</summary>
        internal virtual IEnumerable<double> UBreaks => [];

        internal abstract IReadOnlyList<PointEntity> Corners { get; }

        internal PlaneEntity Plane
        {
            get
            {
                var plane = Kernel.PlaneThrough(Corners);
                if (plane == null || !Corners.All(p => Kernel.OnPlane(plane, p)))
                    throw new InvalidOperationException("The surface is not planar.");
                return plane;
            }
        }
    }

    /// <summary>
    /// The surface a curve sweeps when it moves along a vector: U runs along the curve, V along the vector.
    /// </summary>
    public class RuledSurfaceEntity : SurfaceEntity
    {
        private readonly CurveEntity curve;
        private readonly VectorEntity direction;

        public RuledSurfaceEntity(CurveEntity curve, VectorEntity direction)
        {
            this.curve = curve;
            this.direction = direction;
        }

        public override double Area => Enumerable.Range(0, curve.Points.Length - 1).Sum(i => Kernel.PolygonArea([curve.Points[i], curve.Points[i + 1], curve.Points[i + 1] + direction, curve.Points[i] + direction]));

        internal override PointEntity At(double u, double v) => curve.At(u) + direction * v;

        internal override IEnumerable<double> UBreaks => curve.Points.Select(p => curve.ParameterAtPoint(p));

        internal override IReadOnlyList<PointEntity> Corners => curve.Points.Concat(curve.Points.Select(p => p + direction)).ToList();
    }

    /// <summary>
    /// A planar polygon; its parameters run over the polygon's bounding box in the plane.
    /// </summary>
    public class PolygonSurfaceEntity : SurfaceEntity
    {
        private readonly PointEntity[] boundary;
        private readonly VectorEntity xAxis, yAxis;
        private readonly double minX, minY, maxX, maxY;

        internal PolygonSurfaceEntity(PointEntity[] boundary, PlaneEntity plane)
        {
            this.boundary = boundary;
            xAxis = (boundary[1] - boundary[0]).Normalized();
            yAxis = plane.Normal.Cross(xAxis);
            var local = boundary.Select(p => ((p - boundary[0]).Dot(xAxis), (p - boundary[0]).Dot(yAxis))).ToList();
            (minX, maxX, minY, maxY) = (local.Min(l => l.Item1), local.Max(l => l.Item1), local.Min(l => l.Item2), local.Max(l => l.Item2));
        }

        public override double Area => Kernel.PolygonArea(boundary);

        internal override PointEntity At(double u, double v) => boundary[0] + xAxis * (minX + u * (maxX - minX)) + yAxis * (minY + v * (maxY - minY));

        internal override IReadOnlyList<PointEntity> Corners => boundary;
    }

    /// <summary>
    /// A prism: a closed planar polyline moved along a vector.
    /// </summary>
    public class SolidEntity : ISolidEntity
    {
        private readonly CurveEntity profile;
        private readonly VectorEntity direction;

        public SolidEntity(CurveEntity profile, VectorEntity direction)
        {
            if (!profile.IsClosed)
                throw new InvalidOperationException("Only a closed curve bounds a solid.");
            if (Math.Abs(direction.Dot(profile.Plane.Normal)) < Kernel.Tolerance)
                throw new InvalidOperationException("The direction runs in the profile's plane.");
            this.profile = profile;
            this.direction = direction;
        }

        public double Volume => Kernel.PolygonArea(profile.Points.SkipLast(1).ToList()) * Math.Abs(direction.Dot(profile.Plane.Normal));
    }

    /// <summary>
    /// Makes the curves that a geometry library's constructors ask for.
    /// </summary>
    public class GeometryFactory : IGeometryFactory
    {
        private const int Samples = 10;

        /// <summary>The curve the straight line between two UV points makes on the surface.</summary>
        public ICurveEntity CurveByParameterLineOnSurface(ISurfaceEntity baseSurface, IUVEntity startParams, IUVEntity endParams)
        {
            var surface = (SurfaceEntity)baseSurface;
            // The line is straight between the surface's creases, so they are sampled too.
            var creases = surface.UBreaks.Select(u => (u - startParams.U) / (endParams.U - startParams.U)).Where(t => t > 0 && t < 1);
            var points = Enumerable.Range(0, Samples + 1).Select(k => k / (double)Samples).Concat(creases).Order()
                .Select(t => surface.At(startParams.U + t * (endParams.U - startParams.U), startParams.V + t * (endParams.V - startParams.V)));
            return new CurveEntity(points.ToArray()).Simplify(Kernel.Tolerance);
        }

        /// <summary>
        /// Joins the chosen ends of two curves with a control polygon that leaves and enters them
        /// along their tangents (with a second, flat handle point each for curvature continuity).
        /// </summary>
        public ICurveEntity CurveByBlendBetweenCurves(ICurveEntity curve1, ICurveEntity curve2, bool endOrStart1, bool endOrStart2, bool isG2Continuous)
        {
            var first = (CurveEntity)curve1;
            var second = (CurveEntity)curve2;
            var from = endOrStart1 ? first.At(1) : first.At(0);
            var leaving = endOrStart1 ? first.Tangent(1) : -first.Tangent(0);
            var to = endOrStart2 ? second.At(1) : second.At(0);
            var entering = endOrStart2 ? -second.Tangent(1) : second.Tangent(0);
            var handle = from.DistanceTo(to) / 3;
            var points = isG2Continuous
                ? new[] { from, from + leaving * (handle / 2), from + leaving * handle, to + entering * -handle, to + entering * (-handle / 2), to }
                : new[] { from, from + leaving * handle, to + entering * -handle, to };
            return new CurveEntity(points);
        }

        /// <summary>The curve along U at V = parameter (direction 0), or along V at U = parameter.</summary>
        public ICurveEntity CurveByIsoCurveOnSurface(ISurfaceEntity baseSurface, int direction, double parameter)
        {
            var surface = (SurfaceEntity)baseSurface;
            var along = Enumerable.Range(0, Samples + 1).Select(k => k / (double)Samples).Concat(surface.UBreaks).Distinct().OrderBy(t => t);
            var points = direction == 0 ? along.Select(u => surface.At(u, parameter)) : along.Select(v => surface.At(parameter, v));
            return new CurveEntity(points.ToArray()).Simplify(Kernel.Tolerance);
        }
    }
}
