/*
 * Runs one full sync round trip against a running analysis application. After closing the host's
 * open project it owns a SyncRSACore for the rest of the method and reaches it only through
 * ISyncEngine. Each stage queues changes through one util and calls SyncAll, then reads back what
 * the host now holds: geometry and next free ids, labels and a bar's gamma, load cases with their
 * records, and the log entries written since the start. It ends by storing bar, node and panel
 * results straight onto the host's structure, querying them through ResultUtils, and closing and
 * releasing the engine.
 */
using DynamoSimInterfaces;
using DynamoSimInterfaces.Model;
using DynamoSimInterfaces.Model.AnalyticalObjects;
using DynamoSimInterfaces.Model.Loads;
using DynamoSimInterfaces.Model.Results;
using DynamoSimRSASync;
using DynamoSimulation.Util.Logger;
using RobotOM;

namespace Example
{
    /// <summary>
    /// Part 005: owns a sync engine, sends a small frame to the analysis host stand-in (started by
    /// the README's command), and reads the model and its results back.
    /// </summary>
    internal static class SyncExample
    {
        public static void Run()
        {
            Console.WriteLine("== 005 sync engine ==");
            var host = new RobotApplication();
            // A null Project is taken as the host not running, and the method returns before any
            // engine is created.
            if (host.Project == null)
            {
                Console.WriteLine("the analysis host is not running: start stubs/AnalysisHost/robot first");
                return;
            }
            host.Project.Close();
            // using var disposes the engine when Run returns, after the Close and ReleaseAll calls
            // at the end.
            using var engine = new SyncRSACore();
            ISyncEngine sync = engine;
            Console.WriteLine($"connected: running {sync.SyncMachineRunning()}, project active {host.Project.IsActive}, visible {host.Visible}, interactive {host.Interactive}");
            sync.CanSync = true;
            // Entries already in the shared log; the printout further down skips this many, so
            // only this run's entries appear.
            var logged = Logger.Instance.Logs.Count;

            // A frame in the XZ plane: columns 1-4 and 2-3 at x = 0 and 5, beam 4-3 at z = 3, and
            // bar 4 running on from node 3 to node 5 at x = 8; the panel fills the 5 by 3
            // rectangle of nodes 1 to 4.
            var n = new[] { new Node(1, 0, 0, 0), new Node(2, 5, 0, 0), new Node(3, 5, 0, 3), new Node(4, 0, 0, 3), new Node(5, 8, 0, 3) };
            var bars = new[] { new Bar(1, n[0], n[3]), new Bar(2, n[1], n[2]), new Bar(3, n[3], n[2]), new Bar(4, n[2], n[4]) };
            var panel = new Panel(1, [n[0], n[1], n[2], n[3]]);
            // Cast and Concat put nodes, bars and the panel in one IAnalyticalObject sequence,
            // nodes first, ahead of the bars and panel that refer to them.
            foreach (IAnalyticalObject item in n.Cast<IAnalyticalObject>().Concat(bars).Append(panel))
                sync.ObjectUtils.AddAnalyticalObjectToSync(item);
            // The interpolated calls run left to right: SyncAll first, then two refreshes.
            Console.WriteLine($"sync all: {sync.SyncAll()}, view refreshed: {sync.RefereshView()}, again: {sync.RefereshView()}");

            // Node 3 rises from z = 3 to 3.5; bar 3 and the panel are rebuilt to refer to the
            // moved node, and bar 3 now starts at node 3 and ends at node 4, the reverse of its
            // first form.
            var moved = new Node(3, 5, 0, 3.5);
            sync.ObjectUtils.ModifyAnalyticalObjectToSync(moved);
            sync.ObjectUtils.ModifyAnalyticalObjectToSync(new Bar(3, moved, n[3]));
            sync.ObjectUtils.ModifyAnalyticalObjectToSync(new Panel(1, [n[0], n[1], moved, n[3]]));
            // Bar 4 is removed before node 5, the node only it uses; node 9 below was never added.
            sync.ObjectUtils.RemoveAnalyticalObjectToSync(bars[3]);
            sync.ObjectUtils.RemoveAnalyticalObjectToSync(n[4]);
            sync.ObjectUtils.RemoveAnalyticalObjectToSync(new Node(9, 0, 0, 0));
            sync.SyncAll();
            foreach (var item in sync.ObjectUtils.GetCurrentModel())
                Console.WriteLine("  " + Describe(item));
            Console.WriteLine("  next free: " + string.Join(", ", sync.ObjectUtils.GetNextFreeID().Select(f => f.Key.Name + " " + f.Value)));

            // Labels, made first on the host side as a user would.
            var labels = host.Project.Structure.Labels;
            // Stored by name on the host directly, not through the engine, so these names exist
            // before the SetLabel calls name them.
            labels.StoreWithName(labels.Create(IRobotLabelType.I_LT_SUPPORT, "Fixed"), "Fixed");
            labels.StoreWithName(labels.Create(IRobotLabelType.I_LT_OBJECT_ATTRIBUTES, "Slab 20"), "Slab 20");
            var attributes = sync.AnalyticalAttributesUtils;
            Console.WriteLine("sections loaded: " + string.Join(", ", attributes.LoadAttributes(["IPE 300", "HEA 200", "XYZ 1"], 3)));
            Console.WriteLine("bar section names: " + string.Join(", ", attributes.GetAllRSALabel(3)));
            attributes.SetLabels([n[0], n[1]], 0, "Fixed");
            attributes.SetLabels([bars[0], bars[1]], 3, "HEA 200");
            attributes.SetLabel(bars[2], 3, "IPE 300");
            attributes.SetLabel(panel, 12, "Slab 20");
            // Only "Fixed" and "Slab 20" were stored on the host; "Pinned" was not.
            attributes.SetLabel(n[3], 0, "Pinned");
            // Bar 3's gamma of 90 is read back from the host's own bar object after the next
            // SyncAll.
            attributes.SetGamma(bars[2], 90);
            sync.SyncAll();
            foreach (var type in sync.ObjectUtils.GetCurrentLabels())
                Console.WriteLine($"  label type {type.Key}: " + Labels(type.Value));
            Console.WriteLine($"  bar 3 gamma {((RobotBar)host.Project.Structure.Bars.Get(3)).Gamma}");
            // Once node 2's support label is removed, node 1 is the only node left that was given
            // "Fixed".
            attributes.RemoveLabel(n[1], 0);
            sync.SyncAll();
            Console.WriteLine("  supports after removing node 2's: " + Labels(sync.ObjectUtils.GetCurrentLabels()[0]));

            // Load cases and loads.
            var dead = new LoadCase(1, "Self weight", "Dead");
            var live = new LoadCase(2, "Imposed", "Live");
            var loads = sync.LoadsUtils;
            loads.AddLoadToSync(dead);
            loads.AddLoadToSync(live);
            loads.AddLoadToSync(new SelfWeightLoad(1, dead, 1.0));
            // Record 1 of case 2: FZ -10 on nodes 3 and 4.
            loads.AddLoadToSync(new NodalLoad(1, live, [n[2], n[3]], 0, 0, -10, 0, 0, 0));
            loads.AddLoadToSync(new MemberLoad(2, live, [bars[2]], 0, 0, -2, LoadCoordinateSystemType.Global));
            loads.AddLoadToSync(new SurfaceLoad(3, live, [panel], 0, -1.5, 0, LoadCoordinateSystemType.Local));
            // Case 7 itself is never queued, only a record that points to it; its record id 1
            // repeats the one used in case 2.
            loads.AddLoadToSync(new NodalLoad(1, new LoadCase(7, "None", "Wind"), [n[2]], 1, 0, 0, 0, 0, 0));
            sync.SyncAll();
            // Second pass: case 1's self weight goes to 1.2, case 2 is renamed with nature Snow,
            // its record 1 becomes FZ -12 on node 3 only, record 3 is removed, and case 15, never
            // added, is removed.
            loads.AddSelfWeightToSync(1, 1.2);
            loads.ModifyLoadToSync(new LoadCase(2, "Imposed roof", "Snow"));
            loads.ModifyLoadToSync(new NodalLoad(1, live, [n[2]], 0, 0, -12, 0, 0, 0));
            // The record to remove carries zero forces, unlike the one added; it matches that
            // record in id 3 and case 2.
            loads.RemoveLoadToSync(new SurfaceLoad(3, live, [panel], 0, 0, 0, LoadCoordinateSystemType.Local));
            loads.RemoveLoadToSync(new LoadCase(15, "Missing", "Live"));
            sync.SyncAll();
            foreach (var loadCase in loads.GetCurrentLoads())
                Console.WriteLine($"  case {loadCase.Id} {loadCase.CaseName} {loadCase.CaseNature}: records {string.Join(",", loadCase.LoadsList.Select(l => l.Id))}");
            // Reads straight from the host, not through the engine: record 1 of case 2 and record
            // 1 of case 1.
            var live1 = (RobotLoadRecord)((RobotSimpleCase)host.Project.Structure.Cases.Get(2)).Records.Get(1);
            var weight = (RobotLoadRecord)((RobotSimpleCase)host.Project.Structure.Cases.Get(1)).Records.Get(1);
            Console.WriteLine($"  case 1 record 1: self weight coefficient {weight.GetValue(3)}");
            // Values.Single() throws unless GetNextFreeID returns exactly one entry.
            Console.WriteLine($"  case 2 record 1: FZ {live1.GetValue(2)} on {live1.Objects.Count} node(s); next free case {loads.GetNextFreeID().Values.Single()}");

            Console.WriteLine("log:");
            foreach (var log in Logger.Instance.Logs.Skip(logged))
                Console.WriteLine("  " + log);

            // Results, stored as the host would after a calculation.
            var results = host.Project.Structure.Results;
            // Stored per bar b and case c: MY is 10bc at 0, -20bc at 0.5 and 5bc at 1, with SMAX
            // 100b and UZ -0.01b at 0.5. Over bars 1 to 3 and cases 1 and 2, the largest MY is 60
            // (bar 3, case 2, at 0) and the smallest -120 (bar 3, case 2, at 0.5).
            foreach (var loadCase in new[] { 1, 2 })
            {
                foreach (var bar in new[] { 1, 2, 3 })
                {
                    results.StoreBarValue(bar, loadCase, IRobotExtremeValueType.I_EVT_BAR_MY, 0, 10 * bar * loadCase);
                    results.StoreBarValue(bar, loadCase, IRobotExtremeValueType.I_EVT_BAR_MY, 0.5, -20 * bar * loadCase);
                    results.StoreBarValue(bar, loadCase, IRobotExtremeValueType.I_EVT_BAR_MY, 1, 5 * bar * loadCase);
                    results.StoreBarValue(bar, loadCase, IRobotExtremeValueType.I_EVT_BAR_SMAX, 0.5, 100 * bar);
                    results.StoreBarValue(bar, loadCase, IRobotExtremeValueType.I_EVT_BAR_UZ, 0.5, -0.01 * bar);
                }
                foreach (var node in new[] { 1, 2 })
                {
                    // Node n in case c gets FX n·c and FZ 30n·c, so FZ peaks at 120 on node 2 in
                    // case 2.
                    results.StoreNodeValue(node, loadCase, IRobotExtremeValueType.I_EVT_NODE_FX, node * loadCase);
                    results.StoreNodeValue(node, loadCase, IRobotExtremeValueType.I_EVT_NODE_FZ, 30 * node * loadCase);
                }
                // Panel 1 per node n gets n·c − 3: −2, −1, 0, 1 in case 1 and −1, 1, 3, 5 in case
                // 2; the smallest is −2, at node 1 in case 1.
                for (int node = 1; node <= 4; node++)
                    results.StorePanelValue(1, loadCase, IRobotFeResultType.I_FERT_MOMENTS_XX, node, node * loadCase - 3);
            }
            var reader = sync.ResultUtils;
            // Bars 1 to 3; bar 4 was removed earlier.
            List<IAnalyticalObject> frameBars = [.. bars.Take(3)];
            try
            {
                // Bar 8 was never synced and case 5 never created; if the check refuses the
                // request, the catch prints its message indented line by line.
                reader.CheckResultsMultipleElementss("MY", [bars[0], new Bar(8, n[0], n[1])], ResultCalculationType.Forces, [1, 5]);
            }
            catch (Exception ex)
            {
                Console.WriteLine("request refused:" + Environment.NewLine + "  " + ex.Message.Replace(Environment.NewLine, Environment.NewLine + "  "));
            }
            reader.CheckResultsMultipleElementss("MY", frameBars, ResultCalculationType.Forces, [1, 2]);
            Console.WriteLine($"bar MY max {reader.GetElementMaxMinValueWithPosition(ResultValueType.Max, "MY", frameBars, [1, 2])}, " +
                $"min {reader.GetElementMaxMinValueWithPosition(ResultValueType.Min, "MY", frameBars, [1, 2])}");
            Console.WriteLine($"node FZ max {reader.GetElementMaxMinValueWithPosition(ResultValueType.Max, "FZ", [n[0], n[1]], [1, 2])}");
            Console.WriteLine($"panel moments XX min {reader.GetElementMaxMinValueWithPosition(ResultValueType.Min, "PanelMoments XX", [panel], [1, 2])}");
            // Case 2 only: the stored minima are -40, -80 and -120 for bars 1, 2 and 3, each at
            // position 0.5.
            foreach (var result in reader.GetElementsMaxMinValuesWithPosition(ResultValueType.Min, "MY", frameBars, [2]))
                Console.WriteLine($"  bar {result.ObjectId} case {result.CaseId}: min MY {result.Value} at {result.Position:0.###}");
            foreach (var type in new[] { ResultCalculationType.Forces, ResultCalculationType.Stress, ResultCalculationType.Displacement })
                Console.WriteLine($"  bar 2 case 1 at 0.25 {type}: " + string.Join(", ", reader.GetBarResultsValueAt(type, 2, 1, 0.25).Select(v => v.Key + " " + v.Value)));
            // Stored for node 2 in case 2: FX 4 and FZ 120.
            Console.WriteLine("  node 2 case 2 reactions: " + string.Join(", ", reader.GetNodeReactionsResultsValue(ResultCalculationType.Forces, 2, 2).Select(v => v.Key + " " + v.Value)));
            // Stored FZ is 30 and 60 for node 1 and 60 and 120 for node 2, in cases 1 and 2;
            // c.Value["FZ"] throws if a case lacks that name.
            foreach (var node in reader.GetNodeReactionsResultsValues(ResultCalculationType.Forces, [n[0], n[1]], [1, 2], "FZ"))
                Console.WriteLine($"  node {node.Key} FZ: " + string.Join(", ", node.Value.Select(c => $"case {c.Key} {c.Value["FZ"]}")));
            // With no result name asked for, node 1 in case 2 has FX 2 and FZ 60 stored;
            // node.Value[2] throws KeyNotFoundException if case 2 is missing from the result.
            foreach (var node in reader.GetNodeReactionsResultsValues(ResultCalculationType.Forces, [n[0]], [2], null))
                Console.WriteLine($"  node {node.Key} case 2: " + string.Join(", ", node.Value[2].Select(v => v.Key + " " + v.Value)));
            // The three calls run left to right, so the last refresh follows ReleaseAll.
            Console.WriteLine($"close: {sync.Close()}, release: {sync.ReleaseAll()}, refresh after release: {sync.RefereshView()}");
        }

        /// <summary>
        /// Prints each label name with its element ids, e.g. "Fixed = 1,2".
        /// </summary>
        private static string Labels(Dictionary<string, List<int>> labels) => string.Join("; ", labels.Select(l => l.Key + " = " + string.Join(",", l.Value)));

        /// <summary>
        /// Tries the interfaces in order; an object implementing none of them falls back to
        /// ToString.
        /// </summary>
        private static string Describe(IAnalyticalObject item)
        {
            switch (item)
            {
                case IAnalyticalNode node: return $"node {node.Id} ({node.X}, {node.Y}, {node.Z})";
                case IAnalyticalBar bar: return $"bar {bar.Id} {bar.IStartNode.Id}-{bar.IEndNode.Id}";
                case IAnalyticalPanel panel: return $"panel {panel.Id} " + string.Join(" ", panel.IContourNodes.Select(p => $"({p.X}, {p.Y}, {p.Z})"));
                default: return item.ToString();
            }
        }
    }

    // The caller's model, handed to the sync engine.
    internal record Node(int Id, double X, double Y, double Z) : IAnalyticalNode;

    /// <summary>
    /// Records compare by value, so a Bar equals another with the same id and equal node records;
    /// the moved node 3 doesn't equal the first one.
    /// </summary>
    internal record Bar(int Id, IAnalyticalNode IStartNode, IAnalyticalNode IEndNode) : IAnalyticalBar;

    /// <summary>
    /// A List member compares by reference, so two Panels with the same contour held in different
    /// lists are not equal.
    /// </summary>
    internal record Panel(int Id, List<IAnalyticalNode> IContourNodes) : IAnalyticalPanel;

    /// <summary>
    /// CaseType and NextLoadId are fixed, and LoadsList builds a new empty list on every read, so
    /// anything added to it is dropped; a case's records are read back through GetCurrentLoads
    /// instead.
    /// </summary>
    internal record LoadCase(int Id, string CaseName, string CaseNature) : ILoadCase
    {
        public string CaseType => "Simple";
        public int NextLoadId => 1;
        public List<IAnalyticalObject> LoadsList => [];
    }

    internal record SelfWeightLoad(int Id, ILoadCase ILoadCase, double FZ) : ISelfWeightLoad;

    internal record NodalLoad(int Id, ILoadCase ILoadCase, List<IAnalyticalNode> IAnalyticalNodes, double FX, double FY, double FZ, double MX, double MY, double MZ) : INodalLoad;

    internal record MemberLoad(int Id, ILoadCase ILoadCase, List<IAnalyticalBar> IAnalyticalBars, double FX, double FY, double FZ, LoadCoordinateSystemType CoordinateSystem) : IUniformMemberLoad;

    internal record SurfaceLoad(int Id, ILoadCase ILoadCase, List<IAnalyticalPanel> IAnalyticalPanels, double FX, double FY, double FZ, LoadCoordinateSystemType CoordinateSystem) : IUniformSurfaceLoad;
}
