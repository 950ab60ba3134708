// Stand-in for the structural-analysis host application's object model: the application, its
// project and structure, selections and the numbered collections they hand out.
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace RobotOM
{
    /// <summary>
    /// The running application. Every instance reaches the same project; while no process named
    /// "robot" runs there is no application to reach, and the project is null.
    /// </summary>
    public class RobotApplication
    {
        private static readonly RobotProject project = new RobotProject();
        private static int interactive;
        private static int visible;

        /// <summary>
        /// This stub always reports 23, while the real application reports the version that is
        /// installed.
        /// </summary>
        public int Version => 23;

        public int Interactive { get => interactive; set => interactive = value; }

        public int Visible { get => visible; set => visible = value; }

        /// <summary>
        /// This stub gives null whenever no process named robot is running. Creating the real COM
        /// application starts the host instead, so it has a project to reach.
        /// </summary>
        public RobotProject Project => Process.GetProcessesByName("robot").Length > 0 ? project : null;

        public RobotComponentFactory CmpntFactory { get; } = new RobotComponentFactory();
    }

    public class RobotComponentFactory
    {
        public object Create(IRobotComponentType type)
        {
            // This stub builds only the result-query-params component and gives null for every
            // other type. The real factory builds each component type it lists, such as points,
            // contours and point arrays.
            return type == IRobotComponentType.I_CT_RESULT_QUERY_PARAMS ? new RobotResultQueryParams() : null;
        }
    }

    public class RobotProject
    {
        public int IsActive { get; private set; }

        public IRobotProjectType Type { get; private set; }

        public RobotStructure Structure { get; private set; }

        public RobotViewManager ViewMngr { get; } = new RobotViewManager();

        public void New(IRobotProjectType type)
        {
            Structure = new RobotStructure();
            Type = type;
            IsActive = 1;
        }

        /// <summary>Host side: the user closes the project, leaving none active.</summary>
        public void Close()
        {
            Structure = null;
            IsActive = 0;
        }
    }

    public class RobotViewManager
    {
        /// <summary>Host side: how often the view was refreshed.</summary>
        public int Refreshes { get; private set; }

        public void Refresh()
        {
            Refreshes++;
        }
    }

    public class RobotStructure
    {
        public RobotStructure()
        {
            Nodes = new RobotNodeServer();
            Bars = new RobotBarServer();
            Objects = new RobotObjObjectServer();
            Cases = new RobotCaseServer(this);
            Selections = new RobotSelectionFactory(this);
        }

        public RobotNodeServer Nodes { get; }
        public RobotBarServer Bars { get; }
        public RobotObjObjectServer Objects { get; }
        public RobotLabelServer Labels { get; } = new RobotLabelServer();
        public RobotCaseServer Cases { get; }
        public RobotResultServer Results { get; } = new RobotResultServer();
        public RobotSelectionFactory Selections { get; }

        /// <summary>The lowest number that none of the given ones takes.</summary>
        internal static int FreeNumber(ICollection<int> taken)
        {
            int number = 1;
            while (taken.Contains(number))
                number++;
            return number;
        }

        public RobotStructureCache CreateCache()
        {
            return new RobotStructureCache();
        }

        /// <summary>
        /// Creates the cached nodes whose number is free, then the cached bars whose number is free
        /// and whose end nodes exist, and lists the numbers created.
        /// </summary>
        public RobotStructureApplyInfo ApplyCache(RobotStructureCache cache)
        {
            var info = new RobotStructureApplyInfo();
            foreach (var node in cache.Nodes.Where(n => Nodes.Exist(n.Number) == 0))
            {
                Nodes.Add(node);
                info.Nodes.Add(node.Number);
            }
            foreach (var bar in cache.Bars.Where(b => Bars.Exist(b.Number) == 0 && Nodes.Exist(b.StartNode) != 0 && Nodes.Exist(b.EndNode) != 0))
            {
                Bars.Add(bar);
                info.Bars.Add(bar.Number);
            }
            return info;
        }

        internal bool Exists(IRobotObjectType type, int number)
        {
            switch (type)
            {
                case IRobotObjectType.I_OT_NODE: return Nodes.Exist(number) != 0;
                case IRobotObjectType.I_OT_BAR: return Bars.Exist(number) != 0;
                case IRobotObjectType.I_OT_OBJECT: return Objects.Exist(number) != 0;
                default: return Cases.Exist(number) != 0;
            }
        }
    }

    public class RobotStructureCache
    {
        internal List<RobotNode> Nodes { get; } = new List<RobotNode>();
        internal List<RobotBar> Bars { get; } = new List<RobotBar>();

        public void AddNode(int number, double x, double y, double z)
        {
            Nodes.Add(new RobotNode(number) { X = x, Y = y, Z = z });
        }

        public void AddBar(int number, int startNode, int endNode, string section, string material, double gamma)
        {
            // This stub ignores the section and material arguments, so cached bars get no labels.
            // The real cache assigns both to the bar as labels.
            Bars.Add(new RobotBar(number) { StartNode = startNode, EndNode = endNode, Gamma = gamma });
        }
    }

    public class RobotStructureApplyInfo
    {
        public RobotNumbersArray Nodes { get; } = new RobotNumbersArray();
        public RobotNumbersArray Bars { get; } = new RobotNumbersArray();
    }

    /// <summary>
    /// A 1-based array of numbers.
    /// </summary>
    public class RobotNumbersArray
    {
        private readonly List<int> numbers = new List<int>();

        public int Count => numbers.Count;

        public void SetSize(int size)
        {
            numbers.Clear();
            numbers.AddRange(new int[size]);
        }

        public void Set(int index, int value)
        {
            numbers[index - 1] = value;
        }

        public int Get(int index)
        {
            return numbers[index - 1];
        }

        internal void Add(int value)
        {
            numbers.Add(value);
        }

        internal IEnumerable<int> All => numbers;
    }

    public class RobotNamesArray
    {
        private readonly List<string> names;

        internal RobotNamesArray(IEnumerable<string> names)
        {
            this.names = names.ToList();
        }

        public int Count => names.Count;

        public string Get(int index)
        {
            return names[index - 1];
        }
    }

    public interface IRobotCollection
    {
        int Count { get; }

        object Get(int index);
    }

    /// <summary>
    /// A 1-based snapshot of a server's items, in number order.
    /// </summary>
    public class RobotCollection : IRobotCollection
    {
        private readonly List<object> items;

        internal RobotCollection(IEnumerable<object> items)
        {
            this.items = items.ToList();
        }

        public int Count => items.Count;

        public object Get(int index)
        {
            return items[index - 1];
        }
    }

    public class RobotCaseCollection : RobotCollection
    {
        internal RobotCaseCollection(IEnumerable<object> items) : base(items)
        {
        }
    }

    public class RobotSelectionFactory
    {
        private readonly RobotStructure structure;

        internal RobotSelectionFactory(RobotStructure structure)
        {
            this.structure = structure;
        }

        public RobotSelection Create(IRobotObjectType type)
        {
            return new RobotSelection(number => structure.Exists(type, number));
        }
    }

    /// <summary>
    /// A set of numbers that exist on one server: a number that doesn't is left out.
    /// </summary>
    public class RobotSelection
    {
        private readonly SortedSet<int> numbers = new SortedSet<int>();
        private readonly System.Func<int, bool> exists;

        internal RobotSelection(System.Func<int, bool> exists)
        {
            this.exists = exists;
        }

        public int Count => numbers.Count;

        public void AddOne(int number)
        {
            if (exists(number))
                numbers.Add(number);
        }

        /// <summary>Numbers separated by spaces, such as "3 7".</summary>
        public void FromText(string text)
        {
            // This stub reads only plain numbers separated by spaces, and int.Parse throws on any
            // other word. The real selection text also accepts other forms, such as ranges.
            foreach (var part in text.Split(' ', System.StringSplitOptions.RemoveEmptyEntries))
                AddOne(int.Parse(part));
        }

        public void Clear()
        {
            numbers.Clear();
        }

        public bool Contains(int number)
        {
            return numbers.Contains(number);
        }

        internal IEnumerable<int> Numbers => numbers;
    }
}
