/*
 * Base for chip monitor targets. The constructor creates at most one protocol provider, checking
 * Hif1, then VCP, then APhy, and leaves the other two null. Subclasses must use the provider that
 * matches the chip. Init stores the session for later hooks. Per sample, the hooks run as
 * BeforeGetSample, QueryModes and QueryData, with Calculate and AfterGetSample as optional empty
 * defaults.
 */
using System.Collections.Generic;
using Privito.Communication;

namespace ValUE.Business.Monitoring
{

    public abstract class DataMonitorTarget : IDataMonitorTarget
    {

        public Chip Chip { get; }
        public Hif1DataMonitorProvider Hif1 { get; }
        public VcpDataMonitorProvider Vcp { get; }
        public APhyDataMonitorProvider APhy { get; }
        public DataMonitorSession Session { get; private set; }

        protected DataMonitorTarget(Chip chip)
        {
            Chip = chip;
            // The order of the checks decides which provider wins when a protocol supports more
            // than one.
            if (Chip.Protocol.SupportsHif1())
                Hif1 = new Hif1DataMonitorProvider(Chip);
            else if (Chip.Protocol.SupportsVcp())
                Vcp = new VcpDataMonitorProvider(Chip);
            else if (Chip.Protocol.IsAPhyApp())
                APhy = new APhyDataMonitorProvider(Chip);
        }

        public virtual void Init(DataMonitorSession session)
        {
            Session = session;
        }

        public abstract void QueryModes(DataMonitorSample sample, DataMonitorContext context);

        public abstract void QueryData(DataMonitorSample sample, DataMonitorContext context);

        public virtual void BeforeGetSample()
        {
        }

        public virtual void AfterGetSample()
        {
        }

        public virtual void Calculate(DataMonitorSample sample)
        {
        }

        public abstract IEnumerable<DataMonitorField> GetFields(DataMonitorSample sample);

    }
}
