/*
 * Keeps the sync log: a Log entry holds a severity, a category, the kind of element it concerns, a
 * title, a text and element ids, and Logger.Instance appends entries to one shared list in the
 * order AddLog gets them. Logs is a read-only view of that live list rather than a snapshot, so a
 * caller wanting only its own entries notes its Count first and skips that many.
 */
using System;
using System.Collections.Generic;

namespace DynamoSimulation.Util.Logger
{
    /// <summary>
    /// One entry of the sync log.
    /// </summary>
    public class Log : ICloneable
    {
        public enum LogType
        {
            Info,
            Warning,
            Error,
            /// <summary>
            /// WARN shares Warning's value, so the two can't be told apart once stored.
            /// </summary>
            WARN = Warning
        }

        public enum LogCategory
        {
            Undefined,
            Error,
            Warning,
            Sync,
            Model,
            Modified,
            CreationMode,
            RESULTS
        }

        public enum LogElementType
        {
            None,
            Undefined,
            Node,
            Bar,
            Panel,
            Object,
            Manager,
            ACTION,
            LoadCase,
            SimpleCase,
            NodalLoad,
            SelfWeightLoad,
            UniformMemberLoad,
            UniformSurfaceLoad,
            NONE = None,
            NODE = Node,
            BAR = Bar
        }

        public Log() : this(default, default, LogElementType.None, "", null, "")
        {
        }

        public Log(LogType type, LogCategory category) : this(type, category, LogElementType.None, "", null, "")
        {
        }

        public Log(LogType type, LogCategory category, LogElementType elementType, string text, IEnumerable<int> ids, string title)
        {
            Type = type;
            Category = category;
            ElementType = elementType;
            Text = text ?? "";
            Title = title ?? "";
            // The ids are copied, so later changes to the caller's list don't reach the entry;
            // null text, title or ids become empty values, which ToString reads without null
            // checks.
            ElementIds = ids == null ? new List<int>() : new List<int>(ids);
        }

        public LogType Type { get; set; }

        public LogCategory Category { get; set; }

        public LogElementType ElementType { get; set; }

        public string Text { get; set; }

        public string Title { get; set; }

        public List<int> ElementIds { get; set; }

        public object Clone()
        {
            return new Log(Type, Category, ElementType, Text, ElementIds, Title);
        }

        public override string ToString()
        {
            // Example: Error, Sync, Node with title "Check", text "no support" and ids 3 and 4
            // gives "Error Sync Node: Check: no support [3,4]".
            var ids = ElementIds.Count > 0 ? " [" + string.Join(",", ElementIds) + "]" : "";
            var title = Title.Length > 0 ? Title + ": " : "";
            return $"{Type} {Category} {ElementType}: {title}{Text}{ids}";
        }
    }

    /// <summary>
    /// The process-wide sync log: entries in the order they were added.
    /// </summary>
    public class Logger
    {
        private readonly List<Log> logs = new List<Log>();

        public static Logger Instance { get; } = new Logger();

        public IReadOnlyList<Log> Logs => logs;

        public void AddLog(Log log)
        {
            logs.Add(log);
        }
    }
}
