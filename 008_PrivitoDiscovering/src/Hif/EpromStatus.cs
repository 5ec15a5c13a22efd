/*
 * Flag bits of an EPROM status word. WIP aliases bit 0, WriteInProgress.
 */
namespace Privito.Discovering.Hif;

[Flags]
public enum EpromStatus : int
{
    WriteInProgress = 1,
    WIP = WriteInProgress
}
