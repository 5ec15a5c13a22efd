/*
 * Encodes and decodes a diagnostic findings list as a count byte followed by two bytes per
 * finding: the finding type, then the value stored doubled so that half steps fit in a byte.
 */
using System.Collections.Generic;
using Privito.Discovering.Hif;
using Privito.Leaves;

namespace ValUE.Business.Hif
{
    public class GetDiagnosticLeaf : Leaf
    {
        public GetDiagnosticLeaf()
            : base(LeafAddresses.GetDiagnostic, 17)
        {
        }

        protected override bool IsDynamicSize
        {
            get
            {
                return true;
            }
        }

        public List<DiagnosticParameterInfo> Findings
        {
            get
            {
                CheckIsValid();

                List<DiagnosticParameterInfo> findings = new List<DiagnosticParameterInfo>();
                byte nrParameters = Data[0];
                // Walks the pairs from index 1, so Data = [2, t1, 7, t2, 20] yields (t1, 3.5) and
                // (t2, 10.0).
                for (int i = 1; i < nrParameters * 2 + 1; i += 2)
                {
                    FindingType type = (FindingType)Data[i];
                    byte divByTwo = Data[i + 1];
                    findings.Add(new DiagnosticParameterInfo(type, divByTwo / 2f));
                }
                return findings;
            }
            set
            {
                // The count must fit in the first byte, so at most 255 findings can be written.
                int parameterInfos = value.Count;
                byte[] data = new byte[parameterInfos * 2 + 1];
                data[0] = (byte)parameterInfos;
                int currentIndex = 1;
                foreach (var parameter in value)
                {
                    data[currentIndex] = (byte)parameter.Type;
                    // Doubling then truncating keeps half steps: 3.5 becomes 7, while 3.2 becomes
                    // 6 and reads back as 3.0; values above 127.5 don't fit a byte.
                    data[currentIndex + 1] = (byte)(parameter.Value * 2);
                    currentIndex += 2;
                }
                Data = data;
            }
        }
    }
}
