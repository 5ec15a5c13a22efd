/*
 * Holds four byte-sized endpoint counts, split by in/out direction for the FsLs and Hs groups.
 */
using Privito.Abstractions;
using Privito.Communication;

namespace ValUE.Business
{
    public class UsbSample 
    {
        public byte FsLsInEndpoints { get; set; }
        public byte FsLsOutEndpoints { get; set; }
        public byte HsInEndpoints { get; set; }
        public byte HsOutEndpoints { get; set; }       
    }
}
