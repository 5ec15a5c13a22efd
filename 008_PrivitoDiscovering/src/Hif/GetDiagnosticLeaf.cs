/*
 * Decodes cable diagnostic issues from a count byte followed by one type byte and one distance
 * byte per issue, in a leaf of up to 17 bytes.
 */
using System.Collections.Generic;
using Privito.Leaves;


namespace Privito.Discovering.Hif
{
    public class GetDiagnosticLeaf : Leaf
    {
        public GetDiagnosticLeaf() : base(LeafAddresses.GetDiagnostic, 17) { }

        protected override bool IsDynamicSize => true;

        public List<CableDiagnosticsIssueInfo> Issues
        {
            get
            {
                CheckIsValid();
                var ret = new List<CableDiagnosticsIssueInfo>();
                var numIssues = Data[0];
                // Issue i sits at bytes 2i+1 and 2i+2, and its distance is halved. A count of 1
                // with bytes 03 15 gives type 3 at 10.5.
                for (int i = 1; i < numIssues * 2 + 1; i += 2)
                {
                    var issue = (CableDiagnosticsIssueType)Data[i];
                    var distance = Data[i + 1];
                    ret.Add(new CableDiagnosticsIssueInfo(issue, distance / 2f));
                }
                return ret;
            }
        }
    }
}
