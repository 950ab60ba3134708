/*
 * Wraps the kernel's entity interfaces in public geometry types. Each wrapper keeps the entity it
 * was built on and reads values from it on every access, converting lengths to model units by
 * multiplying by Geometry.scaleFactor once for coordinates, twice for an area and three times for
 * a volume, while Vector and UV components pass through unscaled. The static Wrap methods build a
 * wrapper from an entity and Unwrap returns the entity; their single-entity forms map null to
 * null. Composite wrappers such as Plane and CoordinateSystem wrap their parts on demand, and
 * every ToString prints its numbers through Point.Format.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.DesignScript.Interfaces;

namespace Autodesk.DesignScript.Geometry
{
    /// <summary>
    /// A point; its coordinates are in model units.
    /// </summary>
    public class Point : Geometry
    {
        internal Point(IPointEntity host, bool persist) : base(host, persist)
        {
        }

        /// <summary>
        /// The cast holds because the only constructor takes an IPointEntity.
        /// </summary>
        internal IPointEntity PointEntity => (IPointEntity)HostImpl;

        /// <summary>
        /// Example: a kernel X of 1.5 at scaleFactor 10 reads 15. Nothing is cached, so changing
        /// the static scaleFactor changes what every existing point reports.
        /// </summary>
        public double X => PointEntity.X * scaleFactor;
        public double Y => PointEntity.Y * scaleFactor;
        public double Z => PointEntity.Z * scaleFactor;

        internal static Point Wrap(IPointEntity host, bool persist = true)
        {
            return host == null ? null : new Point(host, persist);
        }

        internal static Point[] Wrap(IPointEntity[] hosts, bool persist = true)
        {
            // Null entries come back as null points; the array itself must not be null, as Select
            // throws on it.
            return hosts.Select(host => Wrap(host, persist)).ToArray();
        }

        internal static IPointEntity Unwrap(Point point)
        {
            return point?.PointEntity;
        }

        internal static IPointEntity[] Unwrap(IEnumerable<Point> points)
        {
            // Goes through the single Unwrap, so null points give null entities in the result.
            return points.Select(Unwrap).ToArray();
        }

        public override string ToString()
        {
            return $"Point(X = {Format(X)}, Y = {Format(Y)}, Z = {Format(Z)})";
        }

        internal static string Format(double value)
        {
            // F3 with the invariant culture gives three decimals and a dot separator on any
            // machine: 1.23456 prints as 1.235 and -0.5 as -0.500.
            return value.ToString("F3", CultureInfo.InvariantCulture);
        }
    }

    public class Vector
    {
        internal Vector(IVectorEntity host)
        {
            VectorEntity = host;
        }

        internal IVectorEntity VectorEntity { get; }

        /// <summary>
        /// Unlike Point, components are not multiplied by scaleFactor, so a direction (1, 0, 0)
        /// reads the same at any scale.
        /// </summary>
        public double X => VectorEntity.X;
        public double Y => VectorEntity.Y;
        public double Z => VectorEntity.Z;

        internal static Vector Wrap(IVectorEntity host, bool persist = true)
        {
            return host == null ? null : new Vector(host);
        }

        internal static IVectorEntity Unwrap(Vector vector)
        {
            return vector?.VectorEntity;
        }

        public override string ToString()
        {
            return $"Vector(X = {Point.Format(X)}, Y = {Point.Format(Y)}, Z = {Point.Format(Z)})";
        }
    }

    public class UV
    {
        internal UV(IUVEntity host)
        {
            UVEntity = host;
        }

        internal IUVEntity UVEntity { get; }

        internal static IUVEntity Unwrap(UV uv)
        {
            return uv?.UVEntity;
        }

        public override string ToString()
        {
            // UV has no public U or V; the text reads the entity's values directly, unscaled.
            return $"UV(U = {Point.Format(UVEntity.U)}, V = {Point.Format(UVEntity.V)})";
        }
    }

    public class Plane : Geometry
    {
        internal Plane(IPlaneEntity host, bool persist) : base(host, persist)
        {
        }

        internal IPlaneEntity PlaneEntity => (IPlaneEntity)HostImpl;

        /// <summary>
        /// Each read wraps the origin anew and Point keeps reference equality, so two reads of
        /// Origin give different objects that aren't equal.
        /// </summary>
        public Point Origin => Point.Wrap(PlaneEntity.Origin);

        public Vector Normal => Vector.Wrap(PlaneEntity.Normal);

        internal static Plane Wrap(IPlaneEntity host, bool persist = true)
        {
            return host == null ? null : new Plane(host, persist);
        }

        internal static IPlaneEntity Unwrap(Plane plane)
        {
            return plane?.PlaneEntity;
        }

        public override string ToString()
        {
            // The parts' own text nests inside, e.g. Plane(Origin = Point(X = 0.000, Y = 0.000, Z
            // = 2.000), Normal = Vector(X = 0.000, Y = 0.000, Z = 1.000)).
            return $"Plane(Origin = {Origin}, Normal = {Normal})";
        }
    }

    public class CoordinateSystem : Geometry
    {
        internal CoordinateSystem(ICoordinateSystemEntity host, bool persist) : base(host, persist)
        {
        }

        internal ICoordinateSystemEntity CSEntity => (ICoordinateSystemEntity)HostImpl;

        public Point Origin => Point.Wrap(CSEntity.Origin);
        public Vector XAxis => Vector.Wrap(CSEntity.XAxis);
        public Vector YAxis => Vector.Wrap(CSEntity.YAxis);
        public Vector ZAxis => Vector.Wrap(CSEntity.ZAxis);

        internal static CoordinateSystem Wrap(ICoordinateSystemEntity host, bool persist = true)
        {
            return host == null ? null : new CoordinateSystem(host, persist);
        }

        public override string ToString()
        {
            return $"CoordinateSystem(Origin = {Origin}, XAxis = {XAxis}, YAxis = {YAxis}, ZAxis = {ZAxis})";
        }
    }

    public class Surface : Geometry
    {
        internal Surface(ISurfaceEntity host, bool persist) : base(host, persist)
        {
        }

        internal ISurfaceEntity SurfaceEntity => (ISurfaceEntity)HostImpl;

        /// <summary>
        /// Area scales with the square of the factor: a kernel area of 2 at scaleFactor 10 reads
        /// 200.
        /// </summary>
        public double Area => SurfaceEntity.Area * scaleFactor * scaleFactor;

        internal static Surface Wrap(ISurfaceEntity host, bool persist = true)
        {
            return host == null ? null : new Surface(host, persist);
        }

        internal static ISurfaceEntity Unwrap(Surface surface)
        {
            return surface?.SurfaceEntity;
        }

        public override string ToString()
        {
            return $"Surface(Area = {Point.Format(Area)})";
        }
    }

    public class Solid : Geometry
    {
        internal Solid(ISolidEntity host, bool persist) : base(host, persist)
        {
        }

        internal ISolidEntity SolidEntity => (ISolidEntity)HostImpl;

        /// <summary>
        /// Volume scales with the cube: a kernel volume of 2 at scaleFactor 10 reads 2000.
        /// </summary>
        public double Volume => SolidEntity.Volume * scaleFactor * scaleFactor * scaleFactor;

        internal static Solid Wrap(ISolidEntity host, bool persist = true)
        {
            return host == null ? null : new Solid(host, persist);
        }

        public override string ToString()
        {
            return $"Solid(Volume = {Point.Format(Volume)})";
        }
    }

    public class PolyCurve : Curve
    {
        internal PolyCurve(IPolyCurveEntity host, bool persist) : base(host, persist)
        {
        }

        /// <summary>
        /// The cast holds for every PolyCurve built through its constructor, which takes an
        /// IPolyCurveEntity; the Length in the text comes from Curve.
        /// </summary>
        public int NumberOfCurves => ((IPolyCurveEntity)HostImpl).NumberOfCurves;

        internal static PolyCurve Wrap(IPolyCurveEntity host, bool persist = true)
        {
            return host == null ? null : new PolyCurve(host, persist);
        }

        public override string ToString()
        {
            return $"PolyCurve(NumberOfCurves = {NumberOfCurves}, Length = {Point.Format(Length)})";
        }
    }

    public class NurbsCurve : Curve
    {
        internal NurbsCurve(INurbsCurveEntity host, bool persist) : base(host, persist)
        {
        }

        public int Degree => ((INurbsCurveEntity)HostImpl).Degree;

        internal static NurbsCurve Wrap(INurbsCurveEntity host, bool persist = true)
        {
            return host == null ? null : new NurbsCurve(host, persist);
        }

        public override string ToString()
        {
            return $"NurbsCurve(Degree = {Degree}, Length = {Point.Format(Length)})";
        }
    }

    /// <summary>
    /// The kernel's factory, handed in by the host.
    /// </summary>
    public static class HostFactory
    {
        /// <summary>
        /// One static slot for the whole process: the host must set it before any call that needs
        /// the kernel's factory.
        /// </summary>
        public static IGeometryFactory Factory { get; set; }
    }
}
