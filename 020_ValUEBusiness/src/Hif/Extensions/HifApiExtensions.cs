/*
 * Adds diagnostic and counter helpers to HifApi, each of which builds a leaf and passes it to
 * api.Set or api.Get for one chip. RunDiagnostic chains the other two diagnostic helpers: it
 * writes the start leaf, waits, then reads and decodes the findings.
 */
using System.Collections.Generic;
using Privito.Abstractions;
using Privito.Communication.Hif;
using Privito.Discovering;
using Privito.Discovering.Hif;

namespace ValUE.Business.Hif.Extensions
{
    public static class HifApiExtensions
    {
        public static List<DiagnosticParameterInfo> RunDiagnostic(this HifApi api, IChip target, int delay)
        {
            api.SetDiagnostic(target);
            // The wait gives the target time to produce findings before they are read; the value
            // goes straight to api.Thread.Sleep.
            api.Thread.Sleep(delay);
            return api.GetDiagnostic(target);
        }

        public static void SetDiagnostic(this HifApi api, IChip target)
        {
            var leaf = new SetDiagnosticLeaf();
            api.Set(target, leaf);
        }

        public static List<DiagnosticParameterInfo> GetDiagnostic(this HifApi api, IChip target)
        {
            return api.Get<GetDiagnosticLeaf>().On(target).Execute(x => x.Findings);
        }
        
        /// <summary>
        /// Writes every Tx counter leaf for the given types first, then every Rx leaf, then every
        /// Rx error leaf, so types A and B give the order TxA, TxB, RxA, RxB, RxErrA, RxErrB; an
        /// empty list sends nothing.
        /// </summary>
        public static void ResetPacketCounters(this HifApi api, IChip target, params PType[] ptypes)
        {
            foreach (PType ptype in ptypes)
            {
                api.Set(target, new TxPacketCounterLeaf(ptype));
            }

            foreach (PType ptype in ptypes)
            {
                api.Set(target, new RxPacketCounterLeaf(ptype));
            }

            foreach (PType ptype in ptypes)
            {
                api.Set(target, new RxErrorPacketCounterLeaf(ptype));
            }
        }
    }
}
