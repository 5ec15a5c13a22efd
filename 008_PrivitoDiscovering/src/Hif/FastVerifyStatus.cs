/*
 * Fast-verify result codes 1 to 3; a value of zero has no named state.
 */
namespace Privito.Discovering.Hif;

public enum FastVerifyStatus : int
{
    Success = 1,
    InProgress = 2,
    Failed = 3,
}
