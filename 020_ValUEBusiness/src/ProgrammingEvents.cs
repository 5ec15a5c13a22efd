/*
 * Message classes for the task lifecycle, chip programming progress and completion, fast-burn
 * state, application closing and plugin action parameters. Most are immutable after construction.
 * The exceptions are the progress message, whose progress fields are settable, and
 * AppClosingEvent, which holds a cancel flag.
 */
using System;
using Privito.Common;
using Privito.Images;
using Privito.Discovering;
using ValUE.Business.Programming;
using ValUE.Business.Plugins;

namespace ValUE.Business
{
    public class TaskStartedEvent
    {
        public ITask Task { get; }

        public TaskStartedEvent(ITask task)
        {
            Task = task;
        }
    }
    
    public class TaskProgressChangedEvent
    {
        public ITask Task { get; }

        public TaskProgressChangedEvent(ITask task)
        {
            Task = task;
        }
    }
    
    public class TaskFinishedEvent
    {
        public ITask Task { get; }

        public TaskFinishedEvent(ITask task)
        {
            Task = task;
        }
    }

    /// <summary>
    /// Unlike the other messages, its progress fields are settable, so they may be filled in after
    /// construction.
    /// </summary>
    public class ChipProgrammingProgressChangedEvent : ChipEvent
    {
        public ChipProgrammingProgressChangedEvent(Chip chip) : base(chip)
        {
        }

        public string OperationName { set; get; }

        public int OperationProgress { set; get; }

        public int TotalProgress { set; get; }

        public Image Image { set; get; }
    }

    public class ChipProgrammingCompletedEvent : ChipEvent
    {
        public Exception Error { get; }

        public ProgrammingOperation Operation { get; }

        public ChipProgrammingCompletedEvent(Chip chip, Exception error, ProgrammingOperation operation) : base(chip)
        {
            Error = error;
            Operation = operation;
        }

        /// <summary>
        /// Null unless the operation is an ImageOperation; a null Operation also gives null.
        /// </summary>
        public Image Image => (Operation as ImageOperation)?.Image;

        /// <summary>
        /// Success is defined solely by the absence of an error.
        /// </summary>
        public bool Success => Error == null;

        /// <summary>
        /// Checks for null first, then delegates to the Contains&lt;ChipConfirmationException&gt;
        /// extension on the exception.
        /// </summary>
        public bool IsChipConfirmationError => Error != null && Error.Contains<ChipConfirmationException>();

        /// <summary>
        /// A null Operation means no sound.
        /// </summary>
        public bool PlaySound => Operation?.PlaySoundWhenEnds ?? false;
    }

    public class FastBurnStateChangedEvent : ChipEvent
    {
        public bool FastBurnStarted { get; }

        public FastBurnStateChangedEvent(Chip chip, bool started) : base(chip)
        {
            FastBurnStarted = started;
        }
    }
    public class AppClosingEvent
    {
        /// <summary>
        /// Only Cancel sets this, and only to true. Nothing resets it, so one handler's cancel
        /// stays visible to every later reader of the same instance.
        /// </summary>
        public bool Canceled { get; private set; }

        public void Cancel()
        {
            Canceled = true;
        }
    }

    public class PluginActionParameterOptionsChangedEvent
    {
        public PluginActionParameter Parameter { get; }

        public PluginActionParameterOptionsChangedEvent(PluginActionParameter parameter)
        {
            Parameter = parameter;
        }
    }

    public class PluginActionParameterValueChangedEvent
    {
        public PluginActionParameter Parameter { get; }
        
        /// <summary>
        /// Old and new values are kept as object, so handlers must cast them to the parameter's
        /// actual type.
        /// </summary>
        public object OldValue { get; }

        public object NewValue { get; }

        public PluginActionParameterValueChangedEvent(PluginActionParameter parameter, object old, object @new)
        {
            Parameter = parameter;
            OldValue = old;
            NewValue = @new;
        }
    }

    public class PluginActionParameterProgressChangedEvent
    {
        public PluginActionParameter Parameter { get; }

        /// <summary>
        /// Progress is reported as a string, not a number.
        /// </summary>
        public string Value { get; }

        public PluginActionParameterProgressChangedEvent(PluginActionParameter parameter, string value)
        {
            Parameter = parameter;
            Value = value;
        }
    }
}
