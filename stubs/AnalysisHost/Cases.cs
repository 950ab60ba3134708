// Stand-in for the structural-analysis host's object model: load cases and their load records.
using System.Collections.Generic;
using System.Linq;

namespace RobotOM
{
    public interface IRobotCase
    {
        int Number { get; }

        string Name { get; set; }

        IRobotCaseNature Nature { get; set; }
    }

    public class RobotSimpleCase : IRobotCase
    {
        internal RobotSimpleCase(int number, RobotStructure structure)
        {
            Number = number;
            Records = new RobotLoadRecordMngr(structure);
        }

        public int Number { get; }

        public string Name { get; set; }

        public IRobotCaseNature Nature { get; set; }

        public IRobotCaseAnalizeType AnalizeType { get; internal set; }

        public RobotLoadRecordMngr Records { get; }
    }

    /// <summary>
    /// A case's records, numbered from 1; deleting one renumbers those after it.
    /// </summary>
    public class RobotLoadRecordMngr
    {
        private readonly List<RobotLoadRecord> records = new List<RobotLoadRecord>();
        private readonly RobotStructure structure;

        internal RobotLoadRecordMngr(RobotStructure structure)
        {
            this.structure = structure;
        }

        public int Count => records.Count;

        public int New(IRobotLoadRecordType type)
        {
            records.Add(new RobotLoadRecord(type, structure));
            return records.Count;
        }

        public object Get(int number)
        {
            return number >= 1 && number <= records.Count ? records[number - 1] : null;
        }

        public void Delete(int number)
        {
            if (number >= 1 && number <= records.Count)
                records.RemoveAt(number - 1);
        }
    }

    /// <summary>
    /// A record: its type, the elements it loads and its values by index.
    /// </summary>
    public class RobotLoadRecord
    {
        private readonly Dictionary<short, double> values = new Dictionary<short, double>();

        internal RobotLoadRecord(IRobotLoadRecordType type, RobotStructure structure)
        {
            Type = type;
            switch (type)
            {
                case IRobotLoadRecordType.I_LRT_NODE_FORCE:
                    Objects = structure.Selections.Create(IRobotObjectType.I_OT_NODE);
                    break;
                case IRobotLoadRecordType.I_LRT_BAR_UNIFORM:
                    Objects = structure.Selections.Create(IRobotObjectType.I_OT_BAR);
                    break;
                case IRobotLoadRecordType.I_LRT_UNIFORM:
                    Objects = structure.Selections.Create(IRobotObjectType.I_OT_OBJECT);
                    break;
                default:
                    // A dead load applies to the whole structure, whatever it holds.
                    Objects = new RobotSelection(_ => true);
                    break;
            }
        }

        public IRobotLoadRecordType Type { get; }

        public RobotSelection Objects { get; }

        public void SetValue(short index, double value)
        {
            values[index] = value;
        }

        public double GetValue(short index)
        {
            return values.TryGetValue(index, out var value) ? value : 0;
        }
    }

    public class RobotCaseServer
    {
        private readonly SortedDictionary<int, IRobotCase> cases = new SortedDictionary<int, IRobotCase>();
        private readonly RobotStructure structure;

        internal RobotCaseServer(RobotStructure structure)
        {
            this.structure = structure;
        }

        public int FreeNumber => RobotStructure.FreeNumber(cases.Keys);

        public int Exist(int number)
        {
            return cases.ContainsKey(number) ? 1 : 0;
        }

        public IRobotCase Get(int number)
        {
            return cases.TryGetValue(number, out var robotCase) ? robotCase : null;
        }

        public RobotCaseCollection GetAll()
        {
            return new RobotCaseCollection(cases.Values);
        }

        public RobotSimpleCase CreateSimple(int number, string name, IRobotCaseNature nature, IRobotCaseAnalizeType analizeType)
        {
            if (cases.ContainsKey(number))
                return null;
            var simpleCase = new RobotSimpleCase(number, structure) { Name = name, Nature = nature, AnalizeType = analizeType };
            cases[number] = simpleCase;
            return simpleCase;
        }

        public void DeleteMany(RobotSelection selection)
        {
            foreach (var number in selection.Numbers.ToList())
                cases.Remove(number);
        }
    }
}
