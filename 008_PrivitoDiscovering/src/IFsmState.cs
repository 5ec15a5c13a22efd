/*
 * One state of a finite-state machine, with a name and enter and exit hooks.
 */
namespace Privito.Discovering;

public interface IFsmState
{
    string Name { get; }

    void OnEnter();
    void OnExit();
}
