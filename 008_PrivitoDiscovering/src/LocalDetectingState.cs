/*
 * Wraps a detection step so that it never throws. Subclasses implement DetectInternal, and Detect
 * runs it, turns any exception into a No trigger, and logs the outcome with the FSM and state
 * names. For failures, it then lets MapException replace the trigger.
 */
using System;

namespace Privito.Discovering
{
    public abstract class LocalDetectingState : LocalDetectorState
    {
        protected abstract LocalDetectorFsmTrigger DetectInternal();

        public LocalDetectingState(LocalDetector detector) : base(detector)
        {
        }

        public virtual bool UseRetry => false;
        
        /// <summary>
        /// For example, a confirming state in an AcmpLocalDetectorFsm gives
        /// AcmpLocalDetectorFsm.AcmpConfirmingState(UseRetry=True).
        /// </summary>
        public string FullName => $"{Detector.Fsm.GetType().Name}.{GetType().Name}(UseRetry={UseRetry})";

        public LocalDetectorFsmTrigger Detect()
        {
            LocalDetectorFsmTrigger trigger;

            Exception exception = null;

            try
            {
                trigger = DetectInternal();
            }
            catch (Exception exc)
            {
                exception = exc;
                trigger = LocalDetectorFsmTrigger.No;
            }

            // There are three outcomes: any trigger other than No logs success, a thrown exception
            // logs a warning and goes through MapException, and a plain No is logged as returned.
            if (trigger != LocalDetectorFsmTrigger.No)
            {
                Detector.DiscoveryLog.Info(new DiscoveryLogMessage($"Discovering local using state {FullName} succeeded."));
            }
            else if (exception != null)
            {
                Detector.DiscoveryLog.Warn(new DiscoveryLogMessage($"Discovering local using state {FullName} failed."), exception);
                trigger = MapException(exception);
            }
            else
            {
                Detector.DiscoveryLog.Info(new DiscoveryLogMessage($"Discovering local using state {FullName} returned {trigger}."));
            }

            return trigger;
        }

        /// <summary>
        /// Only exceptions reach this method; a No returned by DetectInternal passes through
        /// unchanged.
        /// </summary>
        protected virtual LocalDetectorFsmTrigger MapException(Exception exception)
        { 
            return LocalDetectorFsmTrigger.No;
        }
    }
}
