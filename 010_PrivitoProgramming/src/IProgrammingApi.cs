using System.Threading;
using Privito.Common;
using Privito.Common.Ihex;
using Privito.Discovering;
using Privito.Images;

namespace Privito.Programming
{
    /// <summary>
    /// Common programming contract for both chip families; long jobs take a progress sink and a
    /// cancellation token.
    /// </summary>
    public interface IProgrammingApi
    {
        void EraseFull(IChip target, Progress progress, CancellationToken cancel);       // Erase the whole EEPROM
        void EraseBank(IChip target, uint bank, Progress progress, CancellationToken cancel); // Erase a specific bank(block) of the eeprom
        void Burn(IChip target, Image image, Progress progress, CancellationToken cancel);        // Write flash
        void Verify(IChip target, Image image, Progress progress, CancellationToken cancel);     // Read flash and verify the contents with file
        void Load(IChip target, Image image, Progress progress, CancellationToken cancel);        // Load the image to the target RAM and run it
        ImageIhexStorage DumpFull(IChip target, Progress progress, CancellationToken cancel);
        ImageIhexStorage DumpBank(IChip target, uint bank, DumpMode mode, Progress progress, CancellationToken cancel); // Dump a specific bank(block) of the eeprom.
        /// <summary>
        /// Revert, IsInternalMode and Confirm have no parameters beyond the target.
        /// </summary>
        void Reset(IChip target);
        void Revert(IChip target);
        bool IsInternalMode(IChip target);
        void Confirm(IChip target);
    }
}
