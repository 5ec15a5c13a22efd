/*
 * Writes a fixed three-byte payload to the ClearMaxError HDCD entity, padded to one word.
 */
namespace Privito.Discovering.Hif1
{
    public class ClearMaxErrorHdcdTransaction : WriteHdcdTransaction
    {
        public ClearMaxErrorHdcdTransaction()
            : base(HdcdEntityId.ClearMaxError, new byte[] { 0x01, 0x06, 0x00 })
        {
        }
    }
}
