// Stand-in for the geometry kernel: value entities (points, vectors, UVs, planes, coordinate
// systems) with real vector arithmetic in doubles.
using System;
using Autodesk.DesignScript.Interfaces;

namespace GeometryKernel
{
    public class PointEntity : IPointEntity
    {
        public PointEntity(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        internal static PointEntity From(IPointEntity p) => p as PointEntity ?? new PointEntity(p.X, p.Y, p.Z);

        public static VectorEntity operator -(PointEntity a, PointEntity b) => new VectorEntity(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static PointEntity operator +(PointEntity a, VectorEntity v) => new PointEntity(a.X + v.X, a.Y + v.Y, a.Z + v.Z);

        internal double DistanceTo(PointEntity other) => (other - this).Length;

        internal PointEntity Lerp(PointEntity other, double t) => this + (other - this) * t;
    }

    public class VectorEntity : IVectorEntity
    {
        public VectorEntity(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        internal double Length => Math.Sqrt(Dot(this));

        public IVectorEntity Scale(double scale) => this * scale;

        internal static VectorEntity From(IVectorEntity v) => v as VectorEntity ?? new VectorEntity(v.X, v.Y, v.Z);

        internal double Dot(VectorEntity v) => X * v.X + Y * v.Y + Z * v.Z;

        internal VectorEntity Cross(VectorEntity v) => new VectorEntity(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X);

        internal VectorEntity Normalized()
        {
            if (Length < Kernel.Tolerance)
                throw new InvalidOperationException("A zero-length vector has no direction.");
            return this * (1 / Length);
        }

        public static VectorEntity operator *(VectorEntity v, double s) => new VectorEntity(v.X * s, v.Y * s, v.Z * s);
        public static VectorEntity operator +(VectorEntity a, VectorEntity b) => new VectorEntity(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static VectorEntity operator -(VectorEntity v) => v * -1;
    }

    public class UVEntity : IUVEntity
    {
        public UVEntity(double u, double v)
        {
            U = u;
            V = v;
        }

        public double U { get; }
        public double V { get; }
    }

    public class PlaneEntity : IPlaneEntity
    {
        public PlaneEntity(PointEntity origin, VectorEntity normal)
        {
            Origin = origin;
            Normal = normal.Normalized();
        }

        IPointEntity IPlaneEntity.Origin => Origin;
        IVectorEntity IPlaneEntity.Normal => Normal;

        internal PointEntity Origin { get; }
        internal VectorEntity Normal { get; }

        /// <summary>The closest point of the plane.</summary>
        internal PointEntity Pull(PointEntity p) => p + Normal * -(p - Origin).Dot(Normal);

        /// <summary>Where the line through the point along the direction meets the plane.</summary>
        internal PointEntity Intersect(PointEntity p, VectorEntity direction)
        {
            var along = direction.Dot(Normal);
            if (Math.Abs(along) < Kernel.Tolerance)
                throw new InvalidOperationException("The direction runs parallel to the plane.");
            return p + direction * ((Origin - p).Dot(Normal) / along);
        }
    }

    public class CoordinateSystemEntity : ICoordinateSystemEntity
    {
        public CoordinateSystemEntity(PointEntity origin, VectorEntity xAxis, VectorEntity yAxis, VectorEntity zAxis)
        {
            Origin = origin;
            XAxis = xAxis;
            YAxis = yAxis;
            ZAxis = zAxis;
        }

        public IPointEntity Origin { get; }
        public IVectorEntity XAxis { get; }
        public IVectorEntity YAxis { get; }
        public IVectorEntity ZAxis { get; }
    }
}
