/*
 * Abstract base for monitor controls, each carrying a kind and name.
 */
using System;

namespace ValUE.Business.CustomMonitoring
{
    public abstract class BaseControl
    {
        /// <summary>
        /// Each concrete control fixes its own kind; TextBoxControl, for example, returns TEXT_BOX.
        /// </summary>
        public abstract ControlType Type { get; }
        /// <summary>
        /// Only subclasses can assign the name, normally in their constructor.
        /// </summary>
        public string Name { get; protected set; }
    }
}
