/*
 * Names the byte result values 97 through 101 returned for HIF1 commands.
 */
namespace Privito.Communication.Hif1
{
    public enum Hif1ReturnCode : byte
    {
        WrongInput = 97,
        NotSupported = 98,
        Failed = 99,
        Ready = 100,
        NotReady = 101
    }
}
