/*
 * Reads firmware version data, which is declared as 8 bytes but accepted at 4 or 8, and after
 * validation parses it with FirmwareInfo without any parsing context.
 */
using System.Linq;
using Privito.Communication;
using Privito.Communication.Logger;
using Privito.Leaves;
using Privito.Abstractions;

namespace Privito.Discovering.Hif
{
    public class FirmwareInfoLeaf : Leaf
    {
        public FirmwareInfoLeaf()
            : base(LeafAddresses.VersionID, 8)
        {
        }

        public FirmwareInfo ParseFirmware()
        {
            CheckIsValid();
            return FirmwareInfo.Parse(Data, FirmwareParsingContext.None);
        }

        /// <summary>
        /// Replaces the base checks. Null, empty, or any length other than 4 or 8 each return a
        /// message; for example, bytes 01 02 03 give "Data 01-02-03 has size 3 but expected 4 or
        /// 8". A null result means the data is valid.
        /// </summary>
        public override string ValidationError
        {
            get
            {
                if (Data == null)
                {
                    return "Data is null";
                }

                if (Data.Length == 0)
                {
                    return "Data is empty";
                }

                if (Data.Length != 4 && Data.Length != 8)
                {
                    return $"Data {string.Join("-", Data.Select(x => x.ToString("X2")))} has size {Data.Length} but expected 4 or 8";
                }

                return null;
            }
        }
    }
}
