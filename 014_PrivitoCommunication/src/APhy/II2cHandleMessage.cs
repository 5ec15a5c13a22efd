namespace Privito.Communication.APhy;

/// <summary>
/// A request that runs on the port's I2C adapter handle rather than on an ACMP device.
/// </summary>
public interface II2cHandleMessage : IHandleMessage
{
}
