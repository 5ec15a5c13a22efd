/*
 * Extends the generic state machine with a map from protocols to named resting states. The
 * detector uses the map to choose where detection starts and to read back which protocol was
 * found. Subclasses fill the map once through InitInitialStates, which the constructor calls
 * before any subclass constructor body runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privito.Communication;

namespace Privito.Discovering
{
    public abstract class LocalDetectorFsm : Fsm
    {
        protected abstract void InitInitialStates(IDictionary<ProtocolType, string> states);

        protected LocalDetector Detector { get; private set; }

        /// <summary>
        /// Adding a protocol twice throws, and a name listed under two protocols makes
        /// GetInitialStateProtocol throw.
        /// </summary>
        private IDictionary<ProtocolType, string> _initialStates = new Dictionary<ProtocolType, string>();

        public LocalDetectorFsm(LocalDetector detector)
        {
            Detector = detector;
            InitInitialStates(_initialStates);
        }

        public IEnumerable<string> InitialStates => _initialStates.Values;

        public void SetInitialState(ProtocolType protocol)
        {
            IFsmState state = GetInitialState(protocol);
            base.SetInitialState(state);
            Logs.Get(Detector.PortName).Debug($"Initial state is set to {state} to meet active protocol {protocol}");
        }

        public ProtocolType GetInitialStateProtocol(string name)
        {
            // Single throws when the name is not a resting state or appears more than once.
            return _initialStates.Single(x => x.Value == name).Key;
        }

        public override string ToDiagram()
        {
            var diagram = base.ToDiagram();
            // Highlights each resting state by rewriting its bracketed name, so [NO DEVICE]
            // becomes [NO DEVICE{bg:orange}].
            foreach (var name in _initialStates.Values)
            {
                var oldState = $"[{name}]";
                var newState = $"[{name}{{bg:orange}}]";
                diagram = diagram.Replace(oldState, newState);
            }
            return diagram;
        }

        private IFsmState GetInitialState(ProtocolType protocol)
        {
            if (!_initialStates.ContainsKey(protocol))
            {
                throw new ArgumentException("Could not find initial state for protocol: " + protocol);
            }
            var name = _initialStates[protocol];
            // SingleOrDefault also throws if two states share this name.
            var state = States.SingleOrDefault(x => x.Name == name);
            if (state is null)
            {
                throw new InvalidOperationException("Could no find state with name: " + name);
            }
            return state;
        }
    }
}
