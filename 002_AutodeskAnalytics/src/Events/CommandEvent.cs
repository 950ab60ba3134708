/*
 * A timed event for a named command that reports its duration under the variable ExecutionTime and
 * uses the command name as its Action. It is either started now and ended later, or created
 * already finished from a known duration.
 */
using System;
using System.Collections.Generic;

namespace Autodesk.Analytics.Events
{
    public class CommandEvent : TimedEvent
    {
        private static readonly String variable = "ExecutionTime";

        public CommandEvent(string name)
        {
            VariableName = variable;
            Name = name;
        }

        public CommandEvent(TimeSpan time, string name)
            : base(time)
        {
            VariableName = variable;
            Name = name;
        }

        public string Name { get; set; }

        public override string Action
        {
            get { return Name; }
        }

        /// <summary>
        /// With a time, the command is returned in End state with its start backdated; without one,
        /// it starts now. Parameters are copied one at a time through the indexer.
        /// </summary>
        public static CommandEvent Create(string name, TimeSpan? time = null, Dictionary<string, object> parameters = null)
        {
            CommandEvent command;

            if (time.HasValue) command = new CommandEvent(time.Value, name);
            else command = new CommandEvent(name);
            if (parameters == null) return command;

            foreach (var keyVal in parameters)
                command[keyVal.Key] = keyVal.Value;

            return command;
        }

        public override string ToString()
        {
            return string.Format("Command.{0}", Name);
        }
    }
}
