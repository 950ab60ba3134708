// Stand-in for the structural-analysis host's object model: results. The stand-in computes none:
// it keeps a results store that the host side fills, and answers every query from that store.
using System;
using System.Collections.Generic;
using System.Linq;

namespace RobotOM
{
    /// <summary>
    /// Host side: the results of a calculation, keyed by element number, case number and result type.
    /// </summary>
    internal class ResultsStore
    {
        internal readonly Dictionary<(int Bar, int Case, IRobotExtremeValueType Type), SortedDictionary<double, double>> Bars = new();
        internal readonly Dictionary<(int Node, int Case, IRobotExtremeValueType Type), double> Nodes = new();
        internal readonly Dictionary<(int Panel, int Case, IRobotFeResultType Type), Dictionary<int, double>> Panels = new();

        internal bool Any => Bars.Count + Nodes.Count + Panels.Count > 0;

        /// <summary>A bar value at a relative position, by linear interpolation between the stored ones.</summary>
        internal double? BarValue(int bar, int loadCase, IRobotExtremeValueType type, double position)
        {
            if (!Bars.TryGetValue((bar, loadCase, type), out var samples))
                return null;
            // Values come only from stored samples, whereas the host derives them from its
            // calculation. Between two stored positions a value is interpolated linearly, and
            // outside them the nearest end sample is returned. With samples 0 → 10 and 1 → 30,
            // position 0.25 gives 10 + 20 × 0.25 = 15. Position 1.5 finds key 1 as both neighbours
            // and gives 30.
            var before = samples.LastOrDefault(s => s.Key <= position, samples.First());
            var after = samples.FirstOrDefault(s => s.Key >= position, samples.Last());
            if (after.Key <= before.Key)
                return position <= before.Key ? before.Value : after.Value;
            return before.Value + (after.Value - before.Value) * (position - before.Key) / (after.Key - before.Key);
        }

        internal double? NodeValue(int node, int loadCase, IRobotExtremeValueType type)
        {
            return Nodes.TryGetValue((node, loadCase, type), out var value) ? value : null;
        }
    }

    public class RobotResultServer
    {
        private readonly ResultsStore store = new ResultsStore();

        public RobotResultServer()
        {
            Extremes = new RobotExtremeResultServer(store);
            FiniteElems = new RobotFeResultServer(store);
            Bars = new RobotBarResultServer(store);
            Nodes = new RobotNodeResultServer(store);
        }

        /// <summary>
        /// Results count as available as soon as any value for any case is stored by the host side,
        /// not after a calculation has been run as on the host.
        /// </summary>
        public IRobotResultStatusType Status => store.Any ? IRobotResultStatusType.I_RST_AVAILABLE : IRobotResultStatusType.I_RST_NOT_AVAILABLE;

        public RobotExtremeResultServer Extremes { get; }
        public IRobotFeResultServer FiniteElems { get; }
        public RobotBarResultServer Bars { get; }
        public RobotNodeResultServer Nodes { get; }

        /// <summary>Host side: stores a bar value at a relative position along the bar.</summary>
        public void StoreBarValue(int bar, int loadCase, IRobotExtremeValueType type, double position, double value)
        {
            if (!store.Bars.TryGetValue((bar, loadCase, type), out var samples))
                store.Bars[(bar, loadCase, type)] = samples = new SortedDictionary<double, double>();
            samples[position] = value;
        }

        /// <summary>Host side: stores a node value.</summary>
        public void StoreNodeValue(int node, int loadCase, IRobotExtremeValueType type, double value)
        {
            store.Nodes[(node, loadCase, type)] = value;
        }

        /// <summary>Host side: stores a panel value at one of its nodes.</summary>
        public void StorePanelValue(int panel, int loadCase, IRobotFeResultType type, int node, double value)
        {
            if (!store.Panels.TryGetValue((panel, loadCase, type), out var values))
                store.Panels[(panel, loadCase, type)] = values = new Dictionary<int, double>();
            values[node] = value;
        }

        /// <summary>
        /// One row per selected bar (at the position parameter) or node, and selected case, that
        /// has any of the requested values; all rows come in one batch.
        /// </summary>
        public IRobotResultQueryReturnType Query(RobotResultQueryParams query, RobotResultRowSet rows)
        {
            rows.Rows.Clear();
            var cases = query.Selection.Get(IRobotObjectType.I_OT_CASE);
            var ids = query.ResultIds.All.ToList();
            var bars = query.Selection.Get(IRobotObjectType.I_OT_BAR);
            var nodes = query.Selection.Get(IRobotObjectType.I_OT_NODE);
            var position = Convert.ToDouble(query.GetParam(IRobotResultParamType.I_RPT_POSITION) ?? 0.0);
            foreach (var loadCase in cases?.Numbers ?? [])
            {
                foreach (var bar in bars?.Numbers ?? [])
                    AddRow(rows, IRobotResultParamType.I_RPT_BAR, bar, loadCase,
                        ids.Select(id => (id, store.BarValue(bar, loadCase, (IRobotExtremeValueType)id, position))));
                foreach (var node in nodes?.Numbers ?? [])
                    AddRow(rows, IRobotResultParamType.I_RPT_NODE, node, loadCase,
                        ids.Select(id => (id, store.NodeValue(node, loadCase, (IRobotExtremeValueType)id))));
            }
            return IRobotResultQueryReturnType.I_RQRT_COMPLETE;
        }

        private static void AddRow(RobotResultRowSet rows, IRobotResultParamType kind, int number, int loadCase, IEnumerable<(int Id, double? Value)> values)
        {
            var row = new RobotResultRow();
            foreach (var (id, value) in values.Where(v => v.Value.HasValue))
                row.Values[id] = value.Value;
            if (row.Values.Count == 0)
                return;
            row.Params[kind] = number;
            row.Params[IRobotResultParamType.I_RPT_CASE] = loadCase;
            rows.Rows.Add(row);
        }
    }

    public class RobotResultQueryParams
    {
        private readonly Dictionary<IRobotResultParamType, object> parameters = new Dictionary<IRobotResultParamType, object>();

        public RobotSelectionSet Selection { get; } = new RobotSelectionSet();

        public RobotNumbersArray ResultIds { get; } = new RobotNumbersArray();

        public void SetParam(IRobotResultParamType type, object value)
        {
            parameters[type] = value;
        }

        internal object GetParam(IRobotResultParamType type)
        {
            return parameters.TryGetValue(type, out var value) ? value : null;
        }
    }

    /// <summary>
    /// A selection per object type.
    /// </summary>
    public class RobotSelectionSet
    {
        private readonly Dictionary<IRobotObjectType, RobotSelection> selections = new Dictionary<IRobotObjectType, RobotSelection>();

        public void Set(IRobotObjectType type, RobotSelection selection)
        {
            selections[type] = selection;
        }

        internal RobotSelection Get(IRobotObjectType type)
        {
            return selections.TryGetValue(type, out var selection) ? selection : null;
        }
    }

    public class RobotResultRow
    {
        internal readonly Dictionary<IRobotResultParamType, object> Params = new Dictionary<IRobotResultParamType, object>();
        internal readonly Dictionary<int, double> Values = new Dictionary<int, double>();

        public object GetParam(IRobotResultParamType type)
        {
            return Params.TryGetValue(type, out var value) ? value : null;
        }

        public bool IsAvailable(int id)
        {
            return Values.ContainsKey(id);
        }

        public object GetValue(int id)
        {
            return Values[id];
        }
    }

    public class RobotResultRowSet
    {
        internal readonly List<RobotResultRow> Rows = new List<RobotResultRow>();
        private int current = -1;

        public RobotResultRow CurrentRow => Rows[current];

        public bool MoveFirst()
        {
            current = 0;
            return Rows.Count > 0;
        }

        public bool MoveNext()
        {
            current++;
            return current < Rows.Count;
        }
    }

    public class RobotResultRowSetClass : RobotResultRowSet
    {
    }

    public class RobotExtremeParams
    {
        public int BarDivision { get; set; }

        public RobotSelectionSet Selection { get; } = new RobotSelectionSet();

        public IRobotExtremeValueType ValueType { get; set; }
    }

    public class RobotExtremeParamsClass : RobotExtremeParams
    {
    }

    public class RobotExtremeValue
    {
        public double Value { get; internal set; }

        /// <summary>The relative position along the bar; 0 for a node.</summary>
        public double Position { get; internal set; }

        /// <summary>The number of the bar, or node, where the extreme lies.</summary>
        public int Bar { get; internal set; }

        public int Case { get; internal set; }
    }

    /// <summary>
    /// Extremes over the selected bars (sampled at BarDivision points) or nodes and cases.
    /// </summary>
    public class RobotExtremeResultServer
    {
        private readonly ResultsStore store;

        internal RobotExtremeResultServer(ResultsStore store)
        {
            this.store = store;
        }

        public RobotExtremeValue MaxValue(RobotExtremeParams parameters)
        {
            return Candidates(parameters).OrderByDescending(c => c.Value).FirstOrDefault() ?? new RobotExtremeValue();
        }

        public RobotExtremeValue MinValue(RobotExtremeParams parameters)
        {
            return Candidates(parameters).OrderBy(c => c.Value).FirstOrDefault() ?? new RobotExtremeValue();
        }

        private IEnumerable<RobotExtremeValue> Candidates(RobotExtremeParams parameters)
        {
            var divisions = Math.Max(parameters.BarDivision, 2);
            foreach (var loadCase in parameters.Selection.Get(IRobotObjectType.I_OT_CASE)?.Numbers ?? [])
            {
                foreach (var bar in parameters.Selection.Get(IRobotObjectType.I_OT_BAR)?.Numbers ?? [])
                {
                    for (int i = 0; i < divisions; i++)
                    {
                        double position = i / (double)(divisions - 1);
                        var value = store.BarValue(bar, loadCase, parameters.ValueType, position);
                        if (value.HasValue)
                            yield return new RobotExtremeValue { Value = value.Value, Position = position, Bar = bar, Case = loadCase };
                    }
                }
                foreach (var node in parameters.Selection.Get(IRobotObjectType.I_OT_NODE)?.Numbers ?? [])
                {
                    var value = store.NodeValue(node, loadCase, parameters.ValueType);
                    if (value.HasValue)
                        yield return new RobotExtremeValue { Value = value.Value, Bar = node, Case = loadCase };
                }
            }
        }
    }

    public class RobotFeExtremeParams
    {
        /// <summary>Panel numbers separated by spaces.</summary>
        public string PanelSel { get; set; }

        /// <summary>Case numbers separated by spaces.</summary>
        public string CaseSel { get; set; }

        public IRobotFeResultType ResultId { get; set; }
    }

    public class RobotFeExtremeParamsClass : RobotFeExtremeParams
    {
    }

    public class RobotFeExtremeValue
    {
        public double Value { get; internal set; }
        public int Node { get; internal set; }
        public int Panel { get; internal set; }
        public int Case { get; internal set; }
    }

    public interface IRobotFeResultServer
    {
        RobotFeExtremeValue MaxValue(RobotFeExtremeParams parameters);

        RobotFeExtremeValue MinValue(RobotFeExtremeParams parameters);
    }

    /// <summary>
    /// Extremes of panel values over the panels' nodes.
    /// </summary>
    internal class RobotFeResultServer : IRobotFeResultServer
    {
        private readonly ResultsStore store;

        internal RobotFeResultServer(ResultsStore store)
        {
            this.store = store;
        }

        public RobotFeExtremeValue MaxValue(RobotFeExtremeParams parameters)
        {
            return Candidates(parameters).OrderByDescending(c => c.Value).FirstOrDefault() ?? new RobotFeExtremeValue();
        }

        public RobotFeExtremeValue MinValue(RobotFeExtremeParams parameters)
        {
            return Candidates(parameters).OrderBy(c => c.Value).FirstOrDefault() ?? new RobotFeExtremeValue();
        }

        private IEnumerable<RobotFeExtremeValue> Candidates(RobotFeExtremeParams parameters)
        {
            foreach (var loadCase in Numbers(parameters.CaseSel))
                foreach (var panel in Numbers(parameters.PanelSel))
                    if (store.Panels.TryGetValue((panel, loadCase, parameters.ResultId), out var values))
                        foreach (var node in values)
                            yield return new RobotFeExtremeValue { Value = node.Value, Node = node.Key, Panel = panel, Case = loadCase };
        }

        /// <summary>
        /// Only plain numbers separated by spaces are read, while the host's selection text can
        /// also name ranges such as 1to5. Here such a token makes int.Parse throw a
        /// FormatException.
        /// </summary>
        private static IEnumerable<int> Numbers(string text)
        {
            return (text ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse);
        }
    }

    public class RobotBarResultServer
    {
        internal RobotBarResultServer(ResultsStore store)
        {
            Forces = new RobotBarForceServer(store);
            Stresses = new RobotBarStressServer(store);
            Displacements = new RobotBarDisplacementServer(store);
        }

        public RobotBarForceServer Forces { get; }
        public IRobotBarStressServer Stresses { get; }
        public IRobotBarDeflectionServer Deflections { get; } = new RobotBarDeflectionServer();
        public IRobotBarDisplacementServer Displacements { get; }
    }

    /// <summary>
    /// Forces and moments along the three axes.
    /// </summary>
    public class RobotForceData
    {
        public double FX { get; internal set; }
        public double FY { get; internal set; }
        public double FZ { get; internal set; }
        public double MX { get; internal set; }
        public double MY { get; internal set; }
        public double MZ { get; internal set; }
    }

    public class RobotBarForceData : RobotForceData
    {
    }

    public class RobotBarForceServer
    {
        private readonly ResultsStore store;

        internal RobotBarForceServer(ResultsStore store)
        {
            this.store = store;
        }

        public RobotBarForceData Value(int bar, int loadCase, double position)
        {
            double At(IRobotExtremeValueType type) => store.BarValue(bar, loadCase, type, position) ?? 0;
            return new RobotBarForceData
            {
                FX = At(IRobotExtremeValueType.I_EVT_BAR_FX),
                FY = At(IRobotExtremeValueType.I_EVT_BAR_FY),
                FZ = At(IRobotExtremeValueType.I_EVT_BAR_FZ),
                MX = At(IRobotExtremeValueType.I_EVT_BAR_MX),
                MY = At(IRobotExtremeValueType.I_EVT_BAR_MY),
                MZ = At(IRobotExtremeValueType.I_EVT_BAR_MZ)
            };
        }
    }

    public class RobotBarStressData
    {
        public double FXSX { get; internal set; }
        public double Smax { get; internal set; }
        public double SmaxMY { get; internal set; }
        public double SmaxMZ { get; internal set; }
        public double Smin { get; internal set; }
        public double SminMY { get; internal set; }
        public double SminMZ { get; internal set; }
        public double Torsion { get; internal set; }
        public double ShearY { get; internal set; }
        public double ShearZ { get; internal set; }
    }

    public interface IRobotBarStressServer
    {
        RobotBarStressData Value(int bar, int loadCase, double position);
    }

    internal class RobotBarStressServer : IRobotBarStressServer
    {
        private readonly ResultsStore store;

        internal RobotBarStressServer(ResultsStore store)
        {
            this.store = store;
        }

        public RobotBarStressData Value(int bar, int loadCase, double position)
        {
            double At(IRobotExtremeValueType type) => store.BarValue(bar, loadCase, type, position) ?? 0;
            return new RobotBarStressData
            {
                FXSX = At(IRobotExtremeValueType.I_EVT_BAR_SIGMA_XX),
                Smax = At(IRobotExtremeValueType.I_EVT_BAR_SMAX),
                SmaxMY = At(IRobotExtremeValueType.I_EVT_BAR_SMAX_TAUY),
                SmaxMZ = At(IRobotExtremeValueType.I_EVT_BAR_SMAX_TAUZ),
                Smin = At(IRobotExtremeValueType.I_EVT_BAR_SMIN),
                SminMY = At(IRobotExtremeValueType.I_EVT_BAR_SMIN_TAUY),
                SminMZ = At(IRobotExtremeValueType.I_EVT_BAR_SMIN_TAUZ),
                Torsion = At(IRobotExtremeValueType.I_EVT_BAR_TAUXZY),
                ShearY = At(IRobotExtremeValueType.I_EVT_BAR_TAUY),
                ShearZ = At(IRobotExtremeValueType.I_EVT_BAR_TAUZ)
            };
        }
    }

    public interface IRobotBarDeflectionServer
    {
    }

    internal class RobotBarDeflectionServer : IRobotBarDeflectionServer
    {
    }

    public class RobotDisplacementData
    {
        public double UX { get; internal set; }
        public double UY { get; internal set; }
        public double UZ { get; internal set; }
        public double RX { get; internal set; }
        public double RY { get; internal set; }
        public double RZ { get; internal set; }
    }

    public interface IRobotBarDisplacementServer
    {
        RobotDisplacementData Value(int bar, double position, int loadCase, int kind);
    }

    internal class RobotBarDisplacementServer : IRobotBarDisplacementServer
    {
        private readonly ResultsStore store;

        internal RobotBarDisplacementServer(ResultsStore store)
        {
            this.store = store;
        }

        public RobotDisplacementData Value(int bar, double position, int loadCase, int kind)
        {
            double At(IRobotExtremeValueType type) => store.BarValue(bar, loadCase, type, position) ?? 0;
            return new RobotDisplacementData
            {
                UX = At(IRobotExtremeValueType.I_EVT_BAR_UX),
                UY = At(IRobotExtremeValueType.I_EVT_BAR_UY),
                UZ = At(IRobotExtremeValueType.I_EVT_BAR_UZ),
                RX = At(IRobotExtremeValueType.I_EVT_BAR_RX),
                RY = At(IRobotExtremeValueType.I_EVT_BAR_RY),
                RZ = At(IRobotExtremeValueType.I_EVT_BAR_RZ)
            };
        }
    }

    public class RobotNodeResultServer
    {
        internal RobotNodeResultServer(ResultsStore store)
        {
            Reactions = new RobotReactionServer(store);
        }

        /// <summary>
        /// This server has no members in the stub, unlike the host's, which returns a node's
        /// displacements for a case through a Value method.
        /// </summary>
        public IRobotNodeDisplacementServer Displacements { get; } = new RobotNodeDisplacementServer();
        public IRobotReactionServer Reactions { get; }
    }

    public interface IRobotNodeDisplacementServer
    {
    }

    internal class RobotNodeDisplacementServer : IRobotNodeDisplacementServer
    {
    }

    public class RobotReactionData : RobotForceData
    {
    }

    public interface IRobotReactionServer
    {
        RobotReactionData Value(int node, int loadCase);
    }

    internal class RobotReactionServer : IRobotReactionServer
    {
        private readonly ResultsStore store;

        internal RobotReactionServer(ResultsStore store)
        {
            this.store = store;
        }

        public RobotReactionData Value(int node, int loadCase)
        {
            double At(IRobotExtremeValueType type) => store.NodeValue(node, loadCase, type) ?? 0;
            return new RobotReactionData
            {
                FX = At(IRobotExtremeValueType.I_EVT_NODE_FX),
                FY = At(IRobotExtremeValueType.I_EVT_NODE_FY),
                FZ = At(IRobotExtremeValueType.I_EVT_NODE_FZ),
                MX = At(IRobotExtremeValueType.I_EVT_NODE_MX),
                MY = At(IRobotExtremeValueType.I_EVT_NODE_MY),
                MZ = At(IRobotExtremeValueType.I_EVT_NODE_MZ)
            };
        }
    }
}
