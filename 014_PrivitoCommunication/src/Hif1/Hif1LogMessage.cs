/*
 * Holds raw HIF1 bytes for logging. The request and response subclasses render them as a labelled
 * hex string, which Hif1Transport writes to the port's log when HIF1 logging is enabled. A null
 * array is rejected at construction.
 */
namespace Privito.Communication.Hif1
{
    using System;
    using Privito.Common.Converters;

    public class Hif1LogMessage
    {
        protected byte[] Data { get; private set; }

        public Hif1LogMessage(byte[] data)
        {
            Data = data ?? throw new ArgumentNullException("data");
        }
    }

    public class Hif1RequestLogMessage : Hif1LogMessage
    {
        public Hif1RequestLogMessage(byte[] data) : base(data) { }

        public override string ToString()
        {
            return "GEN 1.0 HIF Request. " + Data.ToHexString("");
        }
    }

    public class Hif1ResponseLogMessage : Hif1LogMessage
    {
        public Hif1ResponseLogMessage(byte[] data) : base(data) { }

        public override string ToString()
        {
            return "GEN 1.0 HIF Response. " + Data.ToHexString("");
        }
    }
}
