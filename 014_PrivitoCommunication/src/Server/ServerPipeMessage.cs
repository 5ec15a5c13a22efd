/*
 * Names the two pipe messages, address query and stop request.
 */
namespace Privito.Communication.Server
{
    public enum ServerPipeMessage
    {
        GET_ADDRESS_REQUEST,
        STOP_REQUEST
    }
}
