/*
 * Base for every detector state: it holds the owning detector and a display name, and on enter and
 * exit it writes a debug line to the log named by the detector's port.
 */
using Privito.Common;

namespace Privito.Discovering
{
    public abstract class LocalDetectorState : IFsmState
    {
        public LocalDetector Detector { get; private set; }

        public string Name { get; set; }

        public LocalDetectorState(LocalDetector detector)
        {
            Detector = detector;
        }

        public virtual void OnEnter()
        {
            Logs.Get(Detector.PortName).Debug($"Entered {GetType().Name} '{Name}'");
        }

        public virtual void OnExit()
        {
            Logs.Get(Detector.PortName).Debug($"Exited {GetType().Name} '{Name}'");
        }
    }
}
