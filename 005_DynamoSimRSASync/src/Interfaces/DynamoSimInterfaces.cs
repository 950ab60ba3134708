/*
 * Defines the contract between a caller's structural model and a sync engine. The engine hands out
 * four utils, for objects, label attributes, loads and results, and the engine and each util carry
 * their own CanSync flag. Model changes go in through the Add, Modify and Remove ...ToSync calls
 * and SyncAll, and the Get calls read back what the analysis application holds. The model side is
 * read-only: nodes with coordinates, bars between two nodes, panels bounded by contour nodes, load
 * cases holding their records, and loads that point back to their case. Results come back as
 * extremes with their position or as named values keyed by object and case.
 */
using System;
using System.Collections.Generic;
using DynamoSimInterfaces.Model;
using DynamoSimInterfaces.Model.AnalyticalObjects;
using DynamoSimInterfaces.Model.Results;
using DynamoSimInterfaces.Utils;

namespace DynamoSimInterfaces
{
    /// <summary>
    /// A sync engine: it queues model changes through its utils and sends them to an analysis
    /// application.
    /// </summary>
    public interface ISyncEngine
    {
        IObjectUtils ObjectUtils { get; set; }
        IAnalyticalAttributesUtils AnalyticalAttributesUtils { get; set; }
        ILoadsUtils LoadsUtils { get; set; }
        IResultUtils ResultUtils { get; set; }
        bool CanSync { get; set; }

        bool SyncMachineRunning();

        bool SyncAll();

        bool RefereshView();

        bool Close();

        bool ReleaseAll();
    }
}

namespace DynamoSimInterfaces.Utils
{
    public interface IObjectUtils
    {
        bool CanSync { get; set; }

        /// <summary>
        /// Keyed by the model type, each value being the next id not in use for that type.
        /// </summary>
        Dictionary<Type, int> GetNextFreeID();

        List<IAnalyticalObject> GetCurrentModel();

        /// <summary>
        /// Nested by label type, then label name, then the ids of the elements carrying that label.
        /// </summary>
        Dictionary<int, Dictionary<string, List<int>>> GetCurrentLabels();

        /// <summary>
        /// Each of these takes a single object and reports success as a bool.
        /// </summary>
        bool AddAnalyticalObjectToSync(IAnalyticalObject item);

        bool ModifyAnalyticalObjectToSync(IAnalyticalObject item);

        bool RemoveAnalyticalObjectToSync(IAnalyticalObject item);

        void Clear();
    }

    public interface IAnalyticalAttributesUtils
    {
        bool CanSync { get; set; }

        /// <summary>
        /// Label types are plain ints, passed the same way to every label call.
        /// </summary>
        bool IsAttributesNameAvailableForThisType(string name, int labelType);

        List<string> GetAllRSALabel(int labeltype);

        bool SetLabel(IAnalyticalObject item, int lab_type, string lab_name);

        /// <summary>
        /// Gives one label name to a whole list of objects, where SetLabel takes one object.
        /// </summary>
        bool SetLabels(List<IAnalyticalObject> items, int lab_type, string lab_name);

        bool SetGamma(IAnalyticalBar item, double number);

        bool RemoveLabel(IAnalyticalObject item, int lab_type);

        /// <summary>
        /// Takes the names to load for one label type and returns a list of names.
        /// </summary>
        List<string> LoadAttributes(List<string> attributesToLoad, int labelType);

        void Clear();
    }

    public interface ILoadsUtils
    {
        bool CanSync { get; set; }

        Dictionary<Type, int> GetNextFreeID();

        List<ILoadCase> GetCurrentLoads();

        bool AddLoadToSync(IAnalyticalObject item);

        /// <summary>
        /// Self weight is queued by case id and coefficient, not as a load object as AddLoadToSync
        /// takes.
        /// </summary>
        bool AddSelfWeightToSync(int analyticalCaseId, double coefficient);

        bool ModifyLoadToSync(IAnalyticalObject item);

        bool RemoveLoadToSync(IAnalyticalObject item);

        void Clear();
    }

    public interface IResultUtils
    {
        bool CanSync { get; set; }

        void CheckResultsMultipleElementss(string name, List<IAnalyticalObject> elements, ResultCalculationType resultsType, List<int> loadCases);

        Tuple<double, double, int, int> GetElementMaxMinValueWithPosition(ResultValueType resultValueType, string name, List<IAnalyticalObject> elements, List<int> loadCases);

        /// <summary>
        /// Gives one IGenericResult per found value, each naming its object, case and position,
        /// where GetElementMaxMinValueWithPosition gives a single tuple.
        /// </summary>
        List<IGenericResult> GetElementsMaxMinValuesWithPosition(ResultValueType resultValueType, string name, List<IAnalyticalObject> elements, List<int> loadCases);

        Dictionary<string, double> GetBarResultsValueAt(ResultCalculationType type, int id, int loadCase, double position);

        Dictionary<string, double> GetNodeReactionsResultsValue(ResultCalculationType type, int id, int loadCase);

        /// <summary>
        /// Nested by object id, then case id, then result name to its value.
        /// </summary>
        Dictionary<int, Dictionary<int, Dictionary<string, double>>> GetNodeReactionsResultsValues(ResultCalculationType resultType, List<IAnalyticalObject> elements, List<int> loadCases, string resultName);

        void Clear();
    }
}

namespace DynamoSimInterfaces.Model
{
    /// <summary>
    /// Anything of the model that the analysis application numbers.
    /// </summary>
    public interface IAnalyticalObject
    {
        int Id { get; }
    }

    public interface ILoadCase : IAnalyticalObject
    {
        string CaseName { get; }
        string CaseType { get; }
        /// <summary>"Dead", "Live", "Wind" or "Snow"; anything else is permanent.</summary>
        string CaseNature { get; }
        int NextLoadId { get; }
        /// <summary>
        /// Records are typed as plain IAnalyticalObject, so a reader casts to the load interfaces
        /// to reach their values.
        /// </summary>
        List<IAnalyticalObject> LoadsList { get; }
    }
}

namespace DynamoSimInterfaces.Model.AnalyticalObjects
{
    public interface IAnalyticalNode : IAnalyticalObject
    {
        double X { get; }
        double Y { get; }
        double Z { get; }
    }

    public interface IAnalyticalBar : IAnalyticalObject
    {
        IAnalyticalNode IStartNode { get; }
        IAnalyticalNode IEndNode { get; }
    }

    public interface IAnalyticalPanel : IAnalyticalObject
    {
        List<IAnalyticalNode> IContourNodes { get; }
    }
}

namespace DynamoSimInterfaces.Model.Loads
{
    public enum LoadCoordinateSystemType
    {
        Global,
        GlobalProjected,
        Local
    }

    /// <summary>
    /// A load: its id is its record's number in its case.
    /// </summary>
    public interface IBaseLoadRecord : IAnalyticalObject
    {
        /// <summary>
        /// The property shares its type's name and reaches the case that owns the record.
        /// </summary>
        ILoadCase ILoadCase { get; }
    }

    public interface ISelfWeightLoad : IBaseLoadRecord
    {
        /// <summary>The self-weight coefficient.</summary>
        double FZ { get; }
    }

    public interface INodalLoad : IBaseLoadRecord
    {
        List<IAnalyticalNode> IAnalyticalNodes { get; }
        double FX { get; }
        double FY { get; }
        double FZ { get; }
        double MX { get; }
        double MY { get; }
        double MZ { get; }
    }

    public interface IUniformSurfaceLoad : IBaseLoadRecord
    {
        List<IAnalyticalPanel> IAnalyticalPanels { get; }
        double FX { get; }
        double FY { get; }
        double FZ { get; }
        LoadCoordinateSystemType CoordinateSystem { get; }
    }

    public interface IUniformMemberLoad : IBaseLoadRecord
    {
        List<IAnalyticalBar> IAnalyticalBars { get; }
        double FX { get; }
        double FY { get; }
        double FZ { get; }
        LoadCoordinateSystemType CoordinateSystem { get; }
    }
}

namespace DynamoSimInterfaces.Model.Results
{
    public enum ResultCalculationType
    {
        Forces,
        Stress,
        Displacement,
        PanelStress,
        PanelMembraneFocess,
        PanelMoments,
        PanelShearStress,
        PanelShearForces,
        PanelDisplacement,
        PanelRotation,
        PanelSoilReaction
    }

    public enum ResultValueType
    {
        Max,
        Min
    }

    /// <summary>
    /// A value found on an object for a case, and where along the object it lies.
    /// </summary>
    public interface IGenericResult
    {
        /// <summary>
        /// All four are settable, so a result can be filled in place.
        /// </summary>
        int ObjectId { get; set; }
        int CaseId { get; set; }
        double Value { get; set; }
        double Position { get; set; }
    }
}
