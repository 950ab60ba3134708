/*
 * Collects analytical load cases and load records that are queued for addition, modification or
 * removal, and writes them into a RobotOM case server when SyncLoads runs. SyncLoads works in a
 * fixed order: it deletes records, then deletes cases, then creates cases, then creates records
 * grouped by case, then applies queued self-weight tuples, and last it modifies cases and each
 * load type. Each create and modify helper fills one Log object shared with SyncLoads, which adds
 * a clone of it to the Logger whenever a helper returns false. CanSync gates every queueing call
 * and SyncLoads itself. The queues are emptied after each SyncLoads run, whether it succeeded or
 * not.
 */
using DynamoSimInterfaces.Model;
using DynamoSimInterfaces.Model.AnalyticalObjects;
using DynamoSimInterfaces.Model.Loads;
using DynamoSimInterfaces.Utils;
using DynamoSimulation.Util.Logger;
using RobotOM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DynamoSimRSASync.Utils
{
    /// <summary>
    /// The load id of a record is treated throughout as its 1-based position in its case's record
    /// list. Lookups, post-creation checks and modifications all rely on that.
    /// </summary>
    internal class LoadsUtils : IDisposable, ILoadsUtils
    {
        /// <summary>
        /// Every lookup, creation and deletion of cases and records goes through this server.
        /// </summary>
        internal RobotCaseServer RSACases;
        /// <summary>
        /// Only used by SyncLoads, to build the selection of cases to delete.
        /// </summary>
        internal SyncHelpers Helpers;
        /// <summary>
        /// While false, the four queueing methods and SyncLoads return false and leave every queue
        /// untouched. The constructor leaves it at the bool default of false, so a caller must set
        /// it before queueing anything.
        /// </summary>
        public bool CanSync { get; set; }

        #region RSA synced elements
        /// <summary>
        /// SyncLoads reads only ILoadCase items and the four load types (self weight, surface,
        /// member and nodal) from this list. Items of any other type stay queued until the next
        /// clear and are never written.
        /// </summary>
        private List<IAnalyticalObject> ElementsToAdd;
        /// <summary>
        /// Modified in type order: cases, then surface, member, nodal and self-weight loads. Each
        /// type is sorted by ascending id.
        /// </summary>
        private List<IAnalyticalObject> ElementsToModify;
        /// <summary>
        /// Load records are deleted before cases. Both are sorted by descending id, so the order in
        /// which items were queued has no effect.
        /// </summary>
        private List<IAnalyticalObject> ElementsToRemove;
        /// <summary>
        /// Each entry is a case id and a self weight coefficient. SyncLoads applies and clears
        /// them; Clear and Dispose keep them.
        /// </summary>
        private List<Tuple<int, double>> SelfWeightLoadsToCreate;
        #endregion

        /// <summary>
        /// Indexes of the load record values set by this class
        /// </summary>
        private enum IRobotLoadRecordParam : short
        {
            /// <summary>
            /// Each member is cast to short and passed to RobotLoadRecord.SetValue. The self-weight
            /// members are written by CreateSelfWeight and ModifySelfWeight; the two coordinate
            /// members are written by the surface and member load methods.
            /// </summary>
            I_LRPARAM_SW_DIRECTION = 2,
            I_LRPARAM_SW_COEFFICIENT = 3,
            I_LRPARAM_IS_COORDINATES_SYSTEM_LOCAL = 11,
            I_LRPARAM_IS_GLOBAL_PROJECTION = 12,
            I_LRPARAM_SW_TORSION = 15
        }

        #region
        /// <summary>
        /// Stores the shared server and helpers and starts with four empty queues. CanSync is still
        /// false at this point.
        /// </summary>
        public LoadsUtils(RobotCaseServer rsaCases, SyncHelpers helpers)
        {
            RSACases = rsaCases;
            Helpers = helpers;
            ElementsToAdd = new List<IAnalyticalObject>();
            ElementsToModify = new List<IAnalyticalObject>();
            ElementsToRemove = new List<IAnalyticalObject>();
            SelfWeightLoadsToCreate = new List<Tuple<int, double>>();
        }

        #region Create helpers
        /// <summary>
        /// Returns null in two cases: the number is absent from the server (Exist returns 0), or
        /// the case found is not a RobotSimpleCase. Every load creation and lookup in this class
        /// depends on this result.
        /// </summary>
        internal RobotSimpleCase GetRSASimpleCaseById(int analyticalCaseId)
        {
            if (RSACases.Exist(analyticalCaseId) != 0)
            {
                if (RSACases.Get(analyticalCaseId) is RobotSimpleCase robotSimpleCase) return robotSimpleCase;
            }
            return null;
        }

        /// <summary>
        /// A null case gives null. Otherwise a new record of the requested type is added and then
        /// fetched by the id that New returned. Null is returned when that fetch is not a
        /// RobotLoadRecord, although the record was still added to the case.
        /// </summary>
        internal RobotLoadRecord CreateRSALoadRecord(RobotSimpleCase simpleCase, IRobotLoadRecordType loadRecordType)
        {
            if (simpleCase == null)
            {
                return null;
            }
            int loadRecordId = simpleCase.Records.New(loadRecordType);
            if (simpleCase.Records.Get(loadRecordId) is RobotLoadRecord loadRecord) return loadRecord;
            return null;
        }

        /// <summary>
        /// Chains the case lookup and record creation. A missing or non-simple case therefore gives
        /// null without adding anything.
        /// </summary>
        internal RobotLoadRecord CreateRSALoadRecordByCaseIdAndRecordType(int analyticalCaseId, IRobotLoadRecordType loadRecordType)
        {
            RobotSimpleCase simpleCase = GetRSASimpleCaseById(analyticalCaseId);
            return CreateRSALoadRecord(simpleCase, loadRecordType);
        }

        /// <summary>
        /// The load id is used directly as the record index. With three records in the case, loadId
        /// 3 returns the third record and loadId 4 returns null. A missing case or an empty record
        /// list also returns null.
        /// </summary>
        internal RobotLoadRecord GetRSALoadRecordByLoadIdAndCaseId(int loadId, int loadCaseId)
        {
            RobotSimpleCase simpleCase = GetRSASimpleCaseById(loadCaseId);
            if (simpleCase == null || simpleCase.Records.Count == 0 || simpleCase.Records.Count < loadId)
                {
                return null;
            }
            if (simpleCase.Records.Get(loadId) is RobotLoadRecord loadRecord) return loadRecord;
            return null;
        }

        /// <summary>
        /// Used after each create to confirm the new record landed at the position equal to the
        /// load's id. Example: creating load 5 in a case that held 3 records makes record 4; the
        /// count of 4 is below 5, so the check fails and the create is reported as an error.
        /// </summary>
        internal bool IsLoadExistByIdAndCaseId(int loadId, int loadCaseId)
        {
            RobotLoadRecord loadRecord = GetRSALoadRecordByLoadIdAndCaseId(loadId, loadCaseId);
            if (loadRecord == null) return false;
            return true;
        }

        /// <summary>
        /// Only the four exact names are recognised, and matching is case-sensitive. Any other
        /// string, including null, falls back to I_CN_PERM, the same value that "Dead" gives.
        /// </summary>
        internal IRobotCaseNature GetRobotCaseEnumFromString(string name)
        {
            switch (name)
            {
                case "Dead":
                    return IRobotCaseNature.I_CN_PERM;
                case "Live":
                    return IRobotCaseNature.I_CN_EXPLOATATION;
                case "Wind":
                    return IRobotCaseNature.I_CN_WIND;
                case "Snow":
                    return IRobotCaseNature.I_CN_SNOW;
                default:
                    return IRobotCaseNature.I_CN_PERM;
            }
        }
        #endregion

        #region Create RSA Objects
        /// <summary>
        /// Forwards the item itself as well. The other overload takes the case id and coefficient
        /// from the item in any case.
        /// </summary>
        private bool CreateSelfWeight(ISelfWeightLoad item, Log log)
        {
            return CreateSelfWeight(item.ILoadCase.Id, item.FZ, log, item);
        }

        /// <summary>
        /// Success means log.Text is still empty at the end, which is why Text is reset first. If
        /// the case has no records, a new dead-type record is added and filled. Otherwise the first
        /// dead-type record found by scanning is overwritten, so a case gets at most one record
        /// written by this method. A missing case fails with the case id (or -1) in the log.
        /// </summary>
        private bool CreateSelfWeight(int analyticalCaseId, double coefficient, Log log, ISelfWeightLoad selfWeightLoad = null)
        {
            log.Type = Log.LogType.Error;
            log.Text = "";
            log.Category = Log.LogCategory.Error;
            log.ElementType = Log.LogElementType.SelfWeightLoad;
            // -1 marks a call from a queued tuple, which has no load object whose id could be
            // reported.
            log.ElementIds = new List<int> { selfWeightLoad == null ? -1 : selfWeightLoad.Id };
            // When a load object is given, its case id and FZ override the two arguments.
            if (selfWeightLoad != null)
            {
                coefficient = selfWeightLoad.FZ;
                analyticalCaseId = selfWeightLoad.ILoadCase.Id;
            }
            RobotSimpleCase simpleCase = GetRSASimpleCaseById(analyticalCaseId);
            if (simpleCase == null)
            {
                log.ElementIds = new List<int>() { selfWeightLoad == null ? -1 : selfWeightLoad.ILoadCase.Id };
                log.Text = Properties.Resources.Error_loadCase_notExist;
                return false;
            }
            // Empty case: the self weight becomes record 1, and it is written with torsion 1
            // straight away.
            if (simpleCase.Records.Count == 0)
            {
                int loadRecordId = simpleCase.Records.New(IRobotLoadRecordType.I_LRT_DEAD);
                if (!(simpleCase.Records.Get(loadRecordId) is RobotLoadRecord loadRecord))
                {
                    log.Text = Properties.Resources.Error_load_add;
                }
                else
                {
                    loadRecord.SetValue((short)IRobotLoadRecordParam.I_LRPARAM_SW_DIRECTION, -1);
                    loadRecord.SetValue((short)IRobotLoadRecordParam.I_LRPARAM_SW_COEFFICIENT, coefficient);
                    loadRecord.SetValue((short)IRobotLoadRecordParam.I_LRPARAM_SW_TORSION, 1);
                }
            }
            else
            {
                // From here on, any failure is logged with the Warning category while its Type
                // stays Error.
                log.Category = Log.LogCategory.Warning;
                RobotLoadRecord selfWeightRecord = null;
                // RobotOM record indexes run from 1 to Count. The loop stops at the first
                // dead-type record. If there is none, the variable still holds the last record
                // scanned, which is why the type is tested again below.
                for (int i = 1, count = simpleCase.Records.Count; i <= count; i++)
                {
                    selfWeightRecord = simpleCase.Records.Get(i) as RobotLoadRecord;
                    if (selfWeightRecord.Type == IRobotLoadRecordType.I_LRT_DEAD)
                    {
                        break;
                    }
                }
                // Catches the case where the scan finished without finding a dead-type record, and
                // also a case whose records were not load records.
                if (!(selfWeightRecord != null && selfWeightRecord.Type == IRobotLoadRecordType.I_LRT_DEAD))
                {
                    log.Text = Properties.Resources.Error_load_modify;
                }
                else
                {
                    // Careful! If we have a SELF_WEIGHT load case, and we set to 0 the I_LRPARAM_SW_COEFFICIENT again, 
                    // it will set error in RSA "Error: Record incomplete." and crash.
                    selfWeightRecord.SetValue((short)IRobotLoadRecordParam.I_LRPARAM_SW_DIRECTION, -1);
                    selfWeightRecord.SetValue((short)IRobotLoadRecordParam.I_LRPARAM_SW_COEFFICIENT, coefficient);
                    // The final stored torsion value is 1, the same as in the empty-case branch
                    // and in ModifySelfWeight.
                    selfWeightRecord.SetValue((short)IRobotLoadRecordParam.I_LRPARAM_SW_TORSION, 0);
                    selfWeightRecord.SetValue((short)IRobotLoadRecordParam.I_LRPARAM_SW_TORSION, 1);
                }
            }
            // Text was only set on the failure paths above, so an empty Text means every step
            // succeeded.
            if (log.Text.Length > 0)
            {
                return false;
            }
            else
            {
                return true; 
            }
        }

        /// <summary>
        /// Creates a linear static case under the item's own id, with its nature mapped from
        /// CaseNature. Text is not reset here, but success returns true, so SyncLoads never logs
        /// the stale text.
        /// </summary>
        internal bool CreateSimpleCase(ILoadCase item, Log log)
        {
            log.Type = Log.LogType.Error;
            log.Category = Log.LogCategory.Error;
            log.ElementType = Log.LogElementType.SimpleCase;
            log.ElementIds = new List<int> { item.Id };
            // A case number already in use, of any kind, is not overwritten.
            if (RSACases.Exist(item.Id) == 0) //Verify doesn't already exist
            {
                RSACases.CreateSimple(item.Id, item.CaseName, GetRobotCaseEnumFromString(item.CaseNature), IRobotCaseAnalizeType.I_CAT_STATIC_LINEAR);
                // Exist is checked again because CreateSimple returns nothing that could confirm
                // the case was made.
                if(RSACases.Exist(item.Id) == 0)
                {
                    log.Text = Properties.Resources.Error_loadCase_add;
                    return false;
                }
                else return true;
            }
            else
            {
                // An existing id is only a warning, but the method still returns false, so
                // SyncLoads logs it and reports errors.
                log.Type = Log.LogType.Warning;
                log.Text = Properties.Resources.Error0030 + " " + item.ToString();
                return false;
            }
        }

        /// <summary>
        /// Adds a node-force record to the load's case, attaches the nodes, writes the six
        /// components and then confirms the record sits at the load's id.
        /// </summary>
        internal bool CreatePointLoad(INodalLoad pointLoad, Log log)
        {
            log.Type = Log.LogType.Error;
            log.Text = "";
            log.Category = Log.LogCategory.Error;
            log.ElementType = Log.LogElementType.NodalLoad;
            log.ElementIds = new List<int> { pointLoad.Id };
            RobotLoadRecord loadRecord = CreateRSALoadRecordByCaseIdAndRecordType(pointLoad.ILoadCase.Id, IRobotLoadRecordType.I_LRT_NODE_FORCE);
            if (loadRecord == null)
            {
                log.Text = Properties.Resources.Error_load_add;
            }
            else
            {
                // Node ids are joined with spaces into the selection text; nodes 3 and 7 become "3
                // 7".
                loadRecord.Objects.FromText(string.Join(" ", pointLoad.IAnalyticalNodes.Select(item => item.Id).ToArray()));
                double[] components = { pointLoad.FX, pointLoad.FY, pointLoad.FZ, pointLoad.MX, pointLoad.MY, pointLoad.MZ };
                // Value indexes 0 to 5 receive FX, FY, FZ, MX, MY and MZ in array order.
                for (short i = 0; i < 6; i++)
                {
                    loadRecord.SetValue(i, components[i]);
                }
                // This check fails whenever the case's record count is below the load id, even
                // though the record itself was already added.
                if (!IsLoadExistByIdAndCaseId(pointLoad.Id, pointLoad.ILoadCase.Id)) log.Text = Properties.Resources.Error_load_add;
            }
            if (log.Text.Length > 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Same pattern as CreatePointLoad, but for panels on a uniform record, with three force
        /// components and coordinate-system flags.
        /// </summary>
        internal bool CreatePlanarLoad(IUniformSurfaceLoad planarLoad, Log log)
        {
            log.Type = Log.LogType.Error;
            log.Text = "";
            log.Category = Log.LogCategory.Error;
            log.ElementType = Log.LogElementType.UniformSurfaceLoad;
            log.ElementIds = new List<int> { planarLoad.Id };
            RobotLoadRecord loadRecord = CreateRSALoadRecordByCaseIdAndRecordType(planarLoad.ILoadCase.Id, IRobotLoadRecordType.I_LRT_UNIFORM);
            if (loadRecord == null)
            {
                log.Text = Properties.Resources.Error_load_add;
            }
            else
            {
                // Panel ids are joined with spaces as the object selection of the record.
                loadRecord.Objects.FromText(string.Join(" ", planarLoad.IAnalyticalPanels.Select(item => item.Id).ToArray()));
                double[] components = { planarLoad.FX, planarLoad.FY, planarLoad.FZ };
                for (short i = 0; i < 3; i++)  //force components
                {
                    loadRecord.SetValue(i, components[i]);
                }
                // GlobalProjected sets local 0 and projection 1. Global sets both to 0. Local sets
                // projection 0 and local 1. Any other enum value leaves both flags as the new
                // record had them.
                if (planarLoad.CoordinateSystem == LoadCoordinateSystemType.GlobalProjected)
                {
                    loadRecord.SetValue((short)(IRobotLoadRecordParam.I_LRPARAM_IS_COORDINATES_SYSTEM_LOCAL), 0.0);
                    loadRecord.SetValue((short)(IRobotLoadRecordParam.I_LRPARAM_IS_GLOBAL_PROJECTION), 1.0);
                }
                else if (planarLoad.CoordinateSystem == LoadCoordinateSystemType.Global)
                {
                    loadRecord.SetValue((short)(IRobotLoadRecordParam.I_LRPARAM_IS_COORDINATES_SYSTEM_LOCAL), 0.0);
                    loadRecord.SetValue((short)(IRobotLoadRecordParam.I_LRPARAM_IS_GLOBAL_PROJECTION), 0.0);
                }
                else if (planarLoad.CoordinateSystem == LoadCoordinateSystemType.Local)
                {
                    loadRecord.SetValue((short)(IRobotLoadRecordParam.I_LRPARAM_IS_GLOBAL_PROJECTION), 0.0);
                    loadRecord.SetValue((short)(IRobotLoadRecordParam.I_LRPARAM_IS_COORDINATES_SYSTEM_LOCAL), 1.0);
                }
                // Confirms by position, as in CreatePointLoad.
                if (!IsLoadExistByIdAndCaseId(planarLoad.Id, planarLoad.ILoadCase.Id)) log.Text = Properties.Resources.Error_load_add;
            }
            if (log.Text.Length > 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Same as CreatePlanarLoad, but for bars on a bar-uniform record.
        /// </summary>
        internal bool CreateUniformLoad(IUniformMemberLoad uniformLoad, Log log)
        {
            log.Type = Log.LogType.Error;
            log.Text = "";
            log.Category = Log.LogCategory.Error;
            log.ElementType = Log.LogElementType.UniformMemberLoad;
            log.ElementIds = new List<int> { uniformLoad.Id };
            RobotLoadRecord loadRecord = CreateRSALoadRecordByCaseIdAndRecordType(uniformLoad.ILoadCase.Id, IRobotLoadRecordType.I_LRT_BAR_UNIFORM);
            if(loadRecord == null)
            {
                log.Text = Properties.Resources.Error_load_add;
            }
            else
            {
                // Bar ids are joined with spaces as the object selection of the record.
                loadRecord.Objects.FromText(string.Join(" ", uniformLoad.IAnalyticalBars.Select(item => item.Id).ToArray()));
                double[] components = { uniformLoad.FX, uniformLoad.FY, uniformLoad.FZ };
                for (short i = 0; i < 3; i++)  //force components
                {
                    loadRecord.SetValue(i, components[i]);
                }
                // The flag mapping is identical to the one for surface loads.
                if (uniformLoad.CoordinateSystem == LoadCoordinateSystemType.GlobalProjected)
                {
                    loadRecord.SetValue((short)(IRobotLoadRecordParam.I_LRPARAM_IS_COORDINATES_SYSTEM_LOCAL), 0.0);
                    loadRecord.SetValue((short)(IRobotLoadRecordParam.I_LRPARAM_IS_GLOBAL_PROJECTION), 1.0);
                }
                else if (uniformLoad.CoordinateSystem == LoadCoordinateSystemType.Global)
                {
                    loadRecord.SetValue((short)(IRobotLoadRecordParam.I_LRPARAM_IS_COORDINATES_SYSTEM_LOCAL), 0.0);
                    loadRecord.SetValue((short)(IRobotLoadRecordParam.I_LRPARAM_IS_GLOBAL_PROJECTION), 0.0);
                }
                else if (uniformLoad.CoordinateSystem == LoadCoordinateSystemType.Local)
                {
                    loadRecord.SetValue((short)(IRobotLoadRecordParam.I_LRPARAM_IS_GLOBAL_PROJECTION), 0.0);
                    loadRecord.SetValue((short)(IRobotLoadRecordParam.I_LRPARAM_IS_COORDINATES_SYSTEM_LOCAL), 1.0);
                }
                // Confirms by position, as in CreatePointLoad.
                if(!IsLoadExistByIdAndCaseId(uniformLoad.Id, uniformLoad.ILoadCase.Id)) log.Text = Properties.Resources.Error_load_add;
            }
            if (log.Text.Length > 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        #endregion
        #region Modify RSA Objects
        /// <summary>
        /// Updates only the nature and name of an existing case of any kind; the analysis type
        /// stays as created. Text is not reset on success, which does no harm because true is
        /// returned.
        /// </summary>
        private bool ModifySimpleCase(ILoadCase loadCase, Log log)
        {
            if (RSACases.Exist(loadCase.Id) != 0)
            {
                IRobotCase simpleCase = RSACases.Get(loadCase.Id);
                simpleCase.Nature = GetRobotCaseEnumFromString(loadCase.CaseNature);
                simpleCase.Name = loadCase.CaseName;
                return true;
            }
            else
            {
                // A missing case is logged with Type Error but Category Warning.
                log.Type = Log.LogType.Error;
                log.Text = Properties.Resources.Error_loadCase_modify;
                log.Category = Log.LogCategory.Warning;
                log.ElementType = Log.LogElementType.LoadCase;
                log.ElementIds = new List<int> { loadCase.Id };
                return false;
            }
        }

        /// <summary>
        /// The record is found at the position equal to the load id and must be of node-force type.
        /// Otherwise nothing changes and the modify error is logged.
        /// </summary>
        private bool ModifyPointLoad(INodalLoad pointLoad, Log log)
        {
            RobotLoadRecord loadRecord = GetRSALoadRecordByLoadIdAndCaseId(pointLoad.Id, pointLoad.ILoadCase.Id);
            // Components that differ from the stored value by less than this are not rewritten. If
            // 10.0 is stored, a new value of 10.0004 keeps 10.0, while 10.002 is written.
            double precision = 0.001;
            if (loadRecord != null && loadRecord.Type == IRobotLoadRecordType.I_LRT_NODE_FORCE)
            {
                // The selection is emptied first, so the Contains test below is true for no node.
                // Any non-empty node list is therefore re-applied, and an empty list leaves the
                // record with no nodes.
                loadRecord.Objects.Clear();
                int[] nodeIds = pointLoad.IAnalyticalNodes.Select(item => item.Id).ToArray();
                if (nodeIds.Any(t => !loadRecord.Objects.Contains(t))) loadRecord.Objects.FromText(string.Join(" ", nodeIds));
                double[] components = { pointLoad.FX, pointLoad.FY, pointLoad.FZ, pointLoad.MX, pointLoad.MY, pointLoad.MZ };
                for (short i = 0; i < 6; i++)
                {
                    // GetValue and SetValue share indexes 0 to 5 with the components array.
                    if (Math.Abs(loadRecord.GetValue(i) - components[i]) >= precision)
                    {
                        loadRecord.SetValue(i, components[i]);
                    }
                }
                return true;
            }
            else
            {
                log.Type = Log.LogType.Error;
                log.Text = Properties.Resources.Error_load_modify;
                log.Category = Log.LogCategory.Warning;
                log.ElementType = Log.LogElementType.NodalLoad;
                log.ElementIds = new List<int> { pointLoad.Id };
                return false;
            }
        }

        /// <summary>
        /// The record must sit at the load id and be of bar-uniform type. Bars are always replaced,
        /// and the coordinate flags are always rewritten even when they are unchanged.
        /// </summary>
        private bool ModifyUniformLoad(IUniformMemberLoad uniformLoad, Log log)
        {
            RobotLoadRecord loadRecord = GetRSALoadRecordByLoadIdAndCaseId(uniformLoad.Id, uniformLoad.ILoadCase.Id);
            // This tolerance is ten times tighter than the ones for nodal and surface loads: a
            // change of 0.0002 is written here but ignored there.
            double precision = 0.0001;
            if (loadRecord != null && loadRecord.Type == IRobotLoadRecordType.I_LRT_BAR_UNIFORM)
            {

                // Clearing before FromText makes the new bar list replace the old one instead of
                // adding to it.
                loadRecord.Objects.Clear();
                int[] barIds = uniformLoad.IAnalyticalBars.Select(item => item.Id).ToArray();
                loadRecord.Objects.FromText(string.Join(" ", barIds));
                double[] components = { uniformLoad.FX, uniformLoad.FY, uniformLoad.FZ };
                for (short i = 0; i < 3; i++)
                {
                    if (Math.Abs(loadRecord.GetValue(i) - components[i]) >= precision)
                    {
                        loadRecord.SetValue(i, components[i]);
                    }
                }
                // The same flag mapping as at creation. Any other enum value keeps the record's
                // current flags.
                if (uniformLoad.CoordinateSystem == LoadCoordinateSystemType.GlobalProjected)
                {
                    loadRecord.SetValue((short)(IRobotLoadRecordParam.I_LRPARAM_IS_COORDINATES_SYSTEM_LOCAL), 0.0);
                    loadRecord.SetValue((short)(IRobotLoadRecordParam.I_LRPARAM_IS_GLOBAL_PROJECTION), 1.0);
                }
                else if (uniformLoad.CoordinateSystem == LoadCoordinateSystemType.Global)
                {
                    loadRecord.SetValue((short)(IRobotLoadRecordParam.I_LRPARAM_IS_COORDINATES_SYSTEM_LOCAL), 0.0);
                    loadRecord.SetValue((short)(IRobotLoadRecordParam.I_LRPARAM_IS_GLOBAL_PROJECTION), 0.0);
                }
                else if (uniformLoad.CoordinateSystem == LoadCoordinateSystemType.Local)
                {
                    loadRecord.SetValue((short)(IRobotLoadRecordParam.I_LRPARAM_IS_GLOBAL_PROJECTION), 0.0);
                    loadRecord.SetValue((short)(IRobotLoadRecordParam.I_LRPARAM_IS_COORDINATES_SYSTEM_LOCAL), 1.0);
                }
                return true;
            }
            else
            {
                log.Type = Log.LogType.Error;
                log.Text = Properties.Resources.Error_load_modify;
                log.Category = Log.LogCategory.Warning;
                log.ElementType = Log.LogElementType.UniformMemberLoad;
                log.ElementIds = new List<int> { uniformLoad.Id };
                return false;
            }
        }

        /// <summary>
        /// The record must sit at the load id and be of uniform type. Panels are always replaced
        /// and the flags rewritten, and only forces that changed by at least 0.001 are updated.
        /// </summary>
        private bool ModifyPlanarLoad(IUniformSurfaceLoad planarLoad, Log log)
        {
            RobotLoadRecord loadRecord = GetRSALoadRecordByLoadIdAndCaseId(planarLoad.Id, planarLoad.ILoadCase.Id);
            double precision = 0.001;
            if (loadRecord != null && loadRecord.Type == IRobotLoadRecordType.I_LRT_UNIFORM)
            {
                // Clearing before FromText makes the new panel list replace the old one instead of
                // adding to it.
                loadRecord.Objects.Clear();
                int[] panelIds = planarLoad.IAnalyticalPanels.Select(item => item.Id).ToArray();
                loadRecord.Objects.FromText(string.Join(" ", panelIds));
                double[] components = { planarLoad.FX, planarLoad.FY, planarLoad.FZ };
                for (short i = 0; i < 3; i++)
                {
                    if (Math.Abs(loadRecord.GetValue(i) - components[i]) >= precision)
                    {
                        loadRecord.SetValue(i, components[i]);
                    }
                }
                // The same flag mapping as at creation.
                if (planarLoad.CoordinateSystem == LoadCoordinateSystemType.GlobalProjected)
                {
                    loadRecord.SetValue((short)(IRobotLoadRecordParam.I_LRPARAM_IS_COORDINATES_SYSTEM_LOCAL), 0.0);
                    loadRecord.SetValue((short)(IRobotLoadRecordParam.I_LRPARAM_IS_GLOBAL_PROJECTION), 1.0);
                }
                else if (planarLoad.CoordinateSystem == LoadCoordinateSystemType.Global)
                {
                    loadRecord.SetValue((short)(IRobotLoadRecordParam.I_LRPARAM_IS_COORDINATES_SYSTEM_LOCAL), 0.0);
                    loadRecord.SetValue((short)(IRobotLoadRecordParam.I_LRPARAM_IS_GLOBAL_PROJECTION), 0.0);
                }
                else if (planarLoad.CoordinateSystem == LoadCoordinateSystemType.Local)
                {
                    loadRecord.SetValue((short)(IRobotLoadRecordParam.I_LRPARAM_IS_GLOBAL_PROJECTION), 0.0);
                    loadRecord.SetValue((short)(IRobotLoadRecordParam.I_LRPARAM_IS_COORDINATES_SYSTEM_LOCAL), 1.0);
                }
                return true;
            }
            else
            {
                log.Type = Log.LogType.Error;
                log.Text = Properties.Resources.Error_load_modify;
                log.Category = Log.LogCategory.Warning;
                log.ElementType = Log.LogElementType.UniformSurfaceLoad;
                log.ElementIds = new List<int> { planarLoad.Id };
                return false;
            }
        }

        /// <summary>
        /// Unlike CreateSelfWeight, this does not search the case. The record must be exactly at
        /// the load id and of dead type. Direction, coefficient and torsion are written without any
        /// tolerance check.
        /// </summary>
        private bool ModifySelfWeight(ISelfWeightLoad selfWeightLoad, Log log)
        {
            RobotLoadRecord loadRecord = GetRSALoadRecordByLoadIdAndCaseId(selfWeightLoad.Id, selfWeightLoad.ILoadCase.Id);
            if (loadRecord != null && loadRecord.Type == IRobotLoadRecordType.I_LRT_DEAD)
            {
                loadRecord.SetValue((short)IRobotLoadRecordParam.I_LRPARAM_SW_DIRECTION, -1);
                loadRecord.SetValue((short)IRobotLoadRecordParam.I_LRPARAM_SW_COEFFICIENT, selfWeightLoad.FZ);
                loadRecord.SetValue((short)IRobotLoadRecordParam.I_LRPARAM_SW_TORSION, 1);
                return true;
            }
            else
            {
                log.Type = Log.LogType.Error;
                log.Text = Properties.Resources.Error_load_modify;
                log.Category = Log.LogCategory.Warning;
                log.ElementType = Log.LogElementType.SelfWeightLoad;
                log.ElementIds = new List<int> { selfWeightLoad.Id };
                return false;
            }
        }
        #endregion
        #region Main methods
        /// <summary>
        /// Returns null when SyncRSACore.IsRSARunning is false. Otherwise the result holds one
        /// entry, keyed by typeof(ILoadCase), with the server's FreeNumber.
        /// </summary>
        public Dictionary<Type, int> GetNextFreeID()
        {
            if (!SyncRSACore.IsRSARunning()) return null;
            Dictionary<Type,int> nextFreeFields = new Dictionary<Type,int>();
            nextFreeFields.Add(typeof(ILoadCase), RSACases.FreeNumber);
            return nextFreeFields;
        }

        /// <summary>
        /// Scans every case from index 1 to Count and wraps each RobotSimpleCase; other case kinds
        /// are skipped. A server with no cases gives an empty list.
        /// </summary>
        public List<ILoadCase> GetCurrentLoads()
        {
            List<ILoadCase> allLoads = new List<ILoadCase>();
            RobotCaseCollection robotCaseCollection = RSACases.GetAll();
            for (int i = 1; i < robotCaseCollection.Count + 1; i++)
            {
                if (robotCaseCollection.Get(i) is RobotSimpleCase simpleCase)
                {
                    allLoads.Add(new RSASimpleLoadCase(simpleCase));
                }
            }
            return allLoads;
        }

        /// <summary>
        /// Returns false at once, with the queues untouched, when CanSync is false. Otherwise each
        /// step logs its own failures and carries on, and the result is false if any step failed.
        /// Deletions come first and modifications last, so a modify can find a record that was
        /// created in the same run.
        /// </summary>
        public bool SyncLoads()
        {
            if (!CanSync) return false;
            bool errors = false;
            // One Log is shared by every step. Each failure adds a clone, and the shared instance
            // is reset after the batched removal messages.
            Log log = new Log() { Type = Log.LogType.Error, Text = "", Category = Log.LogCategory.CreationMode, ElementType = Log.LogElementType.Manager};
            try
            {
                // Records are deleted by id within their case. Records whose case is not a simple
                // case are collected rather than deleted, and all of them are reported in one log
                // entry below.
                foreach (IBaseLoadRecord baseLoadRecord in ElementsToRemove.OfType<IBaseLoadRecord>().OrderByDescending(item => item.Id))
                {
                    RobotSimpleCase robotSimpleCase = RSACases.Get(baseLoadRecord.ILoadCase.Id) as RobotSimpleCase;
                    if (robotSimpleCase == null)
                    {
                        log.ElementIds.Add(baseLoadRecord.Id);
                        continue;
                    }
                    robotSimpleCase.Records.Delete(baseLoadRecord.Id);
                }
                // Every removal failure is batched into a single entry. ElementIds is then cleared
                // so these ids do not leak into later entries.
                if (log.ElementIds.Count > 0)
                {
                    log.Text = Properties.Resources.Error_load_remove;
                    Logger.Instance.AddLog(log.Clone() as Log);
                    log.Text = "";
                    log.ElementIds.Clear();
                    errors = true;
                }
                // Case ids sorted descending are turned into one selection for a single bulk
                // delete.
                List<int> caseIds = ElementsToRemove.OfType<ILoadCase>().OrderByDescending(item => item.Id).Select(item => item.Id).ToList();
                RobotSelection simpleCaseRobotSelection = Helpers.SetCasesSelection(caseIds);
                // A selection smaller than the id list means some ids were not found. Only the ids
                // with no simple case are reported, and the delete still runs for the rest.
                if (!(caseIds.Count == simpleCaseRobotSelection.Count))
                {
                    foreach (var id in caseIds)
                    {
                        // Collects ids whose simple case cannot be found before the delete.
                        if (GetRSASimpleCaseById(id) == null) log.ElementIds.Add(id);
                    }
                    log.Text = Properties.Resources.Error_loadCase_remove;
                    Logger.Instance.AddLog(log.Clone() as Log);
                    log.Text = "";
                    log.ElementIds.Clear();
                    errors = true;
                }
                // Runs whether or not the mismatch above was reported.
                RSACases.DeleteMany(simpleCaseRobotSelection);
                // Cases are created before any records, because record creation looks up the case
                // and fails if it is absent.
                foreach (ILoadCase simpleLoadCase in ElementsToAdd.OfType<ILoadCase>().OrderBy(item => item.Id))
                {
                    if (!CreateSimpleCase(simpleLoadCase, log))
                    {
                        Logger.Instance.AddLog(log.Clone() as Log);
                        errors = true;
                    }
                }
                // Grouping by case and sorting each group by ascending id lets the positional
                // check hold. In an empty case, loads 1, 2 and 3 become records 1, 2 and 3.
                var groupLoadRecordsByCaseId = ElementsToAdd.OfType<IBaseLoadRecord>().GroupBy(
                    loadRecord => loadRecord.ILoadCase.Id,
                    loadRecord => loadRecord
                );
                foreach (var loadRecords in groupLoadRecordsByCaseId)
                {
                    foreach (var baseLoadRecord in loadRecords.OrderBy(item => item.Id))
                    {
                        // Types are tested in this order, so an object matching several interfaces
                        // takes the first branch. A record matching none of them is skipped
                        // without a log entry.
                        if (baseLoadRecord is ISelfWeightLoad)
                        {
                            if (!CreateSelfWeight(baseLoadRecord as ISelfWeightLoad, log))
                            {
                                Logger.Instance.AddLog(log.Clone() as Log);
                                errors = true;
                            }
                        }
                        else if (baseLoadRecord is IUniformSurfaceLoad)
                        {
                            if (!CreatePlanarLoad(baseLoadRecord as IUniformSurfaceLoad, log))
                            {
                                Logger.Instance.AddLog(log.Clone() as Log);
                                errors = true;
                            }
                        }
                        else if (baseLoadRecord is IUniformMemberLoad)
                        {
                            if (!CreateUniformLoad(baseLoadRecord as IUniformMemberLoad, log))
                            {
                                Logger.Instance.AddLog(log.Clone() as Log);
                                errors = true;
                            }
                        }
                        else if (baseLoadRecord is INodalLoad)
                        {
                            if (!CreatePointLoad(baseLoadRecord as INodalLoad, log))
                            {
                                Logger.Instance.AddLog(log.Clone() as Log);
                                errors = true;
                            }
                        }
                    }
                }
                // Queued tuples run after the queued records, so a dead record created above is
                // found and overwritten instead of duplicated.
                foreach (var selfWeight in SelfWeightLoadsToCreate)
                {
                    if (!CreateSelfWeight(selfWeight.Item1, selfWeight.Item2, log))
                    {
                        Logger.Instance.AddLog(log.Clone() as Log);
                        errors = true;
                    }
                }
                // Modifications run after every creation and deletion and read records by their
                // current positions.
                foreach (ILoadCase simpleLoadCase in ElementsToModify.OfType<ILoadCase>().OrderBy(item => item.Id))
                {
                    if (!ModifySimpleCase(simpleLoadCase, log))
                    {
                        Logger.Instance.AddLog(log.Clone() as Log);
                        errors = true;
                    }
                }
                foreach (var planarLoad in ElementsToModify.OfType<IUniformSurfaceLoad>().OrderBy(item => item.Id))
                {
                    if (!ModifyPlanarLoad(planarLoad, log))
                    {
                        Logger.Instance.AddLog(log.Clone() as Log);
                        errors = true;
                    }
                }
                foreach (var uniformLoad in ElementsToModify.OfType<IUniformMemberLoad>().OrderBy(item => item.Id)) 
                {
                    if (!ModifyUniformLoad(uniformLoad, log)) 
                    {
                        Logger.Instance.AddLog(log.Clone() as Log);
                        errors = true;
                    }
                }
                foreach (var pointLoad in ElementsToModify.OfType<INodalLoad>().OrderBy(item => item.Id))
                {
                    if (!ModifyPointLoad(pointLoad, log))
                    {
                        Logger.Instance.AddLog(log.Clone() as Log);
                        errors = true;
                    }
                }
                foreach (var selfWeightLoad in ElementsToModify.OfType<ISelfWeightLoad>().OrderBy(item => item.Id)) 
                {
                    if (!ModifySelfWeight(selfWeightLoad, log)) 
                    {
                        Logger.Instance.AddLog(log.Clone() as Log);
                        errors = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception skips all remaining steps. The entry carries the exception message
                // and the method name but no element ids, and the shared log itself is added
                // rather than a clone.
                log.ElementIds.Clear();
                log.Text = string.Format(Properties.Resources.ErrorUnknown, ex.Message, "SyncLoads()");
                Logger.Instance.AddLog(log);  
                errors = true;
            }
            // All four queues are emptied after every run, including failed ones, so failed items
            // are not retried automatically. The tuple list is only ever emptied here.
            SelfWeightLoadsToCreate.Clear();
            ElementsToAdd.Clear();
            ElementsToModify.Clear();
            ElementsToRemove.Clear();
            return !errors;
        }

        /// <summary>
        /// Neither this method nor the other queueing methods check for duplicates. An item queued
        /// twice is processed twice, and in creation the second copy fails the positional check.
        /// </summary>
        public bool AddLoadToSync(IAnalyticalObject item)
        {
            if (!CanSync) return false;
            ElementsToAdd.Add(item);
            return true;
        }

        /// <summary>
        /// The tuple holds a case id and a coefficient. SyncLoads applies it through
        /// CreateSelfWeight with no load object, so its log ids are -1.
        /// </summary>
        public bool AddSelfWeightToSync(int analyticalCaseId, double coefficient)
        {
            if (!CanSync) return false;
            SelfWeightLoadsToCreate.Add(new Tuple<int, double>(analyticalCaseId, coefficient));
            return true;
        }

        /// <summary>
        /// Queued items are only read when SyncLoads runs.
        /// </summary>
        public bool ModifyLoadToSync(IAnalyticalObject item)
        {
            if (!CanSync) return false;
            ElementsToModify.Add(item);
            return true;
        }

        /// <summary>
        /// The queued id is used both as a record index and as a case number, depending on whether
        /// the item is a load record or a case.
        /// </summary>
        public bool RemoveLoadToSync(IAnalyticalObject item)
        {
            if (!CanSync) return false;
            ElementsToRemove.Add(item);
            return true;
        }
        #endregion

        #endregion

        #region RSA classes extension

        /// <summary>
        /// Custom class that implements ILoadCase interface for adapting RobotSimpleCase so it can be used in sync methods
        /// </summary>
        private class RSASimpleLoadCase : ILoadCase
        {
            /// <summary>
            /// Builds a placeholder record for each existing record, numbered 1 to Count. A case
            /// with 3 records gets ids 1, 2 and 3 and NextLoadId 4. CaseType is never set, and
            /// CaseNature holds the enum member's name, not one of the short names that
            /// GetRobotCaseEnumFromString matches.
            /// </summary>
            internal RSASimpleLoadCase(RobotSimpleCase source)
            {
                List<IAnalyticalObject> tempLoadRecords = new List<IAnalyticalObject>();
                for (int i = 1; i < source.Records.Count + 1; i++)
                {
                    tempLoadRecords.Add(new RSASimpleLoadCaseRecord() { Id = i });
                }
                Id = source.Number;
                CaseName = source.Name;
                CaseNature = source.Nature.ToString();
                NextLoadId = tempLoadRecords.Count + 1;
                LoadsList = tempLoadRecords;
            }
            public int Id { get; set; }
            public string CaseName { get; set; }
            public string CaseType { get; set; }
            public string CaseNature { get; set; }
            public int NextLoadId { get; set; }
            public List<IAnalyticalObject> LoadsList { get; set; }
        }

        /// <summary>
        /// Carries only a position-based id, standing in for a real record in LoadsList.
        /// </summary>
        private class RSASimpleLoadCaseRecord : IAnalyticalObject
        {
            public int Id { get; set; }
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Clear and Dispose both call Dispose(true). They empty only the three element queues and
        /// release neither RSACases nor Helpers, so the instance can still be used afterwards.
        /// </summary>
        public void Clear()
        {
            Dispose(true);
        }
        public void Dispose()
        {
            Dispose(true);
        }
        /// <summary>
        /// With disposing false, nothing happens.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ElementsToAdd.Clear();
                ElementsToModify.Clear();
                ElementsToRemove.Clear();
            }
        }
        #endregion
    }
}
