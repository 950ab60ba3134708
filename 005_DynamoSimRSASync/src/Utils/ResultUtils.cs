/*
 * Reads structural analysis results from a RobotOM model through result servers handed in at
 * construction, and returns them as tuples, dictionaries or GenericResult lists.
 * CheckResultsMultipleElementss screens the inputs: null or empty arguments, nodes, bars or cases
 * that do not exist, results that are not available, and result names the calculation type does
 * not accept. It logs each problem group and throws once with all of them. The extreme-value
 * lookups index the first element and the three name dictionaries directly, so they rely on input
 * of the kind that check screens for. The query methods build RobotOM query parameters and walk
 * result row sets until the server reports completion, using the same dictionaries to turn names
 * into numeric result ids.
 */
using DynamoSimInterfaces.Model;
using DynamoSimInterfaces.Model.AnalyticalObjects;
using DynamoSimInterfaces.Model.Results;
using DynamoSimInterfaces.Utils;
using DynamoSimulation.Util.Logger;
using DynamoSimRSASync.Properties;
using RobotOM;
using System;
using System.Collections.Generic;
using System.Linq;
using Log = DynamoSimulation.Util.Logger.Log;

namespace DynamoSimRSASync.Utils
{
    internal class ResultUtils : IResultUtils, IDisposable
    {
        /// <summary>
        /// RobotOM application, project and server references set only by the constructor; no
        /// method here reassigns them.
        /// </summary>
        internal RobotApplication RSAApplication;
        internal RobotProject RSAProject;
        internal RobotStructure RSAStructure;
        internal RobotNodeServer RSANodes;
        internal RobotBarServer RSABars;
        internal RobotCaseServer RSACases;
        internal RobotResultServer RSAResults;
        internal RobotExtremeResultServer RSAExtremeResults;
        internal IRobotFeResultServer RSAFeResults;
        internal RobotBarResultServer RSABarResults;
        internal RobotBarForceServer RSABarForces;
        internal IRobotBarStressServer RSABarStresses;
        internal IRobotBarDeflectionServer RSABarDeflections;
        internal IRobotBarDisplacementServer RSABarDisplacements;
        internal RobotNodeResultServer RSANodeResults;
        internal IRobotNodeDisplacementServer RSANodeDisplacements;
        internal IRobotReactionServer RSANodeReactions;
        internal SyncHelpers Helpers;

        public bool CanSync { get; set; }

        /// <summary>
        /// Maps the six force and six displacement component names to node extreme-value types.
        /// GetNodeReactionsResultsValues also casts these values to int and uses them both as query
        /// result ids and as row value indexes. A name that is not a key throws
        /// KeyNotFoundException at lookup.
        /// </summary>
        private Dictionary<string, IRobotExtremeValueType> NodeExtremeParametersValueType = new Dictionary<string, IRobotExtremeValueType>
        {
            { "FX",IRobotExtremeValueType.I_EVT_NODE_FX},
            { "FY",IRobotExtremeValueType.I_EVT_NODE_FY},
            { "FZ",IRobotExtremeValueType.I_EVT_NODE_FZ},
            { "MX",IRobotExtremeValueType.I_EVT_NODE_MX},
            { "MY",IRobotExtremeValueType.I_EVT_NODE_MY},
            { "MZ",IRobotExtremeValueType.I_EVT_NODE_MZ},
            { "UX",IRobotExtremeValueType.I_EVT_NODE_UX},
            { "UY",IRobotExtremeValueType.I_EVT_NODE_UY},
            { "UZ",IRobotExtremeValueType.I_EVT_NODE_UZ},
            { "RX",IRobotExtremeValueType.I_EVT_NODE_RX},
            { "RY",IRobotExtremeValueType.I_EVT_NODE_RY},
            { "RZ",IRobotExtremeValueType.I_EVT_NODE_RZ},
        };

        /// <summary>
        /// Bar counterpart of the node map. It adds the ten stress names that
        /// IsValidStressResultsName accepts. It feeds SetBarsExtremeParameters and supplies the
        /// single result id and row index in GetElementsMaxMinWithPosition.
        /// </summary>
        private Dictionary<string, IRobotExtremeValueType> BarExtremeParametersValueType = new Dictionary<string, IRobotExtremeValueType>
        {
            { "FX",IRobotExtremeValueType.I_EVT_BAR_FX},
            { "FY",IRobotExtremeValueType.I_EVT_BAR_FY},
            { "FZ",IRobotExtremeValueType.I_EVT_BAR_FZ},
            { "MX",IRobotExtremeValueType.I_EVT_BAR_MX},
            { "MY",IRobotExtremeValueType.I_EVT_BAR_MY},
            { "MZ",IRobotExtremeValueType.I_EVT_BAR_MZ},
            { "UX",IRobotExtremeValueType.I_EVT_BAR_UX},
            { "UY",IRobotExtremeValueType.I_EVT_BAR_UY},
            { "UZ",IRobotExtremeValueType.I_EVT_BAR_UZ},
            { "RX",IRobotExtremeValueType.I_EVT_BAR_RX},
            { "RY",IRobotExtremeValueType.I_EVT_BAR_RY},
            { "RZ",IRobotExtremeValueType.I_EVT_BAR_RZ},
            { "FXSX",IRobotExtremeValueType.I_EVT_BAR_SIGMA_XX},
            { "Smax",IRobotExtremeValueType.I_EVT_BAR_SMAX},
            { "SmaxMY",IRobotExtremeValueType.I_EVT_BAR_SMAX_TAUY},
            { "SmaxMZ",IRobotExtremeValueType.I_EVT_BAR_SMAX_TAUZ},
            { "Smin",IRobotExtremeValueType.I_EVT_BAR_SMIN},
            { "SminMY",IRobotExtremeValueType.I_EVT_BAR_SMIN_TAUY},
            { "SminMZ",IRobotExtremeValueType.I_EVT_BAR_SMIN_TAUZ},
            { "Torsion",IRobotExtremeValueType.I_EVT_BAR_TAUXZY},
            { "ShearY",IRobotExtremeValueType.I_EVT_BAR_TAUY},
            { "ShearZ",IRobotExtremeValueType.I_EVT_BAR_TAUZ},
        };

        /// <summary>
        /// Panel keys are a category and a direction joined by one space, such as "PanelMoments
        /// XY". CheckResultsMultipleElementss validates only the direction part after the space,
        /// while SetPanelsFeParameters looks up the whole string.
        /// </summary>
        private Dictionary<string, IRobotFeResultType> PanelExtremeParametersValueType = new Dictionary<string, IRobotFeResultType>
        {
            { "PanelStress XX",IRobotFeResultType.I_FERT_STRESS_XX},
            { "PanelStress YY",IRobotFeResultType.I_FERT_STRESS_YY},
            { "PanelStress XY",IRobotFeResultType.I_FERT_STRESS_XY},
            { "PanelMembraneFocess XX",IRobotFeResultType.I_FERT_MEMBRANE_FORCES_XX},
            { "PanelMembraneFocess YY",IRobotFeResultType.I_FERT_MEMBRANE_FORCES_YY},
            { "PanelMembraneFocess XY",IRobotFeResultType.I_FERT_MEMBRANE_FORCES_XY},
            { "PanelMoments XX",IRobotFeResultType.I_FERT_MOMENTS_XX},
            { "PanelMoments YY",IRobotFeResultType.I_FERT_MOMENTS_YY},
            { "PanelMoments XY",IRobotFeResultType.I_FERT_MOMENTS_XY},
            { "PanelShearStress XX",IRobotFeResultType.I_FERT_SHEAR_STRESS_XX},
            { "PanelShearStress YY",IRobotFeResultType.I_FERT_SHEAR_STRESS_YY},
            { "PanelShearForces XX",IRobotFeResultType.I_FERT_SHEAR_FORCES_XX},
            { "PanelShearForces YY",IRobotFeResultType.I_FERT_SHEAR_FORCES_YY},
            { "PanelDisplacement XX",IRobotFeResultType.I_FERT_DISP_X},
            { "PanelDisplacement YY",IRobotFeResultType.I_FERT_DISP_Y},
            { "PanelDisplacement Z",IRobotFeResultType.I_FERT_DISP_Z},
            { "PanelRotation XX",IRobotFeResultType.I_FERT_ROTA_X},
            { "PanelRotation YY",IRobotFeResultType.I_FERT_ROTA_Y},
            { "PanelRotation Z",IRobotFeResultType.I_FERT_ROTA_Z},
            { "PanelSoilReaction Z",IRobotFeResultType.I_FERT_SOIL_REACTION_Z},
        };

        /// <summary>
        /// Stores the given references without checking them, so a null server only fails when a
        /// method first uses it.
        /// </summary>
        public ResultUtils(RobotApplication rsaApplication, RobotProject rsaProject, RobotStructure rsaStructure, RobotNodeServer rsaNodes, RobotBarServer rsaBars, RobotCaseServer rsaCases, RobotResultServer rsaResults, IRobotFeResultServer rsaFeResult, RobotExtremeResultServer rsaExtremeResults, RobotBarResultServer rsaBarResults, RobotBarForceServer rsaBarForces, IRobotBarStressServer rsaBarStresses, IRobotBarDeflectionServer rsaBarDeflections, IRobotBarDisplacementServer rsaBarDisplacements, RobotNodeResultServer rsaNodeResults, IRobotNodeDisplacementServer rsaNodeDisplacements, IRobotReactionServer rsaNodeReactions, SyncHelpers helpers)
        {
            this.RSAApplication = rsaApplication;
            this.RSAProject = rsaProject;
            this.RSAStructure = rsaStructure;
            this.RSANodes = rsaNodes;
            this.RSABars = rsaBars;
            this.RSACases = rsaCases;
            this.RSAResults = rsaResults;
            this.RSAFeResults = rsaFeResult;
            this.RSAExtremeResults = rsaExtremeResults;
            this.RSABarResults = rsaBarResults;
            this.RSABarForces = rsaBarForces;
            this.RSABarStresses = rsaBarStresses;
            this.RSABarDeflections = rsaBarDeflections;
            this.RSABarDisplacements = rsaBarDisplacements;
            this.RSANodeResults = rsaNodeResults;
            this.RSANodeDisplacements = rsaNodeDisplacements;
            this.RSANodeReactions = rsaNodeReactions;
            this.Helpers = helpers;
        }

        internal bool AreResultsAvailable()
        {
            // Only I_RST_AVAILABLE counts as available; every other status makes this false, which
            // CheckResultsMultipleElementss reports with Error0013.
            if (RSAResults.Status == IRobotResultStatusType.I_RST_AVAILABLE)
                return true;
            else return false;
        }

        internal bool IsValidForceResultsName(string name)
        {
            // String.CompareTo is a culture-sensitive, case-sensitive comparison, so "fx" does not
            // match "FX". A null name compares greater than every entry and returns false instead
            // of throwing.
            List<string> accessibleParameters = new List<string> { "FX", "FY", "FZ", "MX", "MY", "MZ" };
            if (accessibleParameters.FindIndex(x => (x.CompareTo(name) == 0)) != -1)
                return true;
            else return false;
        }

        internal bool IsValidStressResultsName(string name)
        {
            // Same match rule as the force list. These ten names are exactly the stress keys of
            // BarExtremeParametersValueType.
            List<string> accessibleParameters = new List<string> { "FXSX", "Smax", "SmaxMY", "SmaxMZ", "Smin", "SminMY", "SminMZ", "Torsion", "ShearY", "ShearZ" };
            if (accessibleParameters.FindIndex(x => (x.CompareTo(name) == 0)) != -1)
                return true;
            else return false;
        }

        internal bool IsValidDisplacementResultsName(string name)
        {
            // Rotations RX, RY and RZ count as displacement names, matching the node and bar
            // dictionary keys.
            List<string> accessibleParameters = new List<string> { "UX", "UY", "UZ", "RX", "RY", "RZ" };
            if (accessibleParameters.FindIndex(x => (x.CompareTo(name) == 0)) != -1)
                return true;
            else return false;
        }

        internal bool IsDirectionXxYyZ(string name)
        {
            // The third direction is a single "Z", not "ZZ". This matches the "PanelDisplacement
            // Z" and "PanelRotation Z" keys.
            List<string> accessibleParameters = new List<string> { "XX", "YY", "Z" };
            if (accessibleParameters.FindIndex(x => (x.CompareTo(name) == 0)) != -1)
                return true;
            else return false;
        }

        internal bool IsDirectionXxYy(string name)
        {
            // Shear stress and shear force panels have no XY key in the panel dictionary, so only
            // XX and YY are accepted.
            List<string> accessibleParameters = new List<string> { "XX", "YY" };
            if (accessibleParameters.FindIndex(x => (x.CompareTo(name) == 0)) != -1)
                return true;
            else return false;
        }

        internal bool IsDirectionXxYyXy(string name)
        {
            // Used for the membrane force, stress and moment panel categories, which each have XX,
            // YY and XY keys.
            List<string> accessibleParameters = new List<string> { "XX", "YY", "XY" };
            if (accessibleParameters.FindIndex(x => (x.CompareTo(name) == 0)) != -1)
                return true;
            else return false;
        }

        /// <summary>
        /// Picks the name list by calculation type. A type not named in the switch leaves value
        /// false, so its name is always rejected.
        /// </summary>
        internal bool IsValidResultsName(string name, ResultCalculationType resultsType)
        {
            bool value = false;
            switch (resultsType)
            {
                case ResultCalculationType.Forces:
                    value = IsValidForceResultsName(name);
                    break;
                case ResultCalculationType.Stress:
                    value = IsValidStressResultsName(name);
                    break;
                case ResultCalculationType.Displacement:
                    value = IsValidDisplacementResultsName(name);
                    break;
                case ResultCalculationType.PanelMembraneFocess:
                case ResultCalculationType.PanelStress:
                case ResultCalculationType.PanelMoments:
                    value = IsDirectionXxYyXy(name);
                    break;
                case ResultCalculationType.PanelShearStress:
                case ResultCalculationType.PanelShearForces:
                    value = IsDirectionXxYy(name);
                    break;
                case ResultCalculationType.PanelDisplacement:
                case ResultCalculationType.PanelRotation:
                    value = IsDirectionXxYyZ(name);
                    break;
                case ResultCalculationType.PanelSoilReaction:
                    // Only the exact "Z" passes. Unlike the list checks, a null name throws here,
                    // but CheckResultsMultipleElementss stops on null names before it gets here.
                    value = name.Equals("Z");
                    break;
            }

            return value;
        }

        /// <summary>
        /// The branch is chosen from elements[0] alone: every id is put in that kind's selection,
        /// and the other elements' types are not checked. An empty list throws
        /// ArgumentOutOfRangeException. An element of another kind returns null.
        /// </summary>
        internal Tuple<double, double, int, int> GetElementsResultsMaxValue(string name, List<IAnalyticalObject> elements, List<int> loadCases)
        {
            if (elements[0] is IAnalyticalNode)
            {
                RobotExtremeValue extremeValue = RSAExtremeResults.MaxValue(SetNodesExtremeParameters(name, elements.Select(ele => ele.Id).ToList(), loadCases));
                // Tuple layout for nodes and bars: value, position, bar number, case number.
                return new Tuple<double, double, int, int>(extremeValue.Value, extremeValue.Position, extremeValue.Bar, extremeValue.Case);
            }
            else if (elements[0] is IAnalyticalBar)
            {
                RobotExtremeValue extremeValue = RSAExtremeResults.MaxValue(SetBarsExtremeParameters(name, elements.Select(ele => ele.Id).ToList(), loadCases));
                return new Tuple<double, double, int, int>(extremeValue.Value, extremeValue.Position, extremeValue.Bar, extremeValue.Case);

            }
            else if (elements[0] is IAnalyticalPanel)
            {
                // For panels the second slot carries the node number as a double and the third
                // carries the panel number, so callers must read the tuple by element kind.
                RobotFeExtremeValue extremeValue = RSAFeResults.MaxValue(SetPanelsFeParameters(name, elements.Select(ele => ele.Id).ToList(), loadCases));
                return new Tuple<double, double, int, int>(extremeValue.Value, extremeValue.Node, extremeValue.Panel, extremeValue.Case);
            }
            else return null;
        }

        /// <summary>
        /// Mirror of GetElementsResultsMaxValue that calls MinValue on the same servers, with the
        /// same tuple layout and the same reliance on elements[0].
        /// </summary>
        internal Tuple<double, double, int, int> GetElementsResultsMinValue(string name, List<IAnalyticalObject> elements, List<int> loadCases)
        {
            if (elements[0] is IAnalyticalNode)
            {
                RobotExtremeValue extremeValue = RSAExtremeResults.MinValue(SetNodesExtremeParameters(name, elements.Select(ele => ele.Id).ToList(), loadCases));
                return new Tuple<double, double, int, int>(extremeValue.Value, extremeValue.Position, extremeValue.Bar, extremeValue.Case);
            }
            else if (elements[0] is IAnalyticalBar) {
                RobotExtremeValue extremeValue = RSAExtremeResults.MinValue(SetBarsExtremeParameters(name, elements.Select(ele => ele.Id).ToList(), loadCases));
                return new Tuple<double, double, int, int>(extremeValue.Value, extremeValue.Position, extremeValue.Bar, extremeValue.Case);
            }
            else if (elements[0] is IAnalyticalPanel)
            {
                RobotFeExtremeValue extremeValue = RSAFeResults.MinValue(SetPanelsFeParameters(name, elements.Select(ele => ele.Id).ToList(), loadCases));
                return new Tuple<double, double, int, int>(extremeValue.Value, extremeValue.Node, extremeValue.Panel, extremeValue.Case);
            }
            else return null;
        }

        /// <summary>
        /// Scans every selected bar at evenly spaced points and keeps, for each bar and case pair,
        /// the value that wins under compare, together with the relative position where it
        /// occurred. The first pass creates one GenericResult per row, and later passes only update
        /// those entries in place.
        /// </summary>
        internal List<IGenericResult> GetElementsMaxMinWithPosition(string name, List<IAnalyticalObject> elements, List<int> loadCases, Func<double, double, bool> compare)
        {
            // Query parameters come from the application's component factory. Bar and case
            // selections are set once and reused for every position pass.
            RobotResultQueryParams rrqp = (RobotResultQueryParams)RSAApplication.CmpntFactory.Create(IRobotComponentType.I_CT_RESULT_QUERY_PARAMS);

            rrqp.Selection.Set(IRobotObjectType.I_OT_BAR, Helpers.SetBarsSelection(elements.Select(item => item.Id).ToList()));
            rrqp.Selection.Set(IRobotObjectType.I_OT_CASE, Helpers.SetCasesSelection(loadCases));

            // Position support is enabled once here; each pass below then sets I_RPT_POSITION
            // before querying.
            rrqp.SetParam(IRobotResultParamType.I_RPT_SUPPORT_RESULTS_POSITION, true);
            // ResultIds is filled from index 1. Only the single result id for name is requested,
            // and it doubles as the row value index below.
            rrqp.ResultIds.SetSize(1);
            rrqp.ResultIds.Set(1, (int)BarExtremeParametersValueType[name]);

            List<IGenericResult> results = new List<IGenericResult>();

            for (int i = 0; i < SyncRSACore.NumberOfDivisions; i++)
            {
                // Relative position along the bar. The last pass is forced to exactly 1.0 so the
                // bar end is always sampled; for example, with 4 divisions the positions are 0,
                // 0.25, 0.5 and 1.0.
                double position = i * (1.0 / SyncRSACore.NumberOfDivisions);
                if (i == SyncRSACore.NumberOfDivisions - 1)
                {
                    position = 1.0;
                }
                rrqp.SetParam(IRobotResultParamType.I_RPT_POSITION, position);

                // A fresh row set for each position, filled by the Query calls below.
                RobotResultRowSet rrrs = new RobotResultRowSetClass();
                IRobotResultQueryReturnType pending = IRobotResultQueryReturnType.I_RQRT_PENDING;
                // Query is called repeatedly until it returns I_RQRT_COMPLETE, and the rows from
                // each call are walked with MoveFirst and MoveNext.
                while (pending != IRobotResultQueryReturnType.I_RQRT_COMPLETE)
                {
                    pending = RSAResults.Query(rrqp, rrrs);
                    for (var success = rrrs.MoveFirst(); success; success = rrrs.MoveNext())
                    {
                        RobotResultRow rrr = rrrs.CurrentRow;
                        // The first pass seeds one entry per bar and case row. If the value is
                        // unavailable, Value and Position keep their default 0, and later passes
                        // compare against that 0.
                        if (i == 0)
                        {
                            IGenericResult temp = new GenericResult();
                            temp.ObjectId = Convert.ToInt32(rrr.GetParam(IRobotResultParamType.I_RPT_BAR));
                            temp.CaseId = Convert.ToInt32(rrr.GetParam(IRobotResultParamType.I_RPT_CASE));
                            int index = (int)BarExtremeParametersValueType[name];
                            if (rrr.IsAvailable(index))
                            {
                                temp.Value = Convert.ToDouble(rrr.GetValue(index));
                                temp.Position = position;
                            }
                            results.Add(temp);
                        }
                        else
                        {
                            int oId = Convert.ToInt32(rrr.GetParam(IRobotResultParamType.I_RPT_BAR));
                            int cId = Convert.ToInt32(rrr.GetParam(IRobotResultParamType.I_RPT_CASE));
                            int index = (int)BarExtremeParametersValueType[name];

                            if (rrr.IsAvailable(index))
                            {
                                // Later passes look up the entry seeded on the first pass. A bar
                                // and case pair not seen then makes First throw
                                // InvalidOperationException.
                                IGenericResult genericResult = results.First(item => item.ObjectId == oId && item.CaseId == cId);
                                double value = Convert.ToDouble(rrr.GetValue(index));
                                if (genericResult != null)
                                    if (compare(value, genericResult.Value))
                                    {
                                        genericResult.Value = value;
                                        genericResult.Position = position;
                                    }
                            }
                        }
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Builds bar extreme parameters with the bar division from SyncRSACore, bar and case
        /// selections from the helpers, and the value type for name. An unknown name throws
        /// KeyNotFoundException.
        /// </summary>
        private RobotExtremeParams SetBarsExtremeParameters(string name, List<int> ids, List<int> loadCases)
        {
            RobotExtremeParams extremeParams = new RobotExtremeParamsClass
            {
                BarDivision = SyncRSACore.NumberOfDivisions
            };
            extremeParams.Selection.Set(IRobotObjectType.I_OT_BAR, Helpers.SetBarsSelection(ids));
            extremeParams.Selection.Set(IRobotObjectType.I_OT_CASE, Helpers.SetCasesSelection(loadCases));
            extremeParams.ValueType = BarExtremeParametersValueType[name];
            return extremeParams;
        }

        /// <summary>
        /// Same setup as the bar version, but with a node selection and the node dictionary;
        /// BarDivision is still set from SyncRSACore.
        /// </summary>
        private RobotExtremeParams SetNodesExtremeParameters(string name, List<int> ids, List<int> loadCases)
        {
            RobotExtremeParams extremeParams = new RobotExtremeParamsClass
            {
                BarDivision = SyncRSACore.NumberOfDivisions
            };
            extremeParams.Selection.Set(IRobotObjectType.I_OT_NODE, Helpers.SetNodesSelection(ids));
            extremeParams.Selection.Set(IRobotObjectType.I_OT_CASE, Helpers.SetCasesSelection(loadCases));
            extremeParams.ValueType = NodeExtremeParametersValueType[name];
            return extremeParams;
        }

        private RobotFeExtremeParams SetPanelsFeParameters(string name, List<int> list, List<int> loadCases)
        {
            // Panel and case selections are passed as space-separated text, so panels [3, 7] with
            // cases [1, 2] give "3 7" and "1 2". ResultId uses the full "Category Direction" name.
            RobotFeExtremeParams extremeParams = new RobotFeExtremeParamsClass
            {
                PanelSel = string.Join(" ", list),
                CaseSel = string.Join(" ", loadCases),
                ResultId = PanelExtremeParametersValueType[name]
            };

            return extremeParams;
        }

        /// <summary>
        /// Validates a result request and throws one exception holding every problem found. A
        /// single log object is filled, a clone of it is sent to Logger.Instance for each problem
        /// group, and then its text and ids are reset for the next group. The messages build up in
        /// exceptionMessage, separated by new lines.
        /// </summary>
        public void CheckResultsMultipleElementss(string name, List<IAnalyticalObject> elements, ResultCalculationType resultsType, List<int> loadCases)
        {
            Log log = new Log();
            log.Category = Log.LogCategory.RESULTS;
            log.Type = Log.LogType.WARN;
            log.Title = Resources.Error_InvalidInput;
            string exceptionMessage = string.Empty;

            // Each message after the first is preceded by a new line, so one log entry can list
            // several missing or empty arguments.
            if (string.IsNullOrEmpty(name))
                log.Text += Resources.Error0005;
            if (elements == null)
            {
                if (log.Text.Length > 0)
                    log.Text += Environment.NewLine;
                log.Text += Resources.Error0006;
            }
            if (loadCases == null)
            {
                if (log.Text.Length > 0)
                    log.Text += Environment.NewLine;
                log.Text += Resources.Error0007;
            }
            if (elements != null && elements.Count == 0)
            {
                if (log.Text.Length > 0)
                    log.Text += Environment.NewLine;
                log.Text += Resources.Error0008;
            }
            if (loadCases != null && loadCases.Count == 0)
            {
                if (log.Text.Length > 0)
                    log.Text += Environment.NewLine;
                log.Text += Resources.Error0009;
            }

            if (log.Text.Length > 0)
            {
                Logger.Instance.AddLog(log.Clone() as Log);
                exceptionMessage += log.ToString();
                log.Text = string.Empty;
            }

            // Null arguments stop here because the checks below dereference name, elements and
            // loadCases. An empty name or empty lists only get logged, and checking continues.
            if (name == null || elements == null || loadCases == null)
                throw new Exception(exceptionMessage);

            // Existence is checked only for nodes and bars; elements of other kinds, such as
            // panels, get no existence check here. Exist returning 0 marks an id as missing, and
            // all missing ids go into one log entry.
            List<IAnalyticalNode> nodes = elements.OfType<IAnalyticalNode>().ToList();

            for (int i = 0; i < nodes.Count; i++)
                if (RSANodes.Exist(nodes[i].Id) == 0)
                    log.ElementIds.Add(nodes[i].Id);
            if (log.ElementIds.Count > 0)
            {
                log.ElementType = Log.LogElementType.NODE;
                log.Text = Resources.Error0010;
                Logger.Instance.AddLog(log.Clone() as Log);
                if (exceptionMessage.Length > 0)
                    exceptionMessage += Environment.NewLine;
                exceptionMessage += log.ToString();
                log.Text = string.Empty;
                log.ElementIds.Clear();
            }

            List<IAnalyticalBar> bars = elements.OfType<IAnalyticalBar>().ToList();

            for (int i = 0; i < bars.Count; i++)
                if (RSABars.Exist(bars[i].Id) == 0)
                    log.ElementIds.Add(bars[i].Id);
            if (log.ElementIds.Count > 0)
            {
                log.ElementType = Log.LogElementType.BAR;
                log.Text = Resources.Error0011;
                Logger.Instance.AddLog(log.Clone() as Log);
                if (exceptionMessage.Length > 0)
                    exceptionMessage += Environment.NewLine;
                exceptionMessage += log.ToString();
                log.Text = string.Empty;
                log.ElementIds.Clear();
            }

            // Every requested load case is checked the same way, and missing ones are reported as
            // ACTION elements.
            for (int i = 0; i < loadCases.Count; i++)
                if (RSACases.Exist(loadCases[i]) == 0)
                    log.ElementIds.Add(loadCases[i]);
            if (log.ElementIds.Count > 0)
            {
                log.ElementType = Log.LogElementType.ACTION;
                log.Text = Resources.Error0012;
                Logger.Instance.AddLog(log.Clone() as Log);
                if (exceptionMessage.Length > 0)
                    exceptionMessage += Environment.NewLine;
                exceptionMessage += log.ToString();
                log.Text = string.Empty;
                log.ElementIds.Clear();
            }

            if (!AreResultsAvailable())
            {
                // The title is cleared for this entry and stays empty for any name-check entry
                // logged after it.
                log.Title = string.Empty;
                log.ElementType = Log.LogElementType.NONE;
                log.Text = Resources.Error0013;
                Logger.Instance.AddLog(log.Clone() as Log);
                if (exceptionMessage.Length > 0)
                    exceptionMessage += Environment.NewLine;
                exceptionMessage += log.ToString();
                log.Text = string.Empty;
                log.ElementIds.Clear();
            }
            // Names are split on spaces: "FX" is checked whole, while "PanelStress XX" checks only
            // "XX" against the panel category's directions. With more than two words, only the
            // second word is checked.
            string[] nameSplitted = name.Split(' ');
            if (nameSplitted.Length < 2)
            {
                if (!IsValidResultsName(name, resultsType))
                    log.Text = Resources.Error0014;

            }
            else
            {
                if (!IsValidResultsName(nameSplitted[1], resultsType))
                    log.Text = Resources.Error0014;
            }

            if (log.Text.Length > 0)
            {
                log.Title = string.Empty;
                log.ElementType = Log.LogElementType.NONE;
                Logger.Instance.AddLog(log.Clone() as Log);
                if (exceptionMessage.Length > 0)
                    exceptionMessage += Environment.NewLine;
                exceptionMessage += log.ToString();
                log.Text = string.Empty;
                log.ElementIds.Clear();
            }

            // Throwing only at the end lets the caller see every problem at once rather than just
            // the first.
            if (exceptionMessage.Length > 0)
                throw new Exception(exceptionMessage);
        }

        /// <summary>
        /// Dispatches to the single extreme lookup; a value other than Max or Min returns null.
        /// </summary>
        public Tuple<double, double, int, int> GetElementMaxMinValueWithPosition(ResultValueType resultValueType, string name, List<IAnalyticalObject> elements, List<int> loadCases)
        {
            if (resultValueType == ResultValueType.Max)
            {
                return GetElementsResultsMaxValue(name, elements, loadCases);
            }
            else if (resultValueType == ResultValueType.Min)
            {
                return GetElementsResultsMinValue(name, elements, loadCases);
            }
            else return null;
        }

        public List<IGenericResult> GetElementsMaxMinValuesWithPosition(ResultValueType resultValueType, string name, List<IAnalyticalObject> elements, List<int> loadCases)
        {
            if (resultValueType == ResultValueType.Max)
            {
                // The strict greater-than comparison keeps the first position where the maximum
                // occurs.
                return GetElementsMaxMinWithPosition(name, elements, loadCases, (el1, el2) => { return el1 > el2; });
            }
            else if (resultValueType == ResultValueType.Min)
            {
                // The strict less-than comparison likewise keeps the first position of the
                // minimum.
                return GetElementsMaxMinWithPosition(name, elements, loadCases, (el1, el2) => { return el1 < el2; });
            }
            else return null;
        }

        /// <summary>
        /// Reads every component of one result family for a single bar, case and relative position,
        /// keyed by the same names the bar dictionary uses. Other calculation types return null.
        /// </summary>
        public Dictionary<string, double> GetBarResultsValueAt(ResultCalculationType type, int id, int loadCase, double position)
        {
            if (type == ResultCalculationType.Forces)
            {
                RobotBarForceData barForces = RSABarForces.Value(id, loadCase, position);
                return new Dictionary<string, double>
                {
                    { "FX",barForces.FX },
                    { "FY",barForces.FY },
                    { "FZ",barForces.FZ },
                    { "MX",barForces.MX },
                    { "MY",barForces.MY },
                    { "MZ",barForces.MZ },
                };
            }
            else if (type == ResultCalculationType.Stress)
            {
                RobotBarStressData stressData = RSABarStresses.Value(id, loadCase, position);
                return new Dictionary<string, double>
                {
                    { "FXSX",stressData.FXSX },
                    { "Smax",stressData.Smax },
                    { "SmaxMY",stressData.SmaxMY },
                    { "SmaxMZ",stressData.SmaxMZ },
                    { "Smin",stressData.Smin },
                    { "SminMY",stressData.SminMY },
                    { "SminMZ",stressData.SminMZ },
                    { "Torsion",stressData.Torsion },
                    { "ShearY",stressData.ShearY },
                    { "ShearZ",stressData.ShearZ },
                };
            }
            else if (type == ResultCalculationType.Displacement)
            {
                // The displacement server takes position before load case, unlike the force and
                // stress calls. If the "as" cast yields null, reading UX throws
                // NullReferenceException.
                RobotDisplacementData barDisplacements = RSABarDisplacements.Value(id, position, loadCase, 1) as RobotDisplacementData;
                return new Dictionary<string, double>
                {
                    { "UX",barDisplacements.UX },
                    { "UY",barDisplacements.UY },
                    { "UZ",barDisplacements.UZ },
                    { "RX",barDisplacements.RX },
                    { "RY",barDisplacements.RY },
                    { "RZ",barDisplacements.RZ },
                };
            }
            return null;
        }

        /// <summary>
        /// Reaction components for one node and one case, with the same six keys as the force
        /// names.
        /// </summary>
        public Dictionary<string, double> GetNodeReactionsResultsValue(ResultCalculationType type, int id, int loadCase)
        {
            RobotReactionData resultReaction = RSANodeReactions.Value(id, loadCase);
            return new Dictionary<string, double>
            {
                { "FX",resultReaction.FX },
                { "FY",resultReaction.FY },
                { "FZ",resultReaction.FZ },
                { "MX",resultReaction.MX },
                { "MY",resultReaction.MY },
                { "MZ",resultReaction.MZ },
            };
        }

        /// <summary>
        /// Returns node id, then case id, then component name, then value. A null resultName
        /// requests all six reaction components; otherwise only that one component, which must be a
        /// node dictionary key.
        /// </summary>
        public Dictionary<int, Dictionary<int, Dictionary<string, double>>> GetNodeReactionsResultsValues(ResultCalculationType resultType, List<IAnalyticalObject> elements, List<int> loadCases, string resultName)
        {
            RobotResultQueryParams rrqp = (RobotResultQueryParams)RSAApplication.CmpntFactory.Create(IRobotComponentType.I_CT_RESULT_QUERY_PARAMS);

            rrqp.Selection.Set(IRobotObjectType.I_OT_NODE, Helpers.SetNodesSelection(elements.Select(item => item.Id).ToList()));
            rrqp.Selection.Set(IRobotObjectType.I_OT_CASE, Helpers.SetCasesSelection(loadCases));

            rrqp.SetParam(IRobotResultParamType.I_RPT_SUPPORT_RESULTS_POSITION, true);

            // These six names serve both as the requested result ids and as the keys of each row's
            // inner dictionary.
            string[] parameters = { "FX", "FY", "FZ", "MX", "MY", "MZ" };

            if (resultName == null)
            {
                // As in the bar scan, ResultIds is filled from index 1, so the six ids go into
                // slots 1 to 6.
                rrqp.ResultIds.SetSize(parameters.Length);
                for (int i = 0; i < parameters.Length; i++)
                {
                    rrqp.ResultIds.Set(i + 1, (int)NodeExtremeParametersValueType[parameters[i]]);
                }
            }
            else
            {
                rrqp.ResultIds.SetSize(1);
                rrqp.ResultIds.Set(1, (int)NodeExtremeParametersValueType[resultName]);
            }
            Dictionary<int, Dictionary<int, Dictionary<string, double>>> result = new Dictionary<int, Dictionary<int, Dictionary<string, double>>>();
            RobotResultRowSet rrrs = new RobotResultRowSetClass();
            IRobotResultQueryReturnType pending = IRobotResultQueryReturnType.I_RQRT_PENDING;
            // Query is repeated until it reports completion, and each row becomes one node and
            // case entry.
            while (pending != IRobotResultQueryReturnType.I_RQRT_COMPLETE)
            {
                pending = RSAResults.Query(rrqp, rrrs);
                for (var success = rrrs.MoveFirst(); success; success = rrrs.MoveNext()) 
                {
                    RobotResultRow rrr = rrrs.CurrentRow;
                    Dictionary<string, double> resultPart = new Dictionary<string, double>();
                    int oId = Convert.ToInt32(rrr.GetParam(IRobotResultParamType.I_RPT_NODE));
                    int cId = Convert.ToInt32(rrr.GetParam(IRobotResultParamType.I_RPT_CASE));
                    if (resultName == null)
                    {
                        for (int i = 0; i < parameters.Length; i++)
                        {
                            int index = (int)NodeExtremeParametersValueType[parameters[i]];
                            // Components the row does not have are left out of the inner
                            // dictionary rather than stored as zero.
                            if (rrr.IsAvailable(index))
                            {
                                resultPart.Add(parameters[i], Convert.ToDouble(rrr.GetValue(index)));
                            }
                        }
                    }
                    else
                    {
                        int index = (int)NodeExtremeParametersValueType[resultName];
                        if (rrr.IsAvailable(index))
                        {
                            resultPart.Add(resultName, Convert.ToDouble(rrr.GetValue(index)));
                        }
                    }
                    // Rows for node 5 with cases 1 and 2 give result[5] with keys 1 and 2. A
                    // second row for the same node and case makes Add throw ArgumentException.
                    if (result.ContainsKey(oId))
                        result[oId].Add(cId, resultPart);
                    else result.Add(oId, new Dictionary<int, Dictionary<string, double>>() { { cId, resultPart } });
                }
            }
            return result;
        }

        public void Dispose()
        {
            // Clear goes through the same Dispose(true) path.
            Dispose(true);
        }

        public void Clear()
        {
            Dispose(true);
        }

        /// <summary>
        /// Dispose hook that derived classes can override; the disposing branch holds no cleanup,
        /// so the RobotOM references are left as they are.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
            }
        }

        /// <summary>
        /// Mutable holder that GetElementsMaxMinWithPosition creates on its first pass and then
        /// updates in place as better values are found.
        /// </summary>
        public class GenericResult : IGenericResult
        {
            public int ObjectId { get; set; }
            public int CaseId { get; set; }
            public double Value { get; set; }
            public double Position { get; set; }

            public GenericResult() { }
        }
    }
}
