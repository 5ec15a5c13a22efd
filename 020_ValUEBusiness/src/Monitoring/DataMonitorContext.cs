/*
 * Keeps the last operation and AutoLPPF modes between samples, so unchanged modes skip reads.
 */
using Privito.Abstractions;

namespace ValUE.Business.Monitoring
{
    public class DataMonitorContext
    {

        public OperationMode PrevOperationMode { get; set; }
        public AutoLPPFMode PrevAutoLppfMode { get; set; }

        public DataMonitorContext()
        {
        }

    }
}
