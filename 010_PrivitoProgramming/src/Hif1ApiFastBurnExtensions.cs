using Privito.Communication.Hif1;

namespace Privito.Programming
{
    internal static class Hif1ApiFastBurnExtensions
    {
        /// <summary>
        /// After EpromWriteFastSetAddressCommand the sector data goes to the chip as it is, in one
        /// write that gets no reply.
        /// </summary>
        public static void FastBurn(this Hif1Api api, byte[] data)
        {
            api.RunCommand(data, 0, false);
        }
    }
}
