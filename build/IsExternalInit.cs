// Lets records and init-only setters compile on netstandard2.0 and net48 (one declaration per assembly).
namespace System.Runtime.CompilerServices
{
    internal static class IsExternalInit { }
}
