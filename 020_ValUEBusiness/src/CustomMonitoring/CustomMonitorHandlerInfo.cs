/*
 * Describes a script handler by type, name and arguments, and reports the parameter list the
 * script is called with: a reader takes its own parsed arguments, a converter takes one double,
 * and other handler types take none.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValUE.Business.CustomMonitoring
{
    [Serializable]
    public class CustomMonitorHandlerInfo
    {
        public CustomMonitorHandlerType Type { get; }

        public string Name { get; }

        public CustomMonitorHandlerArg[] Args { get; }

        /// <summary>
        /// Counts stored arguments regardless of Type, so a converter built with arguments reports
        /// true while ArgsCount stays 1.
        /// </summary>
        public bool HasArgs => Args.Length > 0;

        public CustomMonitorHandlerInfo(CustomMonitorHandlerType type, string name, params CustomMonitorHandlerArg[] args)
        {
            Type = type;
            Name = name;
            Args = args;
        }

        public IEnumerable<Type> ArgsTypes
        {
            get
            {
                switch (Type)
                {
                    case CustomMonitorHandlerType.Reader:
                        // Argument types come from each parsed argument, so they follow the
                        // UInt32, Double or String tag chosen by the parser.
                        return Args.Select(x => x.Type);
                    case CustomMonitorHandlerType.Converter:
                        return new List<Type>() { typeof(double) };
                    default:
                        return new List<Type>();
                }
            }
        }

        public int ArgsCount
        {
            get
            {
                switch (Type)
                {
                    case CustomMonitorHandlerType.Reader:
                        return Args.Length;
                    case CustomMonitorHandlerType.Converter:
                        return 1;
                    default:
                        return 0;
                }
            }
        }
    }
}
