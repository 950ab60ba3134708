using Autodesk.DesignScript.Geometry;
using GeometryKernel;

namespace Example
{
    /// <summary>
    /// Part 006: plays the host that hands the kernel to the curve library, wraps a line and an
    /// L-shaped planar polyline, and shows what each call returns.
    /// </summary>
    internal static class GeometryExample
    {
#pragma warning disable CS0618
        public static void Run()
        {
            Console.WriteLine("== 006 curve geometry ==");
            HostFactory.Factory = new GeometryFactory();
            var line = Curve.Wrap(new CurveEntity(new PointEntity(0, 0, 0), new PointEntity(10, 0, 0)));
            var ell = Curve.Wrap(new CurveEntity(new PointEntity(0, 0, 0), new PointEntity(4, 0, 0), new PointEntity(4, 3, 0)));
            // The first piece runs (0,0)→(2,0)→(2,2) and the second (2,2)→(0,2)→(0,0), so their
            // ends meet and the joined curve closes with a perimeter of 8.
            var square = Curve.Wrap(new CurveEntity(new PointEntity(0, 0, 0), new PointEntity(2, 0, 0), new PointEntity(2, 2, 0)))
                .Join([Curve.Wrap(new CurveEntity(new PointEntity(2, 2, 0), new PointEntity(0, 2, 0), new PointEntity(0, 0, 0)))]);

            Show("line", line);
            Show("L", ell);
            // The L's legs are 4 and 3 long, so its length is 7; its ends (0,0,0) and (4,3,0)
            // differ, so it is open.
            Show("L length, planar, closed", $"{ell.Length}, {ell.IsPlanar}, {ell.IsClosed}");
            Show("L start, end", $"{ell.StartPoint}, {ell.EndPoint}");
            Show("L normal", ell.Normal);
            Show("L point at 0.5", ell.PointAtParameter(0.5));
            Show("L tangent at 0.75", ell.TangentAtParameter(0.75));
            Show("L normal at 0.25", ell.NormalAtParameter(0.25));
            Show("L normal at 0.25, outside", ell.NormalAtParameter(0.25, true));
            Show("L frame at 0.25", ell.CoordinateSystemAtParameter(0.25));
            Show("line horizontal frame at 0.5", line.HorizontalFrameAtParameter(0.5));
            Show("line plane at 0.5", line.PlaneAtParameter(0.5));

            // Length 5 along the L passes the 4-long first leg and goes 1 up the second, to
            // (4,1,0).
            Show("L point at length 5", ell.PointAtSegmentLength(5));
            // A chord of 5 from the start reaches the end (4,3,0), since √(4² + 3²) = 5.
            Show("L point at chord 5", ell.PointAtChordLength(5, 0, true));
            Show("L points at equal lengths", ell.PointsAtEqualSegmentLength(7));
            Show("L points at equal chords", ell.PointsAtEqualChordLength(2));
            Show("L points every 2 from (4,1)", ell.PointsAtSegmentLengthFromPoint(Point.Wrap(new PointEntity(4, 1, 0)), 2));
            Show("L points every chord 3 from (4,0)", ell.PointsAtChordLengthFromPoint(Point.Wrap(new PointEntity(4, 0, 0)), 3));
            Show("L frame at length 5", ell.CoordinateSystemAtSegmentLength(5));
            Show("line plane at length 2", line.PlaneAtSegmentLength(2));
            Show("L length at 0.5, parameter at length 2, at chord 5", $"{ell.SegmentLengthAtParameter(0.5)}, {ell.ParameterAtSegmentLength(2)}, {ell.ParameterAtChordLength(5, 0, true)}");
            Show("L parameters, length from 0.2 to 0.6", $"{ell.StartParameter()}..{ell.EndParameter()}, {ell.SegmentLengthBetweenParameters(0.2, 0.6)}");
            Show("L parameter at (4,3)", ell.ParameterAtPoint(Point.Wrap(new PointEntity(4, 3, 0))));
            // These deprecated members are why the obsolete-member warning CS0618 is disabled
            // around Run.
            Show("L deprecated forms", $"{ell.PointAtDistance(5)}, {ell.DistanceAtParameter(0.5)}, {ell.ParameterAtDistance(2)}, {ell.LengthBetweenParameters(0.2, 0.6)}");
            // scaleFactor is static, so this changes every wrapper at once, including line and
            // ell.
            Geometry.scaleFactor = 10;
            Show("at scale 10: line length, point at length 50, tangent", $"{line.Length}, {line.PointAtSegmentLength(50)}, {line.TangentAtParameter(0)}");
            try
            {
                // 1e6 lies past 1e4 × 10 = 1e5 model units, the bound CheckArgsForAsmExtents uses
                // at this scale.
                line.PointAtSegmentLength(1e6);
            }
            catch (ArgumentOutOfRangeException ex)
            {
                // ArgumentOutOfRangeException adds the parameter name and actual value on further
                // lines of Message; Split keeps only the first line.
                Show("at scale 10: point at length 1e6", ex.Message.Split(Environment.NewLine)[0]);
            }
            // Put back to 1 so the calls below read lengths unscaled again.
            Geometry.scaleFactor = 1;

            Show("L reversed", ell.Reverse());
            // Single throws unless the offset gives exactly one curve.
            Show("L offset by 1", ell.OffsetMany(1, null).Single().PointAtParameter(0));
            // The plane passes through (0,0,2) with its normal along Z, i.e. the plane z = 2, so
            // the line's start (0,0,0) lies straight below (0,0,2).
            Show("line pulled onto z = 2", line.PullOntoPlane(Plane.Wrap(new PlaneEntity(new PointEntity(0, 0, 2), new VectorEntity(0, 0, 1)))).StartPoint);
            Show("L divided in 2", ell.DivideEqually(2));
            Show("L trimmed to 0.25..0.75", ell.TrimByParameter(0.25, 0.75));
            Show("L interior trimmed", ell.TrimInteriorByParameter(0.25, 0.75));
            Show("L segments kept", ell.TrimSegmentsByParameter([0.2, 0.4, 0.6], true));
            // (4,0,0) is the L's corner, where its two legs meet.
            Show("L split at (4,0)", ell.SplitByPoints([Point.Wrap(new PointEntity(4, 0, 0))]));
            Show("L extended by 1 at both ends", $"{ell.ExtendStart(1).StartPoint}, {ell.ExtendEnd(1).EndPoint}");
            Show("L simplified", ell.Simplify(0.1));
            Show("L as lines", ell.ApproximateWithArcAndLineSegments());
            Show("L as NURBS", ell.ToNurbsCurve());
            // This line runs (0,3,0)→(4,3,0), so it touches the L at the L's end (4,3,0), not at
            // its start.
            Show("L joined to a line", ell.Join([Curve.Wrap(new CurveEntity(new PointEntity(0, 3, 0), new PointEntity(4, 3, 0)))]));

            // The wall spans the 10-long line and 3 up, an area of 30 at scale 1.
            var wall = line.Extrude(Vector.Wrap(new VectorEntity(0, 0, 3)));
            Show("line extruded up 3", wall);
            var up = Vector.Wrap(new VectorEntity(0, 0, 2));
            Show("square", square);
            Show("square extruded by 1, along (0,0,2), along it by 3", $"{square.Extrude(1)}, {square.Extrude(up)}, {square.Extrude(up, 3)}");
            Show("square as a solid by 4, along (0,0,2), along it by 3", $"{square.ExtrudeAsSolid(4)}, {square.ExtrudeAsSolid(up)}, {square.ExtrudeAsSolid(up, 3)}");
            Show("square patched", square.Patch());
            // The sweep path for the solid rises 2 from the origin along Z.
            Show("square swept along a line, as a solid", $"{square.SweepAsSurface(line)}, {square.SweepAsSolid(Curve.Wrap(new CurveEntity(new PointEntity(0, 0, 0), new PointEntity(0, 0, 2))), false)}");
            Show("L projected down onto the patch", ell.Project(square.Patch(), Vector.Wrap(new VectorEntity(0, 0, -1))));
            Show("line on the wall from (0,0) to (1,1)", Curve.ByParameterLineOnSurface(wall, new UV(new UVEntity(0, 0)), new UV(new UVEntity(1, 1))));
            Show("iso curve of the wall at v = 0.5", Curve.ByIsoCurveOnSurface(wall, 0, 0.5));
            Show("blend from the line's end to the L's start", Curve.ByBlendBetweenCurves(line, ell, true, false));
            try
            {
                // Unlike the closed square, the L is open; an InvalidOperationException from Patch
                // is caught and its message printed.
                ell.Patch();
            }
            catch (InvalidOperationException ex)
            {
                Show("the open L patched", ex.Message);
            }
        }
#pragma warning restore CS0618

        private static void Show(string name, object value)
        {
            // Strings are enumerable too, so they are excluded and print whole; any other
            // sequence, such as an array of points, prints its items joined by "; ". value must
            // not be null, as ToString is called on it.
            var text = value is System.Collections.IEnumerable items and not string ? string.Join("; ", items.Cast<object>()) : value.ToString();
            Console.WriteLine($"{name}: {text}");
        }
    }
}
