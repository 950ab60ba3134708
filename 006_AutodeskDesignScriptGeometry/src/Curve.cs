using System;
using System.Linq;
using System.Collections.Generic;
using Autodesk.DesignScript.Interfaces;
using Autodesk.DesignScript.Geometry.Properties;
using Autodesk.DesignScript.Runtime;

namespace Autodesk.DesignScript.Geometry
{
    /// <summary>
    /// A Curve.
    /// </summary>
    public class Curve : Geometry
    {
        internal Curve(Autodesk.DesignScript.Interfaces.ICurveEntity host, bool persist) : base(host, persist)
        {
        }

        #region primitive constructors

        /// <summary>
        /// Create a Curve as the boundary of the Surface between two parameter UV values.
        /// </summary>
        /// <param name="baseSurface">The source Surface.</param>
        /// <param name="startParams">The parameters of one corner of the curve bounds.</param>
        /// <param name="endParams">The parameters of the opposite corner of the curve bounds.</param>
        public static Curve ByParameterLineOnSurface(Surface baseSurface, UV startParams, UV endParams)
        {
            // The UV corners are passed straight through without unit scaling, because they are
            // surface parameters rather than lengths.
            return Wrap(HostFactory.Factory.CurveByParameterLineOnSurface(Surface.Unwrap(baseSurface), UV.Unwrap(startParams), UV.Unwrap(endParams)), true);
        }

        /// <summary>
        /// Create a Curve that blends between two curves, matching the curves' tangents or curvatures at boundary.
        /// </summary>
        /// <param name="curve1">The first curve.</param>
        /// <param name="curve2">The second curve.</param>
        /// <param name="endOrStart1">Uses the "start" point when set to false and uses the "end" point when set to true.</param>
        /// <param name="endOrStart2">Uses the "start" point when set to false and uses the "end" point when set to true.</param>
        /// <param name="isG2Continuous">Ensures G2 curvature continuity between adjoining surface and curve.</param>
        public static Curve ByBlendBetweenCurves(Curve curve1, Curve curve2, bool endOrStart1 = true, bool endOrStart2 = false, bool isG2Continuous = false)
        {
            // The flags and continuity option are forwarded unchanged. Only the curve entities are
            // unwrapped.
            return Wrap(HostFactory.Factory.CurveByBlendBetweenCurves(Curve.Unwrap(curve1), Curve.Unwrap(curve2), endOrStart1, endOrStart2, isG2Continuous), true);
        }

        /// <summary>
        /// Create a Curve along a Surface is at a fixed location in the U or V direction.
        /// </summary>
        /// <param name="baseSurface">Base Surface</param>
        /// <param name="direction">Axis of IsoCurve</param>
        /// <param name="parameter">Parameter location of IsoCurve</param>
        /// <returns></returns>
        public static Curve ByIsoCurveOnSurface(Surface baseSurface, int direction = 0, double parameter = 0)
        {
            // The direction and parameter values are passed unscaled, because the parameter is a
            // surface parameter rather than a length.
            return Wrap(HostFactory.Factory.CurveByIsoCurveOnSurface(Surface.Unwrap(baseSurface), direction, parameter), true);
        }
        #endregion
        /// <summary>
        /// Get the string representation of this object.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // StartPoint and EndPoint each wrap a new point every time they are read, so this
            // string builds two Point objects.
            return "Curve(StartPoint = " + StartPoint + ", EndPoint = " + EndPoint + ")";
        }

        #region internal members

        internal static void InitType()
        {
            // Registers a factory so that host entities implementing ICurveEntity are wrapped as
            // Curve objects. InitType must run before Geometry can wrap such entities into this
            // type.
            Geometry.RegisterHostType(typeof(ICurveEntity), delegate(IGeometryEntity host, bool persist) { return new Curve(host as ICurveEntity, persist); });
        }

        internal Autodesk.DesignScript.Interfaces.ICurveEntity CurveEntity
        {
            // The `as` cast yields null instead of throwing when HostImpl has a different entity
            // type.
            get { return HostImpl as Autodesk.DesignScript.Interfaces.ICurveEntity; }
        }

        internal static Curve Wrap(Autodesk.DesignScript.Interfaces.ICurveEntity host, bool persist = true)
        {
            return Wrap(host, false, null) as Curve;
        }

        internal static Curve[] Wrap(Autodesk.DesignScript.Interfaces.ICurveEntity[] hosts, bool persist = true)
        {
            // Wraps each host in order, so the output array has the same length and order as the
            // input array.
            return hosts.Select(x => Wrap(x, persist)).ToArray();
        }

        internal static Curve[][] Wrap(Autodesk.DesignScript.Interfaces.ICurveEntity[][] hosts, bool persist = true)
        {
            // Wraps a jagged array row by row, so every inner array keeps its own length.
            return hosts.Select(x => Wrap(x, persist)).ToArray();
        }

        internal static Autodesk.DesignScript.Interfaces.ICurveEntity[][] Unwrap(Curve[][] o)
        {
            // This is the inverse of the jagged Wrap above and keeps both the outer and inner
            // ordering.
            return o.Select(x => Unwrap(x)).ToArray();
        }

        internal static Autodesk.DesignScript.Interfaces.ICurveEntity[] Unwrap(Curve[] o)
        {
            return o.Select(x => Unwrap(x)).ToArray();
        }

        internal static Autodesk.DesignScript.Interfaces.ICurveEntity[] Unwrap(IEnumerable<Curve> o)
        {
            // The enumerable is materialised once, in enumeration order, into an array for the
            // host call.
            return o.Select(x => Unwrap(x)).ToArray();
        }

        internal static Autodesk.DesignScript.Interfaces.ICurveEntity Unwrap(Curve o)
        {
            // Returns null when the host is not an ICurveEntity, because CurveEntity uses an `as`
            // cast.
            return o.CurveEntity;
        }
        #endregion

        #region properties
        /// <summary>
        /// The length of the Curve's path.
        /// </summary>
        [Scaling(Runtime.Scaling.ScalingDimensionEnum.Length)]
        public double Length
        {
            // The host length is in host units, so it is multiplied back into model units. A host
            // length of 2.5 with a scaleFactor of 10 is returned as 25.
            get { return CurveEntity.Length * scaleFactor; }
        }

        /// <summary>
        /// Indicator of whether the curve defines a planar path.
        /// </summary>
        public bool IsPlanar
        {
            get { return this.CurveEntity.IsPlanar; }
        }

        /// <summary>
        /// Indicator of whether the curve is closed or open.
        /// </summary>
        public bool IsClosed
        {
            get { return CurveEntity.IsClosed; }
        }

        /// <summary>
        /// The first Point along the curve.
        /// </summary>
        public Point StartPoint
        {
            // A new Point wrapper is created on every access. Cache the result when it is used
            // repeatedly.
            get { return Point.Wrap(CurveEntity.StartPoint, true); }
        }

        /// <summary>
        /// The last Point  along the curve.
        /// </summary>
        public Point EndPoint
        {
            get { return Point.Wrap(CurveEntity.EndPoint, true); }
        }

        /// <summary>
        /// The normal of the curve's parent plane.
        /// </summary>
        [Scaling(Runtime.Scaling.ScalingDimensionEnum.Vector)]
        public Vector Normal
        {
            // Vector results are scaled by the inverse of scaleFactor, the opposite direction from
            // length results. A scaleFactor of 2 halves the host vector.
            get { return Vector.Wrap(CurveEntity.Normal.Scale(1 / scaleFactor), true); }
        }
        #endregion

        #region public methods

        /// <summary>
        /// Get a Point along a Curve at parameter [0,1] 
        /// </summary>
        /// <param name="param">A value between 0.0 and 1.0.</param>
        /// <returns></returns>
        public Point PointAtParameter(double param = 0)
        {
            return Point.Wrap(CurveEntity.PointAtParameter(param), true);
        }

        /// <summary>
        /// Get the tangent Vector on this curve at a parameter along the curve.
        /// </summary>
        /// <param name="param">A value between 0.0 and 1.0.</param>
        /// <returns></returns>
        [Scaling(Runtime.Scaling.ScalingDimensionEnum.Vector)]
        public Vector TangentAtParameter(double param = 0)
        {
            // The same inverse scaling as Normal, because this member is marked as a
            // Vector-dimension result.
            return Vector.Wrap(CurveEntity.TangentAtParameter(param).Scale(1 / scaleFactor), true);
        }

        /// <summary>
        /// Get the Normal to this Curve at a Parameter along the Curve.
        /// </summary>
        /// <param name="param">A value between 0.0 and 1.0. Each value gets the normal at either the start
        /// or end of the curve's discretized segments.</param>
        /// <returns></returns>
        [Scaling(Runtime.Scaling.ScalingDimensionEnum.Vector)]
        public Vector NormalAtParameter(double param = 0)
        {
            return Vector.Wrap(CurveEntity.NormalAtParameter(param).Scale(1 / scaleFactor), true);
        }

        /// <summary>
        /// Get the Normal to this Curve at a Parameter along the Curve.
        /// </summary>
        /// <param name="param">A value between 0.0 and 1.0. Each value gets the normal at either the start
        /// or end of the curve's discretized segments.</param>
        /// <param name="side">If true, will force the Curve to take the "Outside" position;
        /// if false, will force the Curve to take the "Inside" position.</param>
        /// <returns></returns>
        [Scaling(Runtime.Scaling.ScalingDimensionEnum.Vector)]
        public Vector NormalAtParameter(double param = 0, bool side = false)
        {
            return Vector.Wrap(CurveEntity.NormalAtParameter(param, side).Scale(1 / scaleFactor), true);
        }

        /// <summary>
        /// Returns the coordinate system at a specific parameter of the curve.
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public CoordinateSystem CoordinateSystemAtParameter(double param = 0)
        {
            return CoordinateSystem.Wrap(CurveEntity.CoordinateSystemAtParameter(param), true);
        }

        /// <summary>
        /// Returns the horizontal coordinate system at a specific parameter.
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public CoordinateSystem HorizontalFrameAtParameter(double param = 0)
        {
            return CoordinateSystem.Wrap(CurveEntity.HorizontalFrameAtParameter(param), true);
        }

        /// <summary>
        /// Get the parent plane at a parameter along the parent curve.
        /// </summary>
        /// <param name="param">Parameter along parent curve [0,1].</param>
        /// <returns></returns>
        public Plane PlaneAtParameter(double param = 0)
        {
            return Plane.Wrap(CurveEntity.PlaneAtParameter(param), true);
        }

        /// <summary>
        /// Get the Point at a given segment length along the parent curve.
        /// </summary>
        /// <param name="segmentLength">Curve length</param>
        /// <returns></returns>
        public Point PointAtSegmentLength([Scaling(Runtime.Scaling.ScalingDimensionEnum.Length)] double segmentLength = 0)
        {
            var args = new List<double> { segmentLength };
            // Every length-type argument passes through this check before being rescaled. Any new
            // method that takes a length should keep the same check-then-divide order.
            CheckArgsForAsmExtents(args);
            // Divide only after the range check, so the check sees the value in model units while
            // the host receives its own units. With a scaleFactor of 10, a model length of 25
            // reaches the host as 2.5.
            segmentLength = segmentLength / scaleFactor;

            return Point.Wrap(CurveEntity.PointAtSegmentLength(segmentLength), true);
        }

        /// <summary>
        /// Get the Point at a given distance along the parent curve.
        /// </summary>
        /// <param name="segmentLength">Distance along the curve.</param>
        /// <returns></returns>
        [SupressImportIntoVM]
        [Obsolete("This method is deprecated and will be removed in a future version of Dynamo. Use PointAtSegmentLength instead")]
        public Point PointAtDistance([Scaling(Runtime.Scaling.ScalingDimensionEnum.Length)] double segmentLength = 0)
        {
            var args = new List<double> { segmentLength };
            CheckArgsForAsmExtents(args);
            segmentLength = segmentLength / scaleFactor;

            return Point.Wrap(CurveEntity.PointAtDistance(segmentLength), true);
        }

        /// <summary>
        /// Get an array of points along the curve at equally-spaced intervals.
        /// </summary>
        /// <param name="divisions">Number of divisions to divide up the curve.</param>
        /// <returns></returns>
        public Point[] PointsAtEqualSegmentLength(int divisions = 10)
        {
            return Point.Wrap(CurveEntity.PointsAtEqualSegmentLength(divisions), true);
        }

        /// <summary>
        /// Get an array of points along the curve at equally-spaced straight line lengths between them.
        /// </summary>
        /// <param name="divisions">Number of divisions to divide up the curve.</param>
        /// <returns></returns>
        public Point[] PointsAtEqualChordLength(int divisions = 10)
        {
            return Point.Wrap(CurveEntity.PointsAtEqualChordLength(divisions), true);
        }

        /// <summary>
        /// Get the Point at a straight-line distance along the curve from the given parameter.
        /// </summary>
        /// <param name="chordLength">Length of the line segment between the original point to the new point.</param>
        /// <param name="parameterLocation">Parameter along the curve to limit the search for the straight-line distance.</param>
        /// <param name="forward">True will go in the positive direction along the curve; false will go in the negative direction.</param>
        /// <returns></returns>
        public Point PointAtChordLength([Scaling(Runtime.Scaling.ScalingDimensionEnum.Length)] double chordLength = 1.0, double parameterLocation = 0, bool forward = true)
        {
            var args = new List<double> { chordLength };
            CheckArgsForAsmExtents(args);
            chordLength = chordLength / scaleFactor;

            // parameterLocation is a curve parameter rather than a length, so it is not divided by
            // scaleFactor.
            return Point.Wrap(CurveEntity.PointAtChordLength(chordLength, parameterLocation, forward), true);
        }

        /// <summary>
        /// Get the points on this curve given a point on the curve and an interval distance.
        /// </summary>
        /// <param name="point">Point on curve</param>
        /// <param name="segmentLength">Length</param>
        /// <returns></returns>
        public Point[] PointsAtSegmentLengthFromPoint([DefaultArgument("Point.ByCoordinates(0, 0, 0)")] Point point, [Scaling(Runtime.Scaling.ScalingDimensionEnum.Length)] double segmentLength = 1)
        {
            var args = new List<double> { segmentLength };
            CheckArgsForAsmExtents(args);
            segmentLength = segmentLength / scaleFactor;

            // The point is passed as a host entity without scaling. Only the segment length is
            // converted to host units.
            return Point.Wrap(CurveEntity.PointsAtSegmentLengthFromPoint(Point.Unwrap(point), segmentLength), true);
        }

        /// <summary>
        /// Get the points on this curve given a point on the curve and a straight-line distance.
        /// </summary>
        /// <param name="point">Point on curve</param>
        /// <param name="chordLength">Straight-line distance from a point to another point along the curve</param>
        /// <returns></returns>
        public Point[] PointsAtChordLengthFromPoint([DefaultArgument("Point.ByCoordinates(0, 0, 0)")] Point point, [Scaling(Runtime.Scaling.ScalingDimensionEnum.Length)] double chordLength = 1)
        {
            var args = new List<double> { chordLength };
            CheckArgsForAsmExtents(args);
            chordLength = chordLength / scaleFactor;

            // The point is passed as a host entity without scaling. Only the chord length is
            // converted to host units.
            return Point.Wrap(CurveEntity.PointsAtChordLengthFromPoint(Point.Unwrap(point), chordLength), true);
        }

        /// <summary>
        /// Get the coordinate system at a given segment length along the parent curve.
        /// </summary>
        /// <param name="segmentLength">Curve length</param>
        /// <returns></returns>
        public CoordinateSystem CoordinateSystemAtSegmentLength([Scaling(Runtime.Scaling.ScalingDimensionEnum.Length)] double segmentLength = 0)
        {
            var args = new List<double> { segmentLength };
            CheckArgsForAsmExtents(args);
            segmentLength = segmentLength / scaleFactor;

            return CoordinateSystem.Wrap(CurveEntity.CoordinateSystemAtSegmentLength(segmentLength), true);
        }

        /// <summary>
        /// Get the coordinate system at a given distance along the parent curve.
        /// </summary>
        /// <param name="segmentLength">Distance along parent curve [0,maxDistance].</param>
        /// <returns></returns>
        [SupressImportIntoVM]
        [Obsolete("This method is deprecated and will be removed in a future version of Dynamo. Use CoordinateSystemAtSegmentLength instead")]
        public CoordinateSystem CoordinateSystemAtDistance([Scaling(Runtime.Scaling.ScalingDimensionEnum.Length)] double segmentLength = 0)
        {
            var args = new List<double> { segmentLength };
            CheckArgsForAsmExtents(args);
            segmentLength = segmentLength / scaleFactor;

            return CoordinateSystem.Wrap(CurveEntity.CoordinateSystemAtDistance(segmentLength), true);
        }

        /// <summary>
        /// Get the parent plane at a given segment length along the parent curve.
        /// </summary>
        /// <param name="segmentLength">Curve length</param>
        /// <returns></returns>
        public Plane PlaneAtSegmentLength([Scaling(Runtime.Scaling.ScalingDimensionEnum.Length)] double segmentLength = 0)
        {
            var args = new List<double> { segmentLength };
            CheckArgsForAsmExtents(args);
            segmentLength = segmentLength / scaleFactor;

            return Plane.Wrap(CurveEntity.PlaneAtSegmentLength(segmentLength), true);
        }

        /// <summary>
        /// Get the parent plane at a given distance along the parent curve.
        /// </summary>
        /// <param name="segmentLength">Distance along parent curve [0,maxDistance].</param>
        /// <returns></returns>
        [SupressImportIntoVM]
        [Obsolete("This method is deprecated and will be removed in a future version of Dynamo. Use PlaneAtSegmentLength instead")]
        public Plane PlaneAtDistance([Scaling(Runtime.Scaling.ScalingDimensionEnum.Length)] double segmentLength = 0)
        {
            var args = new List<double> { segmentLength };
            CheckArgsForAsmExtents(args);
            segmentLength = segmentLength / scaleFactor;

            return Plane.Wrap(CurveEntity.PlaneAtDistance(segmentLength), true);
        }

        /// <summary>
        /// Get the consumed segment length along the parent curve given a param value.
        /// </summary>
        /// <param name="parameter">Parameter along the curve [0,1].</param>
        /// <returns></returns>
        [Scaling(Runtime.Scaling.ScalingDimensionEnum.Length)]
        public double SegmentLengthAtParameter(double parameter = 0)
        {
            var rtn = CurveEntity.SegmentLengthAtParameter(parameter);
            // The host returns a length in host units, so it is multiplied by scaleFactor to match
            // the Length scaling attribute on this method.
            return rtn * scaleFactor;
        }

        /// <summary>
        /// Get the consumed distance along the parent curve given a param value.
        /// </summary>
        /// <param name="param">Parameter along the curve [0,1].</param>
        /// <returns></returns>
        [SupressImportIntoVM]
        [Obsolete("This method is deprecated and will be removed in a future version of Dynamo. Use SegmentLengthAtParameter instead")]
        [Scaling(Runtime.Scaling.ScalingDimensionEnum.Length)]
        public double DistanceAtParameter(double param = 0)
        {
            var rtn = CurveEntity.DistanceAtParameter(param);
            // The same conversion as SegmentLengthAtParameter, back into model units.
            return rtn * scaleFactor;
        }

        /// <summary>
        /// Get the consumed param at a given segment length along the parent curve.
        /// </summary>
        /// <param name="segmentLength">Distance along the curve.</param>
        /// <returns></returns>
        public double ParameterAtSegmentLength([Scaling(Runtime.Scaling.ScalingDimensionEnum.Length)] double segmentLength = 0)
        {
            var args = new List<double> { segmentLength };
            CheckArgsForAsmExtents(args);
            segmentLength = segmentLength / scaleFactor;

            // Only the length argument is rescaled. The returned parameter is unitless and is
            // passed back unchanged.
            return CurveEntity.ParameterAtSegmentLength(segmentLength);
        }

        /// <summary>
        /// Get the consumed param at a given segment length along the parent curve.
        /// </summary>
        /// <param name="segmentLength">Distance along the curve.</param>
        /// <returns></returns>
        [SupressImportIntoVM]
        [Obsolete("This method is deprecated and will be removed in a future version of Dynamo. Use ParameterAtSegmentLength instead")]
        public double ParameterAtDistance([Scaling(Runtime.Scaling.ScalingDimensionEnum.Length)] double segmentLength = 0)
        {
            var args = new List<double> { segmentLength };
            CheckArgsForAsmExtents(args);
            segmentLength = segmentLength / scaleFactor;

            return CurveEntity.ParameterAtDistance(segmentLength);
        }

        /// <summary>
        /// Get the parameter along a curve that is a point-to-point distance from some other point.
        /// </summary>
        /// <param name="chordLength">Straight-line distance from some point</param>
        /// <param name="parameter">Curve parameter of the point</param>
        /// <param name="forward">Whether to move in a positive direction along the curve or negative.</param>
        /// <returns></returns>
        public double ParameterAtChordLength([Scaling(Runtime.Scaling.ScalingDimensionEnum.Length)] double chordLength = 0.5, double parameter = 0, bool forward = true)
        {
            var args = new List<double> { chordLength };
            CheckArgsForAsmExtents(args);
            chordLength = chordLength / scaleFactor;

            // Only the chord length is rescaled. The starting parameter and the returned parameter
            // are unitless and are passed through as given.
            return CurveEntity.ParameterAtChordLength(chordLength, parameter, forward);
        }

        /// <summary>
        /// Get the start parameter of a curve.
        /// </summary>
        /// <returns></returns>
        public double StartParameter()
        {
            return CurveEntity.StartParameter();
        }

        /// <summary>
        /// Get the end parameter of a curve.
        /// </summary>
        /// <returns></returns>
        public double EndParameter()
        {
            return CurveEntity.EndParameter();
        }
        /// <summary>
        /// Get the distance along the curve between two parameters.
        /// </summary>
        /// <param name="startParam">Start param.</param>
        /// <param name="endParam">End param.</param>
        /// <returns></returns>
        [Scaling(Runtime.Scaling.ScalingDimensionEnum.Length)]
        public double SegmentLengthBetweenParameters(double startParam = 0, double endParam = 1)
        {
            // The result is converted to model units, while both parameters are passed through
            // unscaled.
            var rtn = CurveEntity.SegmentLengthBetweenParameters(startParam, endParam);
            return rtn * scaleFactor;
        }

        /// <summary>
        /// Get the distance along the curve between two parameters.
        /// </summary>
        /// <param name="startParam">Start param.</param>
        /// <param name="endParam">End param.</param>
        /// <returns></returns>
        [SupressImportIntoVM]
        [Obsolete("This method is deprecated and will be removed in a future version of Dynamo. Use SegmentLengthBetweenParameters instead")]
        [Scaling(Runtime.Scaling.ScalingDimensionEnum.Length)]
        public double LengthBetweenParameters(double startParam = 0, double endParam = 1)
        {
            // Scaled the same way as SegmentLengthBetweenParameters. Only the returned length is
            // converted.
            var rtn = CurveEntity.LengthBetweenParameters(startParam, endParam);
            return rtn * scaleFactor;
        }

        /// <summary>
        /// Get the parameter at a point.
        /// </summary>
        /// <param name="point">Point on curve.</param>
        /// <returns></returns>
        public double ParameterAtPoint(Point point)
        {
            return CurveEntity.ParameterAtPoint(Point.Unwrap(point));
        }

        /// <summary>
        /// Reverses the curve orientation by 180 degrees, effectively reversing the orientation of the (start, end) points.
        /// </summary>
        /// <returns></returns>
        public Curve Reverse()
        {
            return Wrap(CurveEntity.Reverse(), true);
        }

        /// <summary>
        /// Get an Offset of a Curve.
        /// </summary>
        /// <param name="distance">Offset distance.</param>
        /// <returns></returns>
        [Obsolete("This method is deprecated and will be removed in a future version of Dynamo. Use 'OffsetMany' instead.")]
        [IsVisibleInDynamoLibrary(false)]
        [IsObsolete("curve_offset_deprecated", typeof(Resources))]
        public Curve Offset([Scaling(Runtime.Scaling.ScalingDimensionEnum.Length)] double distance = 1)
        {
            var args = new List<double> { distance };
            CheckArgsForAsmExtents(args);
            // Converted like the other lengths, so the host offset uses host units.
            distance = distance / scaleFactor;

            return Wrap(CurveEntity.Offset(distance), true);
        }

        /// <summary>
        /// Get a collection of offsets to a Curve.
        /// </summary>
        /// <param name="signedDistance">Signed offset distance.</param>
        /// <param name="planeNormal">Plane to use for offset.</param>
        /// <returns name="Curve">List of curves.</returns>
        [AllowRankReduction]
        public Curve[] OffsetMany([DefaultArgument("1")][Scaling(Runtime.Scaling.ScalingDimensionEnum.Length)] double signedDistance, [DefaultArgument("null")] Vector planeNormal)
        {
            var args = new List<double> { signedDistance };
            CheckArgsForAsmExtents(args);
            signedDistance = signedDistance / scaleFactor;

            // The signed distance keeps its sign after division, because scaleFactor only changes
            // magnitude. The planeNormal vector is passed without any scaling.
            return Wrap(CurveEntity.OffsetMany(signedDistance, Vector.Unwrap(planeNormal)), true);
        }

        /// <summary>
        /// Pull this Curve onto a Plane.
        /// </summary>
        /// <returns></returns>
        public Curve PullOntoPlane(Plane plane)
        {
            return Wrap(CurveEntity.PullOntoPlane(Plane.Unwrap(plane)), true);
        }

        /// <summary>
        /// Get a curve that is flattened onto a Surface.
        /// </summary>
        /// <returns></returns>
        public Curve PullOntoSurface(Surface surface)
        {
            return Wrap(CurveEntity.PullOntoSurface(Surface.Unwrap(surface)), true);
        }

        /// <summary>
        /// Get the a collection of curves by dividing up the curve into n divisions.
        /// </summary>
        /// <param name="divisions">Number of sub-curves into which the curve should be split up into.</param>
        /// <returns></returns>
        [IsObsolete("curve_divideequally_deprecated", typeof(Resources))]
        [Obsolete("This method is deprecated and will be removed in a future version of Dynamo. Use 'PointsAtEqualSegmentLength' and 'SplitByPoints' instead.")]
        public Curve[] DivideEqually(int divisions = 10)
        {
            return Wrap(CurveEntity.DivideEqually(divisions), true);
        }

        /// <summary>
        /// Get a collection of curves by dividing up a curve into n curves at equally-spaced straight-line distances.
        /// </summary>
        /// <param name="divisions">Number of sub-curves into which the curve should be split up into.</param>
        /// <returns></returns>
        [IsObsolete("curve_dividebydistance_deprecated", typeof(Resources))]
        [Obsolete("This method is deprecated and will be removed in a future version of Dynamo. Use 'PointsAtEqualChordLength' and 'SplitByPoints' instead")]
        public Curve[] DivideByDistance(int divisions = 10)
        {
            return Wrap(CurveEntity.DivideByDistance(divisions), true);
        }

        /// <summary>
        /// Get a collection of curves by dividing up the curve into curve segments divisible by segment length.
        /// </summary>
        /// <param name="length">Target segment length.</param>
        /// <param name="parameter">Param to start search for the starting point and segment lengths.</param>
        /// <returns></returns>
        [IsObsolete("curve_dividebylengthfromparams_deprecated", typeof(Resources))]
        [Obsolete("This method is deprecated and will be removed in a future version of Dynamo. Use 'PointsAtSegmentLengthFromPoint' and 'SplitByPoints' instead.")]
        public Curve[] DivideByLengthFromParameter([Scaling(Runtime.Scaling.ScalingDimensionEnum.Length)] double length = 1.0, double parameter = 0)
        {
            var args = new List<double> { length };
            CheckArgsForAsmExtents(args);
            length = length / scaleFactor;

            // Only the length is rescaled. The start parameter is passed to the host unchanged.
            return Wrap(CurveEntity.DivideByLengthFromParameter(length, parameter), true);
        }

        /// <summary>
        /// Get a collection of curves by dividing up the curve into curve segments of a straight-line distance.
        /// </summary>
        /// <param name="distance">Target point-to-point distance.</param>
        /// <param name="parameter">Param to start search for the starting point and distance.</param>
        /// <returns></returns>
        [IsObsolete("curve_dividebydistancefromparam_deprecated", typeof(Resources))]
        [Obsolete("This method is deprecated and will be removed in a future version of Dynamo. Use 'PointsAtChordLengthFromPoint' and 'SplitByPoints' instead.")]
        public Curve[] DivideByDistanceFromParameter([Scaling(Runtime.Scaling.ScalingDimensionEnum.Length)] double distance = 1.0, double parameter = 0)
        {
            var args = new List<double> { distance };
            CheckArgsForAsmExtents(args);
            distance = distance / scaleFactor;

            // Only the distance is rescaled. The start parameter is passed to the host unchanged.
            return Wrap(CurveEntity.DivideByDistanceFromParameter(distance, parameter), true);
        }

        /// <summary>
        /// Trim a Curve from the start by a parameter.
        /// </summary>
        /// <param name="startParameter">The parameter, which, if within the curve's parameter domain, is how much of the front will be trimmed.</param>
        /// <returns></returns>
        public Curve TrimByStartParameter(double startParameter = 0.0)
        {
            return Wrap(CurveEntity.TrimByStartParameter(startParameter), true);
        }

        /// <summary>
        /// Trim a Curve by start parameter.
        /// </summary>
        /// <param name="startParameter"></param>
        /// <returns></returns>
        [SupressImportIntoVM]
        [Obsolete("This method is deprecated and will be removed in a future version of Dynamo. Use TrimByStartParameter instead")]
        public Curve ParameterTrimStart(double startParameter = 0.0)
        {
            return Wrap(CurveEntity.ParameterTrimStart(startParameter), true);
        }

        /// <summary>
        /// Trim a Curve from the end by a parameter.
        /// </summary>
        /// <param name="endParameter">The parameter, which if within the curve's parameter domain, is how much of the end will be trimmed.</param>
        /// <returns></returns>
        public Curve TrimByEndParameter(double endParameter = 1.0)
        {
            return Wrap(CurveEntity.TrimByEndParameter(endParameter), true);
        }

        /// <summary>
        /// Trim a Curve by an end parameter.
        /// </summary>
        /// <param name="endParameter"></param>
        /// <returns></returns>
        [SupressImportIntoVM]
        [Obsolete("This method is deprecated and will be removed in a future version of Dynamo. Use TrimByEndParameter instead")]
        public Curve ParameterTrimEnd(double endParameter = 1.0)
        {
            return Wrap(CurveEntity.ParameterTrimEnd(endParameter), true);
        }

        /// <summary>
        /// Trim a Curve by a start and an end parameter.
        /// </summary>
        /// <param name="startParameter">The front parameter along the curve to begin the trim at.</param>
        /// <param name="endParameter">The end parameter along the curve to end the trim at.</param>
        /// <returns></returns>
        public Curve TrimByParameter(double startParameter = 0.0, double endParameter = 1.0)
        {
            return Wrap(CurveEntity.TrimByParameter(startParameter, endParameter), true);
        }

        /// <summary>
        /// Trim a Curve by a start and an end parameter.
        /// </summary>
        /// <param name="startParameter"></param>
        /// <param name="endParameter"></param>
        /// <returns></returns>
        [SupressImportIntoVM]
        [Obsolete("This method is deprecated and will be removed in a future version of Dynamo. Use TrimByParameter instead")]
        public Curve ParameterTrim(double startParameter = 0.0, double endParameter = 1.0)
        {
            return Wrap(CurveEntity.ParameterTrim(startParameter, endParameter), true);
        }

        /// <summary>
        /// Trim a Curve and retain only the interior interval defined by a start parameter and an end parameter.
        /// </summary>
        /// <param name="startParameter">he front parameter along the curve to crop the curve at.</param>
        /// <param name="endParameter">The end parameter along the curve to crop the curve at.</param>
        /// <returns></returns>
        public Curve[] TrimInteriorByParameter(double startParameter = 0.0, double endParameter = 1.0)
        {
            return Wrap(CurveEntity.TrimInteriorByParameter(startParameter, endParameter), true);
        }

        /// <summary>
        /// Keep only the interior interval of a Curve defined by a start parameter and an end parameter.
        /// </summary>
        /// <param name="startParameter"></param>
        /// <param name="endParameter"></param>
        /// <returns></returns>
        [SupressImportIntoVM]
        [Obsolete("This method is deprecated and will be removed in a future version of Dynamo. Use TrimInteriorByParameter instead")]
        public Curve[] ParameterTrimInterior(double startParameter = 0.0, double endParameter = 1.0)
        {
            return Wrap(CurveEntity.ParameterTrimInterior(startParameter, endParameter), true);
        }

        /// <summary>
        /// Trim a curve into segments by parameter
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        [IsObsolete("curve_trimsegmentsbyparam_deprecated", typeof(Resources))]
        [IsVisibleInDynamoLibrary(false)]
        [Obsolete("This method is deprecated and will be removed in a future version of Dynamo. Use Curve.TrimSegmentsByParameter(double[] parameters, bool discardEvenSegments) instead.")]
        public Curve[] TrimSegmentsByParameter(double[] parameters)
        {
            return Wrap(CurveEntity.TrimSegmentsByParameter(parameters), true);
        }

        /// <summary>
        /// Trim a curve into segments by parameter
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        [SupressImportIntoVM]
        [Obsolete("This method is deprecated and will be removed in a future version of Dynamo. Use TrimSegmentsByParameter instead")]
        public Curve[] ParameterTrimSegments(double[] parameters)
        {
            return Wrap(CurveEntity.ParameterTrimSegments(parameters), true);
        }

        /// <summary>
        /// Trim a curve into segments by parameter
        /// </summary>
        /// <param name="parameters"></param>
        /// <param name="discardEvenSegments">Odd segments will be kept. Even segments will be discarded.</param>
        /// <returns></returns>
        public Curve[] TrimSegmentsByParameter(double[] parameters, bool discardEvenSegments = true)
        {
            return Wrap(CurveEntity.TrimSegmentsByParameter(parameters, discardEvenSegments), true);
        }

        /// <summary>
        /// Split a curve at a specific curve parameter.
        /// </summary>
        /// <param name="parameter">Param along the curve to split the curve at.</param>
        /// <returns></returns>
        [Obsolete("This method is deprecated and will be removed in a future version of Dynamo. Use SplitByParameter(double[] parameters) instead")]
        [SupressImportIntoVM]
        public Curve[] SplitByParameter(double parameter = 0.5)
        {
            return Wrap(CurveEntity.SplitByParameter(parameter), true);
        }

        /// <summary>
        /// Split a curve at a specific curve parameter.
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        [SupressImportIntoVM]
        [Obsolete("This method is deprecated and will be removed in a future version of Dynamo. Use SplitByParameter instead")]
        public Curve[] ParameterSplit(double parameter = 0.5)
        {
            return Wrap(CurveEntity.ParameterSplit(parameter), true);
        }

        /// <summary>
        /// Split a curve have specific curve parameters.
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public Curve[] SplitByParameter(double[] parameters)
        {
            return Wrap(CurveEntity.SplitByParameter(parameters), true);
        }

        /// <summary>
        /// Split a curve having specific curve parameters.
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        [SupressImportIntoVM]
        [Obsolete("This method is deprecated and will be removed in a future version of Dynamo. Use SplitByParameter instead")]
        public Curve[] ParameterSplit(double[] parameters)
        {
            return Wrap(CurveEntity.ParameterSplit(parameters), true);
        }

        /// <summary>
        /// Split a curve at points along the curve.
        /// </summary>
        /// <param name="points">Points along the curve to split the curve at</param>
        /// <returns></returns> 
        public Curve[] SplitByPoints(IEnumerable<Point> points)
        {
            return Wrap(CurveEntity.SplitByPoints(Point.Unwrap(points)), true);
        }

        /// <summary>
        /// Combine a base curve and supplied curves into a single PolyCurve.
        /// </summary>
        /// <param name="curves">Curves to combine with the base curve.</param>
        /// <returns></returns>
        public PolyCurve Join(IEnumerable<Curve> curves)
        {
            // The curves are unwrapped in the order given, and that order is the order handed to
            // the host join.
            return PolyCurve.Wrap(CurveEntity.Join(Unwrap(curves)), true);
        }

        /// <summary>
        /// Combine a base curve and a supplied curve into a single PolyCurve.
        /// </summary>
        /// <param name="curve">Curve to combine with the base curve.</param>
        /// <returns></returns>
        [Obsolete("This method is deprecated and will be removed in a future version of Dynamo. Use Join(ICurveEntity[] curves) instead")]
        [SupressImportIntoVM]
        public PolyCurve Join(Curve curve)
        {
            // A single curve is unwrapped through the Curve overload, not through the enumerable
            // overload.
            return PolyCurve.Wrap(CurveEntity.Join(Unwrap(curve)), true);
        }

        /// <summary>
        ///   Extrude a curve/set of curves into a surface by a certain.
        /// </summary>
        /// <returns>
        ///   Curve translated by some distance along a specified direction.
        /// </returns>
        public Surface Extrude([Scaling(Runtime.Scaling.ScalingDimensionEnum.Length)] double distance = 1.0)
        {
            var args = new List<double> { distance };
            CheckArgsForAsmExtents(args);
            distance = distance / scaleFactor;

            // The extrusion distance is converted to host units after the extents check. The
            // result is wrapped as a Surface.
            return Surface.Wrap(CurveEntity.Extrude(distance), true);
        }

        /// <summary>
        /// Extrude a curve by a direction.
        /// </summary>
        /// <param name="direction"></param>
        /// <returns></returns>
        public Surface Extrude([DefaultArgument("Vector.ByCoordinates(0, 0, 1)")] Vector direction)
        {
            return Surface.Wrap(CurveEntity.Extrude(Vector.Unwrap(direction)), true);
        }
        /// <summary>
        ///   Extrude a curve along a direction by a certain distance.
        /// </summary>
        /// <param name="direction"></param>
        /// <param name="distance"></param>
        /// <returns></returns>
        public Surface Extrude([DefaultArgument("Vector.ByCoordinates(0, 0, 1)")] Vector direction, [Scaling(Runtime.Scaling.ScalingDimensionEnum.Length)] double distance = 1.0)
        {
            var args = new List<double> { distance };
            CheckArgsForAsmExtents(args);
            distance = distance / scaleFactor;

            // Only the distance is rescaled. The direction vector is passed to the host unchanged.
            return Surface.Wrap(CurveEntity.Extrude(Vector.Unwrap(direction), distance), true);
        }

        /// <summary>
        /// Create a Solid Extruding this Curve.
        /// </summary>
        /// <returns>A solid representing the Curve extruded by a distance along the Curve Normal.</returns>
        public Solid ExtrudeAsSolid([Scaling(Runtime.Scaling.ScalingDimensionEnum.Length)] double distance = 1.0)
        {
            var args = new List<double> { distance };
            CheckArgsForAsmExtents(args);
            distance = distance / scaleFactor;

            // Checked and converted the same way as Extrude, with the result wrapped as a Solid.
            return Solid.Wrap(CurveEntity.ExtrudeAsSolid(distance), true);
        }

        /// <summary>
        /// Create a Solid by extruding this Curve in a Direction.
        /// </summary>
        /// <param name="direction"></param>
        /// <returns></returns>
        public Solid ExtrudeAsSolid([DefaultArgument("Vector.ByCoordinates(0, 0, 1)")] Vector direction)
        {
            return Solid.Wrap(CurveEntity.ExtrudeAsSolid(Vector.Unwrap(direction)), true);
        }

        /// <summary>
        /// Create a Solid by extruding this Curve in a Direction by a distance.
        /// </summary>
        /// <param name="direction"></param>
        /// <param name="distance"></param>
        /// <returns></returns>
        public Solid ExtrudeAsSolid([DefaultArgument("Vector.ByCoordinates(0, 0, 1)")] Vector direction, [Scaling(Runtime.Scaling.ScalingDimensionEnum.Length)] double distance = 1.0)
        {
            var args = new List<double> { distance };
            CheckArgsForAsmExtents(args);
            distance = distance / scaleFactor;

            // Only the distance is rescaled. The direction vector is passed to the host unchanged.
            return Solid.Wrap(CurveEntity.ExtrudeAsSolid(Vector.Unwrap(direction), distance), true);
        }

        /// <summary>
        /// Extend the Curve by some distance at a given Point.
        /// </summary>
        /// <param name="distance"></param>
        /// <param name="pickSide"></param>
        /// <returns></returns>
        public Curve Extend([Scaling(Runtime.Scaling.ScalingDimensionEnum.Length)] double distance, Point pickSide)
        {
            var args = new List<double> { distance };
            CheckArgsForAsmExtents(args);
            distance = distance / scaleFactor;

            // The pickSide point is passed without rescaling. Only the distance is converted to
            // host units.
            return Wrap(CurveEntity.Extend(distance, Point.Unwrap(pickSide)), true);
        }

        /// <summary>
        /// Extend the start of the Curve by some distance
        /// </summary>
        /// <param name="distance"></param>
        /// <returns></returns>
        public Curve ExtendStart([Scaling(Runtime.Scaling.ScalingDimensionEnum.Length)] double distance = 1.0)
        {
            var args = new List<double> { distance };
            CheckArgsForAsmExtents(args);
            distance = distance / scaleFactor;

            // The extension distance is converted to host units after the extents check, just as
            // in ExtendEnd.
            return Wrap(CurveEntity.ExtendStart(distance), true);
        }

        /// <summary>
        /// Extend the end of the Curve by some distance.
        /// </summary>
        /// <param name="distance"></param>
        /// <returns></returns>
        public Curve ExtendEnd([Scaling(Runtime.Scaling.ScalingDimensionEnum.Length)] double distance = 1.0)
        {
            var args = new List<double> { distance };
            CheckArgsForAsmExtents(args);
            distance = distance / scaleFactor;

            return Wrap(CurveEntity.ExtendEnd(distance), true);
        }

        /// <summary>
        /// Tessellates the Curve into arcs and line-segments.
        /// </summary>
        /// <returns></returns>
        public Curve[] ApproximateWithArcAndLineSegments()
        {
            return Wrap(CurveEntity.ApproximateWithArcAndLineSegments(), true);
        }

        /// <summary>
        /// Converts the Curve into the equivalent NurbsCurve.
        /// </summary>
        /// <returns></returns>
        public NurbsCurve ToNurbsCurve()
        {
            return NurbsCurve.Wrap(CurveEntity.ToNurbsCurve(), true);
        }

        /// <summary>
        /// Return a patch created using the curve.
        /// </summary>
        /// <returns></returns>
        public Surface Patch()
        {
            return Surface.Wrap(CurveEntity.Patch(), true);
        }

        /// <summary>
        /// Project this Curve onto a Geometry in a particular direction.
        /// </summary>
        /// <param name="baseGeometry">The Geometry object to project onto.</param>
        /// <param name="projectionDirection">The direction of projection.</param>
        /// <returns></returns>
        public Geometry[] Project(Geometry baseGeometry, Vector projectionDirection)
        {
            // This uses the Geometry-level Wrap, so the result can hold any geometry type rather
            // than only curves.
            return Geometry.Wrap(CurveEntity.Project(Geometry.Unwrap(baseGeometry), Vector.Unwrap(projectionDirection)));
        }

        /// <summary>
        /// Create a surface mesh by sweeping a set of curves(profiles) along another curve(the path).
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public Surface SweepAsSurface(Curve path)
        {
            return Surface.Wrap(CurveEntity.SweepAsSurface(Unwrap(path)), true);
        }

        /// <summary>
        /// Create a solid by sweeping a set of curves(profiles) along another curve(the path). 
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        [IsVisibleInDynamoLibrary(false)]
        [IsObsolete("curve_sweepassolidsingle_deprecated", typeof(Resources))]
        [Obsolete("This method is deprecated and will be removed in a future version of Dynamo. Use SweepAsSolid(ICurveEntity path, bool cutEndOff) instead")]
        public Solid SweepAsSolid(Curve path)
        {
            return Solid.Wrap(CurveEntity.SweepAsSolid(Unwrap(path)), true);
        }

        /// <summary>
        /// Create a solid by sweeping a set of curves(profiles) along another curve(the path). 
        /// </summary>
        /// <param name="path"></param>
        /// <param name="cutEndOff">If false, keeps planar faces perpendicular to surface of extrudsion. If true, caps off perpendicular to extrude direction.</param>
        /// <returns></returns>
        public Solid SweepAsSolid(Curve path, bool cutEndOff = false)
        {
            // The cutEndOff flag is forwarded unchanged, and the path is unwrapped to its host
            // curve entity.
            return Solid.Wrap(CurveEntity.SweepAsSolid(Unwrap(path), cutEndOff), true);
        }

        /// <summary>
        /// Simplify a curve by removing extraneous control points. The output curve is only representative of the input curve to the extent of the tolerance applied.
        /// </summary>
        /// <param name="tolerance">The maximum deviation of the new curve from the input curve.</param>
        /// <returns></returns>
        public Curve Simplify([Scaling(Runtime.Scaling.ScalingDimensionEnum.Length)] double tolerance)
        {
            var args = new List<double> { tolerance };
            CheckArgsForAsmExtents(args);
            // The tolerance is a length, so it is checked and converted like any other distance
            // before it reaches the host.
            tolerance = tolerance / scaleFactor;

            return Wrap(CurveEntity.Simplify(tolerance), true);
        }
        #endregion
    }
}
