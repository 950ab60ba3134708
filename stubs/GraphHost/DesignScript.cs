// Stand-in for the visual-programming host's geometry interfaces, which a geometry kernel
// implements, and the attributes its library reads off a geometry library's members.
using System;

namespace Autodesk.DesignScript.Interfaces
{
    public interface IGeometryEntity
    {
    }

    public interface IPointEntity : IGeometryEntity
    {
        double X { get; }
        double Y { get; }
        double Z { get; }
    }

    public interface IVectorEntity : IGeometryEntity
    {
        double X { get; }
        double Y { get; }
        double Z { get; }

        IVectorEntity Scale(double scale);
    }

    public interface IUVEntity : IGeometryEntity
    {
        double U { get; }
        double V { get; }
    }

    public interface IPlaneEntity : IGeometryEntity
    {
        IPointEntity Origin { get; }
        IVectorEntity Normal { get; }
    }

    public interface ICoordinateSystemEntity : IGeometryEntity
    {
        IPointEntity Origin { get; }
        IVectorEntity XAxis { get; }
        IVectorEntity YAxis { get; }
        IVectorEntity ZAxis { get; }
    }

    public interface ISurfaceEntity : IGeometryEntity
    {
        double Area { get; }
    }

    public interface ISolidEntity : IGeometryEntity
    {
        double Volume { get; }
    }

    public interface ICurveEntity : IGeometryEntity
    {
        double Length { get; }
        bool IsPlanar { get; }
        bool IsClosed { get; }
        IPointEntity StartPoint { get; }
        IPointEntity EndPoint { get; }
        IVectorEntity Normal { get; }

        IPointEntity PointAtParameter(double param);
        IVectorEntity TangentAtParameter(double param);
        IVectorEntity NormalAtParameter(double param);
        IVectorEntity NormalAtParameter(double param, bool side);
        ICoordinateSystemEntity CoordinateSystemAtParameter(double param);
        ICoordinateSystemEntity HorizontalFrameAtParameter(double param);
        IPlaneEntity PlaneAtParameter(double param);
        IPointEntity PointAtSegmentLength(double segmentLength);
        IPointEntity PointAtDistance(double segmentLength);
        IPointEntity[] PointsAtEqualSegmentLength(int divisions);
        IPointEntity[] PointsAtEqualChordLength(int divisions);
        IPointEntity PointAtChordLength(double chordLength, double parameterLocation, bool forward);
        IPointEntity[] PointsAtSegmentLengthFromPoint(IPointEntity point, double segmentLength);
        IPointEntity[] PointsAtChordLengthFromPoint(IPointEntity point, double chordLength);
        ICoordinateSystemEntity CoordinateSystemAtSegmentLength(double segmentLength);
        ICoordinateSystemEntity CoordinateSystemAtDistance(double segmentLength);
        IPlaneEntity PlaneAtSegmentLength(double segmentLength);
        IPlaneEntity PlaneAtDistance(double segmentLength);
        double SegmentLengthAtParameter(double parameter);
        double DistanceAtParameter(double param);
        double ParameterAtSegmentLength(double segmentLength);
        double ParameterAtDistance(double segmentLength);
        double ParameterAtChordLength(double chordLength, double parameter, bool forward);
        double StartParameter();
        double EndParameter();
        double SegmentLengthBetweenParameters(double startParam, double endParam);
        double LengthBetweenParameters(double startParam, double endParam);
        double ParameterAtPoint(IPointEntity point);
        ICurveEntity Reverse();
        ICurveEntity Offset(double distance);
        ICurveEntity[] OffsetMany(double signedDistance, IVectorEntity planeNormal);
        ICurveEntity PullOntoPlane(IPlaneEntity plane);
        ICurveEntity PullOntoSurface(ISurfaceEntity surface);
        ICurveEntity[] DivideEqually(int divisions);
        ICurveEntity[] DivideByDistance(int divisions);
        ICurveEntity[] DivideByLengthFromParameter(double length, double parameter);
        ICurveEntity[] DivideByDistanceFromParameter(double distance, double parameter);
        ICurveEntity TrimByStartParameter(double startParameter);
        ICurveEntity ParameterTrimStart(double startParameter);
        ICurveEntity TrimByEndParameter(double endParameter);
        ICurveEntity ParameterTrimEnd(double endParameter);
        ICurveEntity TrimByParameter(double startParameter, double endParameter);
        ICurveEntity ParameterTrim(double startParameter, double endParameter);
        ICurveEntity[] TrimInteriorByParameter(double startParameter, double endParameter);
        ICurveEntity[] ParameterTrimInterior(double startParameter, double endParameter);
        ICurveEntity[] TrimSegmentsByParameter(double[] parameters);
        ICurveEntity[] ParameterTrimSegments(double[] parameters);
        ICurveEntity[] TrimSegmentsByParameter(double[] parameters, bool discardEvenSegments);
        ICurveEntity[] SplitByParameter(double parameter);
        ICurveEntity[] ParameterSplit(double parameter);
        ICurveEntity[] SplitByParameter(double[] parameters);
        ICurveEntity[] ParameterSplit(double[] parameters);
        ICurveEntity[] SplitByPoints(IPointEntity[] points);
        IPolyCurveEntity Join(ICurveEntity[] curves);
        IPolyCurveEntity Join(ICurveEntity curve);
        ISurfaceEntity Extrude(double distance);
        ISurfaceEntity Extrude(IVectorEntity direction);
        ISurfaceEntity Extrude(IVectorEntity direction, double distance);
        ISolidEntity ExtrudeAsSolid(double distance);
        ISolidEntity ExtrudeAsSolid(IVectorEntity direction);
        ISolidEntity ExtrudeAsSolid(IVectorEntity direction, double distance);
        ICurveEntity Extend(double distance, IPointEntity pickSide);
        ICurveEntity ExtendStart(double distance);
        ICurveEntity ExtendEnd(double distance);
        ICurveEntity[] ApproximateWithArcAndLineSegments();
        INurbsCurveEntity ToNurbsCurve();
        ISurfaceEntity Patch();
        IGeometryEntity[] Project(IGeometryEntity baseGeometry, IVectorEntity projectionDirection);
        ISurfaceEntity SweepAsSurface(ICurveEntity path);
        ISolidEntity SweepAsSolid(ICurveEntity path);
        ISolidEntity SweepAsSolid(ICurveEntity path, bool cutEndOff);
        ICurveEntity Simplify(double tolerance);
    }

    public interface IPolyCurveEntity : ICurveEntity
    {
        int NumberOfCurves { get; }
    }

    public interface INurbsCurveEntity : ICurveEntity
    {
        int Degree { get; }
    }

    /// <summary>
    /// What a kernel makes for a geometry library's constructors.
    /// </summary>
    public interface IGeometryFactory
    {
        ICurveEntity CurveByParameterLineOnSurface(ISurfaceEntity baseSurface, IUVEntity startParams, IUVEntity endParams);

        ICurveEntity CurveByBlendBetweenCurves(ICurveEntity curve1, ICurveEntity curve2, bool endOrStart1, bool endOrStart2, bool isG2Continuous);

        ICurveEntity CurveByIsoCurveOnSurface(ISurfaceEntity baseSurface, int direction, double parameter);
    }
}

namespace Autodesk.DesignScript.Runtime
{
    /// <summary>
    /// Marks a value that the host scales between model and kernel units.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Parameter)]
    public class Scaling : Attribute
    {
        public enum ScalingDimensionEnum
        {
            Length,
            Area,
            Volume,
            Vector
        }

        public Scaling(ScalingDimensionEnum dimension)
        {
            Dimension = dimension;
        }

        public ScalingDimensionEnum Dimension { get; }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class SupressImportIntoVMAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Parameter)]
    public class DefaultArgumentAttribute : Attribute
    {
        public DefaultArgumentAttribute(string argumentExpression)
        {
            ArgumentExpression = argumentExpression;
        }

        public string ArgumentExpression { get; }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class IsVisibleInDynamoLibraryAttribute : Attribute
    {
        public IsVisibleInDynamoLibraryAttribute(bool visible)
        {
            Visible = visible;
        }

        public bool Visible { get; }
    }

    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Class)]
    public class IsObsoleteAttribute : Attribute
    {
        public IsObsoleteAttribute(string descriptionResourceID, Type resourceType)
        {
            DescriptionResourceID = descriptionResourceID;
            ResourceType = resourceType;
        }

        public string DescriptionResourceID { get; }

        public Type ResourceType { get; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class AllowRankReductionAttribute : Attribute
    {
    }
}
