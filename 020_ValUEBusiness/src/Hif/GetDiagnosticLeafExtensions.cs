/*
 * Builds a new diagnostic leaf that measures each finding from the other end: a value v becomes
 * totalCableLength minus v and the list order flips, so with length 10, findings at 2.5 then 7
 * become 3 then 7.5.
 */
using System.Linq;

namespace ValUE.Business.Hif
{
    public static class GetDiagnosticLeafExtensions
    {
        public static GetDiagnosticLeaf Reverse(this GetDiagnosticLeaf leaf, float totalCableLength)
        {
            var reversedFindings = leaf.Findings
                .Select(p => new DiagnosticParameterInfo(p.Type, totalCableLength - p.Value))
                .Reverse()
                .ToList();

            return new GetDiagnosticLeaf { Findings = reversedFindings };
        }
    }
}
