// Stand-in for the structural-analysis host's object model: nodes, bars, objects (panels), their
// geometry and labels.
using System.Collections.Generic;
using System.Linq;

namespace RobotOM
{
    public interface IRobotDataObject
    {
        int Number { get; }

        int HasLabel(IRobotLabelType type);

        string GetLabelName(IRobotLabelType type);

        void SetLabel(IRobotLabelType type, string name);

        void RemoveLabel(IRobotLabelType type);
    }

    /// <summary>
    /// A numbered element carrying one label name per label type.
    /// </summary>
    public abstract class RobotDataObject : IRobotDataObject
    {
        internal readonly Dictionary<IRobotLabelType, string> Labels = new Dictionary<IRobotLabelType, string>();

        protected RobotDataObject(int number)
        {
            Number = number;
        }

        public int Number { get; }

        public int HasLabel(IRobotLabelType type)
        {
            return Labels.ContainsKey(type) ? 1 : 0;
        }

        public string GetLabelName(IRobotLabelType type)
        {
            return Labels.TryGetValue(type, out var name) ? name : "";
        }

        public void SetLabel(IRobotLabelType type, string name)
        {
            Labels[type] = name;
        }

        public void RemoveLabel(IRobotLabelType type)
        {
            Labels.Remove(type);
        }
    }

    public class RobotNode : RobotDataObject
    {
        internal RobotNode(int number) : base(number)
        {
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
    }

    public class RobotBar : RobotDataObject
    {
        internal RobotBar(int number) : base(number)
        {
        }

        public int StartNode { get; set; }
        public int EndNode { get; set; }
        public double Gamma { get; set; }
    }

    public class RobotObjObject : RobotDataObject
    {
        internal RobotObjObject(int number, RobotGeoContour contour) : base(number)
        {
            Main = new RobotObjPart(contour, new RobotObjAttribs(Labels));
        }

        public RobotObjPart Main { get; }

        /// <summary>The edges follow the contour as it stands when the object is initialized.</summary>
        public void Initialize()
        {
            Main.Rebuild();
        }
    }

    public class RobotObjPart
    {
        internal RobotObjPart(RobotGeoContour contour, RobotObjAttribs attribs)
        {
            Geometry = contour;
            Attribs = attribs;
            Rebuild();
        }

        public object Geometry { get; }

        public RobotObjAttribs Attribs { get; }

        public RobotCollection Edges { get; private set; }

        /// <summary>One closed edge per contour point: a path from that point to the next.</summary>
        internal void Rebuild()
        {
            var points = ((RobotGeoContour)Geometry).Points;
            Edges = new RobotCollection(points.Select((p, i) => new RobotObjEdge(p, points[(i + 1) % points.Count])));
        }
    }

    /// <summary>
    /// An object's attributes; its labels are the object's own.
    /// </summary>
    public class RobotObjAttribs
    {
        private readonly Dictionary<IRobotLabelType, string> labels;

        internal RobotObjAttribs(Dictionary<IRobotLabelType, string> labels)
        {
            this.labels = labels;
        }

        public int Meshed { get; set; }

        public void SetLabel(IRobotLabelType type, string name)
        {
            labels[type] = name;
        }

        public void RemoveLabel(IRobotLabelType type)
        {
            labels.Remove(type);
        }
    }

    public class RobotObjEdge
    {
        internal RobotObjEdge(RobotGeoPoint3D from, RobotGeoPoint3D to)
        {
            Path = new RobotCollection([from, to]);
        }

        public RobotCollection Path { get; }
    }

    public class RobotGeoPoint3D
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public void Set(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }
    }

    public class RobotGeoSegmentLine
    {
        public RobotGeoPoint3D P1 { get; set; }
    }

    /// <summary>
    /// A closed contour of line segments, each given by its start point.
    /// </summary>
    public class RobotGeoContour
    {
        private readonly List<RobotGeoSegmentLine> segments = new List<RobotGeoSegmentLine>();

        public void Clear()
        {
            segments.Clear();
        }

        public void Add(RobotGeoSegmentLine segment)
        {
            segments.Add(segment);
        }

        internal List<RobotGeoPoint3D> Points => segments.Select(s => s.P1).ToList();
    }

    public class RobotPointsArray
    {
        internal RobotGeoPoint3D[] Points { get; private set; } = [];

        public void SetSize(int size)
        {
            Points = Enumerable.Range(0, size).Select(_ => new RobotGeoPoint3D()).ToArray();
        }

        public void Set(int index, double x, double y, double z)
        {
            Points[index - 1].Set(x, y, z);
        }
    }

    /// <summary>
    /// Elements by number, numbered from 1.
    /// </summary>
    public abstract class RobotDataServer<T> where T : RobotDataObject
    {
        private readonly SortedDictionary<int, T> items = new SortedDictionary<int, T>();

        public int FreeNumber => RobotStructure.FreeNumber(items.Keys);

        public int Exist(int number)
        {
            return items.ContainsKey(number) ? 1 : 0;
        }

        public IRobotDataObject Get(int number)
        {
            return items.TryGetValue(number, out var item) ? item : null;
        }

        public IRobotCollection GetAll()
        {
            return new RobotCollection(items.Values);
        }

        public void DeleteMany(RobotSelection selection)
        {
            foreach (var number in selection.Numbers.ToList())
                items.Remove(number);
        }

        public void SetLabel(RobotSelection selection, IRobotLabelType type, string name)
        {
            foreach (var number in selection.Numbers)
                items[number].SetLabel(type, name);
        }

        public void RemoveLabel(RobotSelection selection, IRobotLabelType type)
        {
            foreach (var number in selection.Numbers)
                items[number].RemoveLabel(type);
        }

        internal void Add(T item)
        {
            items[item.Number] = item;
        }
    }

    public class RobotNodeServer : RobotDataServer<RobotNode>
    {
    }

    public class RobotBarServer : RobotDataServer<RobotBar>
    {
    }

    public class RobotObjObjectServer : RobotDataServer<RobotObjObject>
    {
        /// <summary>Makes a panel whose contour runs through the points.</summary>
        public void CreateContour(int number, RobotPointsArray points)
        {
            var contour = new RobotGeoContour();
            foreach (var point in points.Points)
                contour.Add(new RobotGeoSegmentLine { P1 = point });
            Add(new RobotObjObject(number, contour));
        }
    }

    public interface IRobotLabel
    {
        IRobotLabelType Type { get; }

        string Name { get; }

        object Data { get; }
    }

    public interface IRobotBarSectionData
    {
        int LoadFromDBase(string name);
    }

    internal class RobotLabel : IRobotLabel
    {
        public IRobotLabelType Type { get; set; }
        public string Name { get; set; }
        public object Data { get; set; }
    }

    internal class RobotBarSectionData : IRobotBarSectionData
    {
        /// <summary>The small section table that ships with the stand-in.</summary>
        private static readonly string[] Table = ["HEA 200", "HEA 300", "HEB 200", "IPE 200", "IPE 300", "RHS 100x100x5", "CHS 114x5"];

        public string Section { get; private set; }

        public int LoadFromDBase(string name)
        {
            // This stub recognises only the seven names in its table and returns 0 for any other.
            // The real host looks the name up in the section databases it has installed.
            if (!Table.Contains(name))
                return 0;
            Section = name;
            return 1;
        }
    }

    /// <summary>
    /// The label names available per label type.
    /// </summary>
    public class RobotLabelServer
    {
        private readonly Dictionary<IRobotLabelType, List<string>> names = new Dictionary<IRobotLabelType, List<string>>();

        public RobotNamesArray GetAvailableNames(IRobotLabelType type)
        {
            return new RobotNamesArray(names.TryGetValue(type, out var list) ? list : []);
        }

        public IRobotLabel Create(IRobotLabelType type, string name)
        {
            // This stub gives typed data only for bar sections and a bare object for every other
            // label type. The real server returns data specific to each type, such as material or
            // support properties.
            return new RobotLabel
            {
                Type = type,
                Name = name,
                Data = type == IRobotLabelType.I_LT_BAR_SECTION ? new RobotBarSectionData() : new object()
            };
        }

        public void StoreWithName(IRobotLabel label, string name)
        {
            // This stub keeps only the name and discards the label's data. The real server stores
            // the label and its properties under that name.
            if (!names.TryGetValue(label.Type, out var list))
                names[label.Type] = list = new List<string>();
            if (!list.Contains(name))
                list.Add(name);
        }
    }
}
