/*
 * Abstracts an I2C transport that sends and receives raw byte arrays until closed.
 */
namespace Privito.Communication.I2c
{
    public interface II2cImplementation
    {
        string Alias { get; }

        int BusClockFrequency { get; }

        void Send(byte[] bytes);
        byte[] Receive(int? count = null);

        void Close();
    }
}
