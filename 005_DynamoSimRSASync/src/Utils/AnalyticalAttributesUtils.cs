/*
 * Queues label and gamma assignments for analytical objects in memory, then writes them into a
 * Robot structure through its node, bar, object and label servers. SetLabel, SetLabels,
 * RemoveLabel and SetGamma only record work, grouped by label type and name or by gamma value, and
 * they return false without queuing while CanSync is false. SyncLabels then flushes both queues:
 * it sends large groups through selection-based batch calls and small groups element by element.
 * It logs each failure to the shared Logger and clears the queues whether or not it succeeded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DynamoSimInterfaces.Model;
using DynamoSimInterfaces.Model.AnalyticalObjects;
using DynamoSimInterfaces.Utils;
using DynamoSimulation.Util.Logger;
using DynamoSimRSASync.Properties;
using RobotOM;

namespace DynamoSimRSASync.Utils
{
  internal class AnalyticalAttributesUtils : IDisposable, IAnalyticalAttributesUtils
  {
    internal RobotStructure RSAStructure;
    internal RobotNodeServer RSANodes;
    internal RobotBarServer RSABars;
    internal RobotObjObjectServer RSAObjects;
    internal RobotLabelServer RSALabels;
    /// <summary>
    /// Pending string labels keyed by label type code, then label name, then the objects that
    /// should receive it; a queued removal is stored under the name "None".
    /// </summary>
    private Dictionary<int, Dictionary<string, List<IAnalyticalObject>>> SyncLabelsDictByString;
    /// <summary>
    /// Pending gamma values keyed by the exact double value, each list holding the bars that should
    /// get that gamma.
    /// </summary>
    private Dictionary<double, List<IAnalyticalObject>> SyncLabelsDictByNumber;
    /// <summary>
    /// Builds Robot selections from id lists for the batch path in SetLabelsInRSA.
    /// </summary>
    internal SyncHelpers Helpers;

    /// <summary>
    /// While false, nothing is queued and every name is reported unavailable, so the RSA write
    /// methods log a name error instead of writing.
    /// </summary>
    public bool CanSync { get; set; }

    internal AnalyticalAttributesUtils(RobotStructure rsaStructure, RobotNodeServer rsaNodes, RobotBarServer rsaBars, RobotObjObjectServer rsaObjects, RobotLabelServer rsaLabels, SyncHelpers helpers)
    {
      this.RSAStructure = rsaStructure;
      this.RSANodes = rsaNodes;
      this.RSABars = rsaBars;
      this.RSALabels = rsaLabels;
      this.RSAObjects = rsaObjects;
      this.Helpers = helpers;
      this.SyncLabelsDictByString = new Dictionary<int, Dictionary<string, List<IAnalyticalObject>>>();
      this.SyncLabelsDictByNumber = new Dictionary<double, List<IAnalyticalObject>>();
    }

    /// <summary>
    /// Maps numeric label type codes to the three element kinds this class can label; any other
    /// code throws ArgumentException, which inside SyncLabels lands in its catch and ends the
    /// flush.
    /// </summary>
    private ElementType LabelTypeToElementType(int labelType)
    {
      switch (labelType)
      {
        case 0:
        case 1:
        case 2:
        case 15:
          return ElementType.Node;
        case 3:
        case 4:
        case 5:
        case 6:
        case 8:
        case 16:
          return ElementType.Bar;
        case 11:
        case 12:
          return ElementType.Panel;
        default:
          throw new ArgumentException(Resources.ErrorInvalidElementType);
      }
    }

    /// <summary>
    /// Returns the Robot flag for the given label type on that node as an int, which the caller
    /// compares with 1.
    /// </summary>
    private int HasLabel(int id, int lab_type) => this.RSANodes.Get(id).HasLabel((IRobotLabelType) lab_type);

    /// <summary>
    /// The inner dictionary for labelType must already exist; SetLabel and RemoveLabel create it
    /// first.
    /// </summary>
    private void AddIdToLabelName(IAnalyticalObject item, int labelType, string name)
    {
      if (this.SyncLabelsDictByString[labelType].ContainsKey(name))
        this.SyncLabelsDictByString[labelType][name].Add(item);
      else
        this.SyncLabelsDictByString[labelType].Add(name, new List<IAnalyticalObject>()
        {
          item
        });
    }

    /// <summary>
    /// A new name stores the caller's list itself rather than a copy, so a later AddRange under the
    /// same name also grows the caller's list.
    /// </summary>
    private void AddIdToLabelName(List<IAnalyticalObject> items, int labelType, string name)
    {
      if (this.SyncLabelsDictByString[labelType].ContainsKey(name))
        this.SyncLabelsDictByString[labelType][name].AddRange(items);
      else
        this.SyncLabelsDictByString[labelType].Add(name, items);
    }

    /// <summary>
    /// Writes one label to one element immediately and returns true only if no error text was set;
    /// each failure is logged once and tagged with this id.
    /// </summary>
    internal bool SetLabelInRSA(int id, int labelType, string name)
    {
      Log log = new Log();
      log.Type = Log.LogType.Error;
      // Text starts empty because the final Length check is the only success test, and every error
      // path fills it in.
      log.Text = "";
      log.Category = Log.LogCategory.Sync;
      log.ElementIds = new List<int>()
      {
        id
      };
      ElementType elementType = this.LabelTypeToElementType(labelType);
      if (!this.IsAttributesNameAvailableForThisType(name, labelType))
      {
        switch (elementType)
        {
          case ElementType.Node:
            log.Text = string.Format(Resources.Error0037, name);
            log.ElementType = Log.LogElementType.Node;
            break;
          case ElementType.Bar:
            log.Text = string.Format(Resources.Error0038, name);
            log.ElementType = Log.LogElementType.Bar;
            break;
          case ElementType.Panel:
            log.Text = string.Format(Resources.Error0039, name);
            log.ElementType = Log.LogElementType.Panel;
            break;
          default:
            log.Text = Resources.ErrorInvalidElementType;
            break;
        }
      }
      else
      {
        switch (elementType)
        {
          case ElementType.Bar:
            if (this.RSABars.Exist(id) == 0)
            {
              log.ElementType = Log.LogElementType.Bar;
              log.Text = Resources.Error0041;
              break;
            }
            this.RSABars.Get(id).SetLabel((IRobotLabelType) labelType, name);
            break;
          case ElementType.Node:
            if (this.RSANodes.Exist(id) == 0)
            {
              log.ElementType = Log.LogElementType.Node;
              log.Text = Resources.Error0040;
              break;
            }
            // For nodes, "None" means remove the support label; it is removed only when the node
            // reports label type 0 as set, otherwise nothing is written and the call still
            // succeeds.
            if (name == "None")
            {
              if (this.HasLabel(id, 0) == 1)
              {
                this.RSANodes.Get(id).RemoveLabel(IRobotLabelType.I_LT_SUPPORT);
                break;
              }
              break;
            }
            this.RSANodes.Get(id).SetLabel((IRobotLabelType) labelType, name);
            break;
          case ElementType.Panel:
            if (this.RSAObjects.Exist(id) == 0)
            {
              log.ElementType = Log.LogElementType.Panel;
              log.Text = Resources.Error0042;
              break;
            }
            // An object that cannot be cast gets the same missing-panel error as an absent id.
            RobotObjObject robotObjObject = this.RSAObjects.Get(id) as RobotObjObject;
            if (robotObjObject != null)
            {
              // Unlike nodes, panels remove the label of the requested type itself.
              if (name == "None")
              {
                robotObjObject.Main.Attribs.RemoveLabel((IRobotLabelType) labelType);
              }
              else
              {
                robotObjObject.Main.Attribs.SetLabel((IRobotLabelType) labelType, name);
              }
              // Initialize runs after either the set or the remove, and only on this path.
              robotObjObject.Initialize();
              break;
            }
            log.Text = Resources.Error0042;
            break;
          default:
            log.Text = "Invalid element type";
            break;
        }
      }
      if (log.Text.Length != 0)
      {
        Logger.Instance.AddLog(log);
        return false;
      }
      return true;
    }

    /// <summary>
    /// Batch form of SetLabelInRSA for many ids that share one type and name; name errors are
    /// tagged with all ids, missing-element errors only with the ids that do not exist.
    /// </summary>
    internal bool SetLabelsInRSA(List<int> ids, int labelType, string name)
    {
      Log log = new Log();
      log.Type = Log.LogType.Error;
      log.Category = Log.LogCategory.Sync;
      ElementType elementType = this.LabelTypeToElementType(labelType);
      if (!this.IsAttributesNameAvailableForThisType(name, labelType))
      {
        switch (elementType)
        {
          case ElementType.Node:
            log.ElementType = Log.LogElementType.Node;
            log.Text = string.Format(Resources.Error0037, name);
            break;
          case ElementType.Bar:
            log.ElementType = Log.LogElementType.Bar;
            log.Text = string.Format(Resources.Error0038, name);
            break;
          case ElementType.Panel:
            log.ElementType = Log.LogElementType.Panel;
            log.Text = string.Format(Resources.Error0039, name);
            break;
          default:
            log.Text = Resources.ErrorInvalidElementType;
            break;
        }
        log.ElementIds = ids;
      }
      else
      {
        switch (elementType)
        {
          case ElementType.Bar:
            RobotSelection barSelection = this.Helpers.SetBarsSelection(ids);
            // A selection shorter than the id list means some ids were not found, e.g. ids 4, 7, 9
            // with 7 absent gives Count 2, so 7 is logged; the label is still applied to the
            // selection, and the method returns false because error text is set.
            if (barSelection.Count != ids.Count)
            {
              log.ElementType = Log.LogElementType.Bar;
              foreach (int id in ids)
              {
                if (this.RSABars.Exist(id) == 0)
                  log.ElementIds.Add(id);
              }
              log.Text = Resources.Error0041;
            }
            this.RSABars.SetLabel(barSelection, (IRobotLabelType) labelType, name);
            break;
          case ElementType.Node:
            RobotSelection nodeSelection = this.Helpers.SetNodesSelection(ids);
            if (nodeSelection.Count != ids.Count)
            {
              log.ElementType = Log.LogElementType.Node;
              foreach (int id in ids)
              {
                if (this.RSANodes.Exist(id) == 0)
                  log.ElementIds.Add(id);
              }
              log.Text = Resources.Error0040;
            }
            // As in the single-node path, "None" removes the support label.
            if (name == "None")
            {
              this.RSANodes.RemoveLabel(nodeSelection, IRobotLabelType.I_LT_SUPPORT);
              break;
            }
            this.RSANodes.SetLabel(nodeSelection, (IRobotLabelType) labelType, name);
            break;
          case ElementType.Panel:
            RobotSelection panelSelection = this.Helpers.SetObjectsSelection(ids);
            if (panelSelection.Count != ids.Count)
            {
              log.ElementType = Log.LogElementType.Panel;
              foreach (int id in ids)
              {
                if (this.RSAObjects.Exist(id) == 0)
                  log.ElementIds.Add(id);
              }
              log.Text = Resources.Error0042;
            }
            // Panels, like nodes, treat "None" as removal of the label from the whole selection.
            if (name == "None")
            {
              this.RSAObjects.RemoveLabel(panelSelection, (IRobotLabelType) labelType);
              break;
            }
            this.RSAObjects.SetLabel(panelSelection, (IRobotLabelType) labelType, name);
            break;
          default:
            log.Text = Resources.ErrorInvalidElementType;
            break;
        }
      }
      if (log.Text.Length > 0)
      {
        Logger.Instance.AddLog(log);
        return false;
      }
      return true;
    }

    /// <summary>
    /// Returns false for any name while CanSync is false.
    /// </summary>
    public bool IsAttributesNameAvailableForThisType(string name, int labelType)
    {
      if (!this.CanSync)
        return false;
      // Only types 0 and 12 accept "None" without a lookup; for other types "None" passes only if
      // the label server has a label with that name.
      if ((labelType == 0 || labelType == 12) && name == "None")
        return true;
      // Each call fetches the whole name list again, so SyncLabels repeats this query for every
      // SetLabelInRSA and SetLabelsInRSA call.
      return this.GetAllRSALabel(labelType).Exists(item => item == name);
    }

    public List<string> GetAllRSALabel(int labeltype)
    {
      List<string> allRsaLabel = new List<string>();
      RobotNamesArray availableNames = this.RSALabels.GetAvailableNames((IRobotLabelType) labeltype);
      // The names array is 1-based: with Count 3 the loop reads indices 1, 2 and 3.
      for (int index = 1; index < availableNames.Count + 1; ++index)
        allRsaLabel.Add(availableNames.Get(index));
      return allRsaLabel;
    }

    /// <summary>
    /// Only queues the assignment, which reaches Robot when SyncLabels runs; the same object queued
    /// twice, or under two names of one type, is kept each time.
    /// </summary>
    public bool SetLabel(IAnalyticalObject item, int lab_type, string lab_name)
    {
      if (!this.CanSync)
        return false;
      if (this.SyncLabelsDictByString.ContainsKey(lab_type))
      {
        this.AddIdToLabelName(item, lab_type, lab_name);
        return true;
      }
      this.SyncLabelsDictByString.Add(lab_type, new Dictionary<string, List<IAnalyticalObject>>());
      this.AddIdToLabelName(item, lab_type, lab_name);
      return true;
    }

    public bool SetLabels(List<IAnalyticalObject> items, int lab_type, string lab_name)
    {
      if (!this.CanSync)
        return false;
      if (this.SyncLabelsDictByString.ContainsKey(lab_type))
      {
        this.AddIdToLabelName(items, lab_type, lab_name);
        return true;
      }
      this.SyncLabelsDictByString.Add(lab_type, new Dictionary<string, List<IAnalyticalObject>>());
      this.AddIdToLabelName(items, lab_type, lab_name);
      return true;
    }

    /// <summary>
    /// Groups bars by gamma with exact double equality, so values differing in the last digit form
    /// separate groups; they are applied in SyncLabels after all labels.
    /// </summary>
    public bool SetGamma(IAnalyticalBar item, double number)
    {
      if (!this.CanSync)
        return false;
      if (!this.SyncLabelsDictByNumber.ContainsKey(number))
      {
        this.SyncLabelsDictByNumber.Add(number, new List<IAnalyticalObject>());
      }
      this.SyncLabelsDictByNumber[number].Add(item);
      return true;
    }

    public bool RemoveLabel(IAnalyticalObject item, int lab_type)
    {
      if (!this.CanSync)
        return false;
      if (this.SyncLabelsDictByString.ContainsKey(lab_type))
      {
        // Removal is queued as a "None" assignment under the same label type. It is applied
        // later in SyncLabels along with the other names.
        this.AddIdToLabelName(item, lab_type, "None");
        return true;
      }
      this.SyncLabelsDictByString.Add(lab_type, new Dictionary<string, List<IAnalyticalObject>>());
      this.AddIdToLabelName(item, lab_type, "None");
      return true;
    }

    /// <summary>
    /// Only label type 3 is handled; every other type returns an empty list.
    /// </summary>
    public List<string> LoadAttributes(List<string> attributesToLoad, int labelType)
    {
      List<string> loadedSections = new List<string>();
      if (labelType == 3)
      {
        foreach (string s in attributesToLoad)
        {
          IRobotLabel robotLabel = this.RSALabels.Create(IRobotLabelType.I_LT_BAR_SECTION, s);
          IRobotBarSectionData robotBarSectionData = robotLabel.Data as IRobotBarSectionData;
          // A label is stored under the name only when loading the section of that same name from
          // the database reports nonzero; otherwise it is created but not stored, and the name is
          // left out of the result.
          if (robotBarSectionData != null && robotBarSectionData.LoadFromDBase(s) != 0)
          {
            loadedSections.Add(s);
            this.RSALabels.StoreWithName(robotLabel, s);
          }
        }
      }
      return loadedSections;
    }

    /// <summary>
    /// Returns false if any element failed or anything threw; results are combined with &amp;=, so
    /// a failing group does not stop later groups.
    /// </summary>
    public bool SyncLabels()
    {
      bool succeeded = true;
      try
      {
        foreach (int labelType in this.SyncLabelsDictByString.Keys)
        {
          foreach (string labelName in this.SyncLabelsDictByString[labelType].Keys)
          {
            // Groups larger than SyncRSACore.MinNumberToUseMultiLabelSync go through one selection
            // call: if that threshold were 10, 11 ids become one batch while 10 ids become ten
            // single calls.
            if (this.SyncLabelsDictByString[labelType][labelName].Count > SyncRSACore.MinNumberToUseMultiLabelSync)
            {
              succeeded &= this.SetLabelsInRSA(this.SyncLabelsDictByString[labelType][labelName].Select(el => el.Id).ToList(), labelType, labelName);
            }
            else
            {
              foreach (IAnalyticalObject analyticalObject in this.SyncLabelsDictByString[labelType][labelName])
                succeeded &= this.SetLabelInRSA(analyticalObject.Id, labelType, labelName);
            }
          }
        }
        // Missing bars from every gamma group are gathered into this one log, which is added only
        // when it holds ids.
        Log log = new Log();
        foreach (KeyValuePair<double, List<IAnalyticalObject>> keyValuePair in this.SyncLabelsDictByNumber)
        {
          foreach (IAnalyticalObject analyticalObject in keyValuePair.Value)
          {
            if (this.RSABars.Exist(analyticalObject.Id) == 0)
            {
              log.ElementIds.Add(analyticalObject.Id);
            }
            else
            {
              RobotBar robotBar = this.RSABars.Get(analyticalObject.Id) as RobotBar;
              robotBar.Gamma = keyValuePair.Key;
            }
          }
        }
        if (log.ElementIds.Count > 0)
        {
          log.Type = Log.LogType.Error;
          log.ElementType = Log.LogElementType.Bar;
          log.Category = Log.LogCategory.Sync;
          log.Text = Resources.Error0041;
          Logger.Instance.AddLog(log);
          succeeded = false;
        }
      }
      catch (Exception ex)
      {
        // An exception stops the rest of the flush, and only its message goes into one generic
        // log.
        Log log = new Log();
        log.Category = Log.LogCategory.Sync;
        log.ElementType = Log.LogElementType.None;
        log.Type = Log.LogType.Error;
        log.Text = string.Format(Resources.ErrorUnknown, ex.Message, nameof(SyncLabels));
        Logger.Instance.AddLog(log);
        succeeded = false;
      }
      // Both queues are emptied on every exit, so work not yet written when an exception hit is
      // discarded rather than kept for the next call.
      this.SyncLabelsDictByNumber.Clear();
      this.SyncLabelsDictByString.Clear();
      return succeeded;
    }

    /// <summary>
    /// Clear and Dispose both just empty the queues; the Robot server references stay in place.
    /// </summary>
    public void Clear() => this.Dispose(true);

    public void Dispose() => this.Dispose(true);

    protected virtual void Dispose(bool disposing)
    {
      // A false argument leaves the queues untouched.
      if (!disposing)
        return;
      this.SyncLabelsDictByNumber.Clear();
      this.SyncLabelsDictByString.Clear();
    }

    /// <summary>
    /// Element kinds the label type codes map to, used to choose the server and the error messages.
    /// </summary>
    private enum ElementType
    {
      Node,
      Bar,
      Panel,
    }
  }
}
